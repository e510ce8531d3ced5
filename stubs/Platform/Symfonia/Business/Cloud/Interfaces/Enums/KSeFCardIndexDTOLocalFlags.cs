// Stand-in for the cloud module's local flags of a KSeF card index row.
using System;

namespace Symfonia.Business.Cloud.Interfaces.Enums
{
  [Flags]
  public enum KSeFCardIndexDTOLocalFlags
  {
    None = 0,
    CloudNotSynchronized = 1
  }
}
