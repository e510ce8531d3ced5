// Stand-in for the report engine's summary ranges (DevExpress.XtraReports.UI.SummaryRunning).
namespace DevExpress.XtraReports.UI
{
    public enum SummaryRunning
    {
        None,
        Report
    }
}
