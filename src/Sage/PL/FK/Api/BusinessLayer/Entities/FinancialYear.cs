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
        /// <summary>
        /// 1: journal entries are numbered per year ("yyyy"), otherwise per month ("MM-YY").
        /// </summary>
        public byte AccountingJournalNumbering { get; set; }
        /// <summary>
        /// The number (from 1) of the period that holds the opening balance; 0 when none.
        /// </summary>
        public int OpeningBalancePeriod { get; set; }
    }
}
