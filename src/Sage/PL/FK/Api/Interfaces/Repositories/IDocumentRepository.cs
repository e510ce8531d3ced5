using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IDocumentRepository
    {
        DocumentDTO ReadDocumentByIdAndYearId(short yearId, int documentId);
        int CreateDocument(DocumentDTO document);
        /// <summary>
        /// The highest number of the documents of the type in the year and numbering period, 0 when none.
        /// </summary>
        int GetMaxRegistrationNumber(short yearId, string shortcut, short period, int kind);
        string ReadFullEvidenceNumber(short yearId, int documentId);
    }
}
