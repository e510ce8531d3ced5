// Stand-in for the bottom page margin band, printed on every page (DevExpress.XtraReports.UI.BottomMarginBand).
namespace DevExpress.XtraReports.UI
{
    public class BottomMarginBand : Band
    {
        internal override int Order => 5;
    }
}
