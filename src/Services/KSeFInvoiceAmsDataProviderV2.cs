/*
 * Builds the header, VAT register, accounting record, contractor, correction and payment data for
 * an AMS booking export from the invoice held in invoiceV2. Validate checks that invoiceV2 and its
 * Naglowek exist. GetHeaderData, GetAccountingRecords and GetContractorData dereference them
 * without checks, so they throw on an invoice that fails those first checks. VAT amounts come from
 * one of three sources chosen per invoice: the PodsumowanieVat summary, a zero-amount set for zero
 * corrections, or the lines grouped by StawkaPodatku. GetAccountingRecords repeats the VAT
 * register pass and an amount calculation, then feeds both to the inherited record builders. An
 * invoice counts as foreign-currency when KodWaluty is non-empty and not "PLN", and its exchange
 * rate falls back to 1 when none can be read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Business.Interfaces.Metadata.Repositories;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.Common.Business.Interfaces.Settings.Enums;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class KSeFInvoiceAmsDataProviderV2 : KSeFInvoiceAmsDataProviderBase, IKSeFInvoiceAmsDataProvider
    {
        /// <summary>
        /// Queried only when the interest setting selects the statutory rate type; the newest entry
        /// by Date is used.
        /// </summary>
        private readonly IStatutoryInterestRateRepository _statutoryInterestRateRepository;
        /// <summary>
        /// Supplies the interest settings read by GetInterestRateInfoV2 on each GetTransactionData
        /// call.
        /// </summary>
        private readonly ICommonUserSettingsRepository _commonUserSettingsRepository;

        public KSeFInvoiceAmsDataProviderV2(IStatutoryInterestRateRepository statutoryInterestRateRepository, ICommonUserSettingsRepository commonUserSettingsRepository)
        {
            _statutoryInterestRateRepository = statutoryInterestRateRepository;
            _commonUserSettingsRepository = commonUserSettingsRepository;
        }

        /// <summary>
        /// True only when the summary list is non-null and has at least one element; a present but
        /// empty list counts as no summary, so the line-based paths are used instead.
        /// </summary>
        protected override bool HasVatSummary(KsefInvoice invoice) => invoice?.invoiceV2?.PodsumowanieVat?.Any() == true;

        /// <summary>
        /// Checks run in order and the first failing one supplies the message: missing invoiceV2,
        /// missing Naglowek, a TP invoice booked for an incidental contractor, then the charges and
        /// deductions check. The surplus check runs only when that check returns null, because ??
        /// takes the first non-null result.
        /// </summary>
        public string Validate(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext) =>
            invoice?.invoiceV2 == null ? "Brak danych obiektu 'FakturaV2'" :
            invoice?.invoiceV2.Naglowek == null ? "Brak danych obiektu 'Naglowek'" :
            invoice.invoiceV2.Naglowek.TP && bookingArgs?.IsIncidentalContractor == true ? TpIncidentalContractorErrorMessage :
            ValidateChargesAndDeductions((invoice, bookingArgs)) ?? ValidateRozWithSurplus((invoice, bookingArgs));

        /// <summary>
        /// Header fields are copied straight from Naglowek and Adnotacje; DataOperacji is always
        /// null. Kurs is filled for every invoice, including PLN ones, so it may hold a line rate
        /// or be null. The description comes from the booking template when set, otherwise from the
        /// line names.
        /// </summary>
        public AmsHeaderData GetHeaderData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            var fakturaV2 = invoice.invoiceV2;
            return new AmsHeaderData
            {
                Opis = GetDescriptionForDocumentV2(bookingArgs, invoice),
                RodzajFaktury = fakturaV2.Naglowek.RodzajFaktury,
                DataWystawienia = fakturaV2.Naglowek.DataWystawienia,
                DataDostawy = fakturaV2.Naglowek.DataDostawy,
                KodWaluty = fakturaV2.Naglowek.KodWaluty,
                Numer = fakturaV2.Naglowek.Numer,
                DataOperacji = null,
                OkresOd = fakturaV2.Naglowek.OkresFaktury?.DataOd,
                OkresDo = fakturaV2.Naglowek.OkresFaktury?.DataDo,
                FlagaMpp = fakturaV2.Adnotacje?.PodzielonaPlatnosc,
                AtrJpkV7 = GetDocumentAtrJpkV7V2(invoice),
                Kurs = GetExchangeRateV2(fakturaV2)
            };
        }

        /// <summary>
        /// Returns an empty result when the header is missing or no usable main register exists.
        /// Otherwise each helper from the chosen VAT source is passed to CollectVatRegisterEntries,
        /// which fills the entries list with register and helper pairs. Breakdown applies when
        /// BreakdownRegisterPercent is above zero, and rounding register assignment when
        /// VatRoundingRegisterAssignment is above zero.
        /// </summary>
        public AmsVatRegisterData GetVatRegisters(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            if (!ValidateInvoiceForVatV2(invoice.invoiceV2, bookingArgs, out var mainRegister))
            {
                return new AmsVatRegisterData();
            }

            var breakdownRegister = GetBreakdownRegister(bookingArgs);
            var context = CreateInvoiceContextV2(invoice);
            var vatRegisterHelpers = GetVatRegisterHelperV2(invoice, context);

            var finalHelpers = new List<VatRegisterHelper>();
            var entries = new List<(AmsFileVatRegister Register, VatRegisterHelper Helper)>();

            foreach (var helper in vatRegisterHelpers)
            {
                CollectVatRegisterEntries(helper, mainRegister, breakdownRegister,
                    bookingArgs.BreakdownRegisterPercent > 0m, bookingArgs.VatRoundingRegisterAssignment > 0,
                    finalHelpers, entries);
            }

            // Gross values are not read from the invoice but derived as net plus VAT, both in PLN
            // and in currency; for example, Netto 533.49 and Vat 122.70 give Brutto 656.19.
            return new AmsVatRegisterData
            {
                Entries = entries.Select(e => new AmsVatRegisterEntry
                {
                    Nazwa = e.Register.Name,
                    StawkaPodatku = e.Helper.TaxRate,
                    Netto = e.Helper.Netto,
                    Vat = e.Helper.Vat,
                    Brutto = e.Helper.Netto + e.Helper.Vat,
                    NettoWaluta = e.Helper.NettoInCurrency,
                    VatWaluta = e.Helper.VatInCurrency,
                    BruttoWaluta = e.Helper.NettoInCurrency + e.Helper.VatInCurrency,
                    AtrJpkV7 = e.Helper.AtrJpkV7,
                    MetodaKasowa = e.Helper.IsCashBasis,
                    TypRejestru = e.Register.PurchaseRegisterType,
                    ZnacznikRejestru = e.Register.Marker,
                    Usluga = e.Register.ServiceMarker,
                    UE = e.Register.UeMarker,
                    TypRozbiciaRejestru = e.Register.VatRegisterBreakdownType,
                    Rozbicie = e.Register.RegistryDefinitionId
                }).ToList()
            };
        }

        /// <summary>
        /// Only templates with Position 0 are used, sorted by Order, and ValidateRecords checks
        /// them against the breakdown percent before any amounts are built.
        /// </summary>
        public AmsAccountingRecordsData GetAccountingRecords(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            var templates = bookingArgs.Records?
                .Where(r => r.Position == 0)
                .OrderBy(r => r.Order)
                .ToList();

            ValidateRecords(templates, bookingArgs.BreakdownRegisterPercent);

            var currencyCode = invoice.invoiceV2.Naglowek.KodWaluty;
            // Same currency rule as CreateInvoiceContextV2: an empty code or "PLN" means a
            // domestic invoice with rate 1. A missing rate on a foreign invoice also falls back to
            // 1.
            bool isCurrencyInvoice = !string.IsNullOrEmpty(currencyCode) && currencyCode != "PLN";
            decimal exchangeRate = isCurrencyInvoice ? (GetExchangeRateV2(invoice.invoiceV2) ?? 1m) : 1m;
            bool isRozWithoutSummary = IsRozWithoutSummary(invoice);
            bool isZeroCorrectionInvoice = IsZeroCorrectionInvoice(invoice);
            var calculationResult = CalculateAmountsV2(invoice, exchangeRate);
            // Repeats the VAT register pass from GetVatRegisters, but keeps the helpers that
            // CollectVatRegisterEntries produced, so the main records are built from the same
            // per-rate split as the register entries.
            var vatRegisterHelpers = RecomputeVatRegisterHelpersV2(invoice, bookingArgs);

            var mainRecords = GetMainRecords(invoice.invoiceBound, templates, currencyCode, isCurrencyInvoice, exchangeRate,
                tableNumber: null,
                isRozWithoutSummary: isRozWithoutSummary, isZeroCorrectionInvoice, calculationResult, bookingArgs, exportContext, vatRegisterHelpers);

            // Parallel records are derived from the finished main records, so this step must
            // follow GetMainRecords. The charges and deductions adjustment and the surplus
            // adjustment then modify the list in place.
            var parallelRecords = GetParallelRecords(bookingArgs, mainRecords, currencyCode, isCurrencyInvoice, exchangeRate, tableNumber: null);

            var charges = GetChargesSum(invoice.invoiceV2);
            var deductions = GetDeductionsSum(invoice.invoiceV2);
            UpdateParallelsForSettlements(parallelRecords, bookingArgs, exportContext, currencyCode, isCurrencyInvoice,
                exchangeRate, tableNumber: null, charges, deductions);

            if (IsRozWithSurplus(invoice))
            {
                var rozSurplus = GetRozSurplus(invoice);
                // The surplus is converted to PLN with rounding to two places, midpoints away from
                // zero. For example, 12.50 at rate 4.3215 gives 54.01875, which becomes 54.02.
                var convertedRozSurplus = Math.Round(rozSurplus * exchangeRate, 2, MidpointRounding.AwayFromZero);
                UpdateParallelsForRozWithSurplus(parallelRecords, currencyCode, isCurrencyInvoice, exchangeRate, tableNumber: null, rozSurplus, convertedRozSurplus);
            }

            // Currency fields in the parallel records are written only for foreign-currency
            // invoices whose booking template pattern is not a special document type. The main
            // records get them for every foreign-currency invoice.
            bool writeCurrencyFieldsInParallel = isCurrencyInvoice && !IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern);

            return new AmsAccountingRecordsData
            {
                MainRecords = mainRecords,
                ParallelRecords = parallelRecords,
                ZeroAmounts = mainRecords.All(r => r.Amount == 0),
                IdForSettlement = mainRecords.FirstOrDefault(IsRegularContractorRecord)?.IdForSettlement,
                WriteCurrencyFieldsInMain = isCurrencyInvoice,
                WriteCurrencyFieldsInParallel = writeCurrencyFieldsInParallel
            };
        }

        /// <summary>
        /// Returns null when the relevant party is absent. Each group of fields stays null when its
        /// source object is missing, and the Ma flags tell the consumer which groups were present.
        /// </summary>
        public AmsContractorData GetContractorData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs)
        {
            var f = invoice.invoiceV2;
            // Purchase invoices take the party from Sprzedawca; every other bound takes Nabywca.
            var podmiot = invoice.invoiceBound == InvoiceBoundEnumType.Purchase ? f.Sprzedawca : f.Nabywca;
            if (podmiot == null) return null;

            string nip = null, companyName = null;
            bool? brakId = null;
            if (podmiot.DaneIdentyfikacyjne != null)
            {
                nip = KSeFInvoiceHelper.GetNipFromContractorDataV2(podmiot.DaneIdentyfikacyjne, false);
                companyName = podmiot.DaneIdentyfikacyjne.PelnaNazwa;
                brakId = podmiot.DaneIdentyfikacyjne.BrakId;
            }

            string countryCode = null, addressL1 = null, addressL2 = null;
            if (podmiot.Adres != null)
            {
                countryCode = podmiot.Adres.KodKraju;
                addressL1 = podmiot.Adres.AdresL1;
                addressL2 = podmiot.Adres.AdresL2;
            }

            string email = null, telefon = null;
            // Only the first contact entry is used; email and phone from later entries are
            // ignored.
            if (podmiot.DaneKontaktowe != null && podmiot.DaneKontaktowe.Count > 0)
            {
                email = podmiot.DaneKontaktowe.FirstOrDefault()?.Email;
                telefon = podmiot.DaneKontaktowe.FirstOrDefault()?.Telefon;
            }

            return new AmsContractorData
            {
                NIP = nip,
                Nazwa = companyName,
                BrakId = brakId,
                MaDaneIdentyfikacyjne = podmiot.DaneIdentyfikacyjne != null,
                MaAdres = podmiot.Adres != null,
                KodKraju = countryCode,
                AdresL1 = addressL1,
                AdresL2 = addressL2,
                Email = email,
                Telefon = telefon
            };
        }

        /// <summary>
        /// The result is never null; when Korekta or FaKorygowana is missing, no documents are
        /// added. Corrected documents are copied in the order they appear on the invoice.
        /// </summary>
        public AmsCorrectionData GetCorrectionData(KsefInvoice invoice)
        {
            var result = new AmsCorrectionData();
            if (invoice.invoiceV2?.Korekta?.FaKorygowana != null)
            {
                foreach (var d in invoice.invoiceV2.Korekta.FaKorygowana)
                {
                    result.CorrectedDocuments.Add(new AmsCorrectedDocument
                    {
                        NrFaKorygowanej = d.NrFaKorygowanej,
                        DataWystFaKorygowanej = d.DataWystFaKorygowanej,
                        NrKSeFFaKorygowanej = d.NrKSeFFaKorygowanej
                    });
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null when the invoice has no Platnosc; only the first due date and the first
        /// bank account are taken.
        /// </summary>
        public AmsTransactionData GetTransactionData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, int? idForSettlement)
        {
            var fakturaV2 = invoice.invoiceV2;
            if (fakturaV2?.Platnosc == null) return null;

            // Interest settings are read on every call, whether or not a bank account is set.
            var (interestType, interestRate) = GetInterestRateInfoV2(fakturaV2, invoice.invoiceBound);

            string rachunekBankowy = null;
            // The bank account is filled only for purchase invoices, as an empty string when none
            // is listed there. For other bounds it stays null.
            if (invoice.invoiceBound == InvoiceBoundEnumType.Purchase)
            {
                rachunekBankowy = fakturaV2.Platnosc?.RachunekBankowy?.FirstOrDefault()?.NrRBPL ?? string.Empty;
            }

            return new AmsTransactionData
            {
                Zaplacono = fakturaV2.Platnosc.Zaplacono,
                TerminPlatnosci = fakturaV2.Platnosc?.TerminPlatnosci?.FirstOrDefault()?.TerminPlatnosci,
                IdDlaRozliczen = idForSettlement,
                RachunekBankowy = rachunekBankowy,
                Stopa = interestRate,
                TypStopyOdsetek = interestType
            };
        }

        /// <summary>
        /// The main register is the first one with no breakdown parent. It is returned through the
        /// out parameter even when validation fails, and a blank Name fails validation just like a
        /// missing register.
        /// </summary>
        private static bool ValidateInvoiceForVatV2(FakturaV2 invoice, AmsFileBookingArgs bookingArgs, out AmsFileVatRegister mainRegister)
        {
            mainRegister = bookingArgs?.VatRegisters?.FirstOrDefault(x => x.VatRegisterBreakdownParentId == null);
            return invoice?.Naglowek != null && !string.IsNullOrWhiteSpace(mainRegister?.Name);
        }

        /// <summary>
        /// Bundles the facts the VAT helper builders need: the type check, currency flag, rate (1
        /// for PLN or when no rate is found) and the MetodaKasowa flag, which defaults to false.
        /// </summary>
        private InvoiceContextHelper CreateInvoiceContextV2(KsefInvoice ksefInvoice)
        {
            var invoice = ksefInvoice.invoiceV2;
            var isRoz = IsRozType(ksefInvoice);
            var currencyCode = invoice.Naglowek.KodWaluty;
            bool isCurrencyInvoice = !string.IsNullOrEmpty(currencyCode) && currencyCode != "PLN";
            decimal exchangeRate = isCurrencyInvoice ? (GetExchangeRateV2(invoice) ?? 1m) : 1m;
            var isCashBasis = invoice.Adnotacje?.MetodaKasowa ?? false;
            return new InvoiceContextHelper(isRoz, isCurrencyInvoice, exchangeRate, isCashBasis);
        }

        /// <summary>
        /// Source priority is summary, then zero correction, then lines. CalculateAmountsV2 checks
        /// zero correction before the summary, so a zero-correction invoice with a summary gets
        /// summary-based VAT helpers but zero-correction totals.
        /// </summary>
        private IEnumerable<VatRegisterHelper> GetVatRegisterHelperV2(KsefInvoice ksefInvoice, InvoiceContextHelper context)
        {
            if (HasVatSummary(ksefInvoice))
            {
                return VatRegisterFromVatSummaryV2(ksefInvoice, context);
            }

            if (IsZeroCorrectionInvoice(ksefInvoice))
            {
                return VatRegisterForZeroCorrectionInvoiceV2(ksefInvoice);
            }

            return VatRegisterFromInvoiceLinesV2(ksefInvoice, context);
        }

        /// <summary>
        /// One helper per distinct StawkaPodatku across all lines, including lines marked
        /// StanPrzed, with every amount zero and cash basis false. This keeps each rate visible in
        /// the registers even though nothing is booked.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterForZeroCorrectionInvoiceV2(KsefInvoice ksefInvoice)
        {
            var result = new List<VatRegisterHelper>();
            var invoiceLines = ksefInvoice.invoiceV2?.Wiersze?.ToList();

            if (invoiceLines is null) return result;

            foreach (var taxRateGroup in invoiceLines.GroupBy(l => l.StawkaPodatku))
            {
                var globalCurrencyInvoice = IsSaleInvoice(ksefInvoice);
                // The attribute string is built only for sale invoices; purchase invoices leave it
                // null.
                string atrJpkV7 = globalCurrencyInvoice ? GetAtrJpkV7ForTaxRateV2(invoiceLines, taxRateGroup.Key) : null;
                result.Add(new VatRegisterHelper(NormalizeRate(taxRateGroup.Key), 0m, 0m, 0m, 0m, atrJpkV7, false));
            }

            return result;
        }

        /// <summary>
        /// Foreign-currency PLN net is the currency net times the rate, rounded per summary row,
        /// while PLN VAT is taken from KwotaVatKurs rather than recomputed. For example, 123.45 at
        /// 4.3215 gives 533.49. For PLN invoices the currency fields are zero.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterFromVatSummaryV2(KsefInvoice ksefInvoice, InvoiceContextHelper context)
        {
            var result = new List<VatRegisterHelper>();
            var summaries = ksefInvoice.invoiceV2?.PodsumowanieVat;

            if (summaries is null) return result;

            foreach (var summary in summaries)
            {
                var globalCurrencyInvoice = IsSaleInvoice(ksefInvoice);
                string atrJpkV7 = globalCurrencyInvoice ? GetAtrJpkV7ForTaxRateV2(ksefInvoice.invoiceV2.Wiersze, summary.StawkaPodatku) : null;

                result.Add(new VatRegisterHelper(
                    NormalizeRate(summary.StawkaPodatku),
                    context.IsForeignCurrency ? Math.Round(summary.WartoscNetto * context.ExchangeRate, 2, MidpointRounding.AwayFromZero) : Math.Round(summary.WartoscNetto, 2, MidpointRounding.AwayFromZero),
                    context.IsForeignCurrency ? Math.Round(summary.KwotaVatKurs, 2, MidpointRounding.AwayFromZero) : Math.Round(summary.KwotaVat, 2, MidpointRounding.AwayFromZero),
                    context.IsForeignCurrency ? Math.Round(summary.WartoscNetto, 2, MidpointRounding.AwayFromZero) : 0,
                    context.IsForeignCurrency ? Math.Round(summary.KwotaVat, 2, MidpointRounding.AwayFromZero) : 0,
                    atrJpkV7,
                    context.IsCashBasis));
            }

            return result;
        }

        /// <summary>
        /// Lines are grouped by rate and summed, with a missing value counted as zero; for a
        /// type-check hit (IsRoz) every amount in the group is zero. Foreign-currency groups are
        /// converted once per group total, not per line. The currency totals are only assigned in
        /// the foreign branch, so for PLN invoices they stay zero.
        /// </summary>
        private static IList<VatRegisterHelper> VatRegisterFromInvoiceLinesV2(KsefInvoice ksefInvoice, InvoiceContextHelper context)
        {
            var result = new List<VatRegisterHelper>();
            var invoiceLines = ksefInvoice.invoiceV2?.Wiersze?.ToList();

            if (invoiceLines is null) return result;

            var taxGroupFor23 = invoiceLines.GroupBy(l => l.StawkaPodatku);

            decimal netto = 0;
            decimal vat = 0;
            decimal nettoWaluta = 0;
            decimal vatWaluta = 0;

            foreach (var taxRateGroup in taxGroupFor23)
            {
                if (context.IsForeignCurrency)
                {
                    nettoWaluta = context.IsRoz ? 0 : taxRateGroup.Sum(x => x.WartoscNetto.GetValueOrDefault());
                    vatWaluta = context.IsRoz ? 0 : taxRateGroup.Sum(x => x.WartoscVat.GetValueOrDefault());

                    netto = !context.IsRoz ? Math.Round(nettoWaluta * context.ExchangeRate, 2, MidpointRounding.AwayFromZero) : 0;
                    vat = !context.IsRoz ? Math.Round(vatWaluta * context.ExchangeRate, 2, MidpointRounding.AwayFromZero) : 0;
                }
                else
                {
                    netto = context.IsRoz ? 0 : taxRateGroup.Sum(x => x.WartoscNetto.GetValueOrDefault());
                    vat = context.IsRoz ? 0 : taxRateGroup.Sum(x => x.WartoscVat.GetValueOrDefault());
                }

                var globalCurrencyInvoice = IsSaleInvoice(ksefInvoice);
                string atrJpkV7 = globalCurrencyInvoice ? GetAtrJpkV7ForTaxRateV2(invoiceLines, taxRateGroup.Key) : null;

                result.Add(new VatRegisterHelper(NormalizeRate(taxRateGroup.Key), netto, vat, nettoWaluta, vatWaluta, atrJpkV7, context.IsCashBasis));
            }

            return result;
        }

        /// <summary>
        /// Older rate codes are counted under the current ones: VAT_22 lines join VAT_23, VAT_7
        /// join VAT_8 and VAT_3 join VAT_4. Lines with StanPrzed set to true are excluded, and the
        /// GTU values of the remaining lines are handed to BuildAtrJpkV7.
        /// </summary>
        private static string GetAtrJpkV7ForTaxRateV2(IEnumerable<WierszV2> wiersze, string taxRate)
        {
            if (wiersze == null) return null;

            var atrJpkV7List = wiersze
                .Where(w => (w.StawkaPodatku == taxRate ||
                            (taxRate == "VAT_23" && w.StawkaPodatku == "VAT_22") ||
                            (taxRate == "VAT_8" && w.StawkaPodatku == "VAT_7") ||
                            (taxRate == "VAT_4" && w.StawkaPodatku == "VAT_3")) &&
                            (w.StanPrzed == null || w.StanPrzed != true))
                .Select(w => w.GTU);

            return BuildAtrJpkV7(atrJpkV7List);
        }

        /// <summary>
        /// A null or empty rate becomes "VAT_NP", so a line such as a rate-less item is grouped and
        /// registered under that code.
        /// </summary>
        private static string NormalizeRate(string rate)
            => !string.IsNullOrEmpty(rate) ? rate : "VAT_NP";

        /// <summary>
        /// Zero corrections take precedence here, then the summary, then the lines; the result
        /// feeds GetMainRecords in GetAccountingRecords.
        /// </summary>
        private InvoiceAmountsHelper CalculateAmountsV2(KsefInvoice ksefInvoice, decimal exchangeRate)
        {
            if (IsZeroCorrectionInvoice(ksefInvoice))
                return CalculateZeroCorrectionInvoice(exchangeRate);

            if (HasVatSummary(ksefInvoice))
                return CalculateFromSummariesV2(ksefInvoice.invoiceV2.PodsumowanieVat, exchangeRate);

            return CalculateFromInvoiceLinesV2(ksefInvoice, exchangeRate);
        }

        /// <summary>
        /// Sums the net values of the summary rows, giving 0 when no summary exists.
        /// </summary>
        protected override decimal GetNettoSummarySum(KsefInvoice ksefInvoice)
            => ksefInvoice.invoiceV2.PodsumowanieVat?.Sum(s => s.WartoscNetto) ?? 0;

        /// <summary>
        /// PLN net is summed from per-row rounded conversions, so it can differ from converting the
        /// total. At rate 1.1 two rows of 0.05 give 0.06 each, so the sum is 0.12, while the total
        /// 0.10 would give 0.11. PLN gross adds the summed KwotaVatKurs to that net.
        /// </summary>
        private static InvoiceAmountsHelper CalculateFromSummariesV2(IEnumerable<PodsumowanieVat> summaries, decimal exchangeRate)
        {
            decimal nettoInPln = 0;
            var nettoInCurrency = summaries.Sum(p => p.WartoscNetto);
            var vatInCurrency = summaries.Sum(p => p.KwotaVat);
            var vatInCurrencyPln = summaries.Sum(p => p.KwotaVatKurs);

            foreach (var s in summaries)
                nettoInPln += Math.Round(s.WartoscNetto * exchangeRate, 2, MidpointRounding.AwayFromZero);

            var bruttoInPln = nettoInPln + vatInCurrencyPln;

            return new InvoiceAmountsHelper(nettoInCurrency, vatInCurrency, nettoInCurrency + vatInCurrency, nettoInPln, vatInCurrencyPln, bruttoInPln, exchangeRate);
        }

        /// <summary>
        /// With correctedStateBefore set, only lines marked StanPrzed are taken; otherwise only
        /// lines with StanPrzed null or false. Each rate group is built from summed net values when
        /// any line in it has a net value, otherwise from summed gross values. Missing lines give
        /// an empty list.
        /// </summary>
        protected override List<ValueObjects.AmountsBreakdown> CalculateSummaryFromLines(KsefInvoice ksefInvoice, bool correctedStateBefore) =>
            ksefInvoice.invoiceV2.Wiersze?
                .Where(w => correctedStateBefore ? (w.StanPrzed ?? false) : (w.StanPrzed ?? false) == false)
                .GroupBy(w => w.StawkaPodatku)
                .Select(g => g.Any(w => w.WartoscNetto.HasValue)
                    ? ValueObjects.AmountsBreakdown.FromNetto(g.Sum(w => w.WartoscNetto.GetValueOrDefault()), g.Key)
                    : ValueObjects.AmountsBreakdown.FromBrutto(g.Sum(w => w.WartoscBrutto.GetValueOrDefault()), g.Key)
                ).ToList() ?? new List<ValueObjects.AmountsBreakdown>();

        /// <summary>
        /// Currency amounts are the after-correction state minus the before-correction state. For
        /// example, before lines at net 100 and after lines at net 80 give -20, and at rate 4 the
        /// PLN net is 320 - 400 = -80. Each rate group is rounded separately before the
        /// subtraction.
        /// </summary>
        private InvoiceAmountsHelper CalculateFromInvoiceLinesV2(KsefInvoice invoice, decimal exchangeRate)
        {
            decimal nettoInPln = 0;
            decimal vatInPln = 0;
            decimal bruttoInPln = 0;

            var breakdownsAfterCorrection = CalculateSummaryFromLines(invoice, false);
            var breakdownsBeforeCorrection = CalculateSummaryFromLines(invoice, true);

            var nettoInCurrency = breakdownsAfterCorrection.Sum(w => w.Netto) - breakdownsBeforeCorrection.Sum(w => w.Netto);
            var vatInCurrency = breakdownsAfterCorrection.Sum(w => w.Vat) - breakdownsBeforeCorrection.Sum(w => w.Vat);
            var bruttoInCurrency = breakdownsAfterCorrection.Sum(w => w.Brutto) - breakdownsBeforeCorrection.Sum(w => w.Brutto);

            foreach (var breakdown in breakdownsAfterCorrection)
                nettoInPln += Math.Round(breakdown.Netto * exchangeRate, 2, MidpointRounding.AwayFromZero);

            foreach (var breakdown in breakdownsBeforeCorrection)
                nettoInPln -= Math.Round(breakdown.Netto * exchangeRate, 2, MidpointRounding.AwayFromZero);

            // When the gross difference nets to zero, it is rebuilt from net plus VAT.
            if (bruttoInCurrency == 0)
                bruttoInCurrency = nettoInCurrency + vatInCurrency;

            return new InvoiceAmountsHelper(nettoInCurrency, vatInCurrency, bruttoInCurrency, nettoInPln, vatInPln, bruttoInPln, exchangeRate);
        }

        /// <summary>
        /// Only the first line's rate is consulted, even if later lines carry different rates.
        /// Invoices without lines read the advance rate from the header, but only when
        /// RodzajFaktury is ZAL or KOR_ZAL. A null result makes callers use 1.
        /// </summary>
        private static decimal? GetExchangeRateV2(FakturaV2 invoice)
        {
            if (invoice.Wiersze != null && invoice.Wiersze.Count > 0)
            {
                return invoice.Wiersze.FirstOrDefault()?.KursWaluty;
            }
            else if (invoice.Naglowek.RodzajFaktury == RodzajFaktury.ZAL.ToString() || invoice.Naglowek.RodzajFaktury == RodzajFaktury.KOR_ZAL.ToString())
            {
                return invoice.Naglowek.KursWalutyZaliczka;
            }
            return null;
        }

        /// <summary>
        /// A non-blank template description wins. Otherwise the non-empty line names are joined
        /// with "/" and truncated; for example, the names "A", "" and "B" give "A/B". Correction
        /// invoices skip lines marked StanPrzed.
        /// </summary>
        private static string GetDescriptionForDocumentV2(AmsFileBookingArgs bookingArgs, KsefInvoice ksefInvoice)
        {
            if (!string.IsNullOrWhiteSpace(bookingArgs?.BookingTemplate.Description))
            {
                return bookingArgs.BookingTemplate.Description;
            }

            var wiersze = ksefInvoice?.invoiceV2?.Wiersze;
            if (wiersze == null)
            {
                return string.Empty;
            }

            var description = IsCorrectionType(ksefInvoice)
                ? string.Join("/", wiersze.Where(w => w != null && w.StanPrzed != true).Select(w => w?.Nazwa).Where(n => !string.IsNullOrEmpty(n)))
                : string.Join("/", wiersze.Select(w => w?.Nazwa).Where(n => !string.IsNullOrEmpty(n)));

            return TruncateDescriptionIfItIsTooLong(description);
        }

        /// <summary>
        /// Attributes are added in a fixed order: TP, MPP, MK for non-sale invoices only, FP for
        /// sale invoices only, then the distinct Procedura values of sale invoice lines. They are
        /// joined with commas, giving for example "TP,MPP", or an empty string when nothing
        /// applies.
        /// </summary>
        private string GetDocumentAtrJpkV7V2(KsefInvoice ksefInvoice)
        {
            var attributes = new List<string>();

            if (ksefInvoice?.invoiceV2?.Naglowek?.TP == true)
            {
                attributes.Add("TP");
            }

            if (ksefInvoice?.invoiceV2?.Adnotacje?.PodzielonaPlatnosc == true)
            {
                attributes.Add("MPP");
            }

            if (ksefInvoice?.invoiceV2?.Adnotacje?.MetodaKasowa == true && !IsSaleInvoice(ksefInvoice))
            {
                attributes.Add("MK");
            }

            if (ksefInvoice.invoiceV2.Naglowek.FP && IsSaleInvoice(ksefInvoice))
            {
                attributes.Add("FP");
            }

            if (ksefInvoice?.invoiceV2?.Wiersze != null && IsSaleInvoice(ksefInvoice))
            {
                attributes.AddRange(
                    ksefInvoice.invoiceV2.Wiersze
                        .Where(wiersz => !string.IsNullOrWhiteSpace(wiersz.Procedura)
                                        && (!IsCorrectionType(ksefInvoice) || wiersz.StanPrzed != true))
                        .Select(wiersz => wiersz.Procedura)
                        .Distinct()
                );
            }
            return string.Join(",", attributes);
        }

        /// <summary>
        /// Returns the rate type and rate text. A setting value of "1" gives type 1 with the newest
        /// statutory yearly rate, or null when none exist. A value of "2" gives type 2 with the
        /// user's default rate. Any other value, or no settings, gives type 0 and null.
        /// </summary>
        private (int interestType, string interestRate) GetInterestRateInfoV2(FakturaV2 invoice, InvoiceBoundEnumType invoiceBound)
        {
            var commonSettings = _commonUserSettingsRepository.ReadSettings(null, "Common", "Naliczanie Odsetek");
            if (commonSettings != null)
            {
                var interestType = commonSettings.Where(x => x.SettingKey.Equals(ChargingInterestSettings.StatutoryInterestRate.GetDescription())).FirstOrDefault()?.Value;

                switch (interestType)
                {
                    case "1":
                        {
                            var chargingInterestSubject = KSeFInvoiceHelper.GetChargingInterestSubjectV2(invoice, invoiceBound);

                            var statutoryInterestRate = _statutoryInterestRateRepository.GetStatutoryInterestRatetData(chargingInterestSubject)
                                .OrderByDescending(x => x.Date)
                                .FirstOrDefault();

                            return (1, statutoryInterestRate?.Yearly.ToString());
                        }
                    case "2":
                        {
                            var userInterestRate = commonSettings.Where(x => x.SettingKey.Equals(ChargingInterestSettings.UserDefaultInterestRate.GetDescription())).FirstOrDefault()?.Value?.ToString();
                            return (2, userInterestRate);
                        }
                }
                return (0, null);
            }
            return (0, null);
        }

        /// <summary>
        /// Runs the same collection pass as GetVatRegisters but returns the helper list that
        /// CollectVatRegisterEntries fills, not the register entries. It returns an empty list
        /// under the same validation failure.
        /// </summary>
        private List<VatRegisterHelper> RecomputeVatRegisterHelpersV2(KsefInvoice invoice, AmsFileBookingArgs bookingArgs)
        {
            if (!ValidateInvoiceForVatV2(invoice.invoiceV2, bookingArgs, out var mainRegister))
            {
                return new List<VatRegisterHelper>();
            }

            var breakdownRegister = GetBreakdownRegister(bookingArgs);
            var context = CreateInvoiceContextV2(invoice);
            var vatRegisterHelpers = GetVatRegisterHelperV2(invoice, context);

            var finalHelpers = new List<VatRegisterHelper>();
            var entries = new List<(AmsFileVatRegister Register, VatRegisterHelper Helper)>();

            foreach (var helper in vatRegisterHelpers)
            {
                CollectVatRegisterEntries(helper, mainRegister, breakdownRegister,
                    bookingArgs.BreakdownRegisterPercent > 0m, bookingArgs.VatRoundingRegisterAssignment > 0,
                    finalHelpers, entries);
            }

            return finalHelpers;
        }
    }
}
