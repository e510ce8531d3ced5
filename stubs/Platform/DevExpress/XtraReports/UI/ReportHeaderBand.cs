// Stand-in for the report header band, printed once at the start (DevExpress.XtraReports.UI.ReportHeaderBand).
namespace DevExpress.XtraReports.UI
{
    public class ReportHeaderBand : Band
    {
        internal override int Order => 1;
    }
}
