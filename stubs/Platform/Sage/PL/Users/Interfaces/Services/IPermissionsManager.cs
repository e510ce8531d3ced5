// Stand-in for the users module's rights check.
namespace Sage.PL.Users.Interfaces.Services
{
    public interface IPermissionsManager
    {
        bool SafeVerifyAccess(params string[] rights);
    }
}
