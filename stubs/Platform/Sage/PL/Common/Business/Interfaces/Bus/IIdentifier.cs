// Stand-in for the platform's business identifier: a row number and a guid.
using System;

namespace Sage.PL.Common.Business.Interfaces.Bus
{
    public interface IIdentifier
    {
        int IntId { get; }
        Guid GuidId { get; }
    }
}
