// Stand-in for the report engine's page number control (DevExpress.XtraReports.UI.XRPageInfo).
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class XRPageInfo : XRLabel
    {
        public PageInfo PageInfo { get; set; }
        public string TextFormatString { get; set; }
    }
}
