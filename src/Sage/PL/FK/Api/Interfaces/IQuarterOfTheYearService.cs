/*
 * For a date, returns the begin date of its quarter or the quarter's date range as a pair.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces
{
    public interface IQuarterOfTheYearService
    {
        DateTime GetQuarterBeginDate(DateTime date);
        (DateTime, DateTime) GetQuarterDateRange(DateTime period);
    }
}
