// Stand-in for the platform's statutory interest rate row: the yearly rate in force from a date.
using System;

namespace Sage.PL.Common.Business.Interfaces.Metadata.DTO
{
    public class StatutoryInterestRateDTO
    {
        public ChargingInterestSubject Subject { get; set; }
        public DateTime Date { get; set; }
        public decimal Yearly { get; set; }
    }
}
