/*
 * Builds a landscape A4 PDF listing exchange-rate difference entries for a period range and writes
 * it into a caller-supplied stream. The public export method assembles an XtraReport in a fixed
 * sequence. First come margin bands from the shared layout, then a report header with the title,
 * period and buffer flag, then a page header of column captions; only then are the entries read
 * from the repository. If there are rows, the list becomes the report's data source, a detail band
 * binds one table row per entry, and a report footer totals two tax columns. If there are none, a
 * single message band replaces both. Column widths are hard-coded in the header, detail and footer
 * and must stay aligned.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using System.Drawing;
using System.Linq;
using DTO = Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class EDPEntriesExportService : IEDPEntriesExportService
    {
        /// <summary>
        /// Supplies the rows; queried once per export with the same arguments that the title
        /// prints.
        /// </summary>
        private readonly IEDPEntriesRepository _eDPEntriesRepository;
        private readonly IDateProvider _dateProvider;
        /// <summary>
        /// Shared source of positions, fonts, paddings, row height and page width, so every band
        /// here lines up to the same left edge and width.
        /// </summary>
        private readonly IPdfReportLayout _pdfReportLayout;

        public EDPEntriesExportService(
            IEDPEntriesRepository eDPEntriesRepository,
            IDateProvider dateProvider,
            IPdfReportLayout pdfReportLayout)
        {
            _eDPEntriesRepository = eDPEntriesRepository;
            _dateProvider = dateProvider;
            _pdfReportLayout = pdfReportLayout;
        }

        /// <summary>
        /// Builds the whole report first, then renders it in one ExportToPdf call into the given
        /// stream; the stream is neither rewound nor closed here, so its position and lifetime stay
        /// with the caller.
        /// </summary>
        public void ExportExchangeRateDifferencesToPdf(string periodFrom, string periodTo, bool includeBuffer, System.IO.Stream stream)
        {
            var report = GetExchangeRateDifferencesReport(periodFrom, periodTo, includeBuffer);
            report.ExportToPdf(stream);
        }

        private XtraReport GetExchangeRateDifferencesReport(string periodFrom, string periodTo, bool includeBuffer)
        {
            XtraReport report = CreateReportBase();

            // Title and column header are added whether or not data exists, so an empty result
            // still shows what was requested.
            GetTitle(report, periodFrom, periodTo, includeBuffer);
            GetHeader(report);


            var data = _eDPEntriesRepository.ReadEdpEntriesForExchangeRateDifferences(periodFrom, periodTo, includeBuffer);
            // Null and an empty sequence are treated alike: both yield the no-data message instead
            // of detail and footer bands, so an empty report carries no SUMA row.
            if (data != null && data.Any())
            {
                // DataSource must be set for the field-name bindings in GetDetails and GetSummary
                // to resolve; each element of data becomes one printed detail row.
                report.DataSource = data;
                GetDetails(report);
                GetSummary(report);
            }
            else
            {
                GetNoDataMessage(report);
            }

            return report;
        }

        private XtraReport CreateReportBase()
        {
            var report = new XtraReport
            {
                Landscape = true,
                PaperKind = System.Drawing.Printing.PaperKind.A4,
                Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10)
            };

            // The top margin band is built from the current year id read from the date provider at
            // export time; the bottom band takes no arguments.
            report.Bands.AddRange(new Band[]
            {
                _pdfReportLayout.GetTopMarginBandLandscape((int)_dateProvider.GetCurrentYearId()),
                _pdfReportLayout.GetBottomMarginBandLandscape()
            });

            return report;
        }

        /// <summary>
        /// Adds a detail band holding only a label; with no DataSource set on the report, this band
        /// prints once, so the message appears a single time beneath the column header.
        /// </summary>
        private void GetNoDataMessage(XtraReport report)
        {
            var detail = new DetailBand { HeightF = 30 };

            var lblNoData = new XRLabel
            {
                LocationF = _pdfReportLayout.TableLocationF,
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 25),
                Text = "We wskazanym okresie brak danych do raportu.",
                Font = _pdfReportLayout.FontBold,
                TextAlignment = TextAlignment.MiddleLeft
            };

            detail.Controls.Add(lblNoData);
            report.Bands.Add(detail);
        }

        /// <summary>
        /// Defines one template row; the reporting engine repeats the detail band once per element
        /// of the data source, filling each cell through its binding.
        /// </summary>
        private void GetDetails(XtraReport report)
        {
            var detail = new DetailBand { HeightF = _pdfReportLayout.RowHeightF };

            var table = new XRTable
            {
                LocationF = _pdfReportLayout.TableLocationF,
                Font = _pdfReportLayout.FontRegular,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                BorderColor = System.Drawing.Color.Black,
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 25)
            };

            // Cell order and widths must match GetHeader column by column (35, 50, 70, 70, 85,
            // 200, 75, then four of 80, 905 in total), and the 665 spacer in GetSummary depends on
            // them too; change all three together.
            var row = new XRTableRow { HeightF = _pdfReportLayout.RowHeightF };

            // Field names are bound by string, so each must match a property of the entries the
            // repository returns; a misspelt name is not caught at compile time.
            row.Cells.Add(CreateDetailCell("OrdinalNumber", 35f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter));
            row.Cells.Add(CreateDetailCell("Period", 50f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter));
            // Dates print as day-month-year with dashes; the amount columns below use N2, which
            // shows two decimals with the culture's group separator.
            row.Cells.Add(CreateDetailCell("DocumentDate", 70f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter, "{0:dd-MM-yyyy}"));
            row.Cells.Add(CreateDetailCell("OperationDate", 70f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter, "{0:dd-MM-yyyy}"));
            row.Cells.Add(CreateDetailCell("EvidenceNumber", 85f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter));
            row.Cells.Add(CreateDetailCell("Description", 200f, DevExpress.XtraPrinting.TextAlignment.MiddleLeft));
            row.Cells.Add(CreateDetailCell("TransactionAccount", 75f, DevExpress.XtraPrinting.TextAlignment.MiddleCenter));
            row.Cells.Add(CreateDetailCell("ExchangeRateDifferenceAmount", 80f, DevExpress.XtraPrinting.TextAlignment.MiddleRight, "{0:N2}"));
            row.Cells.Add(CreateDetailCell("TaxExchangeRateDifferenceAmount", 80f, DevExpress.XtraPrinting.TextAlignment.MiddleRight, "{0:N2}"));
            row.Cells.Add(CreateDetailCell("TaxExceptionCredit", 80f, DevExpress.XtraPrinting.TextAlignment.MiddleRight, "{0:N2}"));
            row.Cells.Add(CreateDetailCell("TaxExceptionDebit", 80f, DevExpress.XtraPrinting.TextAlignment.MiddleRight, "{0:N2}"));

            table.Rows.Add(row);
            detail.Controls.Add(table);
            report.Bands.Add(detail);
        }

        private void GetSummary(XtraReport report)
        {
            var footer = new ReportFooterBand { HeightF = 30 };

            var grandTotalTable = new XRTable
            {
                LocationF = _pdfReportLayout.TableLocationF,
                Font = _pdfReportLayout.FontBold,
                Borders = DevExpress.XtraPrinting.BorderSide.None,
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 25)
            };

            var totalRow = new XRTableRow { HeightF = _pdfReportLayout.RowHeightF };
            // 665 equals the first eight detail widths (35+50+70+70+85+200+75+80), so the SUMA
            // label falls under the ninth column and the two totals under the last two; the right
            // border closes the spacer against the label.
            totalRow.Cells.Add(new XRTableCell { WidthF = 665f, Borders = DevExpress.XtraPrinting.BorderSide.Right });
            totalRow.Cells.Add(new XRTableCell
            {
                Text = "SUMA:",
                WidthF = 80f,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Padding = _pdfReportLayout.Padding,
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                BorderColor = System.Drawing.Color.Black
            });
            // Only the two tax exception columns are totalled; the two exchange-rate amount
            // columns get no sum.
            totalRow.Cells.Add(CreateSummaryCell("TaxExceptionCredit", 80f, Borders: DevExpress.XtraPrinting.BorderSide.All, BorderColor: System.Drawing.Color.Black));
            totalRow.Cells.Add(CreateSummaryCell("TaxExceptionDebit", 80f, Borders: DevExpress.XtraPrinting.BorderSide.All, BorderColor: System.Drawing.Color.Black));

            grandTotalTable.Rows.Add(totalRow);

            footer.Controls.Add(grandTotalTable);
            report.Bands.Add(footer);
        }

        /// <summary>
        /// A page header band repeats at the top of every page, so the captions stay above the rows
        /// when the listing runs over several pages.
        /// </summary>
        private void GetHeader(XtraReport report)
        {
            var headerBand = new PageHeaderBand { HeightF = 40 };

            var headerTable = new XRTable
            {
                LocationF = _pdfReportLayout.TableLocationF,
                Font = _pdfReportLayout.FontBold,
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 40),
                Borders = DevExpress.XtraPrinting.BorderSide.All,
                BorderColor = System.Drawing.Color.Black,
                BackColor = System.Drawing.Color.LightGray
            };

            // Row height 40 with Multiline cells gives the captions split by \n room for two
            // lines.
            var headerRow = new XRTableRow { HeightF = 40 };
            headerRow.Cells.Add(CreateHeaderCell("LP", 35f));
            headerRow.Cells.Add(CreateHeaderCell("Okres", 50f));
            headerRow.Cells.Add(CreateHeaderCell("Data\ndokumentu", 70f));
            headerRow.Cells.Add(CreateHeaderCell("Data\noperacji", 70f));
            headerRow.Cells.Add(CreateHeaderCell("Nr ewidencyjny\ndokumentu", 85f));
            headerRow.Cells.Add(CreateHeaderCell("Opis", 200f));
            headerRow.Cells.Add(CreateHeaderCell("Konto", 75f));
            headerRow.Cells.Add(CreateHeaderCell("Kwota RK", 80f));
            headerRow.Cells.Add(CreateHeaderCell("Kwota RK\nod RKP", 80f));
            headerRow.Cells.Add(CreateHeaderCell("Wyjątek\npodatkowy Ma", 80f));
            headerRow.Cells.Add(CreateHeaderCell("Wyjątek\npodatkowy Wn", 80f));

            headerTable.Rows.Add(headerRow);

            headerBand.Controls.Add(headerTable);
            report.Bands.Add(headerBand);
        }

        private void GetTitle(XtraReport report, string periodFrom, string periodTo, bool includeBuffer)
        {
            var titleBand = new ReportHeaderBand { HeightF = 80 };

            // nextY walks down the band: the 30-high title sits at the layout's top Y, the period
            // label 35 lower (leaving a 5 gap), the buffer flag 15 further, so the labels end 65
            // below the start inside the 80-high band.
            float nextY = _pdfReportLayout.TableLocationF.Y;

            var titleLabel = new XRLabel
            {
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 30),
                LocationF = new PointF(_pdfReportLayout.TableLocationF.X, nextY),
                Text = "Różnice kursowe podatkowe do JPK_KR_PD",
                Borders = DevExpress.XtraPrinting.BorderSide.Bottom,
                Font = _pdfReportLayout.FontTitle,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter
            };
            titleBand.Controls.Add(titleLabel);

            nextY += 35f;

            var periodLabel = new XRLabel
            {
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 15),
                LocationF = new PointF(_pdfReportLayout.TableLocationF.X, nextY),
                Text = $"Okres: od {periodFrom} do {periodTo}",
                Font = _pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
            };
            titleBand.Controls.Add(periodLabel);

            nextY += 15f;

            var bufferLabel = new XRLabel
            {
                SizeF = new SizeF(_pdfReportLayout.WidthFLandscape, 15),
                LocationF = new PointF(_pdfReportLayout.TableLocationF.X, nextY),
                Text = $"Bufor: {(includeBuffer ? "tak" : "nie")}",
                Font = _pdfReportLayout.FontRegular,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft
            };
            titleBand.Controls.Add(bufferLabel);

            report.Bands.Add(titleBand);
        }

        private XRTableCell CreateHeaderCell(string text, float width)
        {
            return new XRTableCell
            {
                Text = text,
                WidthF = width,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter,
                Multiline = true,
                Padding = _pdfReportLayout.Padding
            };
        }

        /// <summary>
        /// Binds Text to fieldName with no data member, so the field is looked up on the report's
        /// own DataSource; formatString is applied only when non-empty, so null or empty leaves the
        /// value unformatted.
        /// </summary>
        private XRTableCell CreateDetailCell(string fieldName, float width, DevExpress.XtraPrinting.TextAlignment alignment, string formatString = null)
        {
            var cell = new XRTableCell
            {
                WidthF = width,
                TextAlignment = alignment,
                Padding = _pdfReportLayout.Padding
            };

            var binding = new XRBinding("Text", null, fieldName);
            if (!string.IsNullOrEmpty(formatString))
            {
                binding.FormatString = formatString;
            }
            cell.DataBindings.Add(binding);

            return cell;
        }

        /// <summary>
        /// Builds a right-aligned cell whose XRSummary, with Running set to Report, sums the bound
        /// field over every row of the report rather than per page or group; Borders and
        /// BorderColor default to no border and an empty color.
        /// </summary>
        private XRTableCell CreateSummaryCell(string fieldName, float width, DevExpress.XtraPrinting.BorderSide Borders = DevExpress.XtraPrinting.BorderSide.None, Color BorderColor = default) {
            var cell = new XRTableCell
            {
                WidthF = width,
                TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleRight,
                Padding = _pdfReportLayout.Padding,               
                Borders = Borders,
                BorderColor = BorderColor
            };

            var binding = new XRBinding("Text", null, fieldName);
            // The same two-decimal format is set on the binding and on the summary, which renders
            // the total.
            binding.FormatString = "{0:N2}";
            cell.DataBindings.Add(binding);

            cell.Summary = new XRSummary
            {
                Running = SummaryRunning.Report,
                Func = SummaryFunc.Sum,
                FormatString = "{0:N2}"
            };

            return cell;
        }
    }
}
