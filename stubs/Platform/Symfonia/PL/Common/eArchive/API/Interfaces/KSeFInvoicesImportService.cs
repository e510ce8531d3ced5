// Stand-in for the KSeF cloud: keeps the "downloaded by" module bits of each invoice.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Symfonia.Business.Cloud.Interfaces.Enums;

namespace Symfonia.PL.Common.eArchive.API.Interfaces
{
  public class KSeFInvoicesImportService : IKSeFInvoicesImportService
  {
    public Dictionary<Guid, int> DownloadedByModulesBits { get; } = new Dictionary<Guid, int>();

    public Task SetKSeFInvoiceDownloadedFlagAsync(List<Guid> invoiceIds)
    {
      foreach (var id in invoiceIds)
      {
        DownloadedByModulesBits.TryGetValue(id, out var bits);
        DownloadedByModulesBits[id] = bits | (int)KSeFModules.FK;
      }
      return Task.CompletedTask;
    }

    public Task RemoveKSeFInvoiceDownloadedFlagAsync(List<Guid> invoiceIds)
    {
      foreach (var id in invoiceIds)
      {
        DownloadedByModulesBits.TryGetValue(id, out var bits);
        DownloadedByModulesBits[id] = bits & ~(int)KSeFModules.FK;
      }
      return Task.CompletedTask;
    }
  }
}
