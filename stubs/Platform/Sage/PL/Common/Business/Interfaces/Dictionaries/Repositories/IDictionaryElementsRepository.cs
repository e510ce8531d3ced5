// Stand-in for the platform's dictionary elements repository.
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;

namespace Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories
{
    public interface IDictionaryElementsRepository
    {
        IEnumerable<DictionaryElement> GetElements(int dictionaryId, bool includeInactive);
    }
}
