// Stand-in for the report engine's report (DevExpress.XtraReports.UI.XtraReport): bands, a data source and the PDF export.
using System.Collections.Generic;
using System.Drawing.Printing;
using System.IO;

namespace DevExpress.XtraReports.UI
{
    public class XtraReport
    {
        public bool Landscape { get; set; }
        public PaperKind PaperKind { get; set; }
        public Margins Margins { get; set; } = new Margins(100, 100, 100, 100);
        public List<Band> Bands { get; } = new List<Band>();
        public object DataSource { get; set; }

        /// <summary>
        /// Writes the report to the stream as PDF: the bands in print order, one line per label row
        /// and per table row, detail rows bound from the data source, no layout beyond that.
        /// </summary>
        public void ExportToPdf(Stream stream)
        {
            new ReportPdfWriter(this).Write(stream);
        }
    }
}
