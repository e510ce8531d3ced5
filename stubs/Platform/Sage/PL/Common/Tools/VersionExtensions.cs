// Stand-in for the platform tools' version formatting.
using System;

namespace Sage.PL.Common.Tools
{
    public static class VersionExtensions
    {
        /// <summary>
        /// The version as major.minor.build, for printing.
        /// </summary>
        public static string GetReadableVersion(this Version version)
        {
            return $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}";
        }
    }
}
