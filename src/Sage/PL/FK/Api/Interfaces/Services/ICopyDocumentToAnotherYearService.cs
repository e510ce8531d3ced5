using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface ICopyDocumentToAnotherYearService
    {
        /// <summary>
        /// Copies the document of the given year to the year before (-1) or after (+1) it.
        /// </summary>
        List<DataFieldMessage> CopyDocumentToAnotherYear(int documentId, short yearId, short yearIterator);
    }
}
