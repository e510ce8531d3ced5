// Stand-in for the metadata module's read filters (OData expressions in Value).
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class Filter
    {
        public string Value { get; set; }
    }

    public class RelatedDataFilter : Filter
    {
        public string DataType { get; set; }
    }
}
