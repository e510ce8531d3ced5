// Stand-in for the page header band, printed on every page (DevExpress.XtraReports.UI.PageHeaderBand).
namespace DevExpress.XtraReports.UI
{
    public class PageHeaderBand : Band
    {
        internal override int Order => 2;
    }
}
