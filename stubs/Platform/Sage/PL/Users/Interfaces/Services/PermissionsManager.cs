// Stand-in for the users module's rights: the logged-in user holds every right a caller has not denied.
using System;
using System.Collections.Generic;
using Sage.PL.Users.Interfaces.DTO;

namespace Sage.PL.Users.Interfaces.Services
{
	public class PermissionsManager : IPermissionsManager
	{
		public HashSet<string> DeniedOperations { get; } = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

		public bool VerifyAccess(OperationId operationId)
		{
			return !DeniedOperations.Contains(operationId.Id);
		}
	}
}
