// Stand-in for the metadata module's data-change notice and its handler.
namespace Sage.PL.Common.Metadata.API.Events
{
    public delegate void DataNotificationHandler(DataNotificationEventArgs e);

    public class DataNotificationEventArgs
    {
        public string DataName { get; set; }
        public DataChangeType ChangeType { get; set; }
        public string RelatedDataName { get; set; }
        public object RelatedData { get; set; }
    }
}
