// Stand-in for the platform's dictionaries repository.
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;

namespace Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories
{
    public interface IDictionaryRepository
    {
        Identifier GetDictionaryIdByShortcut(string shortcut);
        DictionaryDTO GetDictionaryById(Identifier id);
    }
}
