// Stand-in for the platform's common identifier: a row number and a guid.
using System;
using Sage.PL.Common.Business.Interfaces.Bus;

namespace Sage.PL.Common.Business.Interfaces.Common
{
    public class Identifier : IIdentifier
    {
        public Identifier(int intId, Guid guidId)
        {
            IntId = intId;
            GuidId = guidId;
        }

        public int IntId { get; }
        public Guid GuidId { get; }
    }
}
