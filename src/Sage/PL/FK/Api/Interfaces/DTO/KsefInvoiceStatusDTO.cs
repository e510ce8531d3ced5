using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// The KSeF status stored with a document, by the invoice's eArchive guid (the columns of the
    /// document's KSeF elements).
    /// </summary>
    public class KsefInvoiceStatusDTO
    {
        public Guid guidEarch { get; set; }

        public int? statusKsef { get; set; }
    }
}
