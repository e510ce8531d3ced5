/*
 * Builds page header and footer bands for PDF reports, in portrait and landscape variants, using
 * DevExpress reporting controls. The header builders take a financial-year id. They read the
 * company name, address and tax number from the company data service and the year name from the
 * period repository, then place them in a borderless three-row table inside a top margin band. The
 * footer builders need no input. Each adds a logo, a print-stamp label with the current date and
 * product information, and a page counter to a 50-unit bottom margin band. Every call creates new
 * controls and returns a fresh band.
 */
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Tools;
using Sage.PL.Company.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ApplicationLayer.Resources;
using System;
using System.Drawing;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class PdfReportLayout : IPdfReportLayout
    {       
        /// <summary>
        /// Company data is fetched again from this service for each piece of header text, so every
        /// header reflects the company data at the moment it is built.
        /// </summary>
        private readonly ICompanyDataService companyDataService;
        private readonly ILoginService loginService;
        private readonly IPeriodRepository periodRepository;
        private readonly IApplicationInfo applicationInfo;
        /// <summary>
        /// Layout defaults exposed through the interface: 770 units of width for portrait, 1090 for
        /// landscape, and a 10-unit row height. The margin-band builders in this class use their
        /// own literal sizes instead of reading these.
        /// </summary>
        public float WidthFPortrait { get; set; } = 770;
        public float WidthFLandscape { get; set; } = 1090;
        public float RowHeightF { get; set; } = 10f;
        public PointF TableLocationF { get; set; } = new PointF(20, 0);
        public PointF TableHeaderLocationF { get; set; } = new PointF(10, 0);
        public PaddingInfo Padding { get; set; } = new PaddingInfo(2, 2, 2, 2);
        public PaddingInfo TitlePadding { get; set; } = new PaddingInfo(20, 0, 0, 0);
        /// <summary>
        /// Shared fonts: 8-point bold and regular, and 16-point bold for titles. The band builders
        /// create their own 8-point fonts instead of using these instances.
        /// </summary>
        public Font FontBold { get; set; } = new Font(new FontFamily("Calibri"), 8, FontStyle.Bold);
        public Font FontRegular { get; set; } = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
        public Font FontTitle { get; set; } = new Font(new FontFamily("Calibri"), 16, FontStyle.Bold);

        public PdfReportLayout(ICompanyDataService companyDataService, ILoginService loginService, IPeriodRepository periodRepository, IApplicationInfo applicationInfo)
        {
            this.companyDataService = companyDataService;
            this.loginService = loginService;
            this.periodRepository = periodRepository;
            this.applicationInfo = applicationInfo;
        }

        /// <summary>
        /// Returns a top margin band with a three-row table. Row 1 shows the company name and "ROK:
        /// " plus the financial-year name. Row 2 shows the address and row 3 "NIP: " plus the tax
        /// number. The right cells of rows 2 and 3 stay empty. The year name is read straight from
        /// the repository result for yearId.
        /// </summary>
        public TopMarginBand GetTopMarginBandPortrait(int yearId)
        {
            var topMarginBand = new TopMarginBand();

            var table = new XRTable();

            // Rows are added between BeginInit and EndInit, so the table defers its layout work
            // until all three rows exist.
            table.BeginInit();
            table.LocationF = new PointF(0f, 0f);
            table.Borders = BorderSide.None;

            // Wiersz 1

            var row1 = new XRTableRow();

            // Each of the three rows is 17 units high, so the table is 51 units tall.
            row1.HeightF = 17;

            var cell11 = new XRTableCell();
            cell11.Text = companyDataService.GetCompanyData().Name;
            cell11.BoundsF = new RectangleF(50, 50, 380, 15);
            cell11.TextAlignment = TextAlignment.MiddleLeft;
            cell11.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            // PaddingInfo takes left, right, top and bottom, so this indents the name 20 units
            // from the left and 20 from the top. The year cell mirrors this with 20 on the right.
            cell11.Padding = new PaddingInfo(20, 0, 20, 0);
            row1.Cells.Add(cell11);

            var cell12 = new XRTableCell();
            cell12.Text = "ROK: " + periodRepository.ReadFinancialYear(yearId).Name;
            cell12.BoundsF = new RectangleF(450, 0, 350, 15);
            cell12.TextAlignment = TextAlignment.MiddleRight;
            cell12.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell12.Padding = new PaddingInfo(0, 20, 20, 0);
            row1.Cells.Add(cell12);

            table.Rows.Add(row1);

            // Wiersz 2

            var row2 = new XRTableRow();

            row2.HeightF = 17;

            var cell21 = new XRTableCell();
            // Joins the address parts with single spaces: post code, city, street, house number,
            // apartment number. A null or empty part still leaves its separating space, so a
            // missing apartment number ends the text with a trailing space.
            cell21.Text = companyDataService.GetCompanyData().Address.PostCode + " " + companyDataService.GetCompanyData().Address.City +
                " " + companyDataService.GetCompanyData().Address.Street + " " + companyDataService.GetCompanyData().Address.HouseNo +
                " " + companyDataService.GetCompanyData().Address.ApartmentNo;
            cell21.BoundsF = new RectangleF(50, 50, 400, 15);
            cell21.TextAlignment = TextAlignment.MiddleLeft;
            cell21.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell21.Padding = new PaddingInfo(20, 0, 0, 0);
            row2.Cells.Add(cell21);

            var cell22 = new XRTableCell();
            // The empty right cells keep two cells in rows 2 and 3, matching row 1, so the left
            // column lines up across all rows.
            cell22.Text = "";
            cell22.BoundsF = new RectangleF(400, 0, 390, 15);
            cell22.TextAlignment = TextAlignment.MiddleRight;
            cell22.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            row2.Cells.Add(cell22);

            table.Rows.Add(row2);

            // Wiersz 3

            var row3 = new XRTableRow();

            row3.HeightF = 17;

            var cell31 = new XRTableCell();
            cell31.Text = "NIP: " + companyDataService.GetCompanyData().Nip;
            cell31.BoundsF = new RectangleF(50, 50, 400, 15);
            cell31.TextAlignment = TextAlignment.MiddleLeft;
            cell31.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell31.Padding = new PaddingInfo(20, 0, 0, 0);
            row3.Cells.Add(cell31);

            var cell32 = new XRTableCell();
            cell32.Text = "";
            cell32.BoundsF = new RectangleF(400, 0, 400, 15);
            cell32.TextAlignment = TextAlignment.MiddleRight;
            cell32.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            row3.Cells.Add(cell32);

            table.Rows.Add(row3);

            // AdjustSize fits the table to its rows and cells before EndInit finishes
            // initialization.
            table.AdjustSize();

            table.EndInit();

            // The top band's own height is not set here, so it keeps its default height.
            topMarginBand.Controls.Add(table);

            return topMarginBand;
        }

        /// <summary>
        /// Same three-row content as the portrait header, but each cell gets WidthF and HeightF
        /// instead of BoundsF. Row 1 is split 590 left and 550 right, rows 2 and 3 are split 590
        /// and 450, and every cell is 17 high, spreading the header across the wider landscape
        /// page.
        /// </summary>
        public TopMarginBand GetTopMarginBandLandscape(int yearId)
        {
            var topMarginBand = new TopMarginBand();

            var table = new XRTable();

            table.BeginInit();
            table.LocationF = new PointF(0f, 0f);
            table.Borders = BorderSide.None;

            // Wiersz 1

            var row1 = new XRTableRow();

            var cell11 = new XRTableCell();
            cell11.Text = companyDataService.GetCompanyData().Name;
            cell11.WidthF = 590;
            cell11.HeightF = 17;
            cell11.TextAlignment = TextAlignment.MiddleLeft;
            cell11.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell11.Padding = new PaddingInfo(20, 0, 20, 0);
            row1.Cells.Add(cell11);

            var cell12 = new XRTableCell();
            cell12.Text = "ROK: " + periodRepository.ReadFinancialYear(yearId).Name;
            cell12.WidthF = 550;
            cell12.HeightF = 17;
            cell12.TextAlignment = TextAlignment.MiddleRight;
            cell12.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell12.Padding = new PaddingInfo(0, 20, 20, 0);
            row1.Cells.Add(cell12);

            table.Rows.Add(row1);

            // Wiersz 2

            var row2 = new XRTableRow();

            var cell21 = new XRTableCell();
            cell21.Text = companyDataService.GetCompanyData().Address.PostCode + " " + companyDataService.GetCompanyData().Address.City +
                " " + companyDataService.GetCompanyData().Address.Street + " " + companyDataService.GetCompanyData().Address.HouseNo +
                " " + companyDataService.GetCompanyData().Address.ApartmentNo;
            cell21.WidthF = 590;
            cell21.HeightF = 17;
            cell21.TextAlignment = TextAlignment.MiddleLeft;
            cell21.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell21.Padding = new PaddingInfo(20, 0, 0, 0);
            row2.Cells.Add(cell21);

            var cell22 = new XRTableCell();
            cell22.Text = "";
            cell22.WidthF = 450;
            cell22.HeightF = 17;
            cell22.TextAlignment = TextAlignment.MiddleRight;
            cell22.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            row2.Cells.Add(cell22);

            table.Rows.Add(row2);

            // Wiersz 3

            var row3 = new XRTableRow();

            var cell31 = new XRTableCell();
            cell31.Text = "NIP: " + companyDataService.GetCompanyData().Nip;
            cell31.WidthF = 590;
            cell31.HeightF = 17;
            cell31.TextAlignment = TextAlignment.MiddleLeft;
            cell31.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            cell31.Padding = new PaddingInfo(20, 0, 0, 0);
            row3.Cells.Add(cell31);

            var cell32 = new XRTableCell();
            cell32.Text = "";
            cell32.WidthF = 450;
            cell32.HeightF = 17;
            cell32.TextAlignment = TextAlignment.MiddleRight;
            cell32.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            row3.Cells.Add(cell32);

            table.Rows.Add(row3);

            table.AdjustSize();

            table.EndInit();

            topMarginBand.Controls.Add(table);

            return topMarginBand;
        }

        /// <summary>
        /// Lays out three controls on one line, each 20 high at y 10 and each with a top border.
        /// The logo starts at x 15 and is 150 wide, the stamp label runs from x 150 to 700, and the
        /// page counter from 700 to 800. Together the top borders draw a rule across the portrait
        /// page.
        /// </summary>
        public BottomMarginBand GetBottomMarginBandPortrait()
        {
            var bottomMarginBand = new BottomMarginBand();

            var picture = new XRPictureBox();
            picture.Image = Resources.Resources.Logo_full_kolor_RGB;
            picture.LocationF = new PointF(15f, 10f);
            picture.SizeF = new SizeF(150, 20f);
            // ZoomImage scales the logo to fit the 150×20 box while keeping its aspect ratio. It
            // is anchored bottom-left, and the image's own DPI is ignored.
            picture.Sizing = ImageSizeMode.ZoomImage;
            picture.UseImageResolution = false;
            picture.Borders = BorderSide.Top;
            picture.ImageAlignment = ImageAlignment.BottomLeft;
            picture.Padding = new PaddingInfo(2, 2, 5, 2);
            bottomMarginBand.Controls.Add(picture);

            // Text is "Druk: " followed by the date as yyyy-MM-dd, the product name and the
            // readable version. DateTime.Now is read once, when the band is built, not per printed
            // page. If applicationInfo or its version is null, the null-conditionals and ?? give
            // empty pieces and the label still renders with just the date.
            var label1 = new XRLabel() { Text = 
                string.Format("Druk: {0:yyyy-MM-dd} {1} {2}", DateTime.Now, applicationInfo?.ProductNameWithLineAndCompany, 
                    applicationInfo?.ProductVersion?.GetReadableVersion() ?? string.Empty) };
            label1.BoundsF = new RectangleF(150f, 10f, 550f, 20f);
            label1.TextAlignment = TextAlignment.MiddleLeft;
            label1.Borders = BorderSide.Top;
            label1.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            label1.Padding = new PaddingInfo(2, 2, 2, 2);
            bottomMarginBand.Controls.Add(label1);

            var pageInfo = new XRPageInfo();
            // NumberOfTotal fills {0} with the current page and {1} with the total page count when
            // the report is rendered.
            pageInfo.PageInfo = PageInfo.NumberOfTotal;
            pageInfo.TextFormatString = "Strona {0} z {1}";
            pageInfo.TextAlignment = TextAlignment.MiddleRight;
            pageInfo.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            pageInfo.BoundsF = new RectangleF(700f, 10f, 100f, 20f);
            pageInfo.Borders = BorderSide.Top;
            pageInfo.Padding = new PaddingInfo(0, 20, 0, 0);
            bottomMarginBand.Controls.Add(pageInfo);

            // A 50-unit band leaves space below the controls, which end at y 30.
            bottomMarginBand.HeightF = 50;

            return bottomMarginBand;
        }

        /// <summary>
        /// Landscape footer with the same logo, stamp and page counter as the portrait footer. The
        /// label is widened to 900 units at x 150, and the counter is 110 wide at x 1000 to suit
        /// the wider page.
        /// </summary>
        public BottomMarginBand GetBottomMarginBandLandscape()
        {
            var bottomMarginBand = new BottomMarginBand();

            var picture = new XRPictureBox();
            picture.Image = Resources.Resources.Logo_full_kolor_RGB;
            picture.LocationF = new PointF(15f, 10f);
            picture.SizeF = new SizeF(150, 20f);
            picture.Sizing = ImageSizeMode.ZoomImage;
            picture.UseImageResolution = false;
            picture.Borders = BorderSide.Top;
            picture.ImageAlignment = ImageAlignment.BottomLeft;
            picture.Padding = new PaddingInfo(2, 2, 5, 2);
            bottomMarginBand.Controls.Add(picture);

            var label1 = new XRLabel();
            // Builds the same "Druk: " stamp by concatenation, formatting the current date as
            // yyyy-MM-dd.
            label1.Text = "Druk: " + DateTime.Now.ToString("yyyy-MM-dd") + " " + applicationInfo.ProductNameWithLineAndCompany + " " + applicationInfo.ProductVersion.GetReadableVersion();
            label1.BoundsF = new RectangleF(150f, 10f, 900f, 20f);
            label1.TextAlignment = TextAlignment.MiddleLeft;
            label1.Borders = BorderSide.Top;
            label1.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            label1.Padding = new PaddingInfo(2, 2, 2, 2);
            bottomMarginBand.Controls.Add(label1);

            var pageInfo = new XRPageInfo();
            pageInfo.PageInfo = PageInfo.NumberOfTotal;
            pageInfo.TextFormatString = "Strona {0} z {1}";
            pageInfo.TextAlignment = TextAlignment.MiddleRight;
            pageInfo.Font = new Font(new FontFamily("Calibri"), 8, FontStyle.Regular);
            pageInfo.BoundsF = new RectangleF(1000f, 10f, 110f, 20f);
            pageInfo.Borders = BorderSide.Top;
            pageInfo.Padding = new PaddingInfo(0, 20, 0, 0);
            bottomMarginBand.Controls.Add(pageInfo);

            bottomMarginBand.HeightF = 50f;

            return bottomMarginBand;
        }
    }
}
