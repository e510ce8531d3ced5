// Stand-in for the lock service's lock modes.
namespace Sage.PL.LockService.Interfaces.Enums
{
    public enum LockMode
    {
        Exclusive
    }
}
