// Stand-in for the users module's rights check: the one logged-in user holds every right until a caller denies it.
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.Users.Interfaces.Services
{
    public class PermissionsManager : IPermissionsManager
    {
        private readonly HashSet<string> denied = new HashSet<string>();

        public void Deny(string right)
        {
            denied.Add(right);
        }

        public bool SafeVerifyAccess(params string[] rights)
        {
            return !rights.Any(denied.Contains);
        }
    }
}
