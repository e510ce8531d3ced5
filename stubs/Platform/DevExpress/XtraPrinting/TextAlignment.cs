// Stand-in for the report engine's text alignment (DevExpress.XtraPrinting.TextAlignment).
namespace DevExpress.XtraPrinting
{
    public enum TextAlignment
    {
        MiddleLeft,
        MiddleCenter,
        MiddleRight
    }
}
