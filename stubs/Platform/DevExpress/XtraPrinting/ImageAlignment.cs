// Stand-in for the report engine's image alignment (DevExpress.XtraPrinting.ImageAlignment).
namespace DevExpress.XtraPrinting
{
    public enum ImageAlignment
    {
        BottomLeft
    }
}
