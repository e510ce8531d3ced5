// Stand-in for the FK tax-register (EDP) entries repository, over the in-memory entries and exchange-rate differences.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class EDPEntriesRepository : IEDPEntriesRepository
    {
        private readonly InMemoryDatabase db;

        public EDPEntriesRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<EDPEntry> ReadEDPEntriesForCategoryInPeriod(EDPCategory category, DateTime start, DateTime end)
        {
            return db.EDPEntries.Where(e => e.Category == category && e.Date >= start.Date && e.Date <= end.Date).ToList();
        }

        public List<ExchangeRateDifferenceEntryDTO> ReadEdpEntriesForExchangeRateDifferences(string periodFrom, string periodTo, bool includeBuffer)
        {
            return db.ExchangeRateDifferences
                .Where(r => string.CompareOrdinal(r.Period, periodFrom) >= 0 && string.CompareOrdinal(r.Period, periodTo) <= 0 && (includeBuffer || !r.InBuffer))
                .OrderBy(r => r.Period, StringComparer.Ordinal).ThenBy(r => r.DocumentDate).ThenBy(r => r.EvidenceNumber, StringComparer.Ordinal)
                .Select((r, i) => new ExchangeRateDifferenceEntryDTO
                {
                    OrdinalNumber = i + 1,
                    Period = r.Period,
                    DocumentDate = r.DocumentDate,
                    OperationDate = r.OperationDate,
                    EvidenceNumber = r.EvidenceNumber,
                    Description = r.Description,
                    TransactionAccount = r.TransactionAccount,
                    ExchangeRateDifferenceAmount = r.ExchangeRateDifferenceAmount,
                    TaxExchangeRateDifferenceAmount = r.TaxExchangeRateDifferenceAmount,
                    TaxExceptionCredit = r.TaxExceptionCredit,
                    TaxExceptionDebit = r.TaxExceptionDebit
                })
                .ToList();
        }
    }
}
