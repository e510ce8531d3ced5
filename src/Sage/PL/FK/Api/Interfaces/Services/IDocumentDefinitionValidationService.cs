using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Checks the definition of a document's type in the year the document is copied to.
    /// </summary>
    public interface IDocumentDefinitionValidationService
    {
        bool CheckDocumentDefinitionExists(DocumentDTO document, YearIterator yearIterator, string yearName, out List<DataFieldMessage> validationMessages);
        IEnumerable<DataFieldMessage> CheckDocumentDefinitionIsActive(DocumentDTO document, YearIterator yearIterator, string yearName);
        IEnumerable<DataFieldMessage> CheckDocumentsDefinitionsMatch(DocumentDTO document, YearIterator yearIterator, string yearName);
    }
}
