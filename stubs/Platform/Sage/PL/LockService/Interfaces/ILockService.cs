// Stand-in for the lock service.
using Sage.PL.LockService.Interfaces.DTO;

namespace Sage.PL.LockService.Interfaces
{
    public interface ILockService
    {
        bool Lock(Lock @lock);
        void Release(Lock @lock);
    }
}
