// Stand-in for the report engine's summary functions (DevExpress.XtraReports.UI.SummaryFunc).
namespace DevExpress.XtraReports.UI
{
    public enum SummaryFunc
    {
        Sum
    }
}
