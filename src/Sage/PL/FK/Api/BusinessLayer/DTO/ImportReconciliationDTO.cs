using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A mapping of an import profile from a sender's name to the receiver's (type 11: VAT register,
    /// type 12: document type).
    /// </summary>
    public class ImportReconciliationDTO
    {
        [Key]
        public int ProfileId { get; set; }
        [Key]
        public int Type { get; set; }
        [Key]
        public string Sender { get; set; }
        public string Receiver { get; set; }
        public int LogId { get; set; }
        public int YearId { get; set; }
    }
}
