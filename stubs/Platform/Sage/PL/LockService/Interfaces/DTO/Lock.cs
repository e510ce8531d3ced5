// Stand-in for the lock service's lock request.
using Sage.PL.LockService.Interfaces.Enums;

namespace Sage.PL.LockService.Interfaces.DTO
{
    public class Lock
    {
        public string ResourceId { get; set; }
        public LockMode LockMode { get; set; }
    }
}
