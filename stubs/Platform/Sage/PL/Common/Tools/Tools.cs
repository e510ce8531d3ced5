// Stand-in for the platform's tools library; the files only import its namespace, so it holds one
// empty marker class to exist.
namespace Sage.PL.Common.Tools
{
    public static class ToolsLibrary
    {
    }
}
