// Stand-in for the application module's information about the running program.
using System;

namespace Sage.PL.App.Interfaces
{
    public interface IApplicationInfo
    {
        string ModuleCode { get; }
        string ProductNameWithLineAndCompany { get; }
        Version ProductVersion { get; }
    }
}
