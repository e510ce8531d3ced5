// Stand-in for the eArchive module's KSeF invoice service in the cloud.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Symfonia.PL.Common.eArchive.API.Interfaces
{
  public interface IKSeFInvoicesImportService
  {
    Task SetKSeFInvoiceDownloadedFlagAsync(List<Guid> invoiceIds);

    Task RemoveKSeFInvoiceDownloadedFlagAsync(List<Guid> invoiceIds);
  }
}
