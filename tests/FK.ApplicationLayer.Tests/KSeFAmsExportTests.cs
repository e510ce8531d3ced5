/*
 * Exercises the service that turns KSeF invoices and booking arguments into AMS text, together
 * with the AMS validator, the booking-template checks and the KSeF import settings, all against an
 * in-memory database started through FKHost. Most tests build one of the fixed sample invoices,
 * pair it with template arguments, call Export, and then read the written text back through
 * Sections, Named and Postings, so each assertion looks at one section's fields. Db seeds the 2026
 * year, dictionary 7 and account 201 linked to that dictionary, and every test starts from it.
 * Each export returns one result per input invoice in input order, with a null error on success.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using FK.Host;
using FK.Host.Database;
using Lorvomex.Business.Cloud.Interfaces.Metadata.DTO;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Events;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Metadata.DTO;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class KSeFAmsExportTests
    {
        /// <summary>
        /// Marker combination used for the template's on-demand position (position 1). In these
        /// tests that position receives the KSeF charges and the ROZ surplus; a record marked
        /// Parallel without Create is rejected by template validation.
        /// </summary>
        private const ParallelPostingMarkerType OnDemand = ParallelPostingMarkerType.Create | ParallelPostingMarkerType.Parallel | ParallelPostingMarkerType.Surplus;

        /// <summary>
        /// Year 1 spans all of 2026, which covers every sample invoice date. Account 201 has
        /// dictionary 7 as its first level (typ1), and the expected contractor postings show up as
        /// 201-K. Account 700 has no analytic level.
        /// </summary>
        private static InMemoryDatabase Db()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2026", BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) });
            db.Dictionaries.Add(new DictionaryDTO { Id = 7, Shortcut = "Kontrahenci" });
            db.AccountsPlan.Add(new AccountsPlanDTO { YearId = 1, syntet = 201, typ1 = 7 });
            db.AccountsPlan.Add(new AccountsPlanDTO { YearId = 1, syntet = 700 });
            return db;
        }

        /// <summary>
        /// Account holds six levels: the synthetic account, then level1, then four zero levels.
        /// Position 0 is the main booking and position 1 the on-demand one; a level1 of 1 on
        /// account 201 marks the contractor slot.
        /// </summary>
        private static TemplateRecord Rec(int position, int order, AccountSide side, int account, int level1 = 0, ParallelPostingMarkerType marker = 0, RecordMark mark = 0)
            => new TemplateRecord { Position = position, Order = order, Side = side, Account = new[] { account, level1, 0, 0, 0, 0 }, ParallelPostingMarker = marker, Mark = mark };

        /// <summary>
        /// Wraps the records in template 5, document type FZ, with one VAT register (id 1,
        /// definition 10). Records is the same list object as the template's AccountingRecords, so
        /// adding to args.Records also changes the template; the ROZ test relies on this.
        /// </summary>
        private static AmsFileBookingArgs Args(DocumentPattern pattern, params TemplateRecord[] records)
        {
            var template = new BookingTemplateDTO { Id = 5, Pattern = pattern, DocumentType = "FZ", AccountingRecords = records.ToList() };
            return new AmsFileBookingArgs
            {
                BookingTemplate = template,
                Records = template.AccountingRecords,
                VatRegisters = new List<AmsFileVatRegister> { new AmsFileVatRegister { Id = 1, RegistryDefinitionId = 10, Name = "Rejestr VAT", PurchaseRegisterType = "A" } }
            };
        }

        /// <summary>
        /// Sale layout: contractor 201 on Wn for the gross, 700 on Ma for the net, 221 on Ma for
        /// the VAT.
        /// </summary>
        private static AmsFileBookingArgs SaleArgs() => Args(DocumentPattern.IncomeVatRegisterIncludedInBalance,
            Rec(0, 1, AccountSide.Wn, 201, 1), Rec(0, 2, AccountSide.Ma, 700), Rec(0, 3, AccountSide.Ma, 221));

        /// <summary>
        /// Purchase layout mirrors the sale: 402 net on Wn, contractor 201 gross on Ma, 221 VAT on
        /// Wn. Extra records are appended after order 3, which is how tests add a second 221 record
        /// or an on-demand position.
        /// </summary>
        private static AmsFileBookingArgs PurchaseArgs(params TemplateRecord[] extra) => Args(DocumentPattern.ExpenseVatRegisterIncludedInBalance,
            new[] { Rec(0, 1, AccountSide.Wn, 402), Rec(0, 2, AccountSide.Ma, 201, 1), Rec(0, 3, AccountSide.Wn, 221) }.Concat(extra).ToArray());

        private static DaneIdentyfikacyjne Id(string nip, string name) => new DaneIdentyfikacyjne { NIP = nip, PelnaNazwa = name };

        /// <summary>
        /// FA(2) sale of 1000 net and 230 VAT in PLN. The line name contains braces, the buyer has
        /// an address and an email, and there is a payment due date but no bank account.
        /// </summary>
        private static KsefInvoice SaleV2() => new KsefInvoice
        {
            eArchiveId = Guid.NewGuid(),
            KsefNumber = "5260001246-20260310-ABC",
            invoiceBound = InvoiceBoundEnumType.P,
            InvoiceType = "VAT",
            invoiceV2 = new FakturaV2
            {
                Naglowek = new Naglowek { RodzajFaktury = "VAT", KodWaluty = "PLN", Numer = "FV/1/2026", DataWystawienia = new DateTime(2026, 3, 10) },
                PodsumowanieVat = new List<PodsumowanieVat> { new PodsumowanieVat { StawkaPodatku = "VAT_23", WartoscNetto = 1000m, KwotaVat = 230m, KwotaVatKurs = 230m } },
                Wiersze = new List<WierszV2> { new WierszV2 { Nazwa = "Usługa {serwis}", StawkaPodatku = "VAT_23", GTU = "GTU_12", WartoscNetto = 1000m, WartoscVat = 230m } },
                Sprzedawca = new PodmiotV2 { DaneIdentyfikacyjne = Id("9999999999", "Nasza firma") },
                Nabywca = new PodmiotV2
                {
                    DaneIdentyfikacyjne = Id("5260001246", "Nabywca sp. z o.o."),
                    Adres = new Adres { KodKraju = "PL", AdresL1 = "ul. Prosta 1", AdresL2 = "00-001 Warszawa" },
                    DaneKontaktowe = new List<DaneKontaktowe> { new DaneKontaktowe { Email = "biuro@nabywca.pl" } }
                },
                Platnosc = new Platnosc { TerminPlatnosci = new List<Termin> { new Termin { TerminPlatnosci = new DateTime(2026, 3, 24) } } }
            }
        };

        /// <summary>
        /// When charges is given, Rozliczenie holds a single charge of that amount; when it is
        /// null, Rozliczenie is left out entirely.
        /// </summary>
        private static KsefInvoice PurchaseV2(decimal? charges = null) => new KsefInvoice
        {
            eArchiveId = Guid.NewGuid(),
            invoiceBound = InvoiceBoundEnumType.Purchase,
            InvoiceType = "VAT",
            invoiceV2 = new FakturaV2
            {
                Naglowek = new Naglowek { RodzajFaktury = "VAT", KodWaluty = "PLN", Numer = "FZ/7", DataWystawienia = new DateTime(2026, 3, 10) },
                PodsumowanieVat = new List<PodsumowanieVat> { new PodsumowanieVat { StawkaPodatku = "VAT_23", WartoscNetto = 1000m, KwotaVat = 230m, KwotaVatKurs = 230m } },
                Sprzedawca = new PodmiotV2 { DaneIdentyfikacyjne = Id("1111111111", "Dostawca") },
                Rozliczenie = charges == null ? null : new Rozliczenie { Obciazenia = new List<Obciazenie> { new Obciazenie { KwotaObciazenia = charges.Value } } }
            }
        };

        /// <summary>
        /// FA(3) purchase of 100 net and 23 VAT in the given currency. KursWaluty and KwotaVatKurs
        /// carry the invoice's own rate, which the tests expect to be replaced by an NBP rate when
        /// the settings call for one. The seller has a bank account.
        /// </summary>
        private static KsefInvoice PurchaseV3(string currency, decimal rate, DateTime issued) => new KsefInvoice
        {
            eArchiveId = Guid.NewGuid(),
            invoiceBound = InvoiceBoundEnumType.Purchase,
            InvoiceType = "VAT",
            invoiceV3 = new FakturaV3
            {
                Naglowek = new NaglowekV3 { RodzajFaktury = "VAT", KodWaluty = currency, Numer = "INV-77", DataWystawienia = issued },
                PodsumowanieVat = new List<PodsumowanieVatV3> { new PodsumowanieVatV3 { StawkaPodatku = "VAT_23", WartoscNetto = 100m, KwotaVat = 23m, KwotaVatKurs = 23m * rate } },
                Wiersze = new List<WierszV3> { new WierszV3 { Nazwa = "Towar", StawkaPodatku = "VAT_23", WartoscNetto = 100m, WartoscVat = 23m, KursWaluty = rate } },
                Sprzedawca = new PodmiotV3Base { DaneIdentyfikacyjne = new PodmiotV3Base.TDaneIdentyfikacyjneV3 { NIP = "1111111111", PelnaNazwa = "Dostawca" } },
                Nabywca = new PodmiotV3Base { DaneIdentyfikacyjne = new PodmiotV3Base.TDaneIdentyfikacyjneV3 { NIP = "9999999999", PelnaNazwa = "Nasza firma" } },
                Platnosc = new Platnosc { RachunekBankowy = new List<RachunekBankowy> { new RachunekBankowy { NrRBPL = "61109010140000071219812874" } } }
            }
        };

        /// <summary>
        /// Serializes the settings with XmlSerializer into the FK user setting row that the
        /// settings provider reads back. Every caller adds this row before starting the host.
        /// </summary>
        private static void StoreImportSettings(InMemoryDatabase db, KSeFImportSettings settings)
        {
            var xml = new StringWriter();
            new XmlSerializer(typeof(KSeFImportSettings)).Serialize(xml, settings);
            db.CommonUserSettings.Add(new CommonUserSetting { App = "FK", SettingKey = "KSeFImportSettings", SettingName = "Settings", Value = xml.ToString() });
        }

        /// <summary>
        /// VAT rate by document date, with the CIT/PIT rate following the VAT one. The nested
        /// initializers set Value on setting objects that the constructor already created; they do
        /// not create new ones.
        /// </summary>
        private static KSeFImportSettings RateByDocumentDate() => new KSeFImportSettings
        {
            VatCurrencyRateMethod = { Value = "wg daty dokumentu" },
            CurrencyRateVatEqualsCitPit = { Value = true }
        };

        /// <summary>
        /// Starts a fresh host on db, writes every pair to one memory stream, and decodes it with
        /// code page 1250, the encoding the tests also use to read files and to feed the validator.
        /// The provider is returned so a test can reach the same host's validator.
        /// </summary>
        private static (IList<InvoiceImportResult> Results, string Text, IServiceProvider Provider) Export(InMemoryDatabase db, params (KsefInvoice, AmsFileBookingArgs)[] invoices)
        {
            var provider = FKHost.Start(db);
            var stream = new MemoryStream();
            var results = provider.GetRequiredService<IKSeFInvoicesExportToAmsFileService>().ExportInvoicesToAmsStream(invoices, stream);
            return (results, Encoding.GetEncoding(1250).GetString(stream.ToArray()), provider);
        }

        /// <summary>
        /// The sections of an AMS text in file order, each with its own fields.
        /// </summary>
        private static List<(string Name, Dictionary<string, string> Fields)> Sections(string text)
        {
            // Each opened section gets its own dictionary, listed in opening order. The stack
            // tracks the innermost open section, so a field line lands in the section that
            // encloses it, and nested sections such as Zapis inside Dokument appear as separate
            // entries.
            var all = new List<(string, Dictionary<string, string>)>();
            var open = new Stack<Dictionary<string, string>>();
            // Lines are trimmed, so indentation does not matter here; the validation test is where
            // indentation is checked.
            foreach (var line in text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
            {
                // A section name is the line without its trailing brace ('Zapis{' gives 'Zapis').
                // A field line is split at the first ' =' ('kurs = 4.25' gives key 'kurs' and
                // value '4.25'), and a repeated key keeps the last value.
                if (line.EndsWith("{"))
                {
                    open.Push(new Dictionary<string, string>());
                    all.Add((line.TrimEnd('{'), open.Peek()));
                }
                else if (line == "}")
                    open.Pop();
                else
                    open.Peek()[line.Substring(0, line.IndexOf(" ="))] = line.Substring(line.IndexOf(" =") + 2).Trim();
            }
            return all;
        }

        /// <summary>
        /// Uses the invariant culture so the dot decimal separator in the AMS text parses the same
        /// under any machine locale.
        /// </summary>
        private static decimal D(string value) => decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture);

        private static List<Dictionary<string, string>> Named(string text, string name) => Sections(text).Where(s => s.Name == name).Select(s => s.Fields).ToList();

        /// <summary>
        /// Reduces each Zapis to 'position side amount account', with the amount to two decimals; a
        /// kwota of 1230 on the Wn contractor line becomes '0 WN 1230.00 201-K'.
        /// </summary>
        private static string[] Postings(string text) => Named(text, "Zapis").Select(z => $"{z["Pozycja"]} {z["strona"]} {D(z["kwota"]):0.00} {z["Konto"]}").ToArray();

        [Fact]
        public void ExportWritesAnFa2SaleToAnAmsFileThatPassesValidation()
        {
            var db = Db();
            // Interest type setting 1 and the three rates feed the Transakcja section. The test
            // expects stopa 10.75, the commercial-transactions rate from 2026-01-01, and not the
            // older 11.25 or the 9 that belongs to the statutory subject.
            db.CommonUserSettings.Add(new CommonUserSetting { App = "Common", SettingName = "Naliczanie Odsetek", SettingKey = "RodzajStopyOdsetek", Value = "1" });
            db.StatutoryInterestRates.Add(new StatutoryInterestRateDTO { Subject = ChargingInterestSubject.TransakcjeHandlowe, Date = new DateTime(2025, 1, 1), Yearly = 11.25m });
            db.StatutoryInterestRates.Add(new StatutoryInterestRateDTO { Subject = ChargingInterestSubject.TransakcjeHandlowe, Date = new DateTime(2026, 1, 1), Yearly = 10.75m });
            db.StatutoryInterestRates.Add(new StatutoryInterestRateDTO { Subject = ChargingInterestSubject.Ustawowe, Date = new DateTime(2026, 2, 1), Yearly = 9m });
            var provider = FKHost.Start(db);
            var invoice = SaleV2();
            // This test writes to a real file, unlike the stream-based Export helper.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ams");

            var results = provider.GetRequiredService<IKSeFInvoicesExportToAmsFileService>().ExportInvoicesToAmsFile(new[] { (invoice, SaleArgs()) }, path);

            Assert.Equal(invoice.eArchiveId, Assert.Single(results).EArchiveId);
            Assert.Null(results[0].Error);
            var text = Encoding.GetEncoding(1250).GetString(File.ReadAllBytes(path));
            // 1000 net plus 230 VAT gives the 1230 gross on the contractor account.
            Assert.Equal(new[] { "0 WN 1230.00 201-K", "0 MA 1000.00 700", "0 MA 230.00 221" }, Postings(text));
            var document = Assert.Single(Named(text, "Dokument"));
            Assert.Equal("sprzedaży", document["rodzajDok"]);
            // Braces in the invoice line name come out as parentheses in the FK description.
            Assert.Equal("Usługa (serwis)", document["opis FK"]);
            Assert.Equal("2", document["FlagiDokumentu"]);
            var register = Assert.Single(Named(text, "Rejestr"));
            // Register gross 1230 is 1000 + 230; the JPK_V7 code is the GTU of the invoice line.
            Assert.Equal(("Rejestr VAT", "1000", "230", "1230", "GTU_12"), (register["Nazwa"], register["Netto"], register["Vat"], register["Brutto"], register["JPK_V7"]));
            var contractor = Assert.Single(Named(text, "Kontrahent"));
            Assert.Equal(("5260001246", "Nabywca sp. z o.o.", "biuro@nabywca.pl"), (contractor["NIP"], contractor["PelnaNazwa"], contractor["Email"]));
            // AdresSkrot is checked only for its shape: eight uppercase hex digits.
            Assert.Matches("^[0-9A-F]{8}$", contractor["AdresSkrot"]);
            var transaction = Assert.Single(Named(text, "Transakcja"));
            Assert.Equal(("2026-03-24", "1", "10.75", "1"), (transaction["termin"], transaction["idDlaRozliczen"], transaction["stopa"], transaction["ustawowe"]));
            // SaleV2 carries no bank account, so no rachunek field is written.
            Assert.False(transaction.ContainsKey("rachunek"));
            using var file = File.OpenRead(path);
            // Only INFO and Dokument are passed as required sections; an empty error list means
            // the file passed.
            Assert.Empty(provider.GetRequiredService<IAmsFileValidationService>().ValidateAmsFile(file, new[] { "INFO", "Dokument" }));
        }

        [Fact]
        public void ForeignCurrencyFa3PurchaseTakesTheNbpRateOfTheWorkingDayBeforeTheDocumentDate()
        {
            var db = Db();
            StoreImportSettings(db, RateByDocumentDate());
            // Issued on the Tuesday after Easter Monday 2026 (6 April), with a time of day: the rate is Friday's.
            db.CurrencyRates.Add(new CurrencyRate { Id = 65, Currency = "EUR", Date = new DateTime(2026, 4, 3), AverageRate = 4.25m, IsNBPACurrencyRate = true });
            db.CurrencyRates.Add(new CurrencyRate { Id = 66, Currency = "EUR", Date = new DateTime(2026, 4, 6), AverageRate = 4.99m, IsNBPACurrencyRate = true });
            // The USD row on the same Friday checks that the currency is matched, not just the
            // date.
            db.CurrencyRates.Add(new CurrencyRate { Id = 60, Currency = "USD", Date = new DateTime(2026, 4, 3), AverageRate = 3.9m, IsNBPACurrencyRate = true });

            // The invoice states 4.20, but the expected kurs 4.25 and table 65 show the NBP rate
            // replaces it. The 10:30 time of day does not shift DataOperacji away from 2026-04-07.
            var (results, text, provider) = Export(db, (PurchaseV3("EUR", 4.20m, new DateTime(2026, 4, 7, 10, 30, 0)), PurchaseArgs()));

            Assert.Null(Assert.Single(results).Error);
            var document = Assert.Single(Named(text, "Dokument"));
            Assert.Equal(("zakupu", "4.25", "65", "2026-04-07"), (document["rodzajDok"], document["kurs"], document["tabela"], document["DataOperacji"]));
            // 100 net and 23 VAT at 4.25 give 425 and 97.75, which add up to 522.75 on the
            // contractor account.
            Assert.Equal(new[] { "0 WN 425.00 402", "0 MA 522.75 201-K", "0 WN 97.75 221" }, Postings(text));
            Assert.All(Named(text, "Zapis"), z => Assert.Equal(("4.25", "65", "EUR"), (z["kurs"], z["tabela"], z["waluta"])));
            var register = Assert.Single(Named(text, "Rejestr"));
            // The register keeps both the PLN amounts and the original currency amounts, 100 and
            // 23.
            Assert.Equal((425m, 97.75m, 100m, 23m), (D(register["Netto"]), D(register["Vat"]), D(register["NettoWaluta"]), D(register["VatWaluta"])));
            // A purchase books its seller as the contractor, with the seller's bank account.
            Assert.Equal("1111111111", Assert.Single(Named(text, "Kontrahent"))["NIP"]);
            Assert.Equal("61109010140000071219812874", Assert.Single(Named(text, "Transakcja"))["rachunek"]);
            // The text is re-encoded to code page 1250 bytes for the validator, with no required
            // sections given.
            Assert.Empty(provider.GetRequiredService<IAmsFileValidationService>().ValidateAmsFile(new MemoryStream(Encoding.GetEncoding(1250).GetBytes(text))));
        }

        [Fact]
        public void MissingOrAmbiguousNbpRatesAndOtherFailuresGiveOneErrorPerInvoice()
        {
            var db = Db();
            StoreImportSettings(db, RateByDocumentDate());
            // Both USD rows are dated the day before the 10 March issue date, one from table A and
            // one from table B, and the test expects this to be reported as ambiguous. No EUR row
            // exists at all.
            db.CurrencyRates.Add(new CurrencyRate { Id = 1, Currency = "USD", Date = new DateTime(2026, 3, 9), AverageRate = 3.9m, IsNBPACurrencyRate = true });
            db.CurrencyRates.Add(new CurrencyRate { Id = 2, Currency = "USD", Date = new DateTime(2026, 3, 9), AverageRate = 3.95m, IsNBPBCurrencyRate = true });
            var tp = SaleV2();
            // A TP invoice paired with incidental-contractor args is expected to fail.
            tp.invoiceV2.Naglowek.TP = true;
            var incidental = SaleArgs();
            incidental.IsIncidentalContractor = true;
            var threeRegisters = SaleArgs();
            // Two extra registers make three, while the sale layout allows only one.
            threeRegisters.VatRegisters.Add(new AmsFileVatRegister { Id = 2, Name = "B" });
            threeRegisters.VatRegisters.Add(new AmsFileVatRegister { Id = 3, Name = "C" });
            var ok = SaleV2();

            // Seven invoices, each failing for one reason except the last; results come back in
            // input order.
            var (results, text, _) = Export(db,
                (PurchaseV3("EUR", 4.2m, new DateTime(2026, 3, 10)), PurchaseArgs()),
                (PurchaseV3("USD", 3.9m, new DateTime(2026, 3, 10)), PurchaseArgs()),
                (PurchaseV2(charges: 50m), PurchaseArgs()),
                (tp, incidental),
                (new KsefInvoice { eArchiveId = Guid.NewGuid(), InvoiceType = "VAT" }, SaleArgs()),
                (SaleV2(), threeRegisters),
                (ok, SaleArgs()));

            // A bad invoice yields an error result instead of stopping the export of the rest.
            Assert.Equal(7, results.Count);
            Assert.StartsWith("Brak kursu średniego NBP", results[0].Error);
            Assert.StartsWith("Znaleziono więcej niż jeden kurs", results[1].Error);
            Assert.StartsWith("Faktura zawiera sekcję 'Obciążenia'", results[2].Error);
            Assert.StartsWith("Dla kontrahenta incydentalnego", results[3].Error);
            Assert.StartsWith("Nieobsługiwany typ faktury KSeF", results[4].Error);
            Assert.Contains("jednym rejestrem VAT", results[5].Error);
            Assert.Null(results[6].Error);
            // Only the successful invoice produces a Dokument section, identified by its
            // eArchiveId.
            Assert.Equal(ok.eArchiveId.ToString(), Assert.Single(Named(text, "Dokument"))["eArchiveId"]);

            // The receipt date is the KSeF date: an invoice without one has no rate to take.
            var byReceipt = Db();
            // Rate by receipt date. PurchaseV3 sets no KsefNumber, so this invoice triggers the
            // missing-date message.
            StoreImportSettings(byReceipt, new KSeFImportSettings { VatCurrencyRateMethod = { Value = "wg daty wpływu" }, CurrencyRateVatEqualsCitPit = { Value = true } });
            var (noKsefDate, _, _) = Export(byReceipt, (PurchaseV3("EUR", 4.2m, new DateTime(2026, 3, 10)), PurchaseArgs()));
            Assert.StartsWith("Faktura nie ma daty KSeF", Assert.Single(noKsefDate).Error);
        }

        [Fact]
        public void ChargesFillTheTemplatesOnDemandPositionForTheContractor()
        {
            // The position 1 records carry the OnDemand marker and the Obciazenie mark. Without
            // such a position the same invoice fails, as the error test shows.
            var args = PurchaseArgs(Rec(1, 1, AccountSide.Wn, 401, 0, OnDemand, RecordMark.Obciazenie), Rec(1, 2, AccountSide.Ma, 201, 1, OnDemand, RecordMark.Obciazenie));

            var (results, text, _) = Export(Db(), (PurchaseV2(charges: 50m), args));

            Assert.Null(Assert.Single(results).Error);
            // The 50 charge is booked on position 1 on both sides, and the main position is
            // unchanged.
            Assert.Equal(new[] { "0 WN 1000.00 402", "0 MA 1230.00 201-K", "0 WN 230.00 221", "1 WN 50.00 401", "1 MA 50.00 201-K" }, Postings(text));
            // Skip(3) passes over the three main postings.
            Assert.All(Named(text, "Zapis").Skip(3), z => Assert.Equal("Obciążenie KSeF", z["cecha"]));
        }

        [Fact]
        public void RozSurplusOfAForeignCurrencySaleGoesToTheOnDemandPosition()
        {
            var invoice = SaleV2();
            invoice.InvoiceType = invoice.invoiceV2.Naglowek.RodzajFaktury = "ROZ";
            invoice.invoiceV2.Naglowek.KodWaluty = "EUR";
            // Summary of 900 net and 207 VAT, with 828 VAT in PLN at rate 4. The invoice line
            // still carries 1000 net from SaleV2.
            invoice.invoiceV2.PodsumowanieVat = new List<PodsumowanieVat> { new PodsumowanieVat { StawkaPodatku = "VAT_23", WartoscNetto = 900m, KwotaVat = 207m, KwotaVatKurs = 828m } };
            invoice.invoiceV2.Wiersze[0].KursWaluty = 4m;
            var args = SaleArgs();
            // args.Records is the template's list, so these two records become position 1 of the
            // template.
            args.Records.Add(Rec(1, 1, AccountSide.Wn, 840, 0, OnDemand));
            args.Records.Add(Rec(1, 2, AccountSide.Ma, 700, 0, OnDemand));

            // The same invoice object is exported twice: first with the plain sale layout, which
            // is expected to fail for lack of an on-demand position, then with the extended one.
            var (results, text, _) = Export(Db(), (invoice, SaleArgs()), (invoice, args));

            Assert.StartsWith("Dekretacja faktury ROZ z nadwyżką", results[0].Error);
            Assert.Null(results[1].Error);
            // Gross 1107 EUR at rate 4 gives 4428, net 3600 and VAT 828. The surplus of 100 EUR
            // equals the gap between the line's 1000 net and the summary's 900; at rate 4 it
            // becomes 400 PLN on 840 and 700.
            Assert.Equal(new[] { "0 WN 4428.00 201-K", "0 MA 3600.00 700", "0 MA 828.00 221", "1 WN 400.00 840", "1 MA 400.00 700" }, Postings(text));
            // wkwota holds the currency amount behind each posting, in posting order.
            Assert.Equal(new[] { "1107", "900", "207", "100", "100" }, Named(text, "Zapis").Select(z => z["wkwota"]));
            Assert.All(Named(text, "Zapis"), z => Assert.Equal(("4", "EUR"), (z["kurs"], z["waluta"])));
        }

        [Fact]
        public void BreakdownRegisterSplitsTheVatAndThePurchasePostings()
        {
            // A fourth record adds a second 221 posting. The next line turns order 3 from 221 into
            // 403, so the layout becomes 402, 201, 403, 221.
            var args = PurchaseArgs(Rec(0, 4, AccountSide.Wn, 221));
            args.Records[2].Account[0] = 403;
            // Register 2 is a 50 % fixed-asset breakdown of register 1 and uses definition 11.
            args.VatRegisters.Add(new AmsFileVatRegister { Id = 2, RegistryDefinitionId = 11, Name = "Pojazdy 50%", RegisterKind = RegisterKind.VAT, VatRegisterBreakdownParentId = 1, VatRegisterBreakdownType = RegisterBreakdownType.FixedAssets50 });

            var (results, text, _) = Export(Db(), (PurchaseV2(), args));

            Assert.Null(Assert.Single(results).Error);
            // The export writes the computed share back into args, 0.2 here.
            Assert.Equal(0.2m, args.BreakdownRegisterPercent);
            // Net 1000 and VAT 230 are split evenly, 500 and 115 in each register.
            Assert.Equal(new[] { ("Rejestr VAT", "500", "115"), ("Pojazdy 50%", "500", "115") },
                Named(text, "Rejestr").Select(r => (r["Nazwa"], r["Netto"], r["Vat"])));
            // Rozbicie carries the breakdown register's definition id, 11.
            Assert.Equal(("2", "11"), (Named(text, "Rejestr")[1]["Dekretacja"], Named(text, "Rejestr")[1]["Rozbicie"]));
            // Only 115 VAT is booked on 221. The remaining 1115 of the 1230 gross is split 0.2 to
            // 402 (223) and 0.8 to 403 (892).
            Assert.Equal(new[] { "0 WN 223.00 402", "0 MA 1230.00 201-K", "0 WN 892.00 403", "0 WN 115.00 221" }, Postings(text));
        }

        [Fact]
        public void ThirdPartySellerBecomesTheContractorAndCorrectedDocumentsAreWritten()
        {
            var invoice = PurchaseV3("PLN", 1m, new DateTime(2026, 5, 4));
            invoice.InvoiceType = invoice.invoiceV3.Naglowek.RodzajFaktury = "KOR";
            // A third party with the seller role on a correcting invoice.
            invoice.invoiceV3.TrzeciPodmiot = new List<Podmiot3V3> { new Podmiot3V3 { Rola = RolaPodmiotu3V3.Sprzedawca, DaneIdentyfikacyjne = new PodmiotV3Base.TDaneIdentyfikacyjneV3 { NIP = "2222222222", PelnaNazwa = "Faktor" } } };
            invoice.invoiceV3.Korekta = new Korekta { FaKorygowana = new List<FaKorygowana> { new FaKorygowana { NrFaKorygowanej = "INV-70", DataWystFaKorygowanej = new DateTime(2026, 4, 2), NrKSeFFaKorygowanej = "1111111111-20260402-XYZ" } } };

            var (results, text, _) = Export(Db(), (invoice, PurchaseArgs()));

            Assert.Null(Assert.Single(results).Error);
            // The third party becomes the contractor, and the invoice's own seller becomes
            // Kontrahent2, flagged by jestKontrahent2.
            Assert.Equal("2222222222", Assert.Single(Named(text, "Kontrahent"))["NIP"]);
            Assert.Equal("1111111111", Assert.Single(Named(text, "Kontrahent2"))["NIP"]);
            Assert.Equal("1", Assert.Single(Named(text, "Dokument"))["jestKontrahent2"]);
            var corrected = Assert.Single(Named(text, "dokument korygowany"));
            // The corrected document section takes the number, issue date and KSeF number from
            // FaKorygowana.
            Assert.Equal(("INV-70", "2026-04-02", "1111111111-20260402-XYZ"), (corrected["kod"], corrected["data"], corrected["numerKsef"]));
        }

        [Fact]
        public void ValidationReportsBrokenSectionsIndentationAndFieldLines()
        {
            var text = "INFO{\n\tNazwa programu = Księgowość\n}\nDokument{\n\tsymbol FK = FZ\nkwota = 5\n\tpole bez wartości\n\tZapis{{\n\tkurs =4.2\n";
            var validator = FKHost.Start(Db()).GetRequiredService<IAmsFileValidationService>();

            // Transakcja is listed as required but never appears.
            var errors = validator.ValidateAmsFile(new MemoryStream(Encoding.GetEncoding(1250).GetBytes(text)), new[] { "INFO", "Dokument", "Transakcja" });

            Assert.Equal(new[]
            {
                (6, AmsValidationErrorType.InvalidIndentation), (7, AmsValidationErrorType.InvalidFieldFormat), (8, AmsValidationErrorType.InvalidSectionOpening),
                (9, AmsValidationErrorType.InvalidFieldFormat), (4, AmsValidationErrorType.UnclosedSection), (0, AmsValidationErrorType.MissingRequiredSection)
            }, errors.Select(e => (e.LineNumber, e.ErrorType)));
            Assert.Equal("Brakuje wymaganej sekcji 'Transakcja'", errors.Last().Description);
        }

        [Fact]
        public void BookingTemplateChecksRegistersPositionsAndBreakdownRules()
        {
            var service = FKHost.Start(Db()).GetRequiredService<IKSeFBookingTemplateService>();
            // Purchase template with two 221 records (orders 3 and 4). The test expects it to need
            // one main register plus one breakdown register.
            var template = PurchaseArgs(Rec(0, 4, AccountSide.Wn, 221)).BookingTemplate;
            AmsFileVatRegister Main() => new AmsFileVatRegister { Id = 1, Name = "Zakup" };
            AmsFileVatRegister Breakdown(RegisterBreakdownType type) => new AmsFileVatRegister { Id = 2, VatRegisterBreakdownParentId = 1, RegisterKind = RegisterKind.VAT, VatRegisterBreakdownType = type };
            var vat = new List<RodzajFaktury> { RodzajFaktury.VAT };

            // The sale template with a single register passes with no messages.
            Assert.Empty(service.Validate(SaleArgs().BookingTemplate, new List<AmsFileVatRegister> { Main() }, vat));
            Assert.Empty(service.Validate(template, new List<AmsFileVatRegister> { Main(), Breakdown(RegisterBreakdownType.FixedAssets50) }, vat));
            // One register, or two main registers on the next line, each give the single-register
            // message.
            Assert.Contains("jednym rejestrem VAT", Assert.Single(service.Validate(template, new List<AmsFileVatRegister> { Main() }, vat)));
            Assert.Contains("jednym rejestrem VAT", Assert.Single(service.Validate(template, new List<AmsFileVatRegister> { Main(), Main() }, vat)));
            // A breakdown of type Other is rejected.
            Assert.Contains("nieobsługiwane parametry", Assert.Single(service.Validate(template, new List<AmsFileVatRegister> { Main(), Breakdown(RegisterBreakdownType.Other) }, vat)));
            // A FixedAssets100 breakdown with the advance-invoice kind gives the ROZ message.
            Assert.Contains("Typ dokumentu ROZ", Assert.Single(service.Validate(template, new List<AmsFileVatRegister> { Main(), Breakdown(RegisterBreakdownType.FixedAssets100) }, new List<RodzajFaktury> { RodzajFaktury.FZaliczkowa })));
            // One position 1 record has Parallel without Create, while its partner has the full
            // OnDemand set.
            var parallelWithoutCreate = PurchaseArgs(Rec(1, 1, AccountSide.Wn, 401, 0, ParallelPostingMarkerType.Parallel), Rec(1, 2, AccountSide.Ma, 201, 1, OnDemand)).BookingTemplate;
            Assert.Contains("bez rozksięgowań", Assert.Single(service.Validate(parallelWithoutCreate, new List<AmsFileVatRegister> { Main() }, vat)));
        }

        [Fact]
        public async System.Threading.Tasks.Task DeletingATemplatePublishesTheEvent()
        {
            var provider = FKHost.Start(Db());

            // Deleting template 5 publishes exactly one event listing its id. The host's
            // dispatcher keeps every published event in Published.
            await provider.GetRequiredService<IKSeFBookingTemplateService>().ProcessBookingTemplateDeletedAsync(5);

            var published = Assert.IsType<KSeFBookingTemplateDeletedEvent>(Assert.Single(((EventsDispatcher)provider.GetRequiredService<IEventsDispatcher>()).Published));
            Assert.Equal(new[] { 5 }, published.TemplateIds);
        }

        [Fact]
        public void ImportSettingsAreTheStoredOnesWithDefaultsForUnsetValues()
        {
            // With nothing stored, the defaults are period 2, items 2, issue date 1, no VAT to
            // CIT/PIT link, and the same default method for both rates.
            var defaults = FKHost.Start(Db()).GetRequiredService<IKSeFImportSettingsProvider>().GetKSeFImportSettings();
            Assert.Equal((2, 2, 1, false, "pobrany z faktury KSeF", "pobrany z faktury KSeF"),
                (defaults.OperationDateForPeriod, defaults.OperationDateForItems, defaults.OperationDateForIssueDate, defaults.CurrencyRateVatEqualsCitPit, defaults.VatCurrencyRateMethod, defaults.CitPitCurrencyRateMethod));

            var db = Db();
            // Only some settings are stored. OperationDateForItems and CitPitCurrencyRateMethod
            // are left unset, and the expected tuple shows they keep their defaults.
            StoreImportSettings(db, new KSeFImportSettings { OperationDateForPeriod = { Value = 1 }, OperationDateForIssueDate = { Value = 2 }, CurrencyRateVatEqualsCitPit = { Value = true }, VatCurrencyRateMethod = { Value = "wg daty operacji" } });
            var stored = FKHost.Start(db).GetRequiredService<IKSeFImportSettingsProvider>().GetKSeFImportSettings();
            Assert.Equal((1, 2, 2, true, "wg daty operacji", "pobrany z faktury KSeF"),
                (stored.OperationDateForPeriod, stored.OperationDateForItems, stored.OperationDateForIssueDate, stored.CurrencyRateVatEqualsCitPit, stored.VatCurrencyRateMethod, stored.CitPitCurrencyRateMethod));
        }

        [Fact]
        public void UnreadableImportSettingsGiveTheSettingsReadError()
        {
            var db = Db();
            // A value that is not XML. The provider is expected to throw
            // InvalidOperationException, with the parse failure as the inner exception.
            db.CommonUserSettings.Add(new CommonUserSetting { App = "FK", SettingKey = "KSeFImportSettings", SettingName = "Settings", Value = "<nie-xml" });

            var error = Assert.Throws<InvalidOperationException>(() => FKHost.Start(db).GetRequiredService<IKSeFImportSettingsProvider>().GetKSeFImportSettings());

            Assert.Equal("Nie udało się odczytać ustawień importu KSeF.", error.Message);
            Assert.NotNull(error.InnerException);
        }
    }
}
