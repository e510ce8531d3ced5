// Stand-in for the report engine's text label (DevExpress.XtraReports.UI.XRLabel).
namespace DevExpress.XtraReports.UI
{
    public class XRLabel : XRControl
    {
        public bool Multiline { get; set; }
        public XRSummary Summary { get; set; }
    }
}
