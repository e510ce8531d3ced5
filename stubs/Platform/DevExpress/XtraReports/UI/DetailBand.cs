// Stand-in for the detail band, printed once per data record (DevExpress.XtraReports.UI.DetailBand).
namespace DevExpress.XtraReports.UI
{
    public class DetailBand : Band
    {
        internal override int Order => 3;
    }
}
