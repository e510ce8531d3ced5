// Stand-in for the users module's login service: one logged-in user.
using System;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class LoginService : ILoginService
    {
        public event EventHandler UserLoggedOff;

        public void LogOff()
        {
            UserLoggedOff?.Invoke(this, EventArgs.Empty);
        }
    }
}
