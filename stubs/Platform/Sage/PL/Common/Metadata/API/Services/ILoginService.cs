// Stand-in for the platform's sign-in service: the logged-in user and the log-off event.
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

    /// <summary>
    /// One logged-in user; LogOff raises UserLoggedOff.
    /// </summary>
    public class LoginService : ILoginService
    {
        public LoggedUser CurrentUser { get; set; } = new LoggedUser { Login = "ADMIN" };

        public event EventHandler UserLoggedOff;

        public void LogOff()
        {
            UserLoggedOff?.Invoke(this, EventArgs.Empty);
        }
    }
}
