using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// Checks that the one-time contractors of a document can be found in the year it is copied to.
    /// </summary>
    public interface IOneTimeContractorValidationService
    {
        IEnumerable<DataFieldMessage> OneTimeContractorExsistingValidation(DocumentDTO document, YearIterator yearIterator, string yearName);
    }
}
