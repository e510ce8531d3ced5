/*
 * Checks the PDF export of tax exchange-rate differences and the shared page header and footer
 * bands. Each test builds an in-memory database with two financial years and one company record,
 * then starts the host on it. The export tests write the PDF to a temporary file and turn it into
 * plain text with the external pdftotext tool. They then assert on whole lines of that text. The
 * band test reads control texts straight from the layout's bands without rendering.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.XtraReports.UI;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class ReportsTests
    {
        private static InMemoryDatabase Database()
        {
            // Year Id 2 ("2026") is current, and the export test expects "ROK: 2026" in its
            // header.
            var db = new InMemoryDatabase { CurrentYearId = 2 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2025", BeginDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            db.FinancialYears.Add(new FinancialYear { Id = 2, Name = "2026", BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) });
            db.CompanyData.Add(new CompanyDataDTO
            {
                Name = "Przedsiębiorstwo Żółw Sp. z o.o.",
                Nip = "525-000-11-22",
                Address = new AddressDTO { PostCode = "00-950", City = "Łódź", Street = "Śląska", HouseNo = "5", ApartmentNo = "7" }
            });
            return db;
        }

        /// <summary>
        /// Both difference amounts are credit minus debit, so Entry(…, 0m, 12.5m) gives -12.5 and
        /// Entry(…, 100.25m, 0m) gives 100.25. The fixed dates are 3 Feb and 1 Feb 2026, which the
        /// report prints as 03-02-2026 and 01-02-2026.
        /// </summary>
        private static InMemoryDatabase.ExchangeRateDifferenceRow Entry(string period, string number, decimal credit, decimal debit, bool inBuffer = false)
        {
            return new InMemoryDatabase.ExchangeRateDifferenceRow
            {
                Period = period, InBuffer = inBuffer, EvidenceNumber = number, Description = "Różnica kursowa " + number, TransactionAccount = "202-1",
                DocumentDate = new DateTime(2026, 2, 3), OperationDate = new DateTime(2026, 2, 1),
                ExchangeRateDifferenceAmount = credit - debit, TaxExchangeRateDifferenceAmount = credit - debit, TaxExceptionCredit = credit, TaxExceptionDebit = debit
            };
        }

        /// <summary>
        /// Exports the periods from..to as a PDF, with or without buffered entries, and returns the
        /// text that pdftotext extracts from it. It needs pdftotext on the PATH. The finally block
        /// removes the temporary file even when the export or the process throws.
        /// </summary>
        private static string ExportText(IServiceProvider provider, string from, string to, bool includeBuffer)
        {
            var file = Path.GetTempFileName();
            try
            {
                // Disposing the stream before pdftotext starts makes sure the whole PDF is on disk
                // when the tool reads it.
                using (var stream = File.Create(file))
                {
                    provider.GetRequiredService<IEDPEntriesExportService>().ExportExchangeRateDifferencesToPdf(from, to, includeBuffer, stream);
                }
                // "-layout" keeps each table row on a single text line, which the row regexes rely
                // on. "-" sends the text to standard output.
                var process = Process.Start(new ProcessStartInfo("pdftotext", $"-layout \"{file}\" -") { RedirectStandardOutput = true });
                // Standard output is read to the end before WaitForExit, so a full pipe buffer
                // cannot block the child process.
                var text = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return text;
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>
        /// Uses the current culture's separators, so 100.25m becomes "100.25" or "100,25" depending
        /// on the machine's culture.
        /// </summary>
        private static string N2(decimal value) => value.ToString("N2", CultureInfo.CurrentCulture);

        /// <summary>
        /// Flattens XRTable controls into their cells and keeps the non-empty texts in control
        /// order. Assert.Equal therefore checks both the content and the order.
        /// </summary>
        private static string[] Texts(Band band)
        {
            return band.Controls.SelectMany(c => c is XRTable t ? t.Rows.SelectMany(r => r.Cells).Cast<XRControl>() : new[] { c })
                .Select(c => c.Text).Where(t => !string.IsNullOrEmpty(t)).ToArray();
        }

        [Fact]
        public void ExchangeRateDifferencesPdf()
        {
            var db = Database();
            // The entries are added out of period order. The assertions below expect the January
            // row to be numbered 1 and the February row 2.
            db.ExchangeRateDifferences.Add(Entry("2026-02", "DW 2/26", 0m, 12.5m));
            db.ExchangeRateDifferences.Add(Entry("2026-01", "DW 1/26", 100.25m, 0m));
            db.ExchangeRateDifferences.Add(Entry("2026-02", "BUF 1/26", 7m, 0m, inBuffer: true));
            db.ExchangeRateDifferences.Add(Entry("2026-04", "DW 4/26", 5m, 0m));

            // With includeBuffer false, the buffered entry BUF 1/26 must be missing. The April
            // entry falls outside 2026-01..2026-03 and must be missing too.
            var text = ExportText(FKHost.Start(db), "2026-01", "2026-03", false);

            Assert.Contains("Różnice kursowe podatkowe do JPK_KR_PD", text);
            Assert.Contains("Okres: od 2026-01 do 2026-03", text);
            Assert.Contains("Bufor: nie", text);
            Assert.Contains("Przedsiębiorstwo Żółw Sp. z o.o.", text);
            Assert.Contains("ROK: 2026", text);
            Assert.Contains("NIP: 525-000-11-22", text);
            Assert.Contains("Wyjątek", text);
            var rows = text.Split('\n');
            var first = rows.Single(l => l.Contains("DW 1/26") && l.Contains("Różnica"));
            Assert.Matches(@"^\s*1\s+2026-01\s+03-02-2026\s+01-02-2026", first);
            Assert.Contains(N2(100.25m), first);
            Assert.Matches(@"^\s*2\s+2026-02", rows.Single(l => l.Contains("DW 2/26") && l.Contains("Różnica")));
            Assert.DoesNotContain("BUF 1/26", text);
            Assert.DoesNotContain("DW 4/26", text);
            // The sums line expects the credit total 100.25 and the debit total 12.5. It leaves
            // out the buffered 7 and the April 5.
            var sums = rows.Single(l => l.Contains("SUMA:"));
            Assert.Contains(N2(100.25m), sums);
            Assert.Contains(N2(12.5m), sums);
            Assert.Contains("Strona 1 z 1", text);
        }

        [Fact]
        public void PeriodWithoutEntriesPrintsTheNoDataLine()
        {
            var db = Database();
            db.ExchangeRateDifferences.Add(Entry("2026-05", "DW 5/26", 1m, 0m));

            // The range is empty even with the buffer included, because the only entry is in May.
            var text = ExportText(FKHost.Start(db), "2026-01", "2026-03", true);

            Assert.Contains("We wskazanym okresie brak danych do raportu.", text);
            Assert.Contains("Okres: od 2026-01 do 2026-03", text);
            Assert.DoesNotContain("SUMA:", text);
        }

        [Fact]
        public void HeaderAndFooterBands()
        {
            var provider = FKHost.Start(Database());
            // The cast to ApplicationInfo lets the test set the product name and version that the
            // footer prints.
            var info = (ApplicationInfo)provider.GetRequiredService<IApplicationInfo>();
            info.ProductNameWithLineAndCompany = "Księgowość testowa";
            info.ProductVersion = new Version(2026, 1, 3, 77);
            var layout = provider.GetRequiredService<IPdfReportLayout>();

            // The expected year name 2025 belongs to year Id 1, which is the argument passed to
            // both top bands. The address line joins post code, city, street, house number and
            // apartment number with spaces.
            var expected = new[] { "Przedsiębiorstwo Żółw Sp. z o.o.", "ROK: 2025", "00-950 Łódź Śląska 5 7", "NIP: 525-000-11-22" };
            Assert.Equal(expected, Texts(layout.GetTopMarginBandPortrait(1)));
            Assert.Equal(expected, Texts(layout.GetTopMarginBandLandscape(1)));

            // The version 2026.1.3.77 is expected to print with three parts, without the revision.
            // The date is today's.
            var footer = $"Druk: {DateTime.Now:yyyy-MM-dd} Księgowość testowa 2026.1.3";
            foreach (var band in new[] { layout.GetBottomMarginBandPortrait(), layout.GetBottomMarginBandLandscape() })
            {
                Assert.Equal(footer, Texts(band).Single());
                // The page-info format gives "Strona 1 z 1" on a one-page report, as the export
                // test checks.
                Assert.Equal("Strona {0} z {1}", band.Controls.OfType<XRPageInfo>().Single().TextFormatString);
                Assert.NotNull(band.Controls.OfType<XRPictureBox>().Single().Image);
            }
        }
    }
}
