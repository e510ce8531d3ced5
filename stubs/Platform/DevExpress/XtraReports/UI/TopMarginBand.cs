// Stand-in for the top page margin band, printed on every page (DevExpress.XtraReports.UI.TopMarginBand).
namespace DevExpress.XtraReports.UI
{
    public class TopMarginBand : Band
    {
        internal override int Order => 0;
    }
}
