/*
 * Tests the JPK_KR_PD report data service and its cached data source against an in-memory database
 * started through FKHost. Each test builds a fresh database with Db() or BalanceDb() and adds
 * booked documents through Document() and Line(). It then resolves the service from the started
 * host and checks journal entries, contractors, trial-balance rows, subject data, RPD amounts or
 * pre-export messages. Tests that depend on unit type, flat-rate, medical-unit or marker-override
 * settings resolve the service through Start(), which writes those settings first. Most queries
 * use the shared March 2024 parameters.
 */
using System;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.JPK.ApplicationLayer.Domain;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD;
using Xunit;
using static FK.Host.Database.InMemoryDatabase;

namespace FK.ApplicationLayer.Tests
{
    public class JpkKrPdReportTests
    {
        /// <summary>
        /// Dictionary ids referenced by the plan's typ1/typ2 columns and passed to
        /// GetElementNameFromCache. Db() adds DictionaryDTO rows only for the first three. The tax
        /// office goes into db.TaxOffices instead.
        /// </summary>
        private const int ContractorsDictionary = 5, EmployeesDictionary = 6, ProjectsDictionary = 7, TaxOfficesDictionary = 1000004;

        /// <summary>
        /// Shared March 2024 period whose fiscal year ends on 31 December. The tests only read it,
        /// so one instance serves all of them.
        /// </summary>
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
            // CurrentYearId matches the single financial year added next. Document() and Plan()
            // also tag everything with YearId 1.
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            // OpeningBalancePeriod 1 makes January the opening-balance period. Two tests later
            // change this same object: one sets the period to 4, another sets the journal
            // numbering to 0.
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2024", BeginDate = new DateTime(2024, 1, 1), EndDate = new DateTime(2024, 12, 31), AccountingJournalNumbering = 1, OpeningBalancePeriod = 1 });
            // The FVS definition supplies the name the journal test expects as RodzajDokumentu for
            // documents with shortcut FVS.
            db.DocumentDefinitions.Add(new DocumentDefinitionDTO { YearId = 1, DocumentShortcut = "FVS", Name = "Faktura sprzedaży" });
            db.Dictionaries.Add(new DictionaryDTO { Id = ContractorsDictionary, Shortcut = "Kontrahenci" });
            db.Dictionaries.Add(new DictionaryDTO { Id = EmployeesDictionary, Shortcut = "Pracownicy" });
            db.Dictionaries.Add(new DictionaryDTO { Id = ProjectsDictionary, Shortcut = "Projekty" });
            db.DictionaryElements.Add(new DictionaryElement { DictionaryId = ProjectsDictionary, Position = 3, Shortcut = "PRJ-3" });
            // ContractorsOfThePeriod expects Alfa's prefixed, dashed NIP to come out as
            // "1234567890" with country "PL". It expects Beta's "12-34-EX" to come out as
            // "1234-EX" with no country.
            db.Contractors.Add(new Contractor { Position = 25, Name = "Alfa", Nip = "PL 123-456-78-90" });
            db.Contractors.Add(new Contractor { Position = 30, Name = "Beta", Nip = "12-34-EX" });
            db.Employees.Add(new EmployeeShortDTO { Position = 2, Name = "Jan Kowalski" });
            db.TaxOffices.Add(new TaxOfficeShortDTO { Position = 9, Name = "US Kraków" });
            // For each synthetic account, a named row plus a row whose typ1 names a dictionary
            // yields analytics such as 201-25, 234-2 and 222-9. Their expected names take the form
            // "parent/element". Rows 9 and 10 add a named level with typ1 -1, then the projects
            // dictionary as a second level. This yields "500-1-3", named "Koszty/Projekty/PRJ-3".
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

        /// <summary>
        /// Adds an accounts-plan row of year 1. The wart1, typ1 and typ2 columns default to 0,
        /// which marks a plain named row.
        /// </summary>
        private static void Plan(InMemoryDatabase db, int id, int syntet, string nazwa, int wart1 = 0, int typ1 = 0, int typ2 = 0)
        {
            db.AccountsPlan.Add(new AccountsPlanDTO { id = id, YearId = 1, syntet = syntet, nazwa = nazwa, wart1 = wart1, typ1 = typ1, typ2 = typ2 });
        }

