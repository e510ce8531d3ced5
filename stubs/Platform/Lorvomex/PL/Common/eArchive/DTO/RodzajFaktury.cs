// Stand-in for the eArchive module's invoice kind; names equal the KSeF RodzajFaktury codes.
namespace Lorvomex.PL.Common.eArchive.DTO
{
    public enum RodzajFaktury
    {
        VAT,
        KOR,
        ZAL,
        ROZ,
        KOR_ZAL,
        KOR_ROZ,
        FZaliczkowa,
        ZalDoPZ
    }
}
