// Stand-in for the application module's information about the running program: the name and version it is given.
using System;

namespace Sage.PL.App.Interfaces
{
    public class ApplicationInfo : IApplicationInfo
    {
        public string ModuleCode { get; set; } = "FK";
        public string ProductNameWithLineAndCompany { get; set; } = "Program FK";
        public Version ProductVersion { get; set; } = new Version(1, 0, 0);
    }
}
