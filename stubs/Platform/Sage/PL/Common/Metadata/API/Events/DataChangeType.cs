// Stand-in for the metadata module's kinds of data change.
namespace Sage.PL.Common.Metadata.API.Events
{
    public enum DataChangeType
    {
        Added,
        Updated,
        Deleted,
        ItemModified
    }
}
