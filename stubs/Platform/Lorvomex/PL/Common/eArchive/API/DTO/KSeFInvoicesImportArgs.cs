// Stand-in for the eArchive module's base of a module's KSeF import arguments.
namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class KSeFInvoicesImportArgs
    {
    }
}
