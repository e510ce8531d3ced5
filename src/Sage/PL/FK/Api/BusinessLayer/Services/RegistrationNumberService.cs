using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    /// <summary>
    /// The registration number of a document put into the buffer (a copy or an imported invoice): the
    /// period number of the numbering type of its year and shortcut, and the next number of that period.
    /// </summary>
    public class RegistrationNumberService
    {
        private readonly IDocumentRepository _documentRepository;
        private readonly IPeriodRepository _periodRepository;
        private readonly IFilterParametersOrTaxRateAndThresholdDataRepository _filterParametersOrTaxRateAndThresholdDataRepository;

        private const int _registrationNumberKind = 1;
        //Ustalenie podstaw do wyliczeń okresów dla typu numeracji ewidencji VAT
        //dla numeracji miesięcznej
        private const short _monthlyNumberingBase = 10;
        //dla numeracji kwartalnej
        private const short _quarterlyNumberingBase = 41;
        //dla numeracji rocznej
        private const short _yearlyNumberingBase = 0;
        private const short _monthsPerQuarter = 3;
        private const short _quartererPerYear = 4;

        public RegistrationNumberService(
          IDocumentRepository documentRepository,
          IPeriodRepository periodRepository,
          IFilterParametersOrTaxRateAndThresholdDataRepository filterParametersOrTaxRateAndThresholdDataRepository)
        {
            _documentRepository = documentRepository;
            _periodRepository = periodRepository;
            _filterParametersOrTaxRateAndThresholdDataRepository = filterParametersOrTaxRateAndThresholdDataRepository;
        }

        public int GetMaxRegistrationNumber(byte source, short yearId, string shortcut, short? period)
        {
            if (source != (byte)DocumentSource.SchemaBook)
            {
                // Next free number in the target year and period; a null period throws here for
                // non-pattern documents.
                return _documentRepository.GetMaxRegistrationNumber(yearId, shortcut, period.Value, _registrationNumberKind) + 1;
            }
            // Patterns are not numbered.
            return 0;
        }

        public void SetPeriodNumberingTemplateType(DocumentDTO document)
        {
            var numberingTemplateType = _filterParametersOrTaxRateAndThresholdDataRepository.ReadNumberingTemplateType(document.YearId, document.Shortcut);
            var fiscalYearBeginDate = _periodRepository.ReadFinancialYear(document.YearId).BeginDate;
            DateTime periodDate = document.PeriodDate.Value;
            var periodNumber =
                numberingTemplateType switch
                {
                    NumberingTemplateType.Monthly => GetMonthlyPeriodNumber(periodDate, fiscalYearBeginDate),
                    NumberingTemplateType.Quarterly => GetQuarterlyPeriodNumber(periodDate, fiscalYearBeginDate),
                    NumberingTemplateType.AnnualCalendar => GetAnnualCalendarPeriodNumber(periodDate, fiscalYearBeginDate),
                    _ => 0,
                };
            document.PeriodNumberingTemplateType = (short)periodNumber;
        }

        private int GetMonthlyPeriodNumber(DateTime periodDate, DateTime yearBeginDate)
        {
            return GetFiscalPeriodNumber(periodDate, yearBeginDate) + _monthlyNumberingBase;
        }

        private int GetQuarterlyPeriodNumber(DateTime periodDate, DateTime yearBeginDate)
        {
            // Quarters counted from the fiscal year start plus base 41, e.g. begin January 2024,
            // period May 2024: 0 + 1 - 0 + 41 = 42.
            return (_quartererPerYear * (periodDate.Year - yearBeginDate.Year))
                + ((periodDate.Month - 1) / _monthsPerQuarter)
                - ((yearBeginDate.Month - 1) / _monthsPerQuarter)
                + _quarterlyNumberingBase;
        }

        private int GetAnnualCalendarPeriodNumber(DateTime periodDate, DateTime yearBeginDate)
        {
            return periodDate.Year - yearBeginDate.Year + _yearlyNumberingBase;
        }

        private int GetFiscalPeriodNumber(DateTime periodDate, DateTime yearBeginDate)
        {
            // Month offset from the year start, one-based; years are counted, so a fiscal year that
            // does not start in January goes on numbering into the next calendar year.
            return (periodDate.Year - yearBeginDate.Year) * 12 + periodDate.Month - yearBeginDate.Month + 1;
        }
    }
}
