// Stand-in for the report footer band, printed once at the end (DevExpress.XtraReports.UI.ReportFooterBand).
namespace DevExpress.XtraReports.UI
{
    public class ReportFooterBand : Band
    {
        internal override int Order => 4;
    }
}
