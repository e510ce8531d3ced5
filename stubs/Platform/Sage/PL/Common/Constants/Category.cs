// Stand-in for the platform's operation category names.
namespace Sage.PL.Common.Constants
{
    public static class Category
    {
        public const string BuildIn = "BuildIn";
    }
}
