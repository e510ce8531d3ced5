// Stand-in for the lock service: keeps the held locks by resource; an exclusive lock excludes every other.
using System.Collections.Generic;
using Sage.PL.LockService.Interfaces.DTO;
using Sage.PL.LockService.Interfaces.Enums;

namespace Sage.PL.LockService.Interfaces
{
    public class LockService : ILockService
    {
        private readonly Dictionary<string, List<LockMode>> held = new Dictionary<string, List<LockMode>>();

        public bool Lock(Lock @lock)
        {
            lock (held)
            {
                if (!held.TryGetValue(@lock.ResourceId, out var modes))
                    held[@lock.ResourceId] = modes = new List<LockMode>();
                if (modes.Contains(LockMode.Exclusive) || (@lock.LockMode == LockMode.Exclusive && modes.Count > 0))
                    return false;
                modes.Add(@lock.LockMode);
                return true;
            }
        }

        public void Release(Lock @lock)
        {
            lock (held)
                if (held.TryGetValue(@lock.ResourceId, out var modes))
                    modes.Remove(@lock.LockMode);
        }
    }
}
