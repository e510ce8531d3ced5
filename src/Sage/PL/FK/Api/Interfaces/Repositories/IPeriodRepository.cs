/*
 * Reads financial years (the current one, the one holding a date, or one by id), the period
 * strings used by a year's documents, a year's period borders as a pair, and the year's period
 * dates.
 */
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IPeriodRepository
    {
        FinancialYear ReadCurrentFinancialYear();
        IEnumerable<string> ReadAllPeriodsForDocuments(short yearId);
        FinancialYear ReadFinancialYearByDate(DateTime date);
        (DateTime, DateTime) ReadPeriodsBordersForYear(int yearId);
        FinancialYear ReadFinancialYear(int yearId);
        /// <summary>
        /// The dates of the year's periods, in order.
        /// </summary>
        List<DateTime> ReadFinancialPeriods(int yearId);
    }
}
