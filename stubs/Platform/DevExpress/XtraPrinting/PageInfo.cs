// Stand-in for the report engine's page information kinds (DevExpress.XtraPrinting.PageInfo).
namespace DevExpress.XtraPrinting
{
    public enum PageInfo
    {
        NumberOfTotal
    }
}
