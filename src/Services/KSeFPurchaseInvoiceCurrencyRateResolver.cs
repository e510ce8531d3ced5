/*
 * Works out the exchange rates used for VAT and for CIT/PIT when booking a foreign-currency
 * purchase invoice imported from KSeF. Validate returns an error message or null, and Resolve
 * throws InvalidOperationException carrying that same message; both go through TryResolve.
 * TryResolve starts from the rate printed on the invoice and applies the configured methods only
 * when ShouldUsePurchaseInvoiceCurrencyRateSettings allows it. Each date-based method picks a
 * date, moves it to the previous working day, and requires exactly one NBP table A or B rate for
 * that day. CIT/PIT gets its own lookup only for the special document patterns; otherwise it
 * copies the VAT result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.CurrencyRate.Enums;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using ApplicationLayerResources = Sage.PL.FK.Api.ApplicationLayer.Resources.Resources;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    internal class KSeFPurchaseInvoiceCurrencyRateResolver
    {
        /// <summary>
        /// Settings carry the method as text, so these constants are compared by exact string
        /// equality and any other spelling is not recognised as that method.
        /// </summary>
        private const string CurrencyRateFromKsefInvoiceMethod = "pobrany z faktury KSeF";
        private const string CurrencyRateByOperationDateMethod = "wg daty operacji";
        private const string CurrencyRateByDocumentDateMethod = "wg daty dokumentu";
        private const string CurrencyRateByReceiptDateMethod = "wg daty wpływu";
        private const string CurrencyRateByKsefDateMethod = "wg daty KSeF";

        /// <summary>
        /// May be null, in which case every NBP lookup returns no rates and date-based methods end
        /// with the missing-rate error.
        /// </summary>
        private readonly ICurrencyRateRepository _currencyRateRepository;

        public KSeFPurchaseInvoiceCurrencyRateResolver(ICurrencyRateRepository currencyRateRepository)
        {
            _currencyRateRepository = currencyRateRepository;
        }

        /// <summary>
        /// Missing settings are replaced by defaults before resolving, so a null settings object
        /// behaves like the take-the-rate-from-the-invoice configuration.
        /// </summary>
        public string Validate(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, DateTime operationDate, KSeFImportSettingsDTO settings)
        {
            settings = EnsureSettings(settings);
            return TryResolve(invoice, bookingArgs, operationDate, settings, out _);
        }

        /// <summary>
        /// Returns the resolved rates only when no validation message was produced, so callers can
        /// run Validate first to avoid the exception.
        /// </summary>
        public PurchaseInvoiceCurrencyRates Resolve(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, DateTime operationDate, KSeFImportSettingsDTO settings)
        {
            settings = EnsureSettings(settings);
            var validationError = TryResolve(invoice, bookingArgs, operationDate, settings, out var exchangeRates);

            if (validationError != null)
            {
                throw new InvalidOperationException(validationError);
            }

            return exchangeRates;
        }

        /// <summary>
        /// Both VAT and CIT/PIT get the invoice's own rate, with no rate date and table 0, because
        /// the two-argument constructor leaves those unset.
        /// </summary>
        public PurchaseInvoiceCurrencyRates GetDefaultInvoiceRates(KsefInvoice invoice)
        {
            var invoiceRate = GetExchangeRateV3(invoice?.invoiceV3);
            return new PurchaseInvoiceCurrencyRates(invoiceRate, invoiceRate);
        }

        /// <summary>
        /// True only for a non-sale invoice with a header, a booking template, and a currency code
        /// that is neither empty nor PLN; all other invoices keep the invoice rate.
        /// </summary>
        public static bool ShouldUsePurchaseInvoiceCurrencyRateSettings(KsefInvoice invoice, AmsFileBookingArgs bookingArgs)
        {
            return invoice?.invoiceV3?.Naglowek != null
                && !KSeFInvoiceAmsDataProviderBase.IsSaleInvoice(invoice)
                && bookingArgs?.BookingTemplate != null
                && HasForeignCurrencyInvoice(invoice.invoiceV3);
        }

        /// <summary>
        /// Defaults set both VAT and CIT/PIT to the invoice-rate method, so no NBP lookup happens
        /// without explicit settings.
        /// </summary>
        internal static KSeFImportSettingsDTO EnsureSettings(KSeFImportSettingsDTO settings)
        {
            return settings ?? new KSeFImportSettingsDTO
            {
                OperationDateForPeriod = OperationDateForDefinitionsOption.DataWystawieniaFaktury,
                OperationDateForItems = OperationDateForDefinitionsOption.DataWystawieniaFaktury,
                OperationDateForIssueDate = OperationDateForDefinitionsOption.DataOperacji,
                CurrencyRateVatEqualsCitPit = false,
                VatCurrencyRateMethod = CurrencyRateFromKsefInvoiceMethod,
                CitPitCurrencyRateMethod = CurrencyRateFromKsefInvoiceMethod
            };
        }

        /// <summary>
        /// Returns null on success or the first error message, in VAT then CIT/PIT order;
        /// exchangeRates always holds at least the invoice-rate pair.
        /// </summary>
        private string TryResolve(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, DateTime operationDate, KSeFImportSettingsDTO settings, out PurchaseInvoiceCurrencyRates exchangeRates)
        {
            var invoiceRate = GetExchangeRateV3(invoice?.invoiceV3);
            // Assigned before any early return so the out value is usable even when the settings
            // are skipped or an error is returned.
            exchangeRates = new PurchaseInvoiceCurrencyRates(invoiceRate, invoiceRate);

            if (!ShouldUsePurchaseInvoiceCurrencyRateSettings(invoice, bookingArgs))
            {
                return null;
            }

            var vatCurrencyRateMethod = settings?.VatCurrencyRateMethod;
            // When CurrencyRateVatEqualsCitPit is true, the CIT/PIT setting is ignored and the VAT
            // method is reused.
            var citPitCurrencyRateMethod = settings?.CurrencyRateVatEqualsCitPit == true
                ? vatCurrencyRateMethod
                : settings?.CitPitCurrencyRateMethod;

            var validationError = TryResolveCurrencyRateForMethod(
                invoice,
                operationDate,
                vatCurrencyRateMethod,
                invoiceRate,
                out var vatRate,
                out var vatDate,
                out var vatTable);
            if (validationError != null)
            {
                return validationError;
            }

            // For ordinary patterns, CIT/PIT gets the VAT rate, date and table unchanged, and the
            // CIT/PIT method is never evaluated.
            if (!IsSpecialDocumentType(bookingArgs.BookingTemplate.Pattern))
            {
                exchangeRates = new PurchaseInvoiceCurrencyRates(vatRate, vatDate, vatTable, vatRate, vatDate, vatTable);
                return null;
            }

            validationError = TryResolveCurrencyRateForMethod(
                invoice,
                operationDate,
                citPitCurrencyRateMethod,
                invoiceRate,
                out var citPitRate,
                out var citPitDate,
                out var citPitTable);
            if (validationError != null)
            {
                return validationError;
            }

            exchangeRates = new PurchaseInvoiceCurrencyRates(vatRate, vatDate, vatTable, citPitRate, citPitDate, citPitTable);
            return null;
        }

        /// <summary>
        /// Fills rate, date and table for one method; on the invoice-rate path only the rate is
        /// set, leaving the date null and the table 0.
        /// </summary>
        private string TryResolveCurrencyRateForMethod(
            KsefInvoice invoice,
            DateTime operationDate,
            string method,
            decimal? invoiceRate,
            out decimal? exchangeRate,
            out DateTime? exchangeRateDate,
            out int exchangeRateTable)
        {
            exchangeRate = null;
            exchangeRateDate = null;
            exchangeRateTable = default;

            // A null, empty or whitespace method counts as the invoice-rate method.
            if (IsKsefInvoiceCurrencyRateMethod(method))
            {
                exchangeRate = invoiceRate;
                return null;
            }

            // The KSeF-date and receipt-date methods both read the KSeF date and have their own
            // error when it is absent.
            if ((method == CurrencyRateByKsefDateMethod || method == CurrencyRateByReceiptDateMethod) && !invoice.KSeFDate.HasValue)
            {
                return ApplicationLayerResources.MissingKsefDateForCurrencyRateErrorMessage;
            }

            var exchangeRateDateLookupValue = GetDateForCurrencyRateMethod(invoice, operationDate, method);
            // A method name that matches none of the known constants gives no date, so the result
            // is no error with a null rate, null date and table 0.
            if (!exchangeRateDateLookupValue.HasValue)
            {
                return null;
            }

            // The currency code comes from the invoice header, and the rate is looked up for the
            // working day the helper returns before the chosen date, not for the date itself.
            var rates = ReadNbpCurrencyRates(invoice.invoiceV3.Naglowek.KodWaluty, GetPreviousBusinessDay(exchangeRateDateLookupValue.Value));

            // More than one NBP rate on the same day, for example one from table A and one from
            // table B, counts as an error instead of choosing between them.
            if (rates.Count > 1)
            {
                return ApplicationLayerResources.MultipleNbpCurrencyRatesErrorMessage;
            }

            if (rates.Count == 0)
            {
                return ApplicationLayerResources.MissingNbpCurrencyRateErrorMessage;
            }

            // Single cannot throw here because the two checks above leave exactly one rate; its Id
            // is stored as the table number.
            var rate = rates.Single();
            exchangeRate = rate.AverageRate;
            exchangeRateDate = rate.Date;
            exchangeRateTable = rate.Id;
            return null;
        }

        /// <summary>
        /// Patterns for which CIT/PIT is resolved with its own method instead of copying the VAT
        /// rate.
        /// </summary>
        private static bool IsSpecialDocumentType(DocumentPattern pattern)
        {
            return pattern == DocumentPattern.MM
                || pattern == DocumentPattern.BO
                || pattern == DocumentPattern.KO
                || pattern == DocumentPattern.KontrPD
                || pattern == DocumentPattern.KontrPP;
        }

        private static DateTime? GetDateForCurrencyRateMethod(KsefInvoice invoice, DateTime operationDate, string method)
        {
            switch (method)
            {
                case CurrencyRateByOperationDateMethod:
                    return operationDate;
                case CurrencyRateByDocumentDateMethod:
                    return invoice.invoiceV3.Naglowek.DataWystawienia;
                // Receipt date and KSeF date both take the KSeF date, which is why both share the
                // missing-KSeF-date check.
                case CurrencyRateByReceiptDateMethod:
                case CurrencyRateByKsefDateMethod:
                    return invoice.KSeFDate;
                default:
                    return null;
            }
        }

        private static bool IsKsefInvoiceCurrencyRateMethod(string method)
        {
            return string.IsNullOrWhiteSpace(method) || method == CurrencyRateFromKsefInvoiceMethod;
        }

        private static DateTime GetPreviousBusinessDay(DateTime date)
        {
            return Helpers.WorkingDatesHelper.GetWorkingDayBefore(date);
        }

        private List<CurrencyRate> ReadNbpCurrencyRates(string currency, DateTime date)
        {
            // Reads a single-day range with the undefined table, then keeps only NBP A or B rates,
            // so rates from other tables never count toward the duplicate or missing checks.
            return _currencyRateRepository == null ? new List<CurrencyRate>() : _currencyRateRepository.ReadCurrencyRates(currency, date.Date, date.Date, ECurrencyTable.Undefined)
                .Where(r => r.IsNBPACurrencyRate || r.IsNBPBCurrencyRate)
                .ToList();
        }

        private static bool HasForeignCurrencyInvoice(FakturaV3 invoice)
        {
            var currencyCode = invoice?.Naglowek?.KodWaluty;
            // An empty or missing currency code counts as not foreign, the same as PLN.
            return !string.IsNullOrEmpty(currencyCode) && currencyCode != "PLN";
        }

        private static decimal? GetExchangeRateV3(FakturaV3 invoice)
        {
            // When rows exist, the first row's rate is returned even if it is null, and the header
            // advance rate is not consulted.
            if (invoice?.Wiersze != null && invoice.Wiersze.Count > 0)
            {
                return invoice.Wiersze.FirstOrDefault()?.KursWaluty;
            }

            // Only ZAL and ROZ invoices without rows fall back to the header's advance-payment
            // rate; any other kind gives null.
            if (invoice?.Naglowek?.RodzajFaktury == RodzajFaktury.ZAL.ToString() ||
                invoice?.Naglowek?.RodzajFaktury == RodzajFaktury.ROZ.ToString())
            {
                return invoice.Naglowek.KursWalutyZaliczka;
            }

            return null;
        }

        /// <summary>
        /// Immutable pair of VAT and CIT/PIT results; the two-argument constructor leaves both
        /// dates null and both tables 0.
        /// </summary>
        internal class PurchaseInvoiceCurrencyRates
        {
            public decimal? VatRate { get; }
            public DateTime? VatDate { get; }
            public int VatTable { get; }
            public decimal? CitPitRate { get; }
            public DateTime? CitPitDate { get; }
            public int CitPitTable { get; }

            public PurchaseInvoiceCurrencyRates(decimal? vatRate, decimal? citPitRate)
            {
                VatRate = vatRate;
                CitPitRate = citPitRate;
            }

            public PurchaseInvoiceCurrencyRates(
                decimal? vatRate,
                DateTime? vatDate,
                int vatTable,
                decimal? citPitRate,
                DateTime? citPitDate,
                int citPitTable)
            {
                VatRate = vatRate;
                VatDate = vatDate;
                VatTable = vatTable;
                CitPitRate = citPitRate;
                CitPitDate = citPitDate;
                CitPitTable = citPitTable;
            }
        }
    }
}
