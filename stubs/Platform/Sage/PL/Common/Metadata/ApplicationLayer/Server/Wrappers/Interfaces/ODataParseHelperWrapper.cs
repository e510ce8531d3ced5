// Stand-in for the metadata server's OData filter parser: reads one simple comparison "Field op 'value'".
using System.Text.RegularExpressions;

namespace Sage.PL.Common.Metadata.ApplicationLayer.Server.Wrappers.Interfaces
{
    public class ODataParseHelperWrapper : IODataParseHelperWrapper
    {
        private static readonly Regex Comparison = new Regex(@"^\s*(\w+)\s+(\w+)\s+('(?:[^']|'')*'|[^\s']+)\s*$");

        public bool TryParseSimpleComparisonExpression(string expression, out DataExpression dataExpression, string comparisonOperator)
        {
            dataExpression = null;
            var match = Comparison.Match(expression ?? string.Empty);
            if (!match.Success || match.Groups[2].Value != comparisonOperator)
                return false;
            var value = match.Groups[3].Value;
            if (value.StartsWith("'"))
                value = value.Substring(1, value.Length - 2).Replace("''", "'");
            dataExpression = new DataExpression { Field = new DataField { Value = match.Groups[1].Value }, Value = value };
            return true;
        }
    }
}
