// Stand-in for the metadata module's data-path helpers.
namespace Sage.PL.Common.Metadata.API.Extensions
{
    public static class XPathExtensions
    {
        public const string Root = "/";

        public static string JoinWithRoot(this string dataName)
        {
            return Root + dataName;
        }
    }
}
