// Stand-in for the eArchive module's invoice direction: P = sale, Purchase = purchase (cost).
namespace Lorvomex.PL.Common.eArchive.DTO
{
    public enum InvoiceBoundEnumType
    {
        P,
        Purchase
    }
}
