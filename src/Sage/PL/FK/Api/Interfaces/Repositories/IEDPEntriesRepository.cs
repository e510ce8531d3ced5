using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IEDPEntriesRepository
    {
        IEnumerable<EDPEntry> ReadEDPEntriesForCategoryInPeriod(EDPCategory category, DateTime start, DateTime end);
    }
}
