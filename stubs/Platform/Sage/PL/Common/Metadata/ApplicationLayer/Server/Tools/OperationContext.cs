// Stand-in for the metadata server's operation context: marks the span of one data operation.
using System;

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools
{
    public class OperationContext : IDisposable
    {
        public void Dispose()
        {
        }
    }
}
