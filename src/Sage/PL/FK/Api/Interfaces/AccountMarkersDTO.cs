using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.Interfaces
{
    /// <summary>
    /// JPK KR/PD markers of one account in one year. Compared by value: the save check reads the
    /// rows back and compares them with what it wrote.
    /// </summary>
    public record AccountMarkersDTO
    {
        [Key]
        public int YearId { get; set; }
        [Key]
        public int AccountId { get; set; }
        public string Account { get; set; }
        public string JpkMarkerKR1 { get; set; }
        public string JpkMarkerKR2 { get; set; }
        public string JpkMarkerPD { get; set; }
        public string Note { get; set; }
        public bool IsImportantNote { get; set; }
        public bool Inherited { get; set; }
    }
}
