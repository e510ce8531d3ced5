// Stand-in for the users module's permissions manager: one logged-in user who holds every right
// until a caller denies it.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Users.Interfaces.DTO;

namespace Sage.PL.Users.Interfaces.Services
{
    public class PermissionsManager : IPermissionsManager
    {
        private readonly HashSet<string> denied = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public void Deny(string operation) => denied.Add(operation);

        public bool VerifyAccess(OperationId operationId) => !denied.Contains(operationId.Id);

        public bool SafeVerifyAccess(OperationId operationId) => operationId != null && VerifyAccess(operationId);

        public bool SafeVerifyAccess(params string[] operations) => operations.All(o => !denied.Contains(o));
    }
}
