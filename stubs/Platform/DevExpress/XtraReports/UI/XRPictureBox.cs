// Stand-in for the report engine's picture box (DevExpress.XtraReports.UI.XRPictureBox); the PDF export leaves pictures out.
using System.Drawing;
using DevExpress.XtraPrinting;

namespace DevExpress.XtraReports.UI
{
    public class XRPictureBox : XRControl
    {
        public Image Image { get; set; }
        public ImageSizeMode Sizing { get; set; }
        public bool UseImageResolution { get; set; }
        public ImageAlignment ImageAlignment { get; set; }
    }
}
