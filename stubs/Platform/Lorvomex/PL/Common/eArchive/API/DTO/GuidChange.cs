// Stand-in for the eArchive module's description of a changed invoice guid (only passed through).
using System;

namespace Lorvomex.PL.Common.eArchive.API.DTO
{
    public class GuidChange
    {
        public Guid OldGuid { get; set; }

        public Guid NewGuid { get; set; }
    }
}
