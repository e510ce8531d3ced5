// Stand-in for the FK period repository, over the in-memory financial years.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class PeriodRepository : IPeriodRepository
    {
        private readonly InMemoryDatabase db;

        public PeriodRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public FinancialYear ReadCurrentFinancialYear()
        {
            return db.FinancialYears.FirstOrDefault(y => y.Id == db.CurrentYearId);
        }

        public IEnumerable<string> ReadAllPeriodsForDocuments(short yearId)
        {
            return db.DocumentPeriods.Where(p => p.YearId == yearId).OrderBy(p => p.Number).Select(p => p.Name).ToList();
        }

        public FinancialYear ReadFinancialYearByDate(DateTime date)
        {
            return db.FinancialYears.FirstOrDefault(y => y.BeginDate <= date.Date && date.Date <= y.EndDate);
        }

        /// <summary>
        /// The first day of the year's first period and the last day of its last period.
        /// </summary>
        public (DateTime, DateTime) ReadPeriodsBordersForYear(int yearId)
        {
            var year = db.FinancialYears.First(y => y.Id == yearId);
            return (year.BeginDate, year.EndDate);
        }

        public FinancialYear ReadFinancialYear(int yearId)
        {
            return db.FinancialYears.FirstOrDefault(y => y.Id == yearId);
        }

        /// <summary>
        /// A year's periods are its months: the last day of each month from its begin to its end.
        /// </summary>
        public List<DateTime> ReadFinancialPeriods(int yearId)
        {
            var periods = new List<DateTime>();
            var year = db.FinancialYears.FirstOrDefault(y => y.Id == yearId);
            for (var month = year?.BeginDate ?? DateTime.MaxValue; month <= year?.EndDate; month = month.AddMonths(1))
            {
                periods.Add(new DateTime(month.Year, month.Month, DateTime.DaysInMonth(month.Year, month.Month)));
            }
            return periods;
        }
    }
}
