// Stand-in for the report engine's table row (DevExpress.XtraReports.UI.XRTableRow).
using System.Collections.Generic;

namespace DevExpress.XtraReports.UI
{
    public class XRTableRow : XRControl
    {
        public List<XRTableCell> Cells { get; } = new List<XRTableCell>();
    }
}
