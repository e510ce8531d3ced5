// Stand-in for the cloud module's interface of the card index synchronization, which a module supplies.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Symfonia.Business.Cloud.Interfaces.DTO;

namespace Symfonia.Business.Cloud.Interfaces.Services
{
  public interface IKSeFCardIndexCloudSynchronizationService
  {
    void ValidateAndMarkNotSynchronizedData(IEnumerable<KSeFCardIndexDTO> dtos);

    Task<KSeFSynchronizationResult> SynchronizeCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos, IProgress<int> progress, CancellationToken? cancellationToken);
  }
}
