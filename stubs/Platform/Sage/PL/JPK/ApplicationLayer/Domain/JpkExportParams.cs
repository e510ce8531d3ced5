// Stand-in for the JPK module's export parameters (the exported date range).
using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public class JpkExportParams
    {
        public DateTime DataOd { get; set; }
        public DateTime DataDo { get; set; }
    }
}
