// Stand-in for the report engine's table (DevExpress.XtraReports.UI.XRTable); the cells keep the sizes they are given.
using System.Collections.Generic;

namespace DevExpress.XtraReports.UI
{
    public class XRTable : XRControl
    {
        public List<XRTableRow> Rows { get; } = new List<XRTableRow>();

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public void AdjustSize()
        {
        }
    }
}
