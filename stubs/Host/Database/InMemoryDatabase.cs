// The in-memory database of the host stand-in: its public lists are the tables. Each area keeps its
// tables in a part of its own (InMemoryDatabase.<Area>.cs).
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<FinancialYear> FinancialYears { get; } = new List<FinancialYear>();

        /// <summary>
        /// The financial year the user works in.
        /// </summary>
        public int CurrentYearId { get; set; }
    }
}
