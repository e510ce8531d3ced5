// Stand-in for the report engine's table cell (DevExpress.XtraReports.UI.XRTableCell).
namespace DevExpress.XtraReports.UI
{
    public class XRTableCell : XRLabel
    {
    }
}
