// Stand-in for the report engine's control base (DevExpress.XtraReports.UI.XRControl).
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    /// <summary>
    /// Plain property bag; WidthF, HeightF and BoundsF only rewrite LocationF and SizeF, with no
    /// layout effect.
    /// </summary>
    public class XRControl
    {
        public string Text { get; set; }
        public PointF LocationF { get; set; }
        public SizeF SizeF { get; set; }
        public float WidthF { get => SizeF.Width; set => SizeF = new SizeF(value, SizeF.Height); }
        public float HeightF { get => SizeF.Height; set => SizeF = new SizeF(SizeF.Width, value); }
        public RectangleF BoundsF
        {
            get => new RectangleF(LocationF, SizeF);
            set
            {
                LocationF = value.Location;
                SizeF = value.Size;
            }
        }
        public Font Font { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public BorderSide Borders { get; set; }
        public Color BorderColor { get; set; }
        public Color BackColor { get; set; }
        public PaddingInfo Padding { get; set; }
        public List<XRBinding> DataBindings { get; } = new List<XRBinding>();
    }
}
