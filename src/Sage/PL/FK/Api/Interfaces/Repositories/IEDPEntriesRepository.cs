using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IEDPEntriesRepository
    {
        IEnumerable<EDPEntry> ReadEDPEntriesForCategoryInPeriod(EDPCategory category, DateTime start, DateTime end);

        /// <summary>
        /// The exchange-rate difference entries of the periods from-to, numbered in order; buffer
        /// entries only with includeBuffer.
        /// </summary>
        List<ExchangeRateDifferenceEntryDTO> ReadEdpEntriesForExchangeRateDifferences(string periodFrom, string periodTo, bool includeBuffer);
    }
}
