// Stand-in for the cloud module's local copy of the KSeF card index: keeps the rows by guid.
using System;
using System.Collections.Generic;
using System.Linq;
using Symfonia.Business.Cloud.Interfaces.DTO;

namespace Symfonia.Business.Cloud.Interfaces.Repositories
{
  public class KSeFCardIndexLocalDataRepository : IKSeFCardIndexLocalDataRepository
  {
    public Dictionary<Guid, KSeFCardIndexDTO> Rows { get; } = new Dictionary<Guid, KSeFCardIndexDTO>();

    public IEnumerable<Guid> UpdateLocalData(List<KSeFCardIndexDTO> dtos)
    {
      var changed = new List<Guid>();
      foreach (var dto in dtos)
      {
        if (Rows.TryGetValue(dto.Guid, out var row) && row.RegistrationNumber == dto.RegistrationNumber
          && row.DownloadedByModulesBits == dto.DownloadedByModulesBits && row.LocalFlags == dto.LocalFlags)
          continue;
        Rows[dto.Guid] = dto.Clone();
        changed.Add(dto.Guid);
      }
      return changed.Distinct().ToList();
    }
  }
}
