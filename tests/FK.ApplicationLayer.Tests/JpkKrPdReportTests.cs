using System;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Xunit;
using static FK.Host.Database.InMemoryDatabase;

namespace FK.ApplicationLayer.Tests
{
    public class JpkKrPdReportTests
    {
        private const int ContractorsDictionary = 5, EmployeesDictionary = 6, ProjectsDictionary = 7, TaxOfficesDictionary = 1000004;

        private static readonly JpkKrPdExportParams March = new JpkKrPdExportParams
        {
            DataOd = new DateTime(2024, 3, 1), DataDo = new DateTime(2024, 3, 31), FiscalYearEndDate = new DateTime(2024, 12, 31)
        };

        /// <summary>
        /// Year 2024 (opening balance in period 1), the dictionaries and an accounts plan with contractor,
        /// employee, tax-office and project levels.
        /// </summary>
        private static InMemoryDatabase Db()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2024", BeginDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31), AccountingJournalNumbering = 1, OpeningBalancePeriod = 1 });
            db.Dictionaries.Add(new DictionaryDTO { Id = ContractorsDictionary, Shortcut = "Kontrahenci" });
            db.Dictionaries.Add(new DictionaryDTO { Id = EmployeesDictionary, Shortcut = "Pracownicy" });
            db.Dictionaries.Add(new DictionaryDTO { Id = ProjectsDictionary, Shortcut = "Projekty" });
            db.DictionaryElements.Add(new DictionaryElement { DictionaryId = ProjectsDictionary, Position = 3, Shortcut = "PRJ-3" });
            db.Contractors.Add(new Contractor { Position = 25, Name = "Alfa", Nip = "PL 123-456-78-90" });
            db.Contractors.Add(new Contractor { Position = 30, Name = "Beta", Nip = "12-34-EX" });
            db.Employees.Add(new EmployeeShortDTO { Position = 2, Name = "Jan Kowalski" });
            db.TaxOffices.Add(new TaxOfficeShortDTO { Position = 9, Name = "US Kraków" });
            Plan(db, 1, 100, "Kasa");
            Plan(db, 2, 201, "Rozrachunki z odbiorcami");
            Plan(db, 3, 201, null, typ1: ContractorsDictionary);
            Plan(db, 4, 234, "Pozostałe rozrachunki z pracownikami");
            Plan(db, 5, 234, null, typ1: EmployeesDictionary);
            Plan(db, 6, 222, "Rozrachunki publicznoprawne");
            Plan(db, 7, 222, null, typ1: TaxOfficesDictionary);
            Plan(db, 8, 500, "Koszty");
            Plan(db, 9, 500, "Projekty", wart1: 1, typ1: -1);
            Plan(db, 10, 500, null, wart1: 1, typ1: -1, typ2: ProjectsDictionary);
            Plan(db, 11, 700, "Sprzedaż");
            return db;
        }

        private static void Plan(InMemoryDatabase db, int id, int syntet, string nazwa, int wart1 = 0, int typ1 = 0, int typ2 = 0)
        {
            db.AccountsPlan.Add(new AccountsPlanDTO { id = id, rok = 1, syntet = syntet, nazwa = nazwa, wart1 = wart1, typ1 = typ1, typ2 = typ2 });
        }

        private static LedgerDocument Document(int id, DateTime period, string contractor, params PostingLine[] lines)
        {
            var document = new LedgerDocument
            {
                Id = id, Nazwa = "FV " + id, DNazwa = "Faktura sprzedaży", Skrot = "FVS", Numer = id, NumerDK = id, OkresDK = period.Month,
                DataOkr = period, DataDok = period.AddDays(-20), DataWpr = period.AddDays(5), Tresc = "Sprzedaż", Kontrahent = contractor
            };
            document.Lines.AddRange(lines);
            return document;
        }

        private static PostingLine Line(short pozycja, int rozbicie, int synt, int poz1, int strona, decimal kwota, string opis = null, int poz2 = 0)
        {
            return new PostingLine { Pozycja = pozycja, Rozbicie = rozbicie, Synt = synt, Poz1 = poz1, Poz2 = poz2, Strona = strona, Kwota = kwota, Opis = opis };
        }

