// Stand-in for the eArchive module's result of a KSeF import: one result per invoice.
using System.Collections.Generic;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class KSeFInvoicesImportResult
    {
        public KSeFInvoicesImportResult(List<InvoiceImportResult> results)
        {
            Results = results;
        }

        public List<InvoiceImportResult> Results { get; }
    }
}
