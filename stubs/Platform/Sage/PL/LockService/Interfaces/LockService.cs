// Stand-in for the lock service: keeps the locks it granted; a resource takes one exclusive lock, and only the request that was granted releases it.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.LockService.Interfaces.DTO;

namespace Sage.PL.LockService.Interfaces
{
    public class LockService : ILockService
    {
        private readonly List<Lock> held = new List<Lock>();

        public bool Lock(Lock @lock)
        {
            lock (held)
            {
                if (held.Any(l => l.ResourceId == @lock.ResourceId))
                    return false;
                held.Add(@lock);
                return true;
            }
        }

        public void Release(Lock @lock)
        {
            lock (held)
                held.Remove(@lock);
        }
    }
}
