// Stand-in for the metadata module's XPath helpers.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Extensions
{
    public static class XPathExtensions
    {
        public const string Root = "/";

        public static string JoinWithRoot(this string name)
        {
            return Root + name;
        }

        public static DataOperation GetOperationByName(this IList<DataOperation> operations, string name)
        {
            return operations?.FirstOrDefault(o => o.Name == name);
        }

        /// <summary>
        /// Follows the path downwards: each step is the first descendant whose attribute holds that
        /// step's value. Null when a step is not found.
        /// </summary>
        public static XElement GetElementByPartialAttributePath(this XElement element, List<string> path, string attributeName)
        {
            foreach (var step in path)
            {
                element = element?.Descendants().FirstOrDefault(e => (string)e.Attribute(attributeName) == step);
            }
            return element;
        }
    }
}
