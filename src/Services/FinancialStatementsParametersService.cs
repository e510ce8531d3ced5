/*
 * Supplies the accounting arrangements usable in financial statements, limited to the financial
 * year that the date provider reports as current.
 */
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class FinancialStatementsParametersService : IFinancialStatementsParametersService
    {
        private readonly IGenericRepository<AccountingArrangementDTO> _accountingArrangementRepository;
        private readonly IDateProvider _dateProvider;

        public FinancialStatementsParametersService(IGenericRepository<AccountingArrangementDTO> accountingArrangementRepository, IDateProvider dateProvider)
        {
            _accountingArrangementRepository = accountingArrangementRepository;
            _dateProvider = dateProvider;
        }

        /// <summary>
        /// Get Accounting arrangements for financial statements
        /// </summary>
        /// <returns>AccountingArrangementDTO list</returns>
        public List<AccountingArrangementDTO> GetArrangementsForFinancialStatements()
        {
            // The year id is read on each call, so a change of current year applies to the next
            // request without rebuilding the service.
            var currentFinancialYear = _dateProvider.GetCurrentYearId();
            // Filters the generic repository on YearId equal to that id and copies what it returns
            // into a new list for the caller.
            return _accountingArrangementRepository.Read(u => u.YearId == currentFinancialYear, null).ToList();
        }
    }
}
