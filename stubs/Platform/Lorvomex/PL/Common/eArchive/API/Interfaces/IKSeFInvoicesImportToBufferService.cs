// Stand-in for the eArchive module's interface of a module's KSeF import, which the module supplies.
using System.Threading;
using Lorvomex.PL.Common.eArchive.API.DTO;

namespace Lorvomex.PL.Common.eArchive.API.Interfaces
{
    public interface IKSeFInvoicesImportToBufferService
    {
        KSeFInvoicesImportResult ImportKSeFInvoicesToBuffer(KsefInvoices ksefInvoices, KSeFInvoicesImportArgs importArgs, CancellationToken cancellationToken);
    }
}
