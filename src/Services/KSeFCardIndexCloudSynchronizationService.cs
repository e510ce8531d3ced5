/*
 * Reconciles the FK "downloaded" flag on KSeF card index entries in the cloud with whether each
 * entry has a registration number locally. ValidateAndMarkNotSynchronizedData marks mismatched
 * entries with CloudNotSynchronized. SynchronizeCloudWithLocalDataAsync then sends the marked
 * entries to the import service in packs, setting the flag for registered entries and removing it
 * for unregistered ones. After the cloud step, and unless cancelled, the whole list goes to the
 * local repository. The result counts the distinct Guids touched by either step.
 */
using Microsoft.Extensions.Logging;
using Symfonia.PL.Common.eArchive.API.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Exceptions;
using Symfonia.Business.Cloud.Interfaces.DTO;
using Symfonia.Business.Cloud.Interfaces.Enums;
using Symfonia.Business.Cloud.Interfaces.Repositories;
using Symfonia.Business.Cloud.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
  public class KSeFCardIndexCloudSynchronizationService : IKSeFCardIndexCloudSynchronizationService
  {
    private readonly IKSeFInvoicesImportService _invoicesImportService;
    private readonly IKSeFCardIndexLocalDataRepository _cardIndexLocalDataRepository;
    private readonly ILogger<KSeFCardIndexCloudSynchronizationService> _logger;

    public KSeFCardIndexCloudSynchronizationService(IKSeFInvoicesImportService invoicesImportService,
      IKSeFCardIndexLocalDataRepository cardIndexLocalDataRepository, 
      ILogger<KSeFCardIndexCloudSynchronizationService> logger)
    {
      _invoicesImportService = invoicesImportService ?? throw new ArgumentNullException(nameof(invoicesImportService));
      _cardIndexLocalDataRepository = cardIndexLocalDataRepository;
      _logger = logger;
    }

    public void ValidateAndMarkNotSynchronizedData(IEnumerable<KSeFCardIndexDTO> dtos)
    {
      if (dtos == null)
        throw new ArgumentNullException(nameof(dtos));

      foreach (var dto in dtos)
      {
        var isRegistrationNumberNotEmpty = !string.IsNullOrEmpty(dto.RegistrationNumber);
        // A mismatch is an FK bit that disagrees with the presence of a registration number; for
        // example, the FK bit set with an empty number is marked. Marking only adds the flag, so
        // an entry already flagged stays flagged.
        if (((dto.DownloadedByModulesBits & (int)KSeFModules.FK) > 0) != isRegistrationNumberNotEmpty)
          dto.LocalFlags |= KSeFCardIndexDTOLocalFlags.CloudNotSynchronized;
      }
    }

    public async Task<KSeFSynchronizationResult> SynchronizeCloudWithLocalDataAsync(IEnumerable<KSeFCardIndexDTO> dtos,
      IProgress<int> progress, CancellationToken? cancellationToken)
    {
      if (dtos == null)
        throw new ArgumentNullException(nameof(dtos));

      try
      {
        List<KSeFCardIndexDTO> dtosList = dtos.ToList();
        int totalDtosCount = dtosList.Count;

        if (totalDtosCount == 0)
        {
          return new KSeFSynchronizationResult { SynchronizedCount = 0 };
        }

        // Set flags for records that need to be synchronized
        ValidateAndMarkNotSynchronizedData(dtosList);

        // This also picks up entries that were flagged before this call, not only those marked
        // just now.
        var dtoToSync = dtosList.Where(x => x.LocalFlags.HasFlag(KSeFCardIndexDTOLocalFlags.CloudNotSynchronized)).ToList();

        var guidsTotalUpdated = new List<Guid>();
        var guidsToSetFlag = new List<Guid>();
        var guidsToRemoveFlag = new List<Guid>();

        // max pack size 1000
        int packSize = dtoToSync.Count / 10 + 1; //10% of records
        // The pack size is a tenth of the flagged count plus one, capped at 1000. For example, 25
        // flagged entries give packs of 3, so 9 packs; 20000 flagged entries give 1000 per pack.
        if (packSize > 1000)
          packSize = 1000;

        int i = 0;
        while (i < dtoToSync.Count)
        {
          List<KSeFCardIndexDTO> packDtos = dtoToSync.Skip(i).Take(packSize).ToList();


          // Cancellation is checked before each pack and each item, and a break inside the item
          // loop still sends the Guids already gathered for that pack.
          if ((cancellationToken?.IsCancellationRequested).GetValueOrDefault())
            break;

          foreach (var item in packDtos)
          {
            if ((cancellationToken?.IsCancellationRequested).GetValueOrDefault())
              break;

            var isRegistrationNumberNotEmpty = !string.IsNullOrEmpty(item.RegistrationNumber);
            var isFKModuleDownloaded = (item.DownloadedByModulesBits & (int) KSeFModules.FK) > 0;

            if (isRegistrationNumberNotEmpty && !isFKModuleDownloaded)
              guidsToSetFlag.Add(item.Guid);

            else if (!isRegistrationNumberNotEmpty && isFKModuleDownloaded)
              guidsToRemoveFlag.Add(item.Guid);
          }

          //cloud local flag
          if (guidsToSetFlag.Any())
          {
            await _invoicesImportService.SetKSeFInvoiceDownloadedFlagAsync(guidsToSetFlag);

            guidsTotalUpdated.AddRange(guidsToSetFlag);
            // The lists are cleared after each call, so every pack sends only its own Guids.
            guidsToSetFlag.Clear();
          }

          if (guidsToRemoveFlag.Any())
          {
            await _invoicesImportService.RemoveKSeFInvoiceDownloadedFlagAsync(guidsToRemoveFlag);

            guidsTotalUpdated.AddRange(guidsToRemoveFlag);
            guidsToRemoveFlag.Clear();
          }

          // Progress is measured against all input entries, not just the flagged ones; for
          // example, 10 updates out of 100 inputs report 10.
          progress?.Report(guidsTotalUpdated.Count * 100 / totalDtosCount);
          i += packSize;
        }

        //local flag
        if (!(cancellationToken?.IsCancellationRequested).GetValueOrDefault())
        {
          try
          {
            // A failure here is logged and rethrown wrapped in KSeFCloudLinkUpdateException.
            var localGuidsTotalUpdated = _cardIndexLocalDataRepository.UpdateLocalData(dtosList);

            guidsTotalUpdated.AddRange(localGuidsTotalUpdated);
          }
          catch (Exception e)
          {
            _logger.LogError(e, "Błąd w {0}: {1}", nameof(SynchronizeCloudWithLocalDataAsync), ExceptionExtensionsMethods.GetAllMessages(e, 500));
            throw new KSeFCloudLinkUpdateException($"Błąd w {nameof(SynchronizeCloudWithLocalDataAsync)}", e);
          }
        }

        // Distinct is needed because the same Guid can be returned by both the cloud step and the
        // local step.
        int totalUpdatedCount = guidsTotalUpdated.Distinct().Count();

        progress?.Report(totalUpdatedCount * 100 / totalDtosCount);
        return new KSeFSynchronizationResult { SynchronizedCount = totalUpdatedCount };
      }
      finally
      {
        // A final 100 is reported even after an exception, a cancellation or empty input.
        progress?.Report(100);
      }
    }
  }
}
