// Stand-in for the report engine's band base (DevExpress.XtraReports.UI.Band); Order is the print order of its kind.
using System.Collections.Generic;

namespace DevExpress.XtraReports.UI
{
    public abstract class Band
    {
        public float HeightF { get; set; }
        public List<XRControl> Controls { get; } = new List<XRControl>();
        internal abstract int Order { get; }
    }
}
