using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// The definition of a document type in one year.
    /// </summary>
    public class DocumentDefinitionDTO
    {
        public short YearId { get; set; }
        public string DocumentShortcut { get; set; }
        public string Name { get; set; }
        public DocumentPattern DocumentPattern { get; set; }
        public int ActiveMarker { get; set; }
        public int AllowZeroMarker { get; set; }
        public int Flags { get; set; }
    }
}
