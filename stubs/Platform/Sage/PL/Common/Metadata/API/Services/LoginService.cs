// Stand-in for the platform's sign-in service: one logged-in user who can log off.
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
