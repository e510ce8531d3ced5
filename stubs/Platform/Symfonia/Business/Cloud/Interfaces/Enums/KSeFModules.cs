// Stand-in for the cloud module's bits of the modules that download KSeF invoices.
using System;

namespace Symfonia.Business.Cloud.Interfaces.Enums
{
  [Flags]
  public enum KSeFModules
  {
    None = 0,
    FK = 1
  }
}
