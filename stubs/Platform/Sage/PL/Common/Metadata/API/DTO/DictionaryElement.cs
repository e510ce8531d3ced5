// Stand-in for the metadata module's dictionary element.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class DictionaryElement
    {
        public int Id { get; set; }
        public string Shortcut { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
    }
}
