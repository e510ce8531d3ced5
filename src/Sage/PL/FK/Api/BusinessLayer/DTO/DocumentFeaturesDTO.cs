namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A feature of a document.
    /// </summary>
    public class DocumentFeaturesDTO
    {
        public short YearId { get; set; }
        public int Parent { get; set; }
    }
}
