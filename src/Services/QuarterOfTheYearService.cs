/*
 * Maps a date to its calendar quarter, either as the quarter's first day or as its first and last
 * day. Quarters start in January, April, July and October. Both methods hold no state, keep only
 * the input's year and month, and return values at midnight.
 */
using Sage.PL.FK.Api.Interfaces;
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class QuarterOfTheYearService : IQuarterOfTheYearService
    {
        /// <summary>
        /// Tests months from the top down, so the first test that passes picks the quarter. For
        /// month 8, the test for 10 fails and the test for 7 passes, giving July 1 of the same
        /// year. The time of day is dropped.
        /// </summary>
        public DateTime GetQuarterBeginDate(DateTime date)
        {
            var quarterBeginDate = DateTime.Now;

            if(date.Month >= 10)
                quarterBeginDate = new DateTime(date.Year, 10, 1);
            else if (date.Month >= 7)
                quarterBeginDate = new DateTime(date.Year, 7, 1);
            else if (date.Month >= 4)
                quarterBeginDate = new DateTime(date.Year, 4, 1);
            else
                quarterBeginDate = new DateTime(date.Year, 1, 1);

            return quarterBeginDate;
        }

        /// <summary>
        /// Returns the quarter's first and last day, both at midnight; a date in May gives April 1
        /// and June 30 of its year. Because the end value is midnight, a range check against
        /// timestamps later on the last day has to allow for that.
        /// </summary>
        public (DateTime , DateTime) GetQuarterDateRange(DateTime period)
        {
            int month = period.Month;

            // The zero defaults are always replaced, because DateTime.Month is always between 1
            // and 12.
            int firstRangeMonth = 0;
            int lastRangeMonth = 0;

            if (month >= 1 && month <= 3)
            {
                firstRangeMonth = 1;
                lastRangeMonth = 3;
            }
            else if (month >= 4 && month <= 6)
            {
                firstRangeMonth = 4;
                lastRangeMonth = 6;
            }
            else if (month >= 7 && month <= 9)
            {
                firstRangeMonth = 7;
                lastRangeMonth = 9;
            }
            else if (month >= 10 && month <= 12)
            {
                firstRangeMonth = 10;
                lastRangeMonth = 12;
            }

            DateTime firstDayOfFirstMonth = new DateTime(period.Year, firstRangeMonth, 1);
            // Quarter-end months are 3, 6, 9 and 12, so DaysInMonth returns 31, 30, 30 or 31, and
            // the last day never depends on leap years.
            int numberOfDays = DateTime.DaysInMonth(period.Year, lastRangeMonth);
            DateTime lastDayOfLastMonth = new DateTime(period.Year, lastRangeMonth, numberOfDays);

            return (firstDayOfFirstMonth, lastDayOfLastMonth);
        }
    }
}