        /// <summary>
        /// A booked document of 2024 with the period's month as its journal period and its entries in the database.
        /// </summary>
        private static JournalDocument Document(InMemoryDatabase db, int id, DateTime period, string contractor, params JournalRecord[] lines)
        {
            // The journal period is the month of period; the document date is 20 days before it
            // and the entry date 5 days after. The contractor string "30-EX" gives ContractorId 30
            // and ExContractor true. "25" gives 25 and false, and null gives 0 and false.
            var document = new JournalDocument
            {
                Id = id, YearId = 1, ReferenceNumber = "FV " + id, Shortcut = "FVS", Number = id, PostingJournalNumber = id, PostingJournalPeriod = period.Month,
                PeriodDate = period, DocumentDate = period.AddDays(-20), EntryDate = period.AddDays(5), Description = "Sprzedaż",
                ContractorId = contractor == null ? 0 : int.Parse(contractor.Replace("-EX", "")), ExContractor = contractor?.EndsWith("-EX") == true
            };
            db.Documents.Add(document);
            // The passed records are mutated in place so they belong to this document and year
            // before they are stored.
            foreach (var line in lines)
            {
                (line.YearId, line.DocumentId) = (1, id);
            }
            db.AccountingRecords.AddRange(lines);
            return document;
        }

        /// <summary>
        /// Lines sharing a Position within a document form one journal entry. In the buffer test,
        /// Position 0 becomes Lp.1 and Position 1 becomes Lp.2.
        /// </summary>
        private static JournalRecord Line(short pozycja, string account, AccountSide side, decimal kwota, string opis = null)
        {
            return new JournalRecord { Position = pozycja, Account = account, Side = side, Amount = kwota, Description = opis };
        }

        [Fact]
        public void JournalHasOneEntryPerDocumentEntry()
        {
            var db = Db();
            // 123.455 is expected back as 123.46 in both KwotaOperacji and Kwota_Ma. The EUR
            // fields are set only on this Wn line.
            var foreign = Line(0, "201-25", AccountSide.Wn, 123.455m, "Faktura");
            (foreign.Currency, foreign.CurrencyAmount) = ("EUR", 28.5m);
            // Only document 1 falls in March, so the May document must not appear. The 700 line
            // has no description, yet the test expects it to report "Faktura" as well.
            Document(db, 1, new DateTime(2024, 3, 31), "25", foreign, Line(0, "700", AccountSide.Ma, 123.455m));
            Document(db, 2, new DateTime(2024, 5, 31), "25", Line(0, "100", AccountSide.Wn, 1m));
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            using var context = new WorkingContext();
            var entry = Assert.Single(service.GetDziennik(March, context));

            // With AccountingJournalNumbering 1, the entry number is built from the journal
            // number, the year and the entry's Lp.
            Assert.Equal("1/2024/Lp.1", entry.NumerZapisu);
            Assert.Equal(new DateTime(2024, 3, 31), entry.DataKsiegowania);
            Assert.Equal(("25", "Faktura sprzedaży"), (entry.KodKontrahenta, entry.RodzajDokumentu));
            Assert.Equal(123.46m, entry.KwotaOperacji);
            Assert.Equal(new[] { "201-25", "700" }, entry.KontoZapis.Select(z => z.NumerKonta));
            Assert.Equal(new[] { "Faktura", "Faktura" }, entry.KontoZapis.Select(z => z.OpisLiniiZapisu));
            Assert.Equal((28.5m, "EUR"), (entry.KontoZapis[0].KwotaWaluta_Wn.Value, entry.KontoZapis[0].KodWaluty_Wn));
            // A line without a currency is expected to report null currency fields, not zero.
            Assert.Equal((123.46m, null, null), (entry.KontoZapis[1].Kwota_Ma.Value, entry.KontoZapis[1].KwotaWaluta_Ma, entry.KontoZapis[1].KodWaluty_Ma));
        }

