// Stand-in for the platform's dictionary element.
namespace Sage.PL.Common.Business.Interfaces.Dictionaries.DTO
{
    public class DictionaryElement
    {
        public int DictionaryId { get; set; }
        public int Position { get; set; }
        public string Shortcut { get; set; }
    }
}
