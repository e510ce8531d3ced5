// Stand-in for the users module's permissions manager: the rights of the logged-in user.
using Sage.PL.Users.Interfaces.DTO;

namespace Sage.PL.Users.Interfaces.Services
{
    public interface IPermissionsManager
    {
        bool VerifyAccess(OperationId operationId);
        bool SafeVerifyAccess(OperationId operationId);
        bool SafeVerifyAccess(params string[] operations);
    }
}
