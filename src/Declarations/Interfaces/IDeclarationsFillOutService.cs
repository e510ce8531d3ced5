/*
 * Single-method contract that fills an untyped data model object from a sequence of declaration
 * field values, using a read-only collection of special field definitions.
 */
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDeclarationsFillOutService
    {
        void FillOut(IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, object dataModel,
            IEnumerable<DeclarationFieldValueDTO> fields);
    }
}
