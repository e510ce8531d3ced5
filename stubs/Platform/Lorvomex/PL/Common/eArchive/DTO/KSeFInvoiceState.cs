// Stand-in for the eArchive module's KSeF state of an invoice; other values come from the database as stored.
namespace Lorvomex.PL.Common.eArchive.DTO
{
    public enum KSeFInvoiceState
    {
        None = 0
    }
}
