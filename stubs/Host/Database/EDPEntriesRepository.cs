// Stand-in for the FK tax-register (EDP) entries repository, over the in-memory entries.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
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
    }
}
