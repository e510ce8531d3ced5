// Stand-in for the eArchive module's reading of a KSeF invoice's contractor identifier.
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public static class KsefInvoiceExtensions
    {
        /// <summary>
        /// The contractor's identifier (the seller of a purchase, the buyer of a sale): the NIP, else
        /// the EU VAT number or other identifier, with its country code unless told to leave it out.
        /// </summary>
        public static string GetNip(this KsefInvoice invoice, bool foreignIdWithoutCountryCode)
        {
            var purchase = invoice.invoiceBound == InvoiceBoundEnumType.Purchase;
            DaneIdentyfikacyjne data = invoice.invoiceV3 != null
                ? (purchase ? invoice.invoiceV3.Sprzedawca : invoice.invoiceV3.Nabywca)?.DaneIdentyfikacyjne
                : (purchase ? invoice.invoiceV2?.Sprzedawca : invoice.invoiceV2?.Nabywca)?.DaneIdentyfikacyjne;
            if (data == null)
                return null;
            if (!string.IsNullOrEmpty(data.NIP))
                return data.NIP;
            if (!string.IsNullOrEmpty(data.NrVatUE))
                return foreignIdWithoutCountryCode ? data.NrVatUE : data.KodUE + data.NrVatUE;
            return foreignIdWithoutCountryCode ? data.NrID : data.KodKraju + data.NrID;
        }
    }
}
