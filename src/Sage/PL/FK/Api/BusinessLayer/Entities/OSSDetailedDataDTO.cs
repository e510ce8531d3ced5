/*
 * Holds the data of the VIU-DO grid and header: a row type, the section numbers of the grid and
 * the field numbers stored for the header.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// A row of the OSS (VIU-DO) grid; section is a GridSections value.
    /// </summary>
    public class OSSDetailedDataDTO
    {
        public int tier { get; set; }
        /// <summary>
        /// A plain int, so converting it to and from GridSections is left to the caller.
        /// </summary>
        public int section { get; set; }
        public string skrotDostawy { get; set; }
        public string skrotWysylki { get; set; }
        public string rodzajDostawy { get; set; }
        public string rodzajStawki { get; set; }
        public string identyfikatorVAT { get; set; }
        public string identyfikatorNIP { get; set; }
        /// <summary>
        /// The rate and EUR amounts are nullable doubles, not decimals, and a row may leave any of
        /// them null.
        /// </summary>
        public double? stawka { get; set; }
        public double? nettoEUR { get; set; }
        public double? vatEUR { get; set; }
        public int? korektaRok { get; set; }
        public int? korektaKwartal { get; set; }
    }

    public enum GridSections
    {
        /// <summary>
        /// Numbering starts at 1, so 0 matches no section.
        /// </summary>
        SECTION_MSID = 1,
        SECTION_EST = 2,
        SECTION_CORRECTION = 3,
        SECTION_BALANCE = 4,
        SECTION_MSID_ALL_SERVICES = 5,
        SECTION_MSID_ALL_GOODS = 6,
        SECTION_EST_ALL_SERVICES = 7,
        SECTION_EST_ALL_GOODS = 8,
        SECTION_MSID_EST_ALL = 9,
        SECTION_SUMMARY = 10
    }

    /// <summary>
    /// The stored field numbers of the VIU-DO header.
    /// </summary>
    public enum VIU_DO_DeclarationFieldsEnum
    {
        /// <summary>
        /// Each value follows the numbering 1000 + 10 × position, so ROK = 1020 is position 2 and
        /// DATADO = 1110 is position 11.
        /// </summary>
        FORMULARZ_KOREKTA = 1010,
        ROK = 1020,
        KWARTAL = 1030,
        KODURZEDU = 1040,
        DATAWYPELNIENIA = 1050,
        TYPNIP = 1060,
        NAZWISKOALBONAZWAPELNA = 1070,
        NUMERIDENTYFIKACYJNY = 1080,
        IMIEPIERWSZE = 1090,
        DATAOD = 1100,
        DATADO = 1110
    }
}
