/*
 * Enumerations for JPK_KR_PD work: the marker family, the reporting unit type with Polish display
 * text in Description attributes, and the cost booking layout.
 */
using System.ComponentModel;

namespace Sage.PL.FK.Api.Interfaces.Enums
{
    public enum JpkMarkersType
    {
        KR,
        PD
    }

    public enum JPK_KR_PD_UnitType
    {
        /// <summary>
        /// Pozostale is 0, the default unit type.
        /// </summary>
        [Description("Pozostałe jednostki")]
        Pozostale,
        [Description("Jednostka stosująca MSSF")]
        MSSF,
        [Description("Spółdzielcze kasy oszczędnościowo-kredytowe")]
        SKOK,
        [Description("Domy maklerskie")]
        DomyMaklerskie,
        [Description("Fundusze inwestycyjne")]
        FunduszeInwestycyjne,
        [Description("Organizacje pożytku publicznego")]
        OPP,
        [Description("Zakłady ubezpieczeń")]
        Ubezpieczyciele,
        [Description("Banki")]
        Banki
    }

    /// <summary>
    /// How costs are booked; names the marker template of Resources/XML/JPK_KR_PD.
    /// </summary>
    public enum AccountingCostType
    {
        /// <summary>
        /// The member names are the marker template names, so renaming one breaks that lookup.
        /// </summary>
        Zespol4,
        Zespol5,
        Zespol4i5
    }
}
