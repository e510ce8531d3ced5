// Stand-in for the application's folders: the program folder is the folder the module runs from.
using System;

namespace Sage.PL.App.Interfaces
{
    public interface IApplicationFolders
    {
        string ApplicationExeFolder { get; }
    }

    public class ApplicationFolders : IApplicationFolders
    {
        public string ApplicationExeFolder { get; set; } = AppContext.BaseDirectory;
    }
}
