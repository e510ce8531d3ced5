// Stand-in for the platform's dictionary elements repository, over the in-memory elements.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories;

namespace FK.Host.Database
{
    public class DictionaryElementsRepository : IDictionaryElementsRepository
    {
        private readonly InMemoryDatabase db;

        public DictionaryElementsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<DictionaryElement> GetElements(int dictionaryId, bool includeInactive)
        {
            return db.DictionaryElements.Where(e => e.DictionaryId == dictionaryId)
                .Select(e => new DictionaryElement { DictionaryId = e.DictionaryId, Position = e.Position, Shortcut = e.Shortcut }).ToList();
        }
    }
}
