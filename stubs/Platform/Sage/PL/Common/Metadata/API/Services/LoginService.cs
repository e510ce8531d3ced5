// Stand-in for the users module's login service: one logged-in user; LogOff raises UserLoggedOff.
using System;

namespace Sage.PL.Common.Metadata.API.Services
{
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
