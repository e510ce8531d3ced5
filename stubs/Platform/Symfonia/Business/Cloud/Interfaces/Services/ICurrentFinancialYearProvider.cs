// Stand-in for the cloud module's current financial year, which a module supplies.
namespace Symfonia.Business.Cloud.Interfaces.Services
{
  public interface ICurrentFinancialYearProvider
  {
    short GetCurrentYearId();
    string GetCurrentYearName();
  }
}
