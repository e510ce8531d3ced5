namespace Sage.PL.FK.Api.Interfaces.Enums
{
    public enum JpkMarkersType
    {
        KR,
        PD
    }

    public enum JPK_KR_PD_UnitType
    {
        Pozostale,
        MSSF,
        SKOK,
        DomyMaklerskie,
        FunduszeInwestycyjne,
        OPP,
        Ubezpieczyciele,
        Banki
    }

    /// <summary>
    /// How costs are booked; names the marker template of Resources/XML/JPK_KR_PD.
    /// </summary>
    public enum AccountingCostType
    {
        Zespol4,
        Zespol5,
        Zespol4i5
    }
}
