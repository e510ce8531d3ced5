// Stand-in for the eArchive module's result of one invoice's import: its id and error (null when none).
using System;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class InvoiceImportResult
    {
        public InvoiceImportResult(Guid eArchiveId, string error)
        {
            EArchiveId = eArchiveId;
            Error = error;
        }

        public Guid EArchiveId { get; }
        public string Error { get; }
    }
}
