using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    /// <summary>
    /// The stored field values of a declaration, in two views of the same rows.
    /// </summary>
    public interface IDeclarationDataRepository
    {
        IEnumerable<DeclarationFieldValueDTO> ReadDeclarationFieldsValues(int declarationId);
        IEnumerable<DeclarationDataFieldDTO> ReadDeclarationFields(int declarationId);
    }
}
