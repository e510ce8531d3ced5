// Stand-in for the JPK module's kind of trial-balance (ZOiS) section.
namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public enum ZOiSType
    {
        Mssf,
        Pozostale,
        SKOK,
        DomyMaklerskie,
        FunduszeInwestycyjne,
        OPP,
        Ubezpieczyciele,
        Banki
    }
}
