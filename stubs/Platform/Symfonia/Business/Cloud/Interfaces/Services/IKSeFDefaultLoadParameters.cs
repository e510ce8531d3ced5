// Stand-in for the cloud module's defaults of the KSeF invoice list, which a module supplies.
namespace Symfonia.Business.Cloud.Interfaces.Services
{
  public interface IKSeFDefaultLoadParameters
  {
    bool IsCost();
    bool IsTrading();
  }
}
