// Stand-in for the JPK module's financial year.
using System;

namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public class JpkFinancialYear
    {
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
