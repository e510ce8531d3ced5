// The declarations tables of the in-memory database.
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<EDPEntry> EDPEntries { get; } = new List<EDPEntry>();
    }
}
