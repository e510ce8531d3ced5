using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IEDPEntriesRepository
    {
        IEnumerable<EDPEntry> ReadEDPEntriesForCategoryInPeriod(EDPCategory category, DateTime start, DateTime end);
    }
}
