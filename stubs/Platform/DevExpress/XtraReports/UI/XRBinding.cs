// Stand-in for the report engine's data binding of a control property (DevExpress.XtraReports.UI.XRBinding).
namespace DevExpress.XtraReports.UI
{
    public class XRBinding
    {
        public XRBinding(string propertyName, object dataSource, string dataMember)
        {
            PropertyName = propertyName;
            DataMember = dataMember;
        }

        public string PropertyName { get; }
        public string DataMember { get; }
        public string FormatString { get; set; }
    }
}