        [Fact]
        public void JournalContractorCodeAndBufferNumbers()
        {
            var db = Db();
            // Numbering 0 switches to the longer number format expected below, which holds
            // reference number, month and year.
            db.FinancialYears[0].AccountingJournalNumbering = 0;
            // The same "-EX" contractor twice in one entry keeps its code; two contractors give none.
            var buffered = Document(db, 1, new DateTime(2024, 3, 31), "30-EX",
                Line(0, "201-30", AccountSide.Wn, 10m), Line(0, "201-30", AccountSide.Wn, 5m), Line(0, "700", AccountSide.Ma, 15m),
                Line(1, "201-25", AccountSide.Wn, 1m), Line(1, "201-30", AccountSide.Ma, 1m));
            // Buffer documents are expected to carry the "BUFOR/" prefix in NumerZapisu.
            buffered.Source = (byte)DocumentSource.Buffer;
            var reversed = Document(db, 2, new DateTime(2024, 3, 31), null, Line(0, "100", AccountSide.Wn, 2m));
            reversed.Source = (byte)DocumentSource.Buffer;
            // A negative Number is expected to show as "[R]FVS 4", without the reference-number
            // and month/year part.
            reversed.Number = -4;
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            using var context = new WorkingContext();
            var entries = service.GetDziennik(March, context).ToList();

            // Lp.1 names only contractor 30, so it keeps "30-EX". Lp.2 mixes 201-25 and 201-30, so
            // it gets no code. Document 2 has no contractor at all.
            Assert.Equal(new[] { "30-EX", null, null }, entries.Select(e => e.KodKontrahenta));
            Assert.Equal(new[] { "BUFOR/FVS 1/03/2024/03-24/Lp.1", "BUFOR/FVS 1/03/2024/03-24/Lp.2", "BUFOR/[R]FVS 4/03-24/Lp.1" }, entries.Select(e => e.NumerZapisu));
            // Each entry's amount is its one-sided total. For example, Lp.1 has Wn 10 + 5 = 15,
            // matching Ma 15.
            Assert.Equal(new[] { 15m, 1m, 2m }, entries.Select(e => e.KwotaOperacji));
        }

        [Fact]
        public void DataSourceReadsItsListsAgainAfterClearCache()
        {
            var db = Db();
            // This resolves the cached source directly, bypassing the report service.
            var source = FKHost.Start(db).GetRequiredService<IJpkKrPdDataSourceWithCache>();
            Assert.Equal("Alfa", source.GetElementNameFromCache(ContractorsDictionary, 25));

            // Contractor 26 is added only after ClearCache and is still found, so the lists are
            // reread after clearing. The repeated Dispose checks that a second call does not
            // throw.
            source.ClearCache();
            db.Contractors.Add(new Contractor { Position = 26, Name = "Delta" });
            Assert.Equal(("Delta", "PRJ-3", "Kasa"), (source.GetElementNameFromCache(ContractorsDictionary, 26), source.GetElementNameFromCache(ProjectsDictionary, 3), source.GetAccountByAccountNumber("100").nazwa));
            source.ClearCache();
            ((IDisposable)source).Dispose();
            ((IDisposable)source).Dispose();
        }

        [Fact]
        public void JournalNeedsAYearAndPeriodDates()
        {
            var db = Db();
            // A booked document without PeriodDate must make the journal fail with
            // ArgumentNullException. ToList forces enumeration inside the lambda so Assert.Throws
            // sees the exception.
            Document(db, 1, new DateTime(2024, 3, 31), null, Line(0, "100", AccountSide.Wn, 1m)).PeriodDate = null;
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();
            using var context = new WorkingContext();

            Assert.Throws<ArgumentNullException>(() => service.GetDziennik(March, context).ToList());
            // No financial year covers 2025, so the journal is expected to throw ArgumentException
            // with this message.
            var nextYear = new JpkKrPdExportParams { DataOd = new DateTime(2025, 1, 1), DataDo = new DateTime(2025, 1, 31) };
            Assert.Equal("Nie znaleziono roku finansowego dla podanej daty.", Assert.Throws<ArgumentException>(() => service.GetDziennik(nextYear, context).ToList()).Message);
        }

