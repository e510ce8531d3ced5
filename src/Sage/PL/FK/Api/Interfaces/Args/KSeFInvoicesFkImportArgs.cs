using Lorvomex.PL.Common.eArchive.API.DTO;

namespace Sage.PL.FK.Api.Interfaces.Args
{
    /// <summary>
    /// How FK takes KSeF invoices into the buffer: by the templates assigned to them, or by one
    /// template for all.
    /// </summary>
    public class KSeFInvoicesFkImportArgs : KSeFInvoicesImportArgs
    {
        public bool ImportInvoicesUsingTemplates { get; set; }
        public int BookingTemplateId { get; set; }
        public bool IsIncidentalContractor { get; set; }
    }
}
