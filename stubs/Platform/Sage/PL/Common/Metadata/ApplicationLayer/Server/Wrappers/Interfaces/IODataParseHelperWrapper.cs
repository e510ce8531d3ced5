// Stand-in for the metadata server's OData filter parser.
namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Wrappers.Interfaces
{
    public interface IODataParseHelperWrapper
    {
        bool TryParseSimpleComparisonExpression(string expression, out DataExpression dataExpression, string comparisonOperator);
    }

    /// <summary>
    /// A comparison's field and value, the value without its quotes.
    /// </summary>
    public class DataExpression
    {
        public DataField Field { get; set; }
        public string Value { get; set; }
    }

    public class DataField
    {
        public string Value { get; set; }
    }
}
