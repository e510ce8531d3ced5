// Stand-in for the platform's dictionaries repository, over the in-memory dictionaries.
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories;

namespace FK.Host.Database
{
    public class DictionaryRepository : IDictionaryRepository
    {
        private readonly InMemoryDatabase db;

        public DictionaryRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public Identifier GetDictionaryIdByShortcut(string shortcut)
        {
            var dictionary = db.Dictionaries.FirstOrDefault(d => d.Shortcut == shortcut);
            return dictionary == null ? null : new Identifier(dictionary.Id, dictionary.Guid);
        }

        public DictionaryDTO GetDictionaryById(Identifier id)
        {
            return db.Dictionaries.FirstOrDefault(d => d.Id == id.Id);
        }
    }
}
