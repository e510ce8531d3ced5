// Stand-in for the application shell's information: the FK module.
namespace Sage.PL.App.Interfaces
{
    public class ApplicationInfo : IApplicationInfo
    {
        public string ModuleCode => "FK";
    }
}
