// Stand-in for the users module's login service.
using System;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface ILoginService
    {
        LoggedUser CurrentUser { get; }

        event EventHandler UserLoggedOff;
    }

    public class LoggedUser
    {
        public string Login { get; set; }
    }
}
