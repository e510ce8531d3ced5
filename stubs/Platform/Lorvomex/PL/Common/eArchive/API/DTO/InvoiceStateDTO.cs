// Stand-in for the eArchive module's KSeF state of one invoice.
using System;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class InvoiceStateDTO
    {
        public KSeFInvoiceState State { get; set; }

        public Guid LorvomexKsefId { get; set; }
    }
}
