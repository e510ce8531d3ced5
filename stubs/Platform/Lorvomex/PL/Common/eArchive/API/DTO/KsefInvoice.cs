// Stand-in for the eArchive module's KSeF invoice: its identifiers, direction, kind and FA(2)/FA(3) content.
using System;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class KsefInvoice
    {
        public Guid eArchiveId { get; set; }
        public string KsefNumber { get; set; }
        public string KSeFStatus { get; set; }
        public DateTime? KSeFDate { get; set; }
        public InvoiceBoundEnumType invoiceBound { get; set; }
        public string InvoiceType { get; set; }
        public FakturaV2 invoiceV2 { get; set; }
        public FakturaV3 invoiceV3 { get; set; }
    }
}
