// Stand-in for the metadata server's operation context: marks the span of one data operation.
using System;

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools
{
    public class OperationContext : IDisposable
    {
        [ThreadStatic]
        private static int depth;

        public OperationContext()
        {
            depth++;
        }

        public static bool IsActive => depth > 0;

        public void Dispose()
        {
            depth--;
        }
    }
}
