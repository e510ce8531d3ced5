using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface ICopyDocumentToAnotherYearValidationService
    {
        /// <summary>
        /// Checks that the document can be copied to the other year; false when a message is an error.
        /// </summary>
        bool DocumentValidation(DocumentDTO documentyCopy, YearIterator yearIterator, out List<DataFieldMessage> validationMessages);
    }
}
