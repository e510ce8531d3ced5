/*
 * Turns a KSeF invoice in the V3 schema, reached through invoice.invoiceV3, into the header, VAT
 * register, accounting record, contractor, correction and transaction data from which an AMS
 * export is written. Validate is meant to run first: the Get methods read the invoice header
 * without null checks, and GetOperationDate throws when the header is missing.
 * GetAccountingRecords returns an IdForSettlement that a caller can pass back into
 * GetTransactionData. For purchase invoices that pass the resolver's
 * ShouldUsePurchaseInvoiceCurrencyRateSettings check, exchange rates come from the resolver at the
 * computed operation date. Otherwise they come from its default invoice rates, or from the first
 * line's KursWaluty or the header's advance rate.
 */
using Sage.PL.Common.Business.Interfaces.Metadata.Repositories;
using Sage.PL.Common.Business.Interfaces.Settings.Enums;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.ApplicationLayer.ValueObjects;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.DTO;
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvomex.PL.Common.eArchive.DTO;

using FV3 = Lorvomex.PL.Common.eArchive.DTO.FA3;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Implements the V3 variant of the AMS data provider. Shared logic such as
    /// CollectVatRegisterEntries, GetMainRecords, GetParallelRecords and the ROZ helpers comes from
    /// the base class, and this class supplies the V3-specific reading of the invoice.
    /// </summary>
    public class KSeFInvoiceAmsDataProviderV3 : KSeFInvoiceAmsDataProviderBase, IKSeFInvoiceAmsDataProvider
    {
        /// <summary>
        /// Queried by GetInterestRateInfoV3 only when the interest setting selects statutory
        /// interest.
        /// </summary>
        private readonly IStatutoryInterestRateRepository _statutoryInterestRateRepository;
        /// <summary>
        /// Source of the "Naliczanie Odsetek" settings that decide which interest type and rate go
        /// into the transaction data.
        /// </summary>
        private readonly ICommonUserSettingsRepository _commonUserSettingsRepository;
        /// <summary>
        /// Single resolver instance used for every validation, resolution and default-rate lookup
        /// of purchase currency rates in this provider.
        /// </summary>
        private readonly KSeFPurchaseInvoiceCurrencyRateResolver _currencyRateResolver;

        public KSeFInvoiceAmsDataProviderV3(
            IStatutoryInterestRateRepository statutoryInterestRateRepository,
            ICommonUserSettingsRepository commonUserSettingsRepository,
            ICurrencyRateRepository currencyRateRepository = null)
        {
            _statutoryInterestRateRepository = statutoryInterestRateRepository;
            _commonUserSettingsRepository = commonUserSettingsRepository;
            // The resolver is built here from the optional repository, which defaults to null when
            // the caller omits it; this provider does not inspect that argument itself.
            _currencyRateResolver = new KSeFPurchaseInvoiceCurrencyRateResolver(currencyRateRepository);
        }

        /// <summary>
        /// Returns true only when the invoice exists and PodsumowanieVat is non-null with at least
        /// one element. This decides whether VAT registers and amounts are taken from the summary
        /// or rebuilt from invoice lines.
        /// </summary>
        protected override bool HasVatSummary(KsefInvoice invoice) =>
            invoice != null && (invoice.invoiceV3?.PodsumowanieVat?.Any() ?? false);

        /// <summary>
        /// Waliduje wymagane dane faktury KSeF V3 przed importem AMS.
        /// Sprawdza obecność obiektu fakturyV3 i podstawowych danych nagłówkowych, zakupowych ustawień walutowych,
        /// które potrzebne są do zbudowania poprawnego rekordu AMS. Zwraca komunikat błędu przerywający import,
        /// lub null gdy dane są wystarczające do dalszego przetwarzania.
        /// </summary>
        public string Validate(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            // The checks run in order, and each returns a message that stops the import. Checking
            // the V3 object before the header keeps the later dereference of
            // invoice.invoiceV3.Naglowek from failing.
            if (invoice?.invoiceV3 == null)
                return "Brak danych obiektu 'FakturaV3'";

            // A missing header must be caught here, because GetHeaderData, GetOperationDate and
            // the currency check below all read Naglowek directly.
            if (invoice?.invoiceV3?.Naglowek == null)
                return "Brak danych obiektu 'NaglowekV3'";

            // A document flagged TP in the header cannot be booked to an incidental contractor, so
            // this combination is rejected before any amount-level checks run.
            if (invoice.invoiceV3.Naglowek.TP && bookingArgs?.IsIncidentalContractor == true)
                return TpIncidentalContractorErrorMessage;

            // The ?? chain returns the first non-null message. The currency-rate check, which
            // computes an operation date and may query rates, therefore runs only when the
            // charges, deductions and ROZ surplus checks all pass.
            return ValidateChargesAndDeductions((invoice, bookingArgs)) ??
                   ValidateRozWithSurplus((invoice, bookingArgs)) ??
                   ValidatePurchaseInvoiceCurrencyRateSettings(invoice, bookingArgs, exportContext);
        }

        /// <summary>
        /// Konstruuje dane nagłówkowe rekordu AMS na podstawie nagłówka faktury KSeF V3.
        /// Ustala opis (z opisu szablonu lub z pozycji faktury), typ dokumentu, datę wystawienia, datę dostawy,
        /// walutę, numer, datę operacji (z priorytetem: data dostawy, okres faktury, pozycje, data wystawienia),
        /// okres fakturowania, flagę MPP. Dla faktur zakupowych z ustawieniami kursów ustawia kursy walutowe (VAT i CIT)
        /// ustalone przez resolver kursów; dla dokumentów specjalnych sprzedaży przepisuje kurs faktury do kursów VAT i CIT.
        /// </summary>
        public AmsHeaderData GetHeaderData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            // The invoice header is assumed non-null here; Validate guarantees this when it has
            // been called first.
            FV3.FakturaV3 ksefInvoice = invoice.invoiceV3;
            // EnsureSettings turns a possibly missing ImportSettings from the export context into
            // a usable settings object, so GetOperationDate can read its date options.
            KSeFImportSettingsDTO settings = KSeFPurchaseInvoiceCurrencyRateResolver.EnsureSettings(exportContext?.ImportSettings);
            // Computed once and reused both as DataOperacji and as the date at which purchase
            // currency rates are resolved, so the two always agree.
            DateTime operationDate = GetOperationDate(ksefInvoice, settings);
            // Kurs starts as the first line's currency rate, or the header advance rate for
            // ZAL/ROZ invoices without lines. The branches below may replace or clear it.
            var header = new AmsHeaderData
            {
                Opis = GetDescriptionForDocumentV3(bookingArgs, invoice),
                RodzajFaktury = ksefInvoice.Naglowek.RodzajFaktury,
                DataWystawienia = ksefInvoice.Naglowek.DataWystawienia,
                DataDostawy = ksefInvoice.Naglowek.DataDostawy,
                KodWaluty = ksefInvoice.Naglowek.KodWaluty,
                Numer = ksefInvoice.Naglowek.Numer,
                DataOperacji = operationDate,
                OkresOd = ksefInvoice.Naglowek.OkresFaktury?.DataOd,
                OkresDo = ksefInvoice.Naglowek.OkresFaktury?.DataDo,
                FlagaMpp = ksefInvoice.Adnotacje?.PodzielonaPlatnosc,
                AtrJpkV7 = GetDocumentAtrJpkV7V3(invoice),
                Kurs = GetExchangeRateV3(ksefInvoice)
            };

            // This branch applies only to purchase invoices that the resolver says should use the
            // configured rate settings. Purchase invoices failing that check fall through both
            // branches and keep Kurs from the invoice.
            if (!IsSaleInvoice(invoice) &&
                KSeFPurchaseInvoiceCurrencyRateResolver.ShouldUsePurchaseInvoiceCurrencyRateSettings(invoice, bookingArgs))
            {
                var rates = ResolvePurchaseInvoiceCurrencyRates(invoice, bookingArgs, operationDate, settings);
                // For special booking patterns, the VAT and CIT rates are kept apart, each with
                // its own date and table, and the single Kurs is cleared so that only the split
                // rates are exported.
                if (IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern))
                {
                    header.Kurs = null;
                    header.KursVat = rates.VatRate;
                    header.DataVat = rates.VatDate;
                    // A table number of 0 or below is treated as "no table" and written as null
                    // rather than 0.
                    header.TabelaKursuVat = rates.VatTable > 0 ? rates.VatTable : (int?)null;
                    header.KursCit = rates.CitPitRate;
                    header.DataCit = rates.CitPitDate;
                    header.TabelaKursuCit = rates.CitPitTable > 0 ? rates.CitPitTable : (int?)null;
                }
                else
                {
                    // For ordinary patterns, one rate is exported: the resolved VAT rate replaces
                    // the invoice rate, and its table goes into Tabela.
                    header.Kurs = rates.VatRate;
                    header.Tabela = rates.VatTable > 0 ? rates.VatTable : (int?)null;
                }
            }
            else if (IsSaleInvoice(invoice) && IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern))
            {
                header.KursVat = header.Kurs;
                header.KursCit = header.Kurs;
            }

            return header;
        }

        /// <summary>
        /// Konstruuje wpisy rejestrów VAT (głównego i rozbiciowych) na podstawie faktury KSeF V3.
        /// Wymaga rejestru głównego w ustawieniach księgowania. Pozycje rejestru powstają z podsumowania VAT,
        /// dla korekty do zera z wierszy bez kwot, a w pozostałych przypadkach z wierszy faktury.
        /// Dla faktur walutowych przelicza kwoty na PLN kursem VAT. Generuje również wpisy rejestrów rozbiciowych
        /// (procentowych i zaokrąglających) gdy ustawienia tego wymagają. Zwraca dane rejestrów gotowe do zapisu.
        /// </summary>
        public AmsVatRegisterData GetVatRegisters(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            // An empty result is returned when the header is missing, no VAT register lacks a
            // breakdown parent, or that register's name is blank. No entries are produced in that
            // case.
            if (!ValidateInvoiceForVatV3(invoice.invoiceV3, bookingArgs, out AmsFileVatRegister mainRegister))
                return new AmsVatRegisterData();

            // The breakdown register comes from the base class; it is passed along with the
            // percent and rounding flags so that CollectVatRegisterEntries can split amounts
            // across registers.
            AmsFileVatRegister breakdownRegister = GetBreakdownRegister(bookingArgs);

            // For purchase invoices using the rate settings, this is the resolved VAT rate;
            // otherwise it is the resolver's default invoice rate. A null value lets
            // CreateInvoiceContextV3 fall back to the invoice's own rate.
            decimal? exchangeRate = GetPurchaseInvoiceCurrencyRates(invoice, bookingArgs, exportContext).VatRate;

            // The context fixes, for the whole invoice, whether amounts are converted (non-PLN
            // currency), the rate used, the ROZ flag and the cash-basis flag.
            InvoiceContextHelper context = CreateInvoiceContextV3(invoice, exchangeRate);
            IEnumerable<VatRegisterHelper> helpers = GetVatRegisterHelperV3(invoice, context);

            var mainEntries = new List<VatRegisterHelper>();
            var entries = new List<(AmsFileVatRegister register, VatRegisterHelper helper)>();
            // A positive percent or rounding assignment switches on the matching kind of breakdown
            // entry when helpers are distributed over registers.
            bool isPercentRegister = bookingArgs.BreakdownRegisterPercent > 0;
            bool isRoundingRegister = bookingArgs.VatRoundingRegisterAssignment > 0;

            // Each helper may yield entries for the main register and for the breakdown register.
            // The tuple list keeps each register with its helper so the mapping below can read
            // both.
            foreach (VatRegisterHelper helper in helpers)
            {
                CollectVatRegisterEntries(
                    helper, mainRegister, breakdownRegister,
                    isPercentRegister, isRoundingRegister,
                    mainEntries, entries);
            }

            // Gross values are not read from the invoice: each entry's Brutto is Netto + Vat, and
            // BruttoWaluta is NettoWaluta + VatWaluta. For example, 425.67 net and 97.90 VAT give
            // 523.57.
            return new AmsVatRegisterData
            {
                Entries = entries.Select(e => new AmsVatRegisterEntry
                {
                    Nazwa = e.register.Name,
                    StawkaPodatku = e.helper.TaxRate,
                    Netto = e.helper.Netto,
                    Vat = e.helper.Vat,
                    Brutto = e.helper.Netto + e.helper.Vat,
                    NettoWaluta = e.helper.NettoInCurrency,
                    VatWaluta = e.helper.VatInCurrency,
                    BruttoWaluta = e.helper.NettoInCurrency + e.helper.VatInCurrency,
                    AtrJpkV7 = e.helper.AtrJpkV7,
                    MetodaKasowa = e.helper.IsCashBasis,
                    TypRejestru = e.register.PurchaseRegisterType,
                    ZnacznikRejestru = e.register.Marker,
                    Usluga = e.register.ServiceMarker,
                    UE = e.register.UeMarker,
                    TypRozbiciaRejestru = e.register.VatRegisterBreakdownType,
                    Rozbicie = e.register.RegistryDefinitionId
                }).ToList()
            };
        }

        /// <summary>
        /// Konstruuje główne wiersze kont księgowych (rekordy do zapisu w AMS) na podstawie faktury KSeF V3.
        /// Przygotowuje wiersze wejściowe z szablonu księgowania, ustala flagę walutową, kursy CIT/VAT,
        /// kwoty z faktury i dane rejestrów VAT. Następnie tworzy rekordy główne (z głównych wierszy szablonu),
        /// aktualizuje kurs walutowy rekordu VAT dla dokumentów specjalnych i tworzy wiersze równoległe
        /// dla rozliczeń, obciążeń i potrąceń oraz nadwyżki faktury rozliczeniowej.
        /// Zwraca dane kont księgowych gotowe do wygenerowania pliku AMS.
        /// </summary>
        public AmsAccountingRecordsData GetAccountingRecords(KsefInvoice invoice, AmsFileBookingArgs bookingArgs,IKSeFAmsExportContext exportContext)
        {
            // Only template records at position 0 are used, sorted by Order. When
            // bookingArgs.Records is null, the list stays null and is passed on as null.
            List<TemplateRecord> templateRecords = bookingArgs.Records?
                .Where(r => r.Position == 0)
                .OrderBy(r => r.Order)
                .ToList();

            ValidateRecords(templateRecords, bookingArgs.BreakdownRegisterPercent);

            string currencyCode = invoice.invoiceV3.Naglowek.KodWaluty;
            // An empty currency code is treated like PLN. Only a non-empty code other than "PLN"
            // turns on conversion and currency fields.
            bool hasForeignCurrency = !string.IsNullOrEmpty(currencyCode) && currencyCode != "PLN";

            KSeFPurchaseInvoiceCurrencyRateResolver.PurchaseInvoiceCurrencyRates purchaseInvoiceCurrencyRates =
                GetPurchaseInvoiceCurrencyRates(invoice, bookingArgs, exportContext);
            // The booking rate for foreign invoices is taken, in order, from the resolved CIT/PIT
            // rate, the invoice's own rate, and finally 1. PLN invoices always use 1, so amounts
            // pass through unchanged.
            decimal exchangeRate = hasForeignCurrency
                ? (purchaseInvoiceCurrencyRates.CitPitRate ?? GetExchangeRateV3(invoice.invoiceV3) ?? 1m)
                : 1m;
            // A CIT/PIT table number is carried only for foreign-currency invoices; PLN records
            // get null.
            int? citPitTable = hasForeignCurrency ? purchaseInvoiceCurrencyRates.CitPitTable : (int?)null;
            bool isSettlementCorrection = IsRozWithoutSummary(invoice);
            bool isZeroCorrectionInvoice = IsZeroCorrectionInvoice(invoice);
            // The VAT rate may differ from the booking rate. For example, a resolved VAT rate of
            // 4.30 with a CIT rate of 4.28 converts VAT at 4.30 and net at 4.28. Without a
            // resolved VAT rate, the booking rate is used.
            decimal vatExchangeRate = hasForeignCurrency
                ? (purchaseInvoiceCurrencyRates.VatRate ?? exchangeRate)
                : exchangeRate;
            InvoiceAmountsHelper amounts = CalculateAmountsV3(invoice, exchangeRate, vatExchangeRate);

            // The VAT helpers are rebuilt with the resolved VAT rate, so register-linked amounts
            // in the main records match what GetVatRegisters produces for the same invoice.
            var recalculatedHelpers = RecomputeVatRegisterHelpersV3(invoice, bookingArgs, purchaseInvoiceCurrencyRates.VatRate);

            var mainRecords = GetMainRecords(
                invoice.invoiceBound, templateRecords, currencyCode, hasForeignCurrency,
                exchangeRate, citPitTable, isSettlementCorrection, isZeroCorrectionInvoice,
                amounts, bookingArgs, exportContext, recalculatedHelpers);

            // This must run after the main records exist. For foreign purchase invoices with a
            // special pattern, it overwrites the rate and table of the VAT-side record with the
            // resolved VAT rate.
            UpdateVatRecordCurrencyRate(mainRecords, invoice, bookingArgs, hasForeignCurrency, purchaseInvoiceCurrencyRates);

            // Parallel records are derived from the finished main records, so they reflect any
            // rate change made just above.
            var parallelRecords = GetParallelRecords(
                bookingArgs, mainRecords, currencyCode, hasForeignCurrency, exchangeRate, citPitTable);

            // Charges and deductions from the V3 invoice adjust the parallel records for
            // settlements. Null sums are passed through to the base method unchanged.
            decimal? chargesSum = GetChargesSum(invoice.invoiceV3);
            decimal? deductionsSum = GetDeductionsSum(invoice.invoiceV3);
            UpdateParallelsForSettlements(
                parallelRecords, bookingArgs, exportContext, currencyCode, hasForeignCurrency,
                exchangeRate, citPitTable, chargesSum, deductionsSum);

            // For a settlement invoice with a surplus, the surplus is converted at the booking
            // rate and rounded half away from zero. For example, 0.50 at 4.29 gives 2.145, which
            // is written as 2.15, not the 2.14 that banker's rounding would give.
            if (IsRozWithSurplus(invoice))
            {
                decimal roz = GetRozSurplus(invoice);
                decimal rozPln = Math.Round(roz * exchangeRate, 2, MidpointRounding.AwayFromZero);
                UpdateParallelsForRozWithSurplus(parallelRecords, currencyCode, hasForeignCurrency, exchangeRate, citPitTable, roz, rozPln);
            }

            // Currency fields in parallel records are written only for foreign invoices booked
            // with a non-special pattern. Main records carry currency fields for every foreign
            // invoice.
            bool isNonSaleSpecialType = hasForeignCurrency && !IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern);
            bool writeCurrencyInParallel = isNonSaleSpecialType;

            // ZeroAmounts is also true when mainRecords is empty, because All returns true on an
            // empty sequence. IdForSettlement comes from the first record that
            // IsRegularContractorRecord accepts, or is null when no record matches.
            return new AmsAccountingRecordsData
            {
                MainRecords = mainRecords,
                ParallelRecords = parallelRecords,
                ZeroAmounts = mainRecords.All(r => r.Amount == 0),
                IdForSettlement = mainRecords.FirstOrDefault(IsRegularContractorRecord)?.IdForSettlement,
                WriteCurrencyFieldsInMain = hasForeignCurrency,
                WriteCurrencyFieldsInParallel = writeCurrencyInParallel
            };
        }

        /// <summary>
        /// Konstruuje dane kontrahenta z faktury KSeF V3.
        /// Zależnie od kierunku faktury kontrahentem jest sprzedawca albo nabywca. Dla faktur zakupu, gdy na fakturze
        /// występuje podmiot trzeci o roli sprzedawcy, to on staje się kontrahentem głównym, a podmiot z faktury
        /// trafia do kontrahenta dodatkowego (Kontrahent2).
        /// Konstruuje obiekt AmsContractorData z NIPem, nazwą, adresem, e-mailem i telefonem.
        /// </summary>
        public AmsContractorData GetContractorData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs)
        {
            var ksefInvoice = invoice.invoiceV3;
            // On a purchase the counterparty is the seller, on a sale the buyer.
            var contractor = invoice.invoiceBound == InvoiceBoundEnumType.Purchase
                ? ksefInvoice.Sprzedawca
                : ksefInvoice.Nabywca;

            // When true, the invoice names a third party in the seller role, and that party is
            // exported as the main counterparty instead of the seller.
            bool hasOwnBankAccount = false;
            AmsContractorData mainCounterparty = null;
            AmsContractorData parallelCounterparty = null;
            if (invoice.invoiceBound == InvoiceBoundEnumType.Purchase)
            {
                // Only the first third party with the Sprzedawca role is used; any further ones
                // are ignored.
                var trzeciSprzedawca = ksefInvoice.TrzeciPodmiot?.FirstOrDefault(p => p.Rola == FV3.RolaPodmiotu3V3.Sprzedawca);
                hasOwnBankAccount = trzeciSprzedawca != null;
                if (hasOwnBankAccount)
                {
                    mainCounterparty = ExtractContractorDataV3(trzeciSprzedawca, trzeciSprzedawca.DaneIdentyfikacyjne);
                    // The seller from the invoice is kept as the secondary counterparty so its
                    // data is not lost when the third party takes the main place.
                    parallelCounterparty = ExtractContractorDataV3(contractor, contractor?.DaneIdentyfikacyjne);
                }
            }

            // Sales, and purchases without a third-party seller, use the direct counterparty. If
            // that counterparty is missing, ExtractContractorDataV3 returns null and so does this
            // method.
            if (!hasOwnBankAccount)
            {
                mainCounterparty = ExtractContractorDataV3(contractor, contractor?.DaneIdentyfikacyjne);
            }

            if (mainCounterparty != null)
            {
                // Kontrahent2 stays null unless a third-party seller was found.
                mainCounterparty.Kontrahent2 = parallelCounterparty;
            }

            return mainCounterparty;
        }

        /// <summary>
        /// Konstruuje dane faktury korygowanej z faktury KSeF V3.
        /// Gdy faktura zawiera w sekcji Korekta listę faktur korygowanych (FaKorygowana),
        /// mapuje ją na listę AmsCorrectedDocument z numerem faktury, datą wystawienia i numerem KSeF.
        /// W przeciwnym razie zwraca pusty obiekt AmsCorrectionData.
        /// </summary>
        public AmsCorrectionData GetCorrectionData(KsefInvoice invoice)
        {
            // A non-null object is returned even when the invoice has no correction section, so
            // callers get an empty CorrectedDocuments collection rather than null.
            var data = new AmsCorrectionData();

            if (invoice.invoiceV3?.Korekta?.FaKorygowana != null)
            {
                // Corrected invoices are copied in their order on the invoice, one
                // AmsCorrectedDocument per FaKorygowana entry, with no filtering or
                // de-duplication.
                foreach (var korygowana in invoice.invoiceV3.Korekta.FaKorygowana)
                {
                    data.CorrectedDocuments.Add(new AmsCorrectedDocument
                    {
                        NrFaKorygowanej = korygowana.NrFaKorygowanej,
                        DataWystFaKorygowanej = korygowana.DataWystFaKorygowanej,
                        NrKSeFFaKorygowanej = korygowana.NrKSeFFaKorygowanej
                    });
                }
            }

            return data;
        }

        /// <summary>
        /// Konstruuje dane dodatkowe transakcji z faktury KSeF V3.
        /// Pobiera stopę i typ stopy odsetek z ustawień naliczania odsetek,
        /// numer rachunku bankowego z sekcji Platnosc (dla faktur zakupu),
        /// termin płatności i status zapłaty. Zwraca obiekt AmsTransactionData
        /// lub null gdy faktura nie zawiera informacji o płatności.
        /// </summary>
        public AmsTransactionData GetTransactionData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, int? idForSettlement)
        {
            var ksefInvoice = invoice.invoiceV3;

            // Without a Platnosc section there is no transaction data at all, so no interest
            // settings or bank account are read.
            if (ksefInvoice?.Platnosc == null)
                return null;

            (int InterestType, string InterestRate) = GetInterestRateInfoV3(invoice.invoiceV3, invoice.invoiceBound);

            // Stays null for sales, so the exported RachunekBankowy distinguishes sales (null)
            // from purchases without an account (empty string).
            string accountNumber = null;

            if (invoice.invoiceBound == InvoiceBoundEnumType.Purchase)
            {
                // Only purchases carry the seller's bank account; a missing account gives an empty
                // string, while sales give null.
                accountNumber = ksefInvoice.Platnosc?.RachunekBankowy?.FirstOrDefault()?.NrRBPL ?? string.Empty;
            }

            // Only the first TerminPlatnosci entry is exported as the due date; with no entries it
            // is null.
            return new AmsTransactionData
            {
                Zaplacono = ksefInvoice.Platnosc.Zaplacono,
                TerminPlatnosci = ksefInvoice.Platnosc?.TerminPlatnosci?.FirstOrDefault()?.TerminPlatnosci,
                IdDlaRozliczen = idForSettlement,
                RachunekBankowy = accountNumber,
                Stopa = InterestRate,
                TypStopyOdsetek = InterestType
            };
        }

        #region VAT Register Helpers

        /// <summary>
        /// Weryfikuje, czy faktura i ustawienia rezerwacji są poprawne do generowania rejestrów VAT.
        /// Sprawdza nagłówek faktury, obecność głównego rejestru VAT w ustawieniach rezerwacji
        /// i wypełnienie nazwy rejestru.
        /// </summary>
        private static bool ValidateInvoiceForVatV3(FV3.FakturaV3 invoice, AmsFileBookingArgs bookingArgs, out AmsFileVatRegister mainRegister)
        {
            // The main register is the first register with no VatRegisterBreakdownParentId.
            // Registers that have a parent are breakdown registers and are never chosen here.
            mainRegister = bookingArgs?.VatRegisters?.FirstOrDefault(x => !x.VatRegisterBreakdownParentId.HasValue);
            // The header check and the register check are both needed: a register without a name
            // makes the invoice unusable for VAT registers even when the header is present.
            return invoice?.Naglowek != null && !string.IsNullOrWhiteSpace(mainRegister?.Name);
        }

        /// <summary>
        /// Tworzy kontekst faktury KSeF V3 zawierający informacje o walucie, typie faktury RO i kursie wymiany.
        /// </summary>
        private InvoiceContextHelper CreateInvoiceContextV3(KsefInvoice ksefInvoice, decimal? exchangeRateOverride = null)
        {
            var invoice = ksefInvoice.invoiceV3;
            // The ROZ flag makes VatRegisterFromInvoiceLinesV3 emit zero amounts for every rate
            // group.
            bool isRoz = IsRozType(ksefInvoice);
            string currencyCode = invoice.Naglowek.KodWaluty;
            bool isForeignCurrency = !string.IsNullOrEmpty(currencyCode) && currencyCode != "PLN";
            // The override, normally the resolved VAT rate, takes priority over the invoice rate,
            // and 1 is the last fallback. PLN invoices ignore both and use 1.
            decimal exchangeRate = isForeignCurrency
                ? (exchangeRateOverride ?? (GetExchangeRateV3(invoice) ?? 1m))
                : 1m;
            // A missing Adnotacje section counts as not cash basis.
            bool isCashBasis = invoice.Adnotacje?.MetodaKasowa ?? false;

            return new InvoiceContextHelper(isRoz, isForeignCurrency, exchangeRate, isCashBasis);
        }

        /// <summary>
        /// Generuje <see cref="VatRegisterHelper"/> z podsumowania VAT, dla korekty do zera z wierszy faktury bez kwot,
        /// a w pozostałych przypadkach z wierszy faktury.
        /// </summary>
        private IEnumerable<VatRegisterHelper> GetVatRegisterHelperV3(KsefInvoice ksefInvoice, InvoiceContextHelper context)
        {
            // Source priority is VAT summary first, then the zero-correction path, then invoice
            // lines. A zero-correction invoice that has a summary therefore uses the summary.
            if (HasVatSummary(ksefInvoice))
                return VatRegisterFromVatSummaryV3(ksefInvoice, context, IsSaleInvoice(ksefInvoice));

            if (IsZeroCorrectionInvoice(ksefInvoice))
                return VatRegisterForZeroCorrectionInvoiceV3(ksefInvoice.invoiceV3.Wiersze, IsSaleInvoice(ksefInvoice));

            return VatRegisterFromInvoiceLinesV3(ksefInvoice.invoiceV3.Wiersze, context, IsSaleInvoice(ksefInvoice));
        }

        /// <summary>
        /// Generuje helpery z podsumowania VAT faktury, obliczając kwoty w PLN
        /// na podstawie kursu i mapując atrybut JPK V7.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterFromVatSummaryV3(
            KsefInvoice ksefInvoice,
            InvoiceContextHelper context,
            bool isSaleInvoice)
        {
            var helpers = new List<VatRegisterHelper>();

            // Returns an empty list when there is no summary, even though the caller normally
            // checks HasVatSummary first.
            var summary = ksefInvoice.invoiceV3?.PodsumowanieVat;
            if (summary == null) return helpers;

            foreach (FV3.PodsumowanieVatV3 request in summary)
            {
                // JPK V7 attributes are built only for sale invoices; purchase helpers get null.
                string atrJpkV7 = isSaleInvoice
                    ? GetAtrJpkV7ForTaxRateV3(ksefInvoice.invoiceV3.Wiersze, request.StawkaPodatku)
                    : null;

                // For a foreign invoice, net 100.00 at 4.2567 becomes 425.67. VAT for a foreign
                // sale is taken as KwotaVatKurs unrounded, while other VAT is rounded after
                // conversion. The currency columns carry the original values only for foreign
                // invoices and 0 for PLN ones.
                helpers.Add(new VatRegisterHelper(
                    MapTaxRate(request.StawkaPodatku, isSaleInvoice),
                    context.IsForeignCurrency ? Math.Round(request.WartoscNetto * context.ExchangeRate, 2, MidpointRounding.AwayFromZero) : Math.Round(request.WartoscNetto, 2, MidpointRounding.AwayFromZero),
                    context.IsForeignCurrency && isSaleInvoice ? request.KwotaVatKurs : Math.Round(context.IsForeignCurrency ? request.KwotaVat * context.ExchangeRate : request.KwotaVat, 2, MidpointRounding.AwayFromZero),
                    context.IsForeignCurrency ? Math.Round(request.WartoscNetto, 2, MidpointRounding.AwayFromZero) : 0m,
                    context.IsForeignCurrency ? Math.Round(request.KwotaVat, 2, MidpointRounding.AwayFromZero) : 0m,
                    atrJpkV7,
                    context.IsCashBasis));
            }

            return helpers;
        }

        /// <summary>
        /// Generuje listę <see cref="VatRegisterHelper"/> z wierszy faktury pogrupowanych po stawce VAT, obliczając kwoty
        /// i mapując atrybut JPK V7 do zagregowanej stawki VAT.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterFromInvoiceLinesV3(
            IEnumerable<FV3.WierszV3> lines,
            InvoiceContextHelper context,
            bool isSaleInvoice)
        {
            var helpers = new List<VatRegisterHelper>();
            if (lines == null) return helpers;

            // Materialised once so that the per-group JPK lookup can scan all lines again without
            // re-enumerating the source.
            var linesList = lines.ToList();
            // Lines are grouped by their raw rate code. A group with a null or empty code maps to
            // VAT_NP through MapTaxRate.
            IEnumerable<IGrouping<string, FV3.WierszV3>> groupedLines = linesList.GroupBy(l => l.StawkaPodatku);

            // These are declared outside the loop. For PLN invoices the currency values are never
            // assigned, so they stay 0 for every helper.
            decimal netto = 0;
            decimal vat = 0;
            decimal nettoInCurrency = 0;
            decimal vatInCurrency = 0;

            foreach (IGrouping<string, FV3.WierszV3> grouping in groupedLines)
            {
                if (context.IsForeignCurrency)
                {
                    // A ROZ invoice produces one zero-amount helper per rate. Grouping still takes
                    // place, so the registers list each rate that appears in the lines.
                    nettoInCurrency = context.IsRoz ? 0 : grouping.Sum(x => x.WartoscNetto ?? 0);
                    vatInCurrency = context.IsRoz ? 0 : grouping.Sum(x => x.WartoscVat ?? 0);
                    // Each group is rounded once after summing, not line by line. For example,
                    // lines of 10.005 and 20.00 at rate 1 sum to 30.005 and round to 30.01.
                    netto = context.IsRoz ? 0 : Math.Round(nettoInCurrency * context.ExchangeRate, 2, MidpointRounding.AwayFromZero);
                    vat = context.IsRoz ? 0 : Math.Round(vatInCurrency * context.ExchangeRate, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // Missing WartoscNetto or WartoscVat on a line counts as 0. PLN amounts are
                    // summed without rounding.
                    netto = context.IsRoz ? 0 : grouping.Sum(x => x.WartoscNetto ?? 0);
                    vat = context.IsRoz ? 0 : grouping.Sum(x => x.WartoscVat ?? 0);
                }

                string atrJpkV7 = isSaleInvoice
                    ? GetAtrJpkV7ForTaxRateV3(linesList, grouping.Key)
                    : null;

                helpers.Add(new VatRegisterHelper(
                    MapTaxRate(grouping.Key, isSaleInvoice),
                    netto,
                    vat,
                    nettoInCurrency,
                    vatInCurrency,
                    atrJpkV7,
                    context.IsCashBasis));
            }

            return helpers;
        }

        /// <summary>
        /// Generuje zerowy rejestr VAT dla uproszczonej faktury korekty do zera, używając wierszy faktury
        /// z poprzednimi stawkami VAT, ale bez kwot.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterForZeroCorrectionInvoiceV3(
            IEnumerable<FV3.WierszV3> lines,
            bool isSaleInvoice)
        {
            var helpers = new List<VatRegisterHelper>();
            if (lines == null) return helpers;

            var linesList = lines.ToList();

            // For a zero correction, one helper is emitted per rate present in the lines, with
            // every amount 0. Cash basis is forced to false, so the registers show the rates
            // without moving any value.
            foreach (IGrouping<string, FV3.WierszV3> grouping in linesList.GroupBy(l => l.StawkaPodatku))
            {
                string atrJpkV7 = isSaleInvoice
                    ? GetAtrJpkV7ForTaxRateV3(linesList, grouping.Key)
                    : null;

                helpers.Add(new VatRegisterHelper(
                    MapTaxRate(grouping.Key, isSaleInvoice),
                    0m,
                    0m,
                    0m,
                    0m,
                    atrJpkV7,
                    false));
            }

            return helpers;
        }

        /// <summary>
        /// Szuka w wierszach faktury wartości atrybutu JPK V7 dla określonej stawki VAT,
        /// uwzględniając kwalifikacje podatku i transformacje wartości stawek.
        /// </summary>
        private static string GetAtrJpkV7ForTaxRateV3(IEnumerable<FV3.WierszV3> wiersze, string taxRate)
        {
            if (wiersze == null)
                return null;

            // A line matches when its rate equals the requested one or is paired with it: VAT_22
            // with VAT_23, VAT_7 with VAT_8, VAT_3 with VAT_4. Lines with StanPrzed true (the
            // state before a correction) are skipped, and the GTU values of the remaining lines go
            // to BuildAtrJpkV7.
            return BuildAtrJpkV7(
                wiersze
                    .Where(w => (w.StawkaPodatku == taxRate ||
                                 (taxRate == "VAT_23" && w.StawkaPodatku == "VAT_22" ||
                                  taxRate == "VAT_8" && w.StawkaPodatku == "VAT_7" ||
                                  taxRate == "VAT_4" && w.StawkaPodatku == "VAT_3")) &&
                                w.StanPrzed != true)
                    .Select(w => w.GTU));
        }

        /// <summary>
        /// The checks run in order, so an empty code or any code containing VAT_NP maps to VAT_NP
        /// before the zero-rate check. VAT_OO maps to VAT_NP only for sales. Every other code is
        /// returned unchanged.
        /// </summary>
        private static string MapTaxRate(string taxRate, bool isSaleInvoice)
        {
            if (string.IsNullOrEmpty(taxRate))
                return "VAT_NP";

            if (taxRate.Contains("VAT_NP"))
                return "VAT_NP";

            if (isSaleInvoice && taxRate == "VAT_OO")
                return "VAT_NP";

            if (taxRate.Contains("VAT_0"))
                return "VAT_0";

            return taxRate;
        }

        #endregion VAT Register Helpers

        #region Accounting

        /// <summary>
        /// The purchase flag is passed on as the useExchangeRateForVat argument. Purchase invoices
        /// convert VAT with the VAT rate, while sale invoices with a summary take the PLN VAT
        /// already stated on the invoice.
        /// </summary>
        private InvoiceAmountsHelper CalculateAmountsV3(KsefInvoice ksefInvoice, decimal exchangeRate, decimal? vatExchangeRate = null)
        {
            var isPurchaseInvoice = !IsSaleInvoice(ksefInvoice);
            decimal vatRate = vatExchangeRate ?? exchangeRate;

            // A zero-correction invoice takes this path before the summary check, so its amounts
            // come from the base zero calculation even if a summary exists.
            if (IsZeroCorrectionInvoice(ksefInvoice))
                return CalculateZeroCorrectionInvoice(exchangeRate);

            if (HasVatSummary(ksefInvoice))
                return CalculateFromSummariesV3(ksefInvoice.invoiceV3.PodsumowanieVat, exchangeRate, vatRate, isPurchaseInvoice);

            return CalculateFromInvoiceLinesV3(ksefInvoice, exchangeRate, vatRate, isPurchaseInvoice);
        }

        /// <summary>
        /// Sums WartoscNetto over all summary rows; returns 0 when there is no summary.
        /// </summary>
        protected override decimal GetNettoSummarySum(KsefInvoice ksefInvoice) =>
            ksefInvoice.invoiceV3.PodsumowanieVat?.Sum(p => p.WartoscNetto) ?? 0m;

        /// <summary>
        /// Oblicza kwoty z faktury V3 na podstawie podsumowania VAT (nagłówek), z możliwością ustawienia innego kursu dla rejestru VAT.
        /// </summary>
        private static InvoiceAmountsHelper CalculateFromSummariesV3(
            IEnumerable<FV3.PodsumowanieVatV3> summaries,
            decimal exchangeRate,
            decimal exchangeRateForVatRecord,
            bool useExchangeRateForVat)
        {
            // The PLN totals are accumulated row by row, each row rounded half away from zero, so
            // they can differ from the currency total multiplied once by the rate.
            var kwotaNettoPLN = 0M;
            var kwotaVatPLN = 0M;
            var kwotaBrutPLN = 0M;

            // The currency totals are plain sums with no rounding; gross is always net plus VAT.
            decimal netto = summaries.Sum(p => p.WartoscNetto);
            decimal vat = summaries.Sum(p => p.KwotaVat);
            decimal brutto = netto + vat;

            foreach (var summary in summaries)
            {
                kwotaNettoPLN += Math.Round(summary.WartoscNetto * exchangeRate, 2, MidpointRounding.AwayFromZero);
                // Purchase VAT in PLN uses the VAT rate, for example 23.00 at 4.30 gives 98.90.
                // Sale VAT uses each row's KwotaVatKurs as given.
                kwotaVatPLN += useExchangeRateForVat ? Math.Round(summary.KwotaVat * exchangeRateForVatRecord, 2, MidpointRounding.AwayFromZero) : summary.KwotaVatKurs;
                if (useExchangeRateForVat)
                {
                    // For purchases, gross PLN is rounded from net plus VAT at the booking rate,
                    // not the VAT rate. It can therefore differ from net PLN plus VAT PLN when the
                    // two rates differ.
                    kwotaBrutPLN += Math.Round((summary.WartoscNetto + summary.KwotaVat) * exchangeRate, 2, MidpointRounding.AwayFromZero);
                }
            }

            if (!useExchangeRateForVat)
            {
                // For sales, gross PLN is simply the sum of the two PLN totals computed above.
                kwotaBrutPLN = kwotaNettoPLN + kwotaVatPLN;
            }

            return new InvoiceAmountsHelper(netto, vat, brutto, kwotaNettoPLN, kwotaVatPLN, kwotaBrutPLN, exchangeRate);
        }

        /// <summary>
        /// Selects either the state-after lines (StanPrzed not true) or the state-before lines
        /// (StanPrzed true), then groups them by rate. A group is built from net when any of its
        /// lines has a net value, otherwise from gross. Returns an empty list when there are no
        /// lines.
        /// </summary>
        protected override List<AmountsBreakdown> CalculateSummaryFromLines(KsefInvoice ksefInvoice, bool correctedStateBefore) =>
            ksefInvoice.invoiceV3.Wiersze?
                .Where(w => correctedStateBefore ? w.StanPrzed == true : w.StanPrzed != true)
                .GroupBy(w => w.StawkaPodatku)
                .Select(g => g.Any(w => w.WartoscNetto.HasValue)
                    ? AmountsBreakdown.FromNetto(g.Sum(w => w.WartoscNetto ?? 0m), g.Key)
                    : AmountsBreakdown.FromBrutto(g.Sum(w => w.WartoscBrutto ?? 0m), g.Key))
                .ToList() ?? new List<AmountsBreakdown>();

        /// <summary>
        /// Oblicza kwoty z faktury V3 na podstawie wierszy (fallback gdy brak podsumowania VAT).
        /// </summary>
        private InvoiceAmountsHelper CalculateFromInvoiceLinesV3(
            KsefInvoice invoice,
            decimal exchangeRate,
            decimal exchangeRateForVatRecord,
            bool useExchangeRateForVat)
        {
            var kwotaNettoPLN = 0M;
            var kwotaVatPLN = 0M;
            var kwotaBrutPLN = 0M;

            // The first call gives the state-after breakdown and the second the state-before
            // breakdown. Their difference is the change a correction introduces; a non-correction
            // invoice has no StanPrzed lines, so the second list is empty.
            var breakdowns = CalculateSummaryFromLines(invoice, false);
            var breakdowns2 = CalculateSummaryFromLines(invoice, true);

            // For example, a state-after net of 150 and a state-before net of 100 yield a net of
            // 50.
            decimal netto = breakdowns.Sum(w => w.Netto) - breakdowns2.Sum(w => w.Netto);
            decimal vat = breakdowns.Sum(w => w.Vat) - breakdowns2.Sum(w => w.Vat);
            decimal brutto = breakdowns.Sum(w => w.Brutto) - breakdowns2.Sum(w => w.Brutto);

            // Each breakdown is rounded to PLN separately. VAT PLN is accumulated only for
            // purchases, so for sale invoices on this line-based path both kwotaVatPLN and
            // kwotaBrutPLN stay 0.
            foreach (var breakdown in breakdowns)
            {
                kwotaNettoPLN += Math.Round(breakdown.Netto * exchangeRate, 2, MidpointRounding.AwayFromZero);
                if (useExchangeRateForVat)
                {
                    kwotaVatPLN += Math.Round(breakdown.Vat * exchangeRateForVatRecord, 2, MidpointRounding.AwayFromZero);
                    kwotaBrutPLN += Math.Round(breakdown.Brutto * exchangeRate, 2, MidpointRounding.AwayFromZero);
                }
            }

            foreach (var breakdown in breakdowns2)
            {
                kwotaNettoPLN -= Math.Round(breakdown.Netto * exchangeRate, 2, MidpointRounding.AwayFromZero);
                if (useExchangeRateForVat)
                {
                    kwotaVatPLN -= Math.Round(breakdown.Vat * exchangeRateForVatRecord, 2, MidpointRounding.AwayFromZero);
                }
            }

            // A zero gross difference is replaced by net plus VAT, which also covers groups built
            // from net where gross came out as 0.
            if (brutto == 0)
            {
                brutto = netto + vat;
            }

            // For purchases, gross PLN is set to net PLN plus VAT PLN, replacing the value
            // accumulated in the first loop.
            if (useExchangeRateForVat)
            {
                kwotaBrutPLN = kwotaNettoPLN + kwotaVatPLN;
            }

            return new InvoiceAmountsHelper(netto, vat, brutto, kwotaNettoPLN, kwotaVatPLN, kwotaBrutPLN, exchangeRate);
        }

        private static decimal? GetExchangeRateV3(FV3.FakturaV3 invoice)
        {
            // Only the first line's KursWaluty is read; if it is null, the result is null even
            // when later lines carry a rate.
            if (invoice.Wiersze != null && invoice.Wiersze.Count > 0)
            {
                return invoice.Wiersze.FirstOrDefault()?.KursWaluty;
            }
            else if (invoice.Naglowek.RodzajFaktury == RodzajFaktury.ZAL.ToString() ||
                invoice.Naglowek.RodzajFaktury == RodzajFaktury.ROZ.ToString())
            {
                // Advance (ZAL) and settlement (ROZ) invoices without lines carry their rate in
                // the header's KursWalutyZaliczka. Other invoices without lines have no rate and
                // return null.
                return invoice.Naglowek.KursWalutyZaliczka;
            }
            return null;
        }

        /// <summary>
        /// Ustala datę operacji (DataOperacji) na podstawie faktury KSeF według ustawień z uprawnienia Import faktur sprzedaży i kosztów z KSeF.
        /// Porządek: data dostawy (nagłówek) → okres fakturowania (zakres lub data) → zakres dat/dostaw z wierszy → data wystawienia.
        /// </summary>
        private DateTime GetOperationDate(FV3.FakturaV3 invoice, KSeFImportSettingsDTO settings)
        {
            // Throws rather than returning a default, because every later source of the date needs
            // the header. Validate rejects a missing header before this can be reached from
            // GetHeaderData.
            if (invoice?.Naglowek == null)
                throw new ArgumentNullException(nameof(invoice), "Brak danych obiektu 'NaglowekV3'");

            settings = KSeFPurchaseInvoiceCurrencyRateResolver.EnsureSettings(settings);

            // A header delivery date wins outright, and the import settings are not consulted.
            if (invoice.Naglowek.DataDostawy.HasValue)
                return invoice.Naglowek.DataDostawy.Value;

            // With an invoice period, the setting chooses between its start and end; later sources
            // are not tried even if the period has neither date.
            if (invoice.Naglowek.OkresFaktury != null)
                return GetOperationDateFromPeriod(invoice.Naglowek.OkresFaktury, (KSeFOperationDateForPeriodType)settings.OperationDateForPeriod);

            // Only lines with a delivery date count. The setting picks the earliest or latest of
            // them.
            List<DateTime> itemDates = invoice.Wiersze?
                .Where(x => x.DataDostawy.HasValue)
                .Select(x => x.DataDostawy.Value)
                .ToList();

            if (itemDates != null && itemDates.Any())
                return GetOperationDateFromItems(itemDates, (KSeFOperationDateForItemsType)settings.OperationDateForItems);

            // The last fallback is the issue date, or the last day of its month when the setting
            // asks for it.
            return GetOperationDateFromIssueDate(invoice.Naglowek.DataWystawienia, (KSeFOperationDateForIssueDateType)settings.OperationDateForIssueDate);
        }

        private static DateTime GetOperationDateFromPeriod(FV3.ZakresDatV3 period, KSeFOperationDateForPeriodType operationDateForPeriod)
        {
            // DataOd is used first only when the setting asks for it and the date is present.
            // Otherwise DataDo is preferred and DataOd is the fallback. A period with neither date
            // throws.
            if (operationDateForPeriod == KSeFOperationDateForPeriodType.DataOd && period.DataOd.HasValue)
                return period.DataOd.Value;
            if (period.DataDo.HasValue)
                return period.DataDo.Value;
            if (period.DataOd.HasValue)
                return period.DataOd.Value;
            throw new InvalidOperationException("Nie można ustalić daty operacji na podstawie okresu faktury.");
        }

        /// <summary>
        /// FirstDeliveryOfTheMonth takes the earliest line delivery date; any other setting value
        /// takes the latest.
        /// </summary>
        private static DateTime GetOperationDateFromItems(IEnumerable<DateTime> itemDates, KSeFOperationDateForItemsType operationDateForItems) =>
            operationDateForItems == KSeFOperationDateForItemsType.FirstDeliveryOfTheMonth
                ? itemDates.Min()
                : itemDates.Max();

        /// <summary>
        /// DaysInMonth moves the date to the month's last day, for example an issue on the 10th of
        /// a 30-day month becomes the 30th. The time of day is dropped in that case only.
        /// </summary>
        private static DateTime GetOperationDateFromIssueDate(DateTime issueDate, KSeFOperationDateForIssueDateType operationDateForIssueDate) =>
            operationDateForIssueDate == KSeFOperationDateForIssueDateType.LastDayOfTheMonthOfIssue
                ? new DateTime(issueDate.Year, issueDate.Month, DateTime.DaysInMonth(issueDate.Year, issueDate.Month))
                : issueDate;

        private static string GetDescriptionForDocumentV3(AmsFileBookingArgs bookingArgs, KsefInvoice ksefInvoice)
        {
            // A non-blank template description is always used. Invoice line names are consulted
            // only when the template has none.
            if (!string.IsNullOrWhiteSpace(bookingArgs?.BookingTemplate.Description))
                return bookingArgs.BookingTemplate.Description;

            var lines = ksefInvoice?.invoiceV3?.Wiersze;
            if (lines == null)
                return string.Empty;

            // For corrections, only lines whose StanPrzed is null are named, which leaves out
            // lines marked either before or after. Names are joined with "/" and empty names are
            // skipped.
            string text = IsCorrectionType(ksefInvoice)
                ? string.Join("/", lines.Where(x => x?.StanPrzed == null).Select(x => x?.Nazwa).Where(n => !string.IsNullOrEmpty(n)))
                : string.Join("/", lines.Select(x => x?.Nazwa).Where(n => !string.IsNullOrEmpty(n)));

            // The joined text is passed through the base truncation, so a long list of line names
            // is cut down to the allowed length.
            return TruncateDescriptionIfItIsTooLong(text);
        }

        /// <summary>
        /// Builds a comma-separated list in a fixed order: TP, MPP, MK (purchases only), FP (sales
        /// only), and then the distinct line procedures for sales. For example, a split-payment TP
        /// sale gives "TP,MPP".
        /// </summary>
        private string GetDocumentAtrJpkV7V3(KsefInvoice ksefInvoice)
        {
            var values = new List<string>();

            if (ksefInvoice?.invoiceV3?.Naglowek?.TP == true) values.Add("TP");
            if (ksefInvoice?.invoiceV3?.Adnotacje?.PodzielonaPlatnosc == true) values.Add("MPP");
            if (ksefInvoice?.invoiceV3?.Adnotacje?.MetodaKasowa == true && !IsSaleInvoice(ksefInvoice)) values.Add("MK");
            if (ksefInvoice.invoiceV3.Naglowek.FP && IsSaleInvoice(ksefInvoice)) values.Add("FP");
            if (ksefInvoice?.invoiceV3?.Wiersze != null && IsSaleInvoice(ksefInvoice))
            {
                // For correction sales, lines with StanPrzed true are left out, so procedures from
                // the state before the correction are not reported. Each procedure appears once.
                values.AddRange(
                    ksefInvoice.invoiceV3.Wiersze
                        .Where(wiersz => !string.IsNullOrWhiteSpace(wiersz.Procedura) && (!IsCorrectionType(ksefInvoice) || !wiersz.StanPrzed.GetValueOrDefault()))
                        .Select(wiersz => wiersz.Procedura)
                        .Distinct());
            }

            return string.Join(",", values);
        }

        #endregion Accounting

        #region Contractor, Correction, Transaction

        /// <summary>
        /// Pobiera informację o odsetkach z ustawień naliczania odsetek.
        /// Dla odsetek ustawowych wyznacza podmiot naliczania na podstawie faktury i jej kierunku
        /// i pobiera najnowszą stopę z repozytorium stawek ustawowych; dla stopy użytkownika
        /// zwraca wartość z ustawień. Gdy odsetki nie są ustawione, zwraca typ 0 bez stopy.
        /// </summary>
        private (int InterestType, string InterestRate) GetInterestRateInfoV3(FV3.FakturaV3 invoice, InvoiceBoundEnumType invoiceBound)
        {
            // Settings are read with no user id from the "Common" section and the "Naliczanie
            // Odsetek" key. A null result leads to the type-0 return at the end.
            var userSettingsRead = _commonUserSettingsRepository.ReadSettings(userId: null, "Common", "Naliczanie Odsetek");

            if (userSettingsRead != null)
            {
                // The statutory-interest setting value selects the mode: "1" means statutory
                // interest, "2" means the user's default rate, and any other value, or a missing
                // setting, falls through to type 0.
                switch (userSettingsRead.FirstOrDefault(x => x.SettingKey.Equals(ChargingInterestSettings.StatutoryInterestRate.GetDescription()))?.Value)
                {
                    case "1":
                        // The subject for which statutory interest is charged depends on the
                        // invoice and its direction, so purchases and sales can draw different
                        // statutory rates.
                        var subject = KSeFInvoiceHelper.GetChargingInterestSubjectV3(invoice, invoiceBound);
                        // The newest entry by Date is used. If none exists, the type is still 1
                        // and the rate is null.
                        var statutoryInterestRate = _statutoryInterestRateRepository
                            .GetStatutoryInterestRatetData(subject)
                            .OrderByDescending(x => x.Date)
                            .FirstOrDefault();
                        return new(1, statutoryInterestRate?.Yearly.ToString());
                    case "2":
                        var userDefaultInterestRateSetting = userSettingsRead.FirstOrDefault(x => x.SettingKey.Equals(ChargingInterestSettings.UserDefaultInterestRate.GetDescription()))?.Value?.ToString();
                        return new(2, userDefaultInterestRateSetting);
                }
            }

            return new(0, null);
        }

        private static AmsContractorData ExtractContractorDataV3(
            FV3.PodmiotV3Base contractor,
            FV3.PodmiotV3Base.TDaneIdentyfikacyjneV3 daneIdentyfikacyjne)
        {
            // A missing party yields null, which the callers pass on as a missing counterparty or
            // an empty Kontrahent2.
            if (contractor == null)
                return null;

            string nip = null;
            string companyName = null;
            bool? brakId = null;
            // The identification data is passed separately so callers can use the party's own
            // DaneIdentyfikacyjne. When it is null, NIP, name and BrakId stay null and
            // MaDaneIdentyfikacyjne is false.
            if (daneIdentyfikacyjne != null)
            {
                nip = KSeFInvoiceHelper.GetNipFromContractorDataV3(daneIdentyfikacyjne);
                companyName = daneIdentyfikacyjne.PelnaNazwa;
                brakId = daneIdentyfikacyjne.BrakId;
            }

            string kodKraju = null;
            string adresL1 = null;
            string adresL2 = null;

            if (contractor.Adres != null)
            {
                kodKraju = contractor.Adres.KodKraju;
                adresL1 = contractor.Adres.AdresL1;
                adresL2 = contractor.Adres.AdresL2;
            }

            string email = null;
            string telefon = null;
            // Email and phone both come from the first contact entry only, even if a later entry
            // holds the other value.
            if (contractor.DaneKontaktowe != null && contractor.DaneKontaktowe.Count > 0)
            {
                email = contractor.DaneKontaktowe.FirstOrDefault()?.Email;
                telefon = contractor.DaneKontaktowe.FirstOrDefault()?.Telefon;
            }

            return new AmsContractorData
            {
                NIP = nip,
                Nazwa = companyName,
                BrakId = brakId,
                MaDaneIdentyfikacyjne = daneIdentyfikacyjne != null,
                MaAdres = contractor.Adres != null,
                KodKraju = kodKraju,
                AdresL1 = adresL1,
                AdresL2 = adresL2,
                Email = email,
                Telefon = telefon,
            };
        }

        #endregion Contractor, Correction, Transaction

        #region Currency Rate Validation

        private string ValidatePurchaseInvoiceCurrencyRateSettings(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            // Invoices that do not use the purchase rate settings skip this check entirely and
            // raise no currency error.
            if (!KSeFPurchaseInvoiceCurrencyRateResolver.ShouldUsePurchaseInvoiceCurrencyRateSettings(invoice, bookingArgs))
                return null;

            var settings = KSeFPurchaseInvoiceCurrencyRateResolver.EnsureSettings(exportContext?.ImportSettings);
            // The same operation-date rules as GetHeaderData are applied, so validation checks
            // rates for the same date that resolution will later use.
            DateTime operationDate = GetOperationDate(invoice.invoiceV3, settings);
            return _currencyRateResolver.Validate(invoice, bookingArgs, operationDate, settings);
        }

        private KSeFPurchaseInvoiceCurrencyRateResolver.PurchaseInvoiceCurrencyRates GetPurchaseInvoiceCurrencyRates(
            KsefInvoice invoice,
            AmsFileBookingArgs bookingArgs,
            IKSeFAmsExportContext exportContext)
        {
            // When the settings do not apply, the resolver's default invoice rates are returned,
            // so callers can always read VatRate, CitPitRate and the tables without a null check.
            if (!KSeFPurchaseInvoiceCurrencyRateResolver.ShouldUsePurchaseInvoiceCurrencyRateSettings(invoice, bookingArgs))
                return _currencyRateResolver.GetDefaultInvoiceRates(invoice);

            var settings = KSeFPurchaseInvoiceCurrencyRateResolver.EnsureSettings(exportContext?.ImportSettings);
            // The operation date is recomputed here instead of being passed in, so GetVatRegisters
            // and GetAccountingRecords resolve rates for the same date as the header.
            DateTime operationDate = GetOperationDate(invoice.invoiceV3, settings);
            return ResolvePurchaseInvoiceCurrencyRates(invoice, bookingArgs, operationDate, settings);
        }

        private KSeFPurchaseInvoiceCurrencyRateResolver.PurchaseInvoiceCurrencyRates ResolvePurchaseInvoiceCurrencyRates(
            KsefInvoice invoice,
            AmsFileBookingArgs bookingArgs,
            DateTime operationDate,
            KSeFImportSettingsDTO settings)
        {
            return _currencyRateResolver.Resolve(invoice, bookingArgs, operationDate, settings);
        }

        private static void UpdateVatRecordCurrencyRate(
            List<AmsFileRecordDTO> mainRecords,
            KsefInvoice invoice,
            AmsFileBookingArgs bookingArgs,
            bool hasForeignCurrency,
            KSeFPurchaseInvoiceCurrencyRateResolver.PurchaseInvoiceCurrencyRates purchaseRates)
        {
            // Only foreign purchase invoices booked with a special pattern are changed. Every
            // other case leaves the main records as GetMainRecords built them.
            if (IsSaleInvoice(invoice) || !hasForeignCurrency || !IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern))
                return;

            // The VAT record is taken to be the Wn-side record at position 0 with the highest
            // Order whose last-level account value is neither "K" nor "X".
            var vatRecord = mainRecords
                ?.Where(r => r.Position == 0 && r.Side == AccountSide.Wn)
                .OrderByDescending(r => r.Order)
                .FirstOrDefault(r => r.AccountLastLevelValue != "K" && r.AccountLastLevelValue != "X");

            if (vatRecord == null) return;

            // A null resolved VAT rate keeps the record's current rate. A table number of 0 or
            // below is cleared to null.
            vatRecord.ExchangeRate = purchaseRates.VatRate ?? vatRecord.ExchangeRate;
            vatRecord.TableNumber = purchaseRates.VatTable > 0 ? purchaseRates.VatTable : (int?)null;
        }

        private List<VatRegisterHelper> RecomputeVatRegisterHelpersV3(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, decimal? exchangeRateOverride = null)
        {
            // Uses the same preconditions as GetVatRegisters, so with no usable main register the
            // accounting records get an empty helper list.
            if (!ValidateInvoiceForVatV3(invoice.invoiceV3, bookingArgs, out AmsFileVatRegister mainRegister))
                return new List<VatRegisterHelper>();

            AmsFileVatRegister breakdownRegister = GetBreakdownRegister(bookingArgs);
            InvoiceContextHelper context = CreateInvoiceContextV3(invoice, exchangeRateOverride);
            // The helpers are built the same way as in GetVatRegisters, with the same context
            // override, so both methods produce matching amounts for an invoice.
            IEnumerable<VatRegisterHelper> helpers = GetVatRegisterHelperV3(invoice, context);

            var mainEntries = new List<VatRegisterHelper>();
            var entries = new List<(AmsFileVatRegister register, VatRegisterHelper helper)>();
            bool isPercentRegister = bookingArgs.BreakdownRegisterPercent > 0;
            bool isRoundingRegister = bookingArgs.VatRoundingRegisterAssignment > 0;

            foreach (VatRegisterHelper helper in helpers)
            {
                CollectVatRegisterEntries(
                    helper, mainRegister, breakdownRegister,
                    isPercentRegister, isRoundingRegister,
                    mainEntries, entries);
            }

            // Only the mainEntries list filled by CollectVatRegisterEntries is returned; the
            // register-paired entries are collected but not passed on.
            return mainEntries;
        }

        #endregion Currency Rate Validation
    }
}
