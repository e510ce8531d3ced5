/*
 * Two plain carriers for JPK marker work. One joins an account of a year with its KR1, KR2 and PD
 * markers, its note and its positions in the two arrangements. The other is a marker entry of a
 * cost template, keyed by a synthetic account and five typed levels.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// An account with its markers and its positions in the balance (1) and P&amp;L (2) arrangements.
    /// </summary>
    public class AccountWithArrangementsDTO
    {
        public int AccountId { get; set; }
        public int YearId { get; set; }
        public string Account { get; set; }
        public string JpkMarkerKR1 { get; set; }
        public string JpkMarkerKR2 { get; set; }
        public string JpkMarkerPD { get; set; }
        public string Note { get; set; }
        /// <summary>
        /// Nullable here, unlike the bool IsImportantNote of AccountMarkersDTO, so a null must be
        /// handled when copying between the two.
        /// </summary>
        public bool? IsImportantNote { get; set; }
        public bool MarkersExist { get; set; }
        public string Position1Description { get; set; }
        public string Position2Description { get; set; }
        public int RemarksFlags { get; set; }
        public int Level0 { get; set; }
        public int Level1 { get; set; }
        public int Level2 { get; set; }
        public int Level3 { get; set; }
        public int Level4 { get; set; }
        public int Level5 { get; set; }
    }

    /// <summary>
    /// A marker entry of an accounting-cost template.
    /// </summary>
    public class AccountingModelAccountMarkersDTO
    {
        public string Konto { get; set; }
        /// <summary>
        /// Syntet, TypN and WartN use the column names of AccountsPlanDTO, where TypN is the
        /// dictionary of level N and WartN its value.
        /// </summary>
        public int Syntet { get; set; }
        public int Typ1 { get; set; }
        public int Typ2 { get; set; }
        public int Typ3 { get; set; }
        public int Typ4 { get; set; }
        public int Typ5 { get; set; }
        public int Wart1 { get; set; }
        public int Wart2 { get; set; }
        public int Wart3 { get; set; }
        public int Wart4 { get; set; }
        public int Wart5 { get; set; }
        public string ZnacznikJpk1 { get; set; }
        public string ZnacznikJpk2 { get; set; }
        public string ZnacznikJpkPd { get; set; }
    }
}
