// Stand-in for the cloud module's repository of the local copy of the KSeF card index.
using System;
using System.Collections.Generic;
using Symfonia.Business.Cloud.Interfaces.DTO;

namespace Symfonia.Business.Cloud.Interfaces.Repositories
{
  public interface IKSeFCardIndexLocalDataRepository
  {
    /// <summary>
    /// Stores the rows and answers the guids of the rows that changed.
    /// </summary>
    IEnumerable<Guid> UpdateLocalData(List<KSeFCardIndexDTO> dtos);
  }
}