        [Fact]
        public void ContractorsOfThePeriod()
        {
            var db = Db();
            // Expected results: the "EL-" NIP becomes "123456789" with country "GR", "BRAK" gives
            // a null NIP, and Epsilon has none.
            db.Contractors.Add(new Contractor { Position = 40, Name = "Gamma", Nip = "EL-123456789" });
            db.Contractors.Add(new Contractor { Position = 41, Name = "Delta", Nip = "BRAK" });
            db.Contractors.Add(new Contractor { Position = 42, Name = "Epsilon" });
            db.Contractors.Add(new Contractor { Position = 43, Name = "Zeta", Nip = "PL1112223344" });
            // 30-EX is also named by its posting, 43 only by a posting of a document with no contractor.
            foreach (var (code, i) in new[] { "25", "30-EX", "40", "41", "42-EX", "25", null }.Select((c, i) => (c, i)))
            {
                Document(db, i + 1, new DateTime(2024, 3, 31), code, Line(0, code == "30-EX" ? "201-30" : code == null ? "201-43" : "100", AccountSide.Wn, 1m));
            }
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            var contractors = service.GetKontrahent(March).ToList();

            // The expected list is distinct and ordered by contractor code.
            Assert.Equal(new[] { "25", "30-EX", "40", "41", "42", "43" }, contractors.Select(c => c.KodKontrahenta));
            Assert.Equal(new[] { "1234567890", "1234-EX", "123456789", null, null, "1112223344" }, contractors.Select(c => c.Nip));
            Assert.Equal(new[] { "PL", null, "GR", null, null, "PL" }, contractors.Select(c => c.KodKraju));
        }

        [Fact]
        public void DocumentsInPeriod()
        {
            var db = Db();
            Document(db, 1, new DateTime(2024, 3, 31), null, Line(0, "100", AccountSide.Wn, 1m));
            var service = FKHost.Start(db).GetRequiredService<IJpkKrPdReportDataService>();

            // Document 1 is in March, so March has documents and April has none.
            Assert.True(service.HasDocumentsInPeriod(March));
            Assert.False(service.HasDocumentsInPeriod(new JpkKrPdExportParams { DataOd = new DateTime(2024, 4, 1), DataDo = new DateTime(2024, 4, 30) }));
        }

        /// <summary>
        /// The settings are written for year 1 and the report service is resolved from the same
        /// provider, so it reads them. The other flags default to false.
        /// </summary>
        private static IJpkKrPdReportDataService Start(InMemoryDatabase db, string unitType, bool flatRate = false, bool medicalUnit = false, bool overriding = false)
        {
            var provider = FKHost.Start(db);
            var settingsService = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            var settings = settingsService.GetJPKSettingsDTO(1);
            settings.UnitType.Value = unitType;
            settings.FlatRateTaxPayer.Value = flatRate;
            settings.MedicalUnit.Value = medicalUnit;
            settings.OverrideKRMarkers.Value = overriding;
            settingsService.UpdateJPKSettings(1, settings, false);
            return provider.GetRequiredService<IJpkKrPdReportDataService>();
        }

