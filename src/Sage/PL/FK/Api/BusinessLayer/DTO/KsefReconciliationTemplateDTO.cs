using System.ComponentModel.DataAnnotations;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// The booking template assigned to the KSeF invoices of a contractor, direction and kind.
    /// </summary>
    public class KsefReconciliationTemplateDTO
    {
        [Key]
        public string Nip { get; set; }
        [Key]
        public InvoiceBoundEnumType Kind { get; set; }
        [Key]
        public RodzajFaktury Type { get; set; }
        public int TemplateId { get; set; }
        public short YearId { get; set; }
    }
}
