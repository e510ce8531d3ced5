// Stand-in for the metadata API's XML path helpers.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Sage.PL.Common.Metadata.API.Extensions
{
    public static class XPathExtensions
    {
        public const string Root = "/Root";

        public static string JoinWithRoot(string path)
        {
            return Root + "/" + path;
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
