using System;

namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// The CIT-8 WZ sections whose sums differ from the tax-register entries.
    /// </summary>
    [Flags]
    public enum CITWZSections
    {
        Section1 = 1,
        Section2 = 2,
        Section3 = 4,
        Section4 = 8
    }
}
