/*
 * Reads the current financial year from the period repository and returns its begin and end dates
 * as a JPK financial year object.
 */
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class JpkFinancialYearProvider : IJpkFinancialYearProvider
    {
        private readonly IPeriodRepository _periodRepository;

        public JpkFinancialYearProvider(IPeriodRepository periodRepository)
        {
            _periodRepository = periodRepository;
        }

        public JpkFinancialYear GetCurrentFinancialYear()
        {
            var dto = _periodRepository.ReadCurrentFinancialYear();
            // Only the two dates are copied; a null result from the repository throws
            // NullReferenceException here.
            return new JpkFinancialYear { BeginDate = dto.BeginDate, EndDate = dto.EndDate };
        }
    }
}
