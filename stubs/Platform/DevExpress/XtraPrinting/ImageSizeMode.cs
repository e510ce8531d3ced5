// Stand-in for the report engine's image sizing (DevExpress.XtraPrinting.ImageSizeMode).
namespace DevExpress.XtraPrinting
{
    public enum ImageSizeMode
    {
        ZoomImage
    }
}
