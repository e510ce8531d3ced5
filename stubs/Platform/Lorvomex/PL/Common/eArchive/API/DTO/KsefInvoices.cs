// Stand-in for the eArchive module's set of KSeF invoices handed to a module for import.
using System.Collections.Generic;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class KsefInvoices
    {
        public IEnumerable<KsefInvoice> ksefInvoices { get; set; }
    }
}
