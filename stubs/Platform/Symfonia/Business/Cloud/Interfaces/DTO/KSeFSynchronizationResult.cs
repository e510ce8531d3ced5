// Stand-in for the cloud module's result of a card index synchronization.
namespace Symfonia.Business.Cloud.Interfaces.DTO
{
  public class KSeFSynchronizationResult
  {
    public int SynchronizedCount { get; set; }
  }
}
