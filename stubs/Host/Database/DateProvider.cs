// Stand-in for the host's date provider: the current financial year of the in-memory database.
using System.Linq;
using Sage.PL.FK.Api.Interfaces;

namespace FK.Host.Database
{
    public class DateProvider : IDateProvider
    {
        private readonly InMemoryDatabase db;

        public DateProvider(InMemoryDatabase db)
        {
            this.db = db;
        }

        public short GetCurrentYearId()
        {
            return (short)db.CurrentYearId;
        }

        public string GetCurrentYear()
        {
            return db.FinancialYears.FirstOrDefault(y => y.Id == db.CurrentYearId)?.Name;
        }
    }
}
