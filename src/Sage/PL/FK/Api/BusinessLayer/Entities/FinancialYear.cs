using System;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// A financial year of the company.
    /// </summary>
    public class FinancialYear
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime EndDate { get; set; }
        public FinancialYearStatus Status { get; set; }
        /// <summary>
        /// The number of months at the start of the year that are closed.
        /// </summary>
        public int ClosedPeriod { get; set; }
    }
}