        [Fact]
        public void JournalHasOneEntryPerDocumentEntry()
        {
            var db = Db();
            var sale = Document(1, new DateTime(2024, 3, 31), "25",
                Line(0, 0, 201, 25, 0, 123.455m, "Faktura"), Line(0, 1, 700, 0, 1, 123.455m));
            sale.Lines[0].Waluta = "EUR";
            sale.Lines[0].Wkwota = 28.5m;
            db.Documents.Add(sale);
            db.Documents.Add(Document(2, new DateTime(2024, 5, 31), "25", Line(0, 0, 100, 0, 0, 1m)));
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            using var context = new WorkingContext();
            var entry = Assert.Single(service.GetDziennik(March, context));

            Assert.Equal("1/2024/Lp.1", entry.NumerZapisu);
            Assert.Equal(new DateTime(2024, 3, 31), entry.DataKsiegowania);
            Assert.Equal("25", entry.KodKontrahenta);
            Assert.Equal(123.46m, entry.KwotaOperacji);
            Assert.Equal(new[] { "201-25", "700" }, entry.KontoZapis.Select(z => z.NumerKonta));
            Assert.Equal(new[] { "Faktura", "Faktura" }, entry.KontoZapis.Select(z => z.OpisLiniiZapisu));
            Assert.Equal((28.5m, "EUR"), (entry.KontoZapis[0].KwotaWaluta_Wn.Value, entry.KontoZapis[0].KodWaluty_Wn));
            Assert.Equal((123.46m, null, null), (entry.KontoZapis[1].Kwota_Ma.Value, entry.KontoZapis[1].KwotaWaluta_Ma, entry.KontoZapis[1].KodWaluty_Ma));
        }

        [Fact]
        public void JournalContractorCodeAndBufferNumbers()
        {
            var db = Db();
            db.FinancialYears[0].AccountingJournalNumbering = 0;
            // The same "-EX" contractor twice in one entry keeps its code; two contractors give none.
            var buffered = Document(1, new DateTime(2024, 3, 31), "30-EX",
                Line(0, 0, 201, 30, 0, 10m), Line(0, 1, 201, 30, 0, 5m), Line(0, 2, 700, 0, 1, 15m),
                Line(1, 0, 201, 25, 0, 1m), Line(1, 1, 201, 30, 1, 1m));
            buffered.Zrodlo = 1;
            var reversed = Document(2, new DateTime(2024, 3, 31), null, Line(0, 0, 100, 0, 0, 2m));
            reversed.Zrodlo = 1;
            reversed.Numer = -4;
            db.Documents.AddRange(new[] { buffered, reversed });
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            using var context = new WorkingContext();
            var entries = service.GetDziennik(March, context).ToList();

            Assert.Equal(new[] { "30-EX", null, null }, entries.Select(e => e.KodKontrahenta));
            Assert.Equal(new[] { "BUFOR/FVS 1/03/2024/03-24/Lp.1", "BUFOR/FVS 1/03/2024/03-24/Lp.2", "BUFOR/[R]FVS 4/03-24/Lp.1" }, entries.Select(e => e.NumerZapisu));
            Assert.Equal(new[] { 15m, 1m, 2m }, entries.Select(e => e.KwotaOperacji));
        }

        [Fact]
        public void JournalNeedsAYearAndPeriodDates()
        {
            var db = Db();
            var undated = Document(1, new DateTime(2024, 3, 31), null, Line(0, 0, 100, 0, 0, 1m));
            undated.DataOkr = null;
            db.Documents.Add(undated);
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();
            using var context = new WorkingContext();

            Assert.Throws<ArgumentNullException>(() => service.GetDziennik(March, context).ToList());
            var nextYear = new JpkKrPdExportParams { DataOd = new DateTime(2025, 1, 1), DataDo = new DateTime(2025, 1, 31) };
            Assert.Equal("Nie znaleziono roku finansowego dla podanej daty.", Assert.Throws<ArgumentException>(() => service.GetDziennik(nextYear, context).ToList()).Message);
        }

        [Fact]
        public void ContractorsOfThePeriod()
        {
            var db = Db();
            db.Contractors.Add(new Contractor { Position = 40, Name = "Gamma", Nip = "EL-123456789" });
            db.Contractors.Add(new Contractor { Position = 41, Name = "Delta", Nip = "BRAK" });
            db.Contractors.Add(new Contractor { Position = 42, Name = "Epsilon" });
            foreach (var (code, i) in new[] { "25", "30-EX", "40", "41", "42-EX", "25" }.Select((c, i) => (c, i)))
            {
                db.Documents.Add(Document(i + 1, new DateTime(2024, 3, 31), code, Line(0, 0, 100, 0, 0, 1m)));
            }
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            var contractors = service.GetKontrahent(March).ToList();

            Assert.Equal(new[] { "25", "30-EX", "40", "41", "42" }, contractors.Select(c => c.KodKontrahenta));
            Assert.Equal(new[] { "1234567890", "1234-EX", "123456789", null, null }, contractors.Select(c => c.Nip));
            Assert.Equal(new[] { "PL", null, "GR", null, null }, contractors.Select(c => c.KodKraju));
        }

        [Fact]
        public void DocumentsInPeriod()
        {
            var db = Db();
            db.Documents.Add(Document(1, new DateTime(2024, 3, 31), null, Line(0, 0, 100, 0, 0, 1m)));
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            Assert.True(service.HasDocumentsInPeriod(March));
            Assert.False(service.HasDocumentsInPeriod(new JpkKrPdExportParams { DataOd = new DateTime(2024, 4, 1), DataDo = new DateTime(2024, 4, 30) }));
        }
    }
}
