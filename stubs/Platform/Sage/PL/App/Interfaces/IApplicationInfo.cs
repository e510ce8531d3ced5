// Stand-in for the application shell's information about the running module.
namespace Sage.PL.App.Interfaces
{
    public interface IApplicationInfo
    {
        string ModuleCode { get; }
    }
}
