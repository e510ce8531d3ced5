// Stand-in for the platform's business identifier class.
using System;

namespace Sage.PL.Common.Business.Interfaces.Bus
{
    public class CIdentifier : IIdentifier
    {
        public CIdentifier(Guid guid)
        {
            GuidId = guid;
        }

        public CIdentifier(IIdentifier identifier)
        {
            IntId = identifier.IntId;
            GuidId = identifier.GuidId;
        }

        public int IntId { get; }
        public Guid GuidId { get; }
    }
}
