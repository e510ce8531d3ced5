// Stand-in for the metadata module's XPath helpers.
using System.Collections.Generic;
using System.Linq;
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
    }
}
