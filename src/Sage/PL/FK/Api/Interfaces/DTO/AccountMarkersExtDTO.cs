using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// Overriding KR markers of one account in one year.
    /// </summary>
    public class AccountMarkersExtDTO
    {
        [Key]
        public int YearId { get; set; }
        [Key]
        public int AccountId { get; set; }
        public string Account { get; set; }
        public string JpkMarkerKR1 { get; set; }
        public string JpkMarkerKR2 { get; set; }
    }
}
