using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// An arrangement (balance or P&amp;L layout) of one year; Type holds an AccountingArrangementType.
    /// </summary>
    public class AccountingArrangementDTO
    {
        [Key]
        public int YearId { get; set; }
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
    }
}
