// Stand-in for the users module's rights check.
using Sage.PL.Users.Interfaces.DTO;

namespace Sage.PL.Users.Interfaces.Services
{
	public interface IPermissionsManager
	{
		bool VerifyAccess(OperationId operationId);
	}
}