        /// <summary>
        /// Opening balances, an opening-balance-period document (January), and documents of February and March.
        /// </summary>
        private static InMemoryDatabase BalanceDb()
        {
            // Opening balances are 500 Wn on 100 and 1000 Wn on 201-25. January posts 50 to
            // 100/700 and February 200 to 201-25/700. March posts 300 from 201-25 to 100, plus a
            // 40 cost split as 30 and 10 onto 234-2 and 222-9.
            var db = Db();
            db.OpeningBalances.Add(new OpeningBalance { YearId = 1, Synt = 100, Wn = 500m });
            db.OpeningBalances.Add(new OpeningBalance { YearId = 1, Synt = 201, Poz1 = 25, Wn = 1000m });
            Document(db, 1, new DateTime(2024, 1, 31), null, Line(0, "100", AccountSide.Wn, 50m), Line(0, "700", AccountSide.Ma, 50m));
            Document(db, 2, new DateTime(2024, 2, 29), "25", Line(0, "201-25", AccountSide.Wn, 200m), Line(0, "700", AccountSide.Ma, 200m));
            Document(db, 3, new DateTime(2024, 3, 31), "25", Line(0, "100", AccountSide.Wn, 300m), Line(0, "201-25", AccountSide.Ma, 300m),
                Line(1, "500-1-3", AccountSide.Wn, 40m), Line(1, "234-2", AccountSide.Ma, 30m), Line(1, "222-9", AccountSide.Ma, 10m));
            // Account 3 is the contractor level of 201, with KR1 "A.II.2" and an empty KR2. Its
            // extended KR1 "B.I" is expected only when markers are overridden. Account 11 is 700,
            // which has only a PD marker.
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 3, JpkMarkerKR1 = "A.II.2", JpkMarkerKR2 = "" });
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 11, JpkMarkerPD = "PD1" });
            db.AccountMarkersExt.Add(new AccountMarkersExtDTO { YearId = 1, AccountId = 3, JpkMarkerKR1 = "B.I" });
            return db;
        }

        [Fact]
        public void TrialBalancePerAccount()
        {
            var service = Start(BalanceDb(), "Pozostale");
            var type = service.GetZOiSType();

            using var context = new WorkingContext();
            // Rows are keyed by account id, so a duplicate id would make ToDictionary throw.
            var rows = service.GetZOiS<TZOiSBase>(March, type, context).ToDictionary(r => r.IdentyfikatorKonta);

            Assert.Equal(ZOiSType.Pozostale, type);
            Assert.Equal(new[] { "100", "201-25", "222-9", "234-2", "500-1-3", "700" }, rows.Keys);
            var cash = rows["100"];
            // For cash, BO is 500 and March turnover is 300. Cumulative turnover is 50 (January) +
            // 300 = 350, giving a closing balance of 500 + 350 = 850 Wn.
            Assert.Equal((500m, 300m, 350m, 850m, 0m), (cash.BO_WN, cash.Obroty_WN, cash.ObrotyNarastajaco_WN, cash.Saldo_WN, cash.Saldo_MA));
            var contractor = rows["201-25"];
            Assert.Equal(("Rozrachunki z odbiorcami/Alfa", "201"), (contractor.NazwaKonta, contractor.IdentyfikatorKontaNadrzednego));
            // For 201-25: BO 1000, March Ma 300, cumulative Wn 200 (February) and Ma 300. The
            // balance is 1000 + 200 − 300 = 900 Wn.
            Assert.Equal((1000m, 300m, 200m, 300m, 900m), (contractor.BO_WN, contractor.Obroty_MA, contractor.ObrotyNarastajaco_WN, contractor.ObrotyNarastajaco_MA, contractor.Saldo_WN));
            // The empty KR2 marker is expected as null rather than "".
            Assert.Equal(("A.II.2", null, null), (contractor.ZnacznikKonta, contractor.ZnacznikKontaDodatkowy, contractor.ZnacznikKontaDodatkowyPD));
            // For 700, March has no turnover. Cumulative Ma is 50 + 200 = 250, and the balance is
            // 250 Ma. Its marker row holds only "PD1", and its KR marker is expected as "INNE".
            Assert.Equal(("Sprzedaż", 0m, 250m, 250m, "INNE", "PD1"), (rows["700"].NazwaKonta, rows["700"].Obroty_MA, rows["700"].ObrotyNarastajaco_MA, rows["700"].Saldo_MA, rows["700"].ZnacznikKonta, rows["700"].ZnacznikKontaDodatkowyPD));
            Assert.Equal("Koszty/Projekty/PRJ-3", rows["500-1-3"].NazwaKonta);
            Assert.Equal("Pozostałe rozrachunki z pracownikami/Jan Kowalski", rows["234-2"].NazwaKonta);
            // The tax-office analytic is named from db.TaxOffices and is expected to have an empty
            // marker.
            Assert.Equal(("Rozrachunki publicznoprawne/US Kraków", ""), (rows["222-9"].NazwaKonta, rows["222-9"].ZnacznikKonta));
        }

        [Fact]
        public void TrialBalanceOpeningBalancePeriodInRangeAndAfterIt()
        {
            var db = BalanceDb();
            var service = Start(db, "Pozostale");
            using var context = new WorkingContext();
            // With January inside the range, March's turnover for cash includes the 50 from
            // January, so the period and cumulative figures are both 350.
            var quarter = new JpkKrPdExportParams { DataOd = new DateTime(2024, 1, 1), DataDo = new DateTime(2024, 3, 31) };

            var cash = service.GetZOiS<TZOiSBase>(quarter, ZOiSType.Pozostale, context).First();
            Assert.Equal((350m, 350m), (cash.Obroty_WN, cash.ObrotyNarastajaco_WN));

            // The opening-balance period after the range: cumulative turnover is the account's own.
            db.FinancialYears[0].OpeningBalancePeriod = 4;
            // The service was resolved before the change, yet the test expects it to use the
            // changed year. The 201-25 figures match those of the plain March run.
            var contractor = service.GetZOiS<TZOiSBase>(March, ZOiSType.Pozostale, context).Single(r => r.IdentyfikatorKonta == "201-25");
            Assert.Equal((200m, 300m, 900m), (contractor.ObrotyNarastajaco_WN, contractor.ObrotyNarastajaco_MA, contractor.Saldo_WN));
        }

        [Fact]
        public void TrialBalanceMarkersOverriddenRemappedAndMssfRows()
        {
            var db = BalanceDb();
            // Account 403 with wart1 103 gets the analytic 403-103. For an MSSF unit, its "RZF"
            // marker is expected to be reported as "RPBIV_AKC".
            Plan(db, 12, 403, "Podatki", wart1: 103, typ1: -1);
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 12, JpkMarkerKR1 = "RZF" });
            Document(db, 4, new DateTime(2024, 3, 31), null, Line(0, "403-103", AccountSide.Wn, 7m), Line(0, "100", AccountSide.Ma, 7m));
            // MSSF with medical unit and marker override gives type Mssf and TZOiS8 rows. 201-25
            // takes the extended "B.I" instead of "A.II.2", and cash, which has no marker row,
            // gets null.
            var service = Start(db, "MSSF", medicalUnit: true, overriding: true);
            using var context = new WorkingContext();

            Assert.Equal(ZOiSType.Mssf, service.GetZOiSType());
            var rows = service.GetZOiS<TZOiS8>(March, ZOiSType.Mssf, context).ToDictionary(r => r.IdentyfikatorKonta);
            Assert.Equal("B.I", rows["201-25"].ZnacznikKonta);
            Assert.Equal("RPBIV_AKC", rows["403-103"].ZnacznikKonta);
            Assert.Null(rows["100"].ZnacznikKonta);
        }

        [Fact]
        public void TrialBalanceTypeNeedsAUnitType()
        {
            var service = Start(Db(), "");
            // An empty unit type is expected to throw, with the message ending in the empty value.
            Assert.Equal("Nieobsługiwany UnitType: ", Assert.Throws<InvalidOperationException>(() => service.GetZOiSType()).Message);
        }

        [Fact]
        public void SubjectFromTheCompanyDataOfTheEndDate()
        {
            var db = Db();
            // Two company-data versions are valid from 2020 and from June 2024. A March end date
            // is expected to pick the Polish one, and a year-end date the German one.
            db.CompanyData.Add(new CompanyDataDTO
            {
                ValidFrom = new DateTime(2020, 1, 1), Nip = "123-45-67-890", Name = "Firma", Regon = "123456785",
                Address = new AddressDTO { Province = "małopolskie", District = "Kraków", Commune = "Kraków", Street = "Długa", HouseNo = "1", City = "Kraków", PostCode = "31-001" }
            });
            db.CompanyData.Add(new CompanyDataDTO
            {
                ValidFrom = new DateTime(2024, 6, 1), Nip = "123-45-67-890", Name = "Firma GmbH", Regon = "123456785",
                Address = new AddressDTO { CountryCode = "DE", Street = "Hauptstraße", HouseNo = "2", City = "Berlin", PostCode = "10115" }
            });
            // Flat rate and MSSF are expected to set Znacznik_EST and Znacznik_MSSF to 1. The
            // dashed NIP is expected without separators.
            var service = Start(db, "MSSF", flatRate: true);

            var march = service.GetPodmiot(March);
            Assert.Equal(("1234567890", "Firma", "123456785"), (march.IdentyfikatorPodmiotu.NIP, march.IdentyfikatorPodmiotu.PelnaNazwa, march.IdentyfikatorPodmiotu.REGON));
            Assert.Equal(("PL", "małopolskie", "31-001"), (march.Adres.AdresPolski1.KodKraju, march.Adres.AdresPolski1.Wojewodztwo, march.Adres.AdresPolski1.KodPocztowy));
            Assert.Null(march.Adres.AdresZagraniczny);
            Assert.Equal((1, 1), ((int)march.Znacznik_EST, (int)march.Znacznik_MSSF));
            var year = service.GetPodmiot(new JpkKrPdExportParams { DataOd = new DateTime(2024, 1, 1), DataDo = new DateTime(2024, 12, 31) });
            Assert.Equal(("DE", "Berlin"), (year.Adres.AdresZagraniczny.KodKraju, year.Adres.AdresZagraniczny.Miejscowosc));
            // Without company data, the identifier and both markers are expected to be null.
            var plain = Start(Db(), "Pozostale").GetPodmiot(March);
            Assert.Equal((null, null, null), (plain.IdentyfikatorPodmiotu, plain.Znacznik_EST, plain.Znacznik_MSSF));
        }

        [Fact]
        public void RpdAtTheFiscalYearEnd()
        {
            var db = Db();
            foreach (var (symbol, amount) in new[] { ("K_1", 10m), ("K_1_1", 5m), ("K_3", 30m), ("K_8", 80m) })
            {
                // Ids 1 to 4 follow the list's count as each row is added. Expected mapping: K_1
                // feeds PrzychodyZwolZOpodat, K_3 the booked taxable revenue and K_8 the unbooked
                // costs. No symbol feeds PrzychodyNiepodlOpodat, so it stays 0.
                db.AccountMarkersRPD.Add(new AccountMarkersRPDDTO { Id = db.AccountMarkersRPD.Count + 1, YearId = 1, Symbol = symbol, FinalAmount = amount });
            }
            var yearEnd = new JpkKrPdExportParams { DataOd = new DateTime(2024, 1, 1), DataDo = new DateTime(2024, 12, 31), FiscalYearEndDate = new DateTime(2024, 12, 31) };

            var rpd = Start(db, "Pozostale").GetRPD(yearEnd);
            Assert.Equal((10m, 0m, 30m, 80m), (rpd.PrzychodyZwolZOpodat, rpd.PrzychodyNiepodlOpodat, rpd.PrzychodyPodlOpodatUjeteWKsiegach, rpd.KosztyUzyskaniaPrzychodowNieUjeteWKsiegach));
            // RPD amounts are expected only for a range ending on the fiscal year end and not for
            // a flat-rate payer. Both other calls give 0.
            Assert.Equal(0m, Start(db, "Pozostale").GetRPD(March).PrzychodyZwolZOpodat);
            Assert.Equal(0m, Start(db, "Pozostale", flatRate: true).GetRPD(yearEnd).PrzychodyZwolZOpodat);
        }

        [Fact]
        public void PreExportChecks()
        {
            var yearEnd = new JpkKrPdExportParams { DataOd = new DateTime(2024, 1, 1), DataDo = new DateTime(2024, 12, 31), FiscalYearEndDate = new DateTime(2024, 12, 31) };
            var unset = Start(Db(), "");

            // With no unit type, the year-end check gives one error and two warnings, while March
            // gives two messages. A set unit type with BalanceDb and flat rate gives none.
            Assert.Equal(new[] { MessageType.Error, MessageType.Warning, MessageType.Warning }, unset.ValidateSettingsForJpkExport(yearEnd).Select(m => m.messageType));
            Assert.Equal(2, unset.ValidateSettingsForJpkExport(March).Count);
            Assert.Empty(Start(BalanceDb(), "Pozostale", flatRate: true).ValidateSettingsForJpkExport(yearEnd));
        }
    }
}
