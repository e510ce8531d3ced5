/*
 * Checks copying an accounting document to the next or previous financial year, along with the
 * validations behind it, one-time contractor data and XML export. Each test builds a database with
 * Data(), often adjusts one field to set up a case, then starts a host and calls a service. Copy
 * tests locate the new document with CopyOf and check its fields, its copied child rows and the
 * messages returned. Refused copies must return only error messages, add no rows and record no
 * page view.
 */
using System;
using System.IO;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class DocumentsTests
    {
        /// <summary>
        /// Every definition and document shares this pattern, so the pattern check passes unless a
        /// test changes one of them.
        /// </summary>
        private const DocumentPattern Pattern = DocumentPattern.ExpenseVatRegisterIncludedInBalance;

        /// <summary>
        /// Years 2025-2027 (current 2026); in 2026 the book document 10 "FZ" with two ledger entries,
        /// a VAT line with a breakdown line and a service row; in 2027 a buffer "FZ" numbered 4 in January.
        /// </summary>
        private static InMemoryDatabase Data()
        {
            var db = new InMemoryDatabase { CurrentYearId = 2 };
            // Index y-1 of each list holds year y, so db.FinancialYears[2] and
            // db.DocumentDefinitions[2] refer to 2027. Each year gets an FZ definition with
            // monthly numbering.
            for (short y = 1; y <= 3; y++)
            {
                db.FinancialYears.Add(new FinancialYear { Id = y, Name = (2024 + y).ToString(), BeginDate = new DateTime(2024 + y, 1, 1), EndDate = new DateTime(2024 + y, 12, 31) });
                db.DocumentDefinitions.Add(new DocumentDefinitionDTO { YearId = y, DocumentShortcut = "FZ", DocumentPattern = Pattern, ActiveMarker = 1, Flags = 4 });
                db.DocumentNumberings.Add(new InMemoryDatabase.DocumentNumbering { YearId = y, Shortcut = "FZ", Type = NumberingTemplateType.Monthly });
            }
            // Year 2026's definition gets different Flags, which produces the informational
            // "definition differs" message when copying to 2027.
            db.DocumentDefinitions[1].Flags = 12;
            db.Documents.Add(new DocumentDTO { Id = 10, YearId = 2, Source = (byte)DocumentSource.Book, Shortcut = "FZ", Pattern = Pattern, Number = 7, PeriodNumberingTemplateType = 14,
                PeriodDate = new DateTime(2026, 5, 1), DocumentDate = new DateTime(2026, 5, 14), UniqueDocumentId = Guid.NewGuid(), Flag = 384, KsefNumber = "KSEF-1", Nip = "5250000000" });
            // The copy to 2027 takes number 5, one past this buffer document, because both use the
            // same template value.
            db.Documents.Add(new DocumentDTO { Id = 11, YearId = 3, Source = (byte)DocumentSource.Buffer, Shortcut = "FZ", Pattern = Pattern, Number = 4, PeriodNumberingTemplateType = 11 });
            db.AccountingRecords.Add(new AccountingRecordDTO { YearId = 2, DocumentId = 10, UniqueDocumentId = Guid.NewGuid() });
            db.AccountingRecords.Add(new AccountingRecordDTO { YearId = 2, DocumentId = 10, UniqueDocumentId = Guid.NewGuid() });
            db.VatRegisters.Add(new VatRegisterDTO { Id = 20, DocumentYearId = 2, DocumentId = 10 });
            db.VatRegisters.Add(new VatRegisterDTO { Id = 21, DocumentYearId = 2, DocumentId = 10, VatRegisterBreakdownParentId = 20 });
            db.VatRegisterServicesAndExchangeRates.Add(new VatRegisterServiceAndExchangeRateDTO { YearId = 2, DocumentId = 10 });
            return db;
        }

        /// <summary>
        /// A copy gets an id above 11, so it is the only such document in the target year; Single
        /// fails if there is no copy or more than one.
        /// </summary>
        private static DocumentDTO CopyOf(InMemoryDatabase db, short yearId) => db.Documents.Single(d => d.YearId == yearId && d.Id > 11);

        [Fact]
        public void CopyBookDocumentToNextYear()
        {
            var db = Data();
            var provider = FKHost.Start(db);

            // The arguments are the document id, its year and a direction, where 1 means the next
            // year and -1 the previous one.
            var messages = provider.GetRequiredService<ICopyDocumentToAnotherYearService>().CopyDocumentToAnotherYear(10, 2, 1);

            Assert.All(messages, m => Assert.Equal(MessageSeverity.Information, m.Severity));
            Assert.StartsWith("1. Dokument został zapisany do bufora roku 2027 z numerem ewidencyjnym FZ 5/01/2027.", messages[0].Message);
            Assert.StartsWith("Definicja typu dokumentu FZ w roku 2027 różni się", messages[1].Message);
            var copy = CopyOf(db, 3);
            Assert.Equal((byte)DocumentSource.Buffer, copy.Source);
            Assert.Equal(5, copy.Number);
            Assert.Equal((short)11, copy.PeriodNumberingTemplateType);
            // The source's May 2026 date lies outside 2027, so the period date is set to the
            // target year's first day.
            Assert.Equal(new DateTime(2027, 1, 1), copy.PeriodDate);
            // The copy's Errors and Flag are expected values; the source's KSEF number is not
            // carried over.
            Assert.Equal(524288, copy.Errors);
            Assert.Equal(128, copy.Flag);
            Assert.Null(copy.KsefNumber);
            Assert.NotEqual(db.Documents[0].UniqueDocumentId, copy.UniqueDocumentId);
            Assert.Equal(2, db.AccountingRecords.Count(r => r.YearId == 3 && r.DocumentId == copy.Id));
            var lines = db.VatRegisters.Where(v => v.DocumentYearId == 3 && v.DocumentId == copy.Id).ToList();
            Assert.Equal(2, lines.Count);
            Assert.Equal(lines[0].Id, lines[1].VatRegisterBreakdownParentId);
            Assert.Single(db.VatRegisterServicesAndExchangeRates, r => r.YearId == 3 && r.DocumentId == copy.Id);
            // The source document stays in its own year.
            Assert.Equal((short)2, db.Documents[0].YearId);
            // A successful copy records one page view under this name.
            Assert.Equal(("Kopiowanie dokumentu z ksiąg do następnego roku", 1), provider.GetRequiredService<TelemetryLimitedService>().PageViews.Select(v => (v.Name, v.Quantity)).Single());
        }

        [Fact]
        public void PatternStaysPatternWhenCopiedToPreviousYear()
        {
            var db = Data();
            db.Documents[0].Source = (byte)DocumentSource.SchemaBook;
            db.Documents[0].Errors = 3;

            // The source is turned into a schema with Errors 3 and copied backwards (-1).
            var messages = FKHost.Start(db).GetRequiredService<ICopyDocumentToAnotherYearService>().CopyDocumentToAnotherYear(10, 2, -1);

            Assert.StartsWith("1. Dokument został zapisany do wzorców roku 2025 z numerem ewidencyjnym FZ.", messages[0].Message);
            var copy = CopyOf(db, 1);
            // A schema stays a schema, gets no number and keeps its Errors, unlike a book copy,
            // whose Errors are replaced.
            Assert.Equal((byte)DocumentSource.SchemaBook, copy.Source);
            Assert.Equal(0, copy.Number);
            Assert.Equal(3, copy.Errors);
            // Copying backwards puts the period date on the target year's last day.
            Assert.Equal(new DateTime(2025, 12, 31), copy.PeriodDate);
        }

        [Theory]
        [InlineData(NumberingTemplateType.Monthly, 19)]
        [InlineData(NumberingTemplateType.Quarterly, 43)]
        public void PeriodNumberCountsMonthsIntoTheNextCalendarYear(NumberingTemplateType type, short period)
        {
            // Year 2027 is changed to run from July 2026 to June 2027, and the document is dated
            // March 2027, inside that year.
            var db = Data();
            var year = db.FinancialYears[2];
            year.BeginDate = new DateTime(2026, 7, 1);
            year.EndDate = new DateTime(2027, 6, 30);
            year.ClosedPeriod = 8;
            db.DocumentNumberings[2].Type = type;
            db.Documents[0].DocumentDate = new DateTime(2027, 3, 15);

            FKHost.Start(db).GetRequiredService<ICopyDocumentToAnotherYearService>().CopyDocumentToAnotherYear(10, 2, 1);

            var copy = CopyOf(db, 3);
            // A document date inside the target year is kept as the period date.
            Assert.Equal(new DateTime(2027, 3, 15), copy.PeriodDate);
            // The numbering type alone sets the period value, 19 for monthly and 43 for quarterly,
            // and the copy is numbered 1 because no document of that period exists.
            Assert.Equal(period, copy.PeriodNumberingTemplateType);
            Assert.Equal(1, copy.Number);
        }

        [Theory]
        [InlineData("right", "Nie masz nadanych praw zezwalających na wprowadzanie do bufora. W celu zmiany praw zwróć się do administratora systemu.")]
        [InlineData("no year", "Nowy rok nie został jeszcze utworzony.")]
        [InlineData("confirmed", "Następny rok został już zatwierdzony.")]
        [InlineData("closed", "Następny rok został już zamknięty.")]
        [InlineData("no definition", "Typ dokumentu FZ nie istnieje w roku 2027.")]
        [InlineData("other pattern", "Typ dokumentu FZ w roku 2027 ma inny wzorzec niż kopiowany dokument.")]
        [InlineData("inactive", "Typ dokumentu FZ jest nieaktywny w roku 2027.")]
        [InlineData("one-time contractor", "Kontrahent jednorazowy o numerze NIP 5250000000 nie istnieje w roku 2027.")]
        public void RefusedCopyGivesTheMessagesAndCopiesNothing(string refusal, string expected)
        {
            var db = Data();
            var provider = FKHost.Start(db);
            // Each case breaks exactly one precondition of the copy, whether a permission, the
            // target year or definition, or the contractor.
            switch (refusal)
            {
                // Denies the right to enter documents into the buffer; this is the only case whose
                // first message is not the generic failure line.
                case "right": provider.GetRequiredService<PermissionsManager>().Deny("{'LorvomexERP':'DOK_WPR'}"); break;
                // Removes 2027, the third year.
                case "no year": db.FinancialYears.RemoveAt(2); break;
                case "confirmed": db.FinancialYears[2].Status = FinancialYearStatus.Confirmed; break;
                case "closed": db.FinancialYears[2].Status = FinancialYearStatus.Closed; break;
                case "no definition": db.DocumentDefinitions[2].DocumentShortcut = "FS"; break;
                case "other pattern": db.DocumentDefinitions[2].DocumentPattern = DocumentPattern.Other; break;
                case "inactive": db.DocumentDefinitions[2].ActiveMarker = 0; break;
                // No one-time contractor rows exist at all, so none can be found in 2027, and the
                // message quotes the document's NIP.
                case "one-time contractor": db.Documents[0].ContractorId = 1000001; break;
            }
            var count = db.Documents.Count;

            var messages = provider.GetRequiredService<ICopyDocumentToAnotherYearService>().CopyDocumentToAnotherYear(10, 2, 1);

            Assert.All(messages, m => Assert.Equal(MessageSeverity.Error, m.Severity));
            Assert.Equal(expected, messages.Last().Message);
            if (refusal != "right")
            {
                Assert.Equal("1. Nie udało się skopiować dokumentu do następnego roku.", messages[0].Message);
            }
            Assert.Equal(count, db.Documents.Count);
            // Only the source's two ledger entries remain, so nothing was written before the
            // refusal.
            Assert.Equal(2, db.AccountingRecords.Count);
            Assert.Empty(provider.GetRequiredService<TelemetryLimitedService>().PageViews);
        }

        [Fact]
        public void ValidationOnItsOwn()
        {
            var db = Data();
            // 2025 is confirmed before the host starts, so checks on the previous year fail.
            db.FinancialYears[0].Status = FinancialYearStatus.Confirmed;
            var provider = FKHost.Start(db);
            var document = db.Documents[0];

            // Checking the document against the next year succeeds, with a single informational
            // message.
            Assert.True(provider.GetRequiredService<ICopyDocumentToAnotherYearValidationService>().DocumentValidation(document, YearIterator.NextYear, out var messages));
            Assert.Equal("Definicja typu dokumentu FZ w roku 2027 różni się od definicji w roku kopiowanego dokumentu.", Assert.Single(messages).Message);
            Assert.Equal(MessageSeverity.Information, messages[0].Severity);

            var years = provider.GetRequiredService<IYearDefinitionValidationService>();
            Assert.True(years.YearDefinitionExistsValidation(YearIterator.NextYear, out messages));
            Assert.Empty(messages);
            Assert.False(years.YearDefinitionExistsValidation(YearIterator.PreviousYear, out messages));
            Assert.Equal("Poprzedni rok został już zatwierdzony.", Assert.Single(messages).Message);
            // The database is live, so removing 2025 after start changes the result to "does not
            // exist".
            db.FinancialYears.RemoveAt(0);
            Assert.False(years.YearDefinitionExistsValidation(YearIterator.PreviousYear, out messages));
            Assert.Equal("Poprzedni rok nie istnieje.", Assert.Single(messages).Message);
        }

        [Fact]
        public void OneTimeContractorDataForTheTargetYear()
        {
            var db = Data();
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000001, YearId = 2, Nip = "5250000000", Name = "Jan Kowalski" });
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000002, YearId = 3, Nip = "5250000000", Name = "Jan Kowalski", Place = "Gdańsk", ApartmentNo = "4", ZipCode = "80-001" });
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000003, YearId = 3, Nip = "1130000000", Name = "Bank" });
            var service = FKHost.Start(db).GetRequiredService<IOneTimeContractorDataService>();
            // The document is in 2027, its NIP matches contractors 1000001 (2026) and 1000002
            // (2027), and its seller or buyer is 1000003.
            var document = new DocumentDTO { YearId = 3, Nip = "5250000000", ContractorSellerOrBuyerId = 1000003 };

            Assert.False(service.CheckOneTimeContractorDataExists(document, out _, out _));
            // Creation picks the contractor with the same NIP in the document's year (1000002, not
            // 1000001) and copies its address into a new data row.
            var dataId = service.CreateOneTimeContractorData(document, out var contractorId);
            Assert.Equal(1000002, contractorId);
            var data = db.DocumentContractorData.Single(d => d.Id == dataId);
            Assert.Equal(((short)13, "PL", "Gdańsk", "4", "80-001", 1000002), (data.BaseCode, data.CoutryCode, data.Place, data.ApartamenNo, data.PostCode, data.ContractorId));
            Assert.True(service.CheckOneTimeContractorDataExists(document, out var foundDataId, out var foundContractorId));
            Assert.Equal((dataId, 1000002), (foundDataId, foundContractorId));

            // Even when the check fails, the out parameter returns the seller's or buyer's NIP,
            // which the test then passes to the NIP-and-year overload.
            Assert.False(service.CheckOneTimeContractorSellerOrBuyerDataExists(document, out _, out _, out var nip));
            Assert.Equal("1130000000", nip);
            var sellerDataId = service.CreateOneTimeContractorData(nip, 3, out var sellerId);
            Assert.Equal(1000003, sellerId);
            Assert.True(service.CheckOneTimeContractorSellerOrBuyerDataExists(document, out var foundSellerDataId, out _, out _));
            Assert.Equal(sellerDataId, foundSellerDataId);
        }

        [Fact]
        public void CopyCreatesOneTimeContractorDataInTheTargetYear()
        {
            var db = Data();
            db.Documents[0].ContractorId = 1000001;
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000001, YearId = 2, Nip = "5250000000" });
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000002, YearId = 3, Nip = "5250000000" });

            FKHost.Start(db).GetRequiredService<ICopyDocumentToAnotherYearService>().CopyDocumentToAnotherYear(10, 2, 1);

            var copy = CopyOf(db, 3);
            var data = Assert.Single(db.DocumentContractorData);
            // The copy points at the 2027 contractor and its new data row, and so does every VAT
            // line of the copy.
            Assert.Equal((1000002, data.Id), (copy.ContractorId, copy.ContractorDataId));
            Assert.All(db.VatRegisters.Where(v => v.DocumentId == copy.Id), v => Assert.Equal((1000002, data.Id), (v.ContractorId, v.ContractorDataId)));
        }

        [Fact]
        public void ExportDocumentsToXml()
        {
            var db = Data();
            var service = FKHost.Start(db).GetRequiredService<IAccountingDocumentExportImportService>();

            // Document 11 belongs to 2027, so only document 10 of year 2 is serialized.
            var xml = service.SerializeDocumentsToXML(2, new[] { 10, 11 });

            var root = System.Xml.Linq.XDocument.Parse(xml).Root;
            var document = Assert.Single(root.Elements("Document"));
            Assert.Equal("FZ", document.Element("Header").Element("Shortcut").Value);
            // Records holds one child per ledger entry of the document, two here.
            Assert.Equal(2, document.Element("Records").Elements().Count());
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xml");
            // The file receives exactly the given string, which the next line checks by reading it
            // back.
            service.ExportDocumentsToXMLFile(xml, path);
            Assert.Equal(xml, File.ReadAllText(path));
            File.Delete(path);
        }
    }
}
