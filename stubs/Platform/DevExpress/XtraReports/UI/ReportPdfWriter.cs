// Stand-in for the report engine's PDF export: writes each band's texts and table rows page by page with PDFsharp.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace DevExpress.XtraReports.UI
{
    internal class ReportPdfWriter
    {
        private const double PointsPerUnit = 0.72;

        private class Cell
        {
            public XRControl Control;
            public double X;
            public double Width;
            public Font Font;
        }

        private class Line
        {
            public List<Cell> Cells = new List<Cell>();
            public object Record;
            public double Height => Cells.Max(c => (c.Control.Text ?? "").Split('\n').Length * Size(c.Font) * 1.3);
        }

        private readonly XtraReport report;
        private readonly List<object> records;

        static ReportPdfWriter()
        {
            GlobalFontSettings.FontResolver = new CarlitoFontResolver();
        }

        public ReportPdfWriter(XtraReport report)
        {
            this.report = report;
            records = report.DataSource is IEnumerable items && !(report.DataSource is string)
                ? items.Cast<object>().ToList()
                : null;
        }

        public void Write(Stream stream)
        {
            var bands = report.Bands.OrderBy(b => b.Order).ToList();
            var top = Lines(bands.OfType<TopMarginBand>(), null);
            var pageHeader = Lines(bands.OfType<PageHeaderBand>(), null);
            var bottom = Lines(bands.OfType<BottomMarginBand>(), null);
            var body = new List<Line>();
            foreach (var detail in bands.OfType<DetailBand>())
            {
                foreach (var record in records ?? new List<object> { null })
                {
                    body.AddRange(Lines(new[] { detail }, record));
                }
            }
            body.AddRange(Lines(bands.OfType<ReportFooterBand>(), null));

            // The report header opens the first page; the page header opens every page.
            double width = report.Landscape ? 842 : 595, height = report.Landscape ? 595 : 842;
            double marginTop = report.Margins.Top * PointsPerUnit, marginBottom = report.Margins.Bottom * PointsPerUnit;
            double bodyHeight = height - marginTop - marginBottom - top.Concat(bottom).Sum(l => l.Height);
            var pages = new List<List<Line>> { Lines(bands.OfType<ReportHeaderBand>(), null).Concat(pageHeader).ToList() };
            double used = pages[0].Sum(l => l.Height);
            int onPage = 0;
            foreach (var line in body)
            {
                if (used + line.Height > bodyHeight && onPage > 0)
                {
                    pages.Add(new List<Line>(pageHeader));
                    used = pageHeader.Sum(l => l.Height);
                    onPage = 0;
                }
                pages[pages.Count - 1].Add(line);
                used += line.Height;
                onPage++;
            }

            var document = new PdfDocument();
            for (int i = 0; i < pages.Count; i++)
            {
                var page = document.AddPage();
                page.Width = XUnit.FromPoint(width);
                page.Height = XUnit.FromPoint(height);
                using (var gfx = XGraphics.FromPdfPage(page))
                {
                    double y = marginTop;
                    foreach (var line in top.Concat(pages[i]))
                    {
                        y = Draw(gfx, line, y, i + 1, pages.Count);
                    }
                    y = height - marginBottom - bottom.Sum(l => l.Height);
                    foreach (var line in bottom)
                    {
                        y = Draw(gfx, line, y, i + 1, pages.Count);
                    }
                }
            }
            document.Save(stream, false);
        }

        /// <summary>
        /// Labels at one height share a line; each table row is a line of its cells side by side.
        /// </summary>
        private static List<Line> Lines(IEnumerable<Band> bands, object record)
        {
            var lines = new List<Line>();
            foreach (var band in bands)
            {
                foreach (var group in band.Controls.Where(c => !(c is XRPictureBox)).GroupBy(c => c.LocationF.Y).OrderBy(g => g.Key))
                {
                    var line = new Line { Record = record };
                    foreach (var control in group.OrderBy(c => c.LocationF.X))
                    {
                        if (control is XRTable table)
                        {
                            foreach (var row in table.Rows)
                            {
                                var rowLine = new Line { Record = record };
                                double x = table.LocationF.X;
                                foreach (var cell in row.Cells)
                                {
                                    rowLine.Cells.Add(new Cell { Control = cell, X = x, Width = cell.WidthF, Font = cell.Font ?? row.Font ?? table.Font });
                                    x += cell.WidthF;
                                }
                                if (rowLine.Cells.Count > 0)
                                {
                                    lines.Add(rowLine);
                                }
                            }
                            continue;
                        }
                        line.Cells.Add(new Cell { Control = control, X = control.LocationF.X, Width = control.WidthF, Font = control.Font });
                    }
                    if (line.Cells.Count > 0)
                    {
                        lines.Add(line);
                    }
                }
            }
            return lines;
        }

        private double Draw(XGraphics gfx, Line line, double y, int page, int pages)
        {
            foreach (var cell in line.Cells)
            {
                var font = new XFont(cell.Font?.FontFamily.Name ?? "Calibri", Size(cell.Font), cell.Font?.Bold == true ? XFontStyleEx.Bold : XFontStyleEx.Regular);
                var format = cell.Control.TextAlignment == XtraPrinting.TextAlignment.MiddleRight ? XStringFormats.TopRight
                    : cell.Control.TextAlignment == XtraPrinting.TextAlignment.MiddleCenter ? XStringFormats.TopCenter : XStringFormats.TopLeft;
                var parts = TextOf(cell.Control, line.Record, page, pages).Split('\n');
                for (int i = 0; i < parts.Length; i++)
                {
                    var rect = new XRect(10 + cell.X * PointsPerUnit, y + i * Size(cell.Font) * 1.3, cell.Width * PointsPerUnit, Size(cell.Font) * 1.3);
                    gfx.DrawString(parts[i], font, XBrushes.Black, rect, format);
                }
            }
            return y + line.Height;
        }

        private string TextOf(XRControl control, object record, int page, int pages)
        {
            if (control is XRPageInfo pageInfo)
            {
                return string.Format(pageInfo.TextFormatString ?? "{0}", page, pages);
            }
            var binding = control.DataBindings.FirstOrDefault(b => b.PropertyName == "Text");
            if (binding == null)
            {
                return control.Text ?? "";
            }
            if (control is XRLabel label && label.Summary != null && label.Summary.Running != SummaryRunning.None)
            {
                var sum = (records ?? new List<object>()).Sum(r => Convert.ToDecimal(Field(r, binding.DataMember) ?? 0m, CultureInfo.CurrentCulture));
                return Format(label.Summary.FormatString, sum);
            }
            return Format(binding.FormatString, Field(record, binding.DataMember));
        }

        private static object Field(object record, string name)
        {
            return record?.GetType().GetProperty(name)?.GetValue(record);
        }

        private static string Format(string format, object value)
        {
            return string.IsNullOrEmpty(format)
                ? Convert.ToString(value, CultureInfo.CurrentCulture)
                : string.Format(CultureInfo.CurrentCulture, format, value);
        }

        private static double Size(Font font)
        {
            return font?.SizeInPoints ?? 8;
        }

        /// <summary>
        /// Every family resolves to Carlito, the font metric-compatible with Calibri that the machine has.
        /// </summary>
        private class CarlitoFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(bold ? "Carlito-Bold" : "Carlito-Regular");
            }

            public byte[] GetFont(string faceName)
            {
                var file = Directory.EnumerateFiles("/usr/share/fonts", faceName + ".ttf", SearchOption.AllDirectories).FirstOrDefault()
                    ?? throw new FileNotFoundException("Brak czcionki " + faceName + " (pakiet fonts-crosextra-carlito).");
                return File.ReadAllBytes(file);
            }
        }
    }
}
