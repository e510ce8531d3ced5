// Stand-in for the report engine's summary of a bound field (DevExpress.XtraReports.UI.XRSummary).
namespace DevExpress.XtraReports.UI
{
    public class XRSummary
    {
        public SummaryRunning Running { get; set; }
        public SummaryFunc Func { get; set; }
        public string FormatString { get; set; }
    }
}
