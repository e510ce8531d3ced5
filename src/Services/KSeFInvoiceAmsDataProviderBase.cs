/*
 * Turns a KSeF invoice and a posting template (AmsFileBookingArgs records) into AMS booking
 * records. The validation helpers return an error message string, or null when the invoice fits
 * the template. GetMainRecords walks the template records by index and takes each record's side
 * and amounts from GetRecordAmounts. When a breakdown register percent is set, those amounts come
 * from the VatRegisterHelper list that CollectVatRegisterEntries fills. GetParallelRecords then
 * spreads the settlement totals of those main records over the Parallel-flagged template positions
 * and leaves Surplus records at zero. UpdateParallelsForSettlements and
 * UpdateParallelsForRozWithSurplus later fill those records or remove them in place, and
 * subclasses supply the VAT-summary and line-based netto figures through the abstract members.
 */
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.ApplicationLayer.ValueObjects;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public abstract class KSeFInvoiceAmsDataProviderBase
    {
        /// <summary>
        /// Written into AccountLastLevelValue of records whose account ends in the contractor
        /// dictionary level: "K" for a regular contractor, "X" for an incidental one (see
        /// GetContractorAmsSuffix); IsRegularContractorRecord tests for "K".
        /// </summary>
        protected const string RegularContractorSuffix = "K";
        protected const string IncidentalContractorSuffix = "X";
        /// <summary>
        /// Message returned by ValidateChargesAndDeductions when the invoice has charges but no
        /// template position can receive them; the next constant is the same case for deductions.
        /// </summary>
        protected const string ChargesInInvoiceButNotInTemplateErrorMessage = "Faktura zawiera sekcję \'Obciążenia\'. Wybierz wzorzec, który posiada zapis równoległy na życzenie z cechą \'Obciążenie KSeF\'.";
        protected const string DeductionsInInvoiceButNotInTemplateErrorMessage = "Faktura zawiera sekcję \'Odliczenia\'. Wybierz wzorzec, który posiada zapis równoległy na życzenie z cechą \'Odliczenie KSeF\'.";
        /// <summary>
        /// Returned by ValidateRozWithSurplus when no template position can take the ROZ surplus.
        /// </summary>
        protected const string RozWithSurplusErrorMessage = "Dekretacja faktury ROZ z nadwyżką wymaga wzorca z pozycją księgowania równoległego na życzenie.";
        protected const string TpIncidentalContractorErrorMessage = "Dla kontrahenta incydentalnego nie można zaimportować faktury z atrybutem TP.";

        /// <summary>
        /// Decides between the ROZ-with-surplus path (summary present) and the ROZ-without-summary
        /// and zero-correction paths (summary absent).
        /// </summary>
        protected abstract bool HasVatSummary(KsefInvoice ksefInvoice);
        /// <summary>
        /// Called once with false and once with true; the difference of the two results is taken as
        /// the correction delta in GetRozSurplus and IsZeroCorrectionInvoice.
        /// </summary>
        protected abstract List<AmountsBreakdown> CalculateSummaryFromLines(KsefInvoice ksefInvoice, bool correctedStateBefore);
        protected abstract decimal GetNettoSummarySum(KsefInvoice ksefInvoice);

        /// <summary>
        /// Returns null when the invoice is not a ROZ with surplus, or when the template has at
        /// least one position whose records all carry the Surplus flag and none is marked
        /// Obciazenie or Odliczenie; such a position is where UpdateParallelsForRozWithSurplus
        /// later books the surplus.
        /// </summary>
        protected string ValidateRozWithSurplus((KsefInvoice, AmsFileBookingArgs) invoiceWithBookingArgs)
        {
            if (!IsRozWithSurplus(invoiceWithBookingArgs.Item1))
                return null;

            // Positions are collected from all template records, Parallel-flagged or not.
            var positionsInTemplate = invoiceWithBookingArgs.Item2.Records
                .Select(r => r.Position)
                .Distinct()
                .ToList();

            foreach (var position in positionsInTemplate)
            {
                var recordsInPosition = invoiceWithBookingArgs.Item2.Records
                    .Where(r => r.Position == position)
                    .ToList();

                // A position with any non-surplus record cannot hold the surplus, so it is
                // skipped.
                bool allRecordsHaveParallelMarker = recordsInPosition.All(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Surplus));
                if (!allRecordsHaveParallelMarker)
                    continue;

                bool hasObciazenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Obciazenie);
                bool hasOdliczenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Odliczenie);

                // An unmarked all-surplus position is the first acceptable one found, so the
                // search stops with no error.
                if (!hasObciazenieMark && !hasOdliczenieMark)
                    return null;
            }

            // Reached when no position qualified, including when the template has no records at
            // all.
            return RozWithSurplusErrorMessage;
        }

        /// <summary>
        /// An invoice with charges or deductions needs a template position of surplus records marked
        /// 'Obciążenie KSeF' or 'Odliczenie KSeF' for them; otherwise the message is returned.
        /// </summary>
        protected string ValidateChargesAndDeductions((KsefInvoice, AmsFileBookingArgs) invoiceWithBookingArgs)
        {
            var invoice = invoiceWithBookingArgs.Item1;
            // Reads the FA(2) structure when invoiceV2 is set and the FA(3) structure otherwise.
            var charges = invoice.invoiceV2 != null ? GetChargesSum(invoice.invoiceV2) : GetChargesSum(invoice.invoiceV3);
            // The check runs whenever a charges section exists with entries, even if they sum to
            // zero, because GetChargesSum returns null only for a missing or empty section.
            if (charges.HasValue && !HasSurplusPositionWithMark(invoiceWithBookingArgs.Item2, RecordMark.Obciazenie))
                return ChargesInInvoiceButNotInTemplateErrorMessage;

            var deductions = invoice.invoiceV2 != null ? GetDeductionsSum(invoice.invoiceV2) : GetDeductionsSum(invoice.invoiceV3);
            if (deductions.HasValue && !HasSurplusPositionWithMark(invoiceWithBookingArgs.Item2, RecordMark.Odliczenie))
                return DeductionsInInvoiceButNotInTemplateErrorMessage;

            return null;
        }

        /// <summary>
        /// Only Parallel-flagged records are grouped, by position; a group qualifies when every
        /// record in it is Surplus and at least one has the requested mark. A null args object or
        /// null record list gives false.
        /// </summary>
        private static bool HasSurplusPositionWithMark(AmsFileBookingArgs bookingArgs, RecordMark mark)
        {
            return bookingArgs?.Records?
                .Where(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Parallel))
                .GroupBy(r => r.Position)
                .Any(p => p.All(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Surplus)) && p.Any(r => r.Mark == mark)) == true;
        }

        /// <summary>
        /// Null means the invoice has no charges section, or an empty one, so callers can tell "no
        /// charges" from a sum of zero; the three overloads below follow the same rule.
        /// </summary>
        protected static decimal? GetChargesSum(FakturaV2 invoice)
        {
            if (invoice.Rozliczenie?.Obciazenia?.Any() == true)
                return invoice.Rozliczenie.Obciazenia.Sum(o => o.KwotaObciazenia);

            return null;
        }

        protected static decimal? GetChargesSum(Lorvomex.PL.Common.eArchive.DTO.FA3.FakturaV3 invoice)
        {
            if (invoice.Rozliczenie?.Obciazenia?.Any() == true)
                return invoice.Rozliczenie.Obciazenia.Sum(o => o.KwotaObciazenia);

            return null;
        }

        protected static decimal? GetDeductionsSum(FakturaV2 invoice)
        {
            if (invoice.Rozliczenie?.Odliczenia?.Any() == true)
                return invoice.Rozliczenie.Odliczenia.Sum(o => o.KwotaOdliczenia);

            return null;
        }

        protected static decimal? GetDeductionsSum(Lorvomex.PL.Common.eArchive.DTO.FA3.FakturaV3 invoice)
        {
            if (invoice.Rozliczenie?.Odliczenia?.Any() == true)
                return invoice.Rozliczenie.Odliczenia.Sum(o => o.KwotaOdliczenia);

            return null;
        }

        /// <summary>
        /// The breakdown register is the first VAT register that has a parent register id; null
        /// when there is none or when args or its list is null.
        /// </summary>
        protected static AmsFileVatRegister GetBreakdownRegister(AmsFileBookingArgs args)
        {
            return args?.VatRegisters?.FirstOrDefault(x => x.VatRegisterBreakdownParentId != null);
        }

        /// <summary>
        /// Adds one or two (register, amount) pairs to result. Only split pieces are also appended
        /// to vatRegisterHelpers, and GetPurchaseRecordAmountsWithBreakdownRegister builds its
        /// figures from that list.
        /// </summary>
        protected void CollectVatRegisterEntries(VatRegisterHelper vatRegister, AmsFileVatRegister main, AmsFileVatRegister breakdown, bool useBreakdown, bool vatRoundingRegisterAssignment, List<VatRegisterHelper> vatRegisterHelpers, List<(AmsFileVatRegister register, VatRegisterHelper amount)> result)
        {
            // With no split, the whole amount goes to the main register and nothing is added to
            // vatRegisterHelpers.
            if (!useBreakdown || breakdown is null)
            {
                result.Add((main, vatRegister));
                return;
            }

            // The amount is cut into the value from Half() and whatever Subtract leaves of the
            // original, so the two pieces together stand for the whole entry.
            var half = vatRegister.Half();
            var rest = vatRegister.Subtract(half);

            // The flag only chooses which piece the main register gets. The piece sent to the
            // breakdown register is marked IsChild, so its VAT is later spread by percent instead
            // of being booked as deductible VAT.
            if (vatRoundingRegisterAssignment)
            {
                result.Add((main, half));
                vatRegisterHelpers.Add(half);

                rest.IsChild = true;
                result.Add((breakdown, rest));
                vatRegisterHelpers.Add(rest);
            }
            else
            {
                result.Add((main, rest));
                vatRegisterHelpers.Add(rest);

                half.IsChild = true;
                result.Add((breakdown, half));
                vatRegisterHelpers.Add(half);
            }
        }

        /// <summary>
        /// Example: line netto 1000 from the false call, 400 from the true call and a netto summary
        /// of 500 gives 1000 - 400 - 500 = 100. A positive result is what IsRozWithSurplus treats
        /// as surplus.
        /// </summary>
        protected decimal GetRozSurplus(KsefInvoice ksefInvoice)
        {
            var summaryNetto = CalculateSummaryFromLines(ksefInvoice, false).Sum(ab => ab.Netto);
            var correctedSummaryNetto = CalculateSummaryFromLines(ksefInvoice, true).Sum(ab => ab.Netto);
            var summaryNettoFromLines = GetNettoSummarySum(ksefInvoice);
            return summaryNetto - correctedSummaryNetto - summaryNettoFromLines;
        }

        /// <summary>
        /// Applies only to correction types without a VAT summary; the invoice counts as a zero
        /// correction when the netto, VAT and brutto deltas between the two line-based summaries
        /// are all exactly zero.
        /// </summary>
        protected bool IsZeroCorrectionInvoice(KsefInvoice ksefInvoice)
        {
            if (HasVatSummary(ksefInvoice) || !IsCorrectionType(ksefInvoice))
                return false;

            // The casts assume the implementation returns a List; any other list type throws
            // InvalidCastException here.
            var summaryBreakdown = (List<AmountsBreakdown>)CalculateSummaryFromLines(ksefInvoice, false);
            var correctedSummaryBreakdown = (List<AmountsBreakdown>)CalculateSummaryFromLines(ksefInvoice, true);

            var netto = summaryBreakdown.Sum(ab => ab.Netto) - correctedSummaryBreakdown.Sum(ab => ab.Netto);
            var vat = summaryBreakdown.Sum(ab => ab.Vat) - correctedSummaryBreakdown.Sum(ab => ab.Vat);
            var brutt = summaryBreakdown.Sum(ab => ab.Brutto) - correctedSummaryBreakdown.Sum(ab => ab.Brutto);

            return netto == decimal.Zero && vat == decimal.Zero && brutt == decimal.Zero;
        }

        /// <summary>
        /// A null invoice or an InvoiceType string that does not parse as RodzajFaktury gives
        /// false; only ROZ and KOR_ROZ count.
        /// </summary>
        protected bool IsRozType(KsefInvoice ksefInvoice)
        {
            return Enum.TryParse<RodzajFaktury>(ksefInvoice?.InvoiceType, out var invoiceType) && (invoiceType == RodzajFaktury.ROZ || invoiceType == RodzajFaktury.KOR_ROZ);
        }

        protected bool IsRozWithSurplus(KsefInvoice ksefInvoice)
        {
            return IsRozType(ksefInvoice) && HasVatSummary(ksefInvoice) && GetRozSurplus(ksefInvoice) > decimal.Zero;
        }

        protected bool IsRozWithoutSummary(KsefInvoice ksefInvoice)
        {
            return IsRozType(ksefInvoice) && !HasVatSummary(ksefInvoice);
        }

        /// <summary>
        /// KOR_ROZ, KOR_ZAL and KOR are the correction kinds; an unparsable or null type is not a
        /// correction.
        /// </summary>
        protected static bool IsCorrectionType(KsefInvoice ksefInvoice)
        {
            if (Enum.TryParse<RodzajFaktury>(ksefInvoice?.InvoiceType, out var invoiceType))
            {
                switch (invoiceType)
                {
                    case RodzajFaktury.KOR_ROZ:
                    case RodzajFaktury.KOR_ZAL:
                    case RodzajFaktury.KOR:
                        return true;
                }
            }
            return false;
        }

        protected static bool IsSpecialDocumentType(DocumentPattern pattern)
        {
            return pattern == DocumentPattern.ZO || pattern == DocumentPattern.RO || pattern == DocumentPattern.ROP || pattern == DocumentPattern.RUP || pattern == DocumentPattern.RZS;
        }

        /// <summary>
        /// Invoice bound P is taken as a sale; GetMainRecords uses the same test to put the
        /// breakdown on the Ma side.
        /// </summary>
        public static bool IsSaleInvoice(KsefInvoice ksefInvoice)
        {
            return ksefInvoice.invoiceBound == InvoiceBoundEnumType.P;
        }

        protected static bool IsRegularContractorRecord(AmsFileRecordDTO record)
        {
            return record.AccountLastLevelValue == RegularContractorSuffix;
        }

        /// <summary>
        /// Builds new records for every Parallel-flagged template record, ordered by position and
        /// then order. Each position is booked against the settlement totals of mainRecords.
        /// Surplus records get zero here. On each side, the record with the highest order takes the
        /// remainder so the side adds up to the total. Every other record gets its template
        /// amount's share of the template's position-0 settlement amounts, applied to the main
        /// settlement total.
        /// </summary>
        protected List<AmsFileRecordDTO> GetParallelRecords(AmsFileBookingArgs bookingArgs, List<AmsFileRecordDTO> mainRecords, string invoiceCurrency, bool invoiceHasForeignCurrency, decimal invoiceExchangeRate, int? tableNumber)
        {
            var result = new List<AmsFileRecordDTO>();
            var parallelRecords = bookingArgs.Records?
                .Where(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Parallel))
                .OrderBy(r => r.Position)
                .ThenBy(r => r.Order)
                .ToList();

            // A template with no parallel records yields an empty list rather than null.
            if (parallelRecords == null || parallelRecords.Count == 0)
                return result;

            var parallelPositions = parallelRecords.GroupBy(r => r.Position);

            // The denominator for shares is the sum of the template's own position-0
            // Settlement-flagged amounts, not the invoice figures.
            var chargesAndDeductionsRecords = bookingArgs.Records?.Where(r => r.Position == 0 && r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Settlement)).ToList();
            var mainChargesOrDeductionsSum = chargesAndDeductionsRecords != null && chargesAndDeductionsRecords.Any() ? chargesAndDeductionsRecords.Sum(r => r.Amount) : decimal.Zero;

            // The target totals come from the already built main records that carry the Settlement
            // flag, so GetMainRecords must run first.
            var parallelSettlementRecords = mainRecords.Where(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Settlement)).ToList();
            var amount = parallelSettlementRecords != null && parallelSettlementRecords.Any() ? parallelSettlementRecords.Sum(r => r.Amount) : decimal.Zero;
            var currencyAmount = parallelSettlementRecords != null && parallelSettlementRecords.Any() ? parallelSettlementRecords.Sum(r => r.CurrencyAmount) : decimal.Zero;

            foreach (var parallelPosition in parallelPositions)
            {
                decimal calculatedWn = decimal.Zero;
                decimal calculatedWnCur = decimal.Zero;
                decimal calculatedMa = decimal.Zero;
                decimal calculatedMaCur = decimal.Zero;

                // The highest order on each side marks the record that absorbs rounding; Max
                // throws if a position has no record on one side.
                var wnOrder = parallelPosition.Where(r => r.Side == AccountSide.Wn).Max(r => r.Order);
                var maOrder = parallelPosition.Where(r => r.Side == AccountSide.Ma).Max(r => r.Order);

                foreach (var parallelRecord in parallelPosition)
                {
                    decimal parallelRecordAmount;
                    decimal parallelRecordCurrencyAmount;

                    // Surplus records stay at zero here; UpdateParallelsForSettlements or
                    // UpdateParallelsForRozWithSurplus set their amounts later.
                    if (parallelRecord.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Surplus))
                    {
                        parallelRecordAmount = decimal.Zero;
                        parallelRecordCurrencyAmount = decimal.Zero;
                    }
                    else if (parallelRecord.Side == AccountSide.Wn && parallelRecord.Order == wnOrder)
                    {
                        parallelRecordAmount = amount - calculatedWn;
                        parallelRecordCurrencyAmount = currencyAmount - calculatedWnCur;
                    }
                    else if (parallelRecord.Side == AccountSide.Ma && parallelRecord.Order == maOrder)
                    {
                        parallelRecordAmount = amount - calculatedMa;
                        parallelRecordCurrencyAmount = currencyAmount - calculatedMaCur;
                    }
                    else
                    {
                        // For foreign-currency invoices the PLN amount is recomputed from the
                        // currency share times the rate, not taken as a share of the PLN total;
                        // non-foreign records get a currency amount of zero.
                        var percent = parallelRecord.Amount / mainChargesOrDeductionsSum;
                        parallelRecordAmount = invoiceHasForeignCurrency ? Math.Round(currencyAmount * percent * invoiceExchangeRate, 2, MidpointRounding.AwayFromZero) : Math.Round(amount * percent, 2, MidpointRounding.AwayFromZero);
                        parallelRecordCurrencyAmount = invoiceHasForeignCurrency ? Math.Round(currencyAmount * percent, 2, MidpointRounding.AwayFromZero) : decimal.Zero;
                    }

                    // Running totals per side feed the remainder calculation for that side's last
                    // record.
                    if (parallelRecord.Side == AccountSide.Wn)
                    {
                        calculatedWn += parallelRecordAmount;
                        calculatedWnCur += parallelRecordCurrencyAmount;
                    }
                    else
                    {
                        calculatedMa += parallelRecordAmount;
                        calculatedMaCur += parallelRecordCurrencyAmount;
                    }

                    // AccountLastLevelValue starts as null; UpdateParallelsForSettlements fills it
                    // for contractor accounts.
                    var record = new AmsFileRecordDTO
                    {
                        Position = parallelRecord.Position,
                        Order = parallelRecord.Order,
                        Side = parallelRecord.Side,
                        Account = parallelRecord.Account,
                        AccountLastLevelValue = null,
                        ParallelPostingMarker = parallelRecord.ParallelPostingMarker,
                        Amount = parallelRecordAmount,
                        CurrencyAmount = parallelRecordCurrencyAmount,
                        ExchangeRate = invoiceExchangeRate,
                        TableNumber = tableNumber,
                        Currency = invoiceCurrency,
                        Mark = parallelRecord.Mark
                    };
                    result.Add(record);
                }
            }
            return result;
        }

        /// <summary>
        /// Fills the all-surplus positions of parallelRecords in place. The first position marked
        /// Obciazenie receives the charges total and the first marked Odliczenie the deductions
        /// total, on both its first Wn and first Ma record. When the invoice lacks charges or
        /// deductions, the matching marked positions are removed from the list.
        /// </summary>
        protected void UpdateParallelsForSettlements(List<AmsFileRecordDTO> parallelRecords, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext, string invoiceCurrency, bool invoiceHasForeignCurrency, decimal invoiceExchangeRate, int? tableNumber, decimal? chargesSum, decimal? deductionsSum)
        {
            var hasCharges = chargesSum.HasValue;
            var calculatedChargesNetto = decimal.Zero;
            var calculatedChargesCur = decimal.Zero;

            if (hasCharges)
            {
                // Example: charges 100.00 in currency at rate 4.3215 give 432.15 PLN with 100.00
                // as the currency amount; without foreign currency the sum is used as PLN and the
                // currency amount is zero.
                calculatedChargesNetto = invoiceHasForeignCurrency ? Math.Round(chargesSum.Value * invoiceExchangeRate, 2, MidpointRounding.AwayFromZero) : chargesSum.Value;
                calculatedChargesCur = invoiceHasForeignCurrency ? chargesSum.Value : decimal.Zero;
            }

            var hasDeductions = deductionsSum.HasValue;
            var calculateDeductionsNetto = decimal.Zero;
            var calculateDeductionsCur = decimal.Zero;

            if (hasDeductions)
            {
                calculateDeductionsNetto = invoiceHasForeignCurrency ? Math.Round(deductionsSum.Value * invoiceExchangeRate, 2, MidpointRounding.AwayFromZero) : deductionsSum.Value;
                calculateDeductionsCur = invoiceHasForeignCurrency ? deductionsSum.Value : decimal.Zero;
            }

            // These flags track charges (Wn flag) and deductions (Ma flag). After the first marked
            // position is filled, later positions with the same mark are left unchanged.
            bool isWnParallelSettlementSet = false;
            bool isMaParallelSettlementSet = false;

            // Iteration runs over a separate list of positions, so RemoveAll on parallelRecords
            // inside the loop does not disturb it.
            var parallelRecordsPositions = parallelRecords.Select(r => r.Position).Distinct().ToList();

            foreach (var pos in parallelRecordsPositions)
            {
                var recordsInPosition = parallelRecords.Where(r => r.Position == pos).ToList();
                // Only positions made entirely of Surplus records are touched; mixed positions
                // keep the amounts from GetParallelRecords.
                if (recordsInPosition.All(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Surplus)))
                {
                    bool hasObciazenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Obciazenie);
                    bool hasOdliczenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Odliczenie);
                    // A position cannot take both charges and deductions, so having both marks in
                    // one position aborts with an exception.
                    if (hasObciazenieMark && hasOdliczenieMark)
                        throw new InvalidOperationException("Pozycja we wzorcu nie może zawierać jednocześnie zapisów z cechami \'Obciążenie KSeF\' i \'Odliczenie KSeF\'");
                    if (hasObciazenieMark && !isWnParallelSettlementSet)
                    {
                        if (hasCharges)
                        {
                            var recordWn = recordsInPosition.First(r => r.Side == AccountSide.Wn);
                            UpdateRecord(recordWn, calculatedChargesNetto, calculatedChargesCur, invoiceCurrency, invoiceExchangeRate, tableNumber);

                            var recordMa = recordsInPosition.First(r => r.Side == AccountSide.Ma);
                            UpdateRecord(recordMa, calculatedChargesNetto, calculatedChargesCur, invoiceCurrency, invoiceExchangeRate, tableNumber);

                            UpdateRecordsForContractorAccount(recordsInPosition, bookingArgs, exportContext);

                            isWnParallelSettlementSet = true;
                        }
                        else
                        {
                            // With no charges on the invoice, the marked position is dropped so no
                            // zero-amount postings are produced. Once a charges position has been
                            // filled, a later one with the same mark is not removed.
                            parallelRecords.RemoveAll(r => r.Position == pos);
                        }
                    }

                    if (hasOdliczenieMark && !isMaParallelSettlementSet)
                    {
                        if (hasDeductions)
                        {
                            var recordWn = recordsInPosition.First(r => r.Side == AccountSide.Wn);
                            UpdateRecord(recordWn, calculateDeductionsNetto, calculateDeductionsCur, invoiceCurrency, invoiceExchangeRate, tableNumber);

                            var recordMa = recordsInPosition.First(r => r.Side == AccountSide.Ma);
                            UpdateRecord(recordMa, calculateDeductionsNetto, calculateDeductionsCur, invoiceCurrency, invoiceExchangeRate, tableNumber);

                            UpdateRecordsForContractorAccount(recordsInPosition, bookingArgs, exportContext);

                            isMaParallelSettlementSet = true;
                        }
                        else
                        {
                            parallelRecords.RemoveAll(r => r.Position == pos);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Puts the ROZ surplus netto on the first Wn and first Ma record of the lowest-numbered
        /// all-surplus position that has neither mark, then stops. Marked positions are left for
        /// UpdateParallelsForSettlements.
        /// </summary>
        protected void UpdateParallelsForRozWithSurplus(List<AmsFileRecordDTO> parallelRecords, string invoiceCurrency, bool invoiceHasForeignCurrency, decimal invoiceExchangeRate, int? tableNumber, decimal netto, decimal nettoInPln)
        {
            var parallelRecordsPositions = parallelRecords.Select(r => r.Position).Distinct().OrderBy(p => p).ToList();

            foreach (var pos in parallelRecordsPositions)
            {
                var recordsInPosition = parallelRecords.Where(r => r.Position == pos).OrderBy(r => r.Order).ToList();
                if (recordsInPosition.All(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Surplus)))
                {
                    bool hasObciazenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Obciazenie);
                    bool hasOdliczenieMark = recordsInPosition.Any(r => r.Mark == RecordMark.Odliczenie);

                    if (!hasObciazenieMark && !hasOdliczenieMark)
                    {
                        // Foreign-currency invoices book nettoInPln with netto as the currency
                        // amount; otherwise netto is the PLN amount and the currency amount is
                        // zero.
                        var netto0 = invoiceHasForeignCurrency ? nettoInPln : netto;
                        var netto0Cur = invoiceHasForeignCurrency ? netto : decimal.Zero;

                        var recordWn = recordsInPosition.First(r => r.Side == AccountSide.Wn);
                        UpdateRecord(recordWn, netto0, netto0Cur, invoiceCurrency, invoiceExchangeRate, tableNumber);
                        var recordMa = recordsInPosition.First(r => r.Side == AccountSide.Ma);
                        UpdateRecord(recordMa, netto0, netto0Cur, invoiceCurrency, invoiceExchangeRate, tableNumber);

                        // Only one position receives the surplus, even if several qualify.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Changes the record object itself, so the change shows in every list that holds it.
        /// </summary>
        protected void UpdateRecord(AmsFileRecordDTO record, decimal amount, decimal currencyAmount, string invoiceCurrency, decimal invoiceExchangeRate, int? tableNumber)
        {
            record.Amount = amount;
            record.CurrencyAmount = currencyAmount;
            record.ExchangeRate = invoiceExchangeRate;
            record.TableNumber = tableNumber;
            record.Currency = invoiceCurrency;
        }

        /// <summary>
        /// Every record in the list is set: contractor-analytic accounts get the K/X suffix and
        /// every other account gets null.
        /// </summary>
        protected void UpdateRecordsForContractorAccount(List<AmsFileRecordDTO> records, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            foreach (var record in records)
            {
                var isContractorAccount = IsContractorAnalyticAccount(record.Account, exportContext);
                record.AccountLastLevelValue = isContractorAccount ? GetContractorAmsSuffix(bookingArgs) : null;
            }
        }

        protected bool IsContractorAnalyticAccount(int[] account, IKSeFAmsExportContext exportContext)
        {
            // An account missing from the plan yields level type 0, which is then compared with
            // the contractor dictionary id; a null identifier always gives false.
            var lastLevelTypeName = GetLastExistingLevelTypeName(FindAccountInPlan(account, exportContext.AccountsPlan));
            return exportContext.ContractorDictionaryIdentifier?.Id == lastLevelTypeName;
        }

        protected static string GetContractorAmsSuffix(AmsFileBookingArgs bookingArgs)
        {
            return bookingArgs.IsIncidentalContractor ? IncidentalContractorSuffix : RegularContractorSuffix;
        }

        /// <summary>
        /// The account array holds the synthetic account followed by five level values, so fewer
        /// than six elements, or a missing plan, give null.
        /// </summary>
        protected AccountsPlanDTO FindAccountInPlan(int[] account, List<AccountsPlanDTO> accountsPlan)
        {
            if (account == null || account.Length < 6 || accountsPlan == null)
                return null;

            // At each level, a plan entry with typ <= 0 must have the same value as the account,
            // while an entry with typ > 0 (an analytic level) must have a different value. More
            // than one matching entry makes SingleOrDefault throw.
            AccountsPlanDTO result = accountsPlan.SingleOrDefault(a => a.syntet == account[0]
                && ((a.wart1 == account[1] && a.typ1 <= 0) || (a.wart1 != account[1] && a.typ1 > 0))
                && ((a.wart2 == account[2] && a.typ2 <= 0) || (a.wart2 != account[2] && a.typ2 > 0))
                && ((a.wart3 == account[3] && a.typ3 <= 0) || (a.wart3 != account[3] && a.typ3 > 0))
                && ((a.wart4 == account[4] && a.typ4 <= 0) || (a.wart4 != account[4] && a.typ4 > 0))
                && ((a.wart5 == account[5] && a.typ5 <= 0) || (a.wart5 != account[5] && a.typ5 > 0))
            );
            return result;
        }

        /// <summary>
        /// Levels are scanned from the fifth down to the first; the first hit decides. A non-zero
        /// value with typ -1 returns -1, and a zero value with a positive typ returns that typ.
        /// Example: wart {3,0,0,0,0} and typ {0,7,0,0,0} return 7 at the second level.
        /// </summary>
        protected static int GetLastExistingLevelTypeName(AccountsPlanDTO account)
        {
            if (account is null)
                return 0;

            int[] wart = new[] { account.wart1, account.wart2, account.wart3, account.wart4, account.wart5 };
            int[] typ = new[] { account.typ1, account.typ2, account.typ3, account.typ4, account.typ5 };

            for (int i = wart.Length - 1; i >= 0; i--)
            {
                if (wart[i] != 0 && typ[i] == -1)
                {
                    return -1;
                }
                else if (wart[i] == 0 && typ[i] > 0)
                {
                    return typ[i];
                }
            }
            return 0;
        }

        /// <summary>
        /// Allowed counts are 2–3 records without a breakdown register percent and 2–5 with one;
        /// empty, single-record and larger templates throw with the Polish messages.
        /// </summary>
        protected void ValidateRecords(List<TemplateRecord> records, decimal breakdownRegisterPercent)
        {
            if (records == null || records.Count == 0)
                throw new InvalidOperationException("Brak dekretacji we wzorcu.");
            if (records.Count == 1)
                throw new InvalidOperationException("W pozycji 1 wzorca jest tylko jedna strona.");
            if ((records.Count > 3 && breakdownRegisterPercent <= decimal.Zero) || (records.Count > 5 && breakdownRegisterPercent > decimal.Zero))
                throw new InvalidOperationException("W pozycji 1 wzorca jest więcej niż jedno rozbicie.");
        }

        /// <summary>
        /// Index i of the template record decides its role through GetRecordAmounts. A template
        /// record whose side differs from the expected one aborts the whole build.
        /// </summary>
        protected List<AmsFileRecordDTO> GetMainRecords(InvoiceBoundEnumType invoiceBound, List<TemplateRecord> records, string currency, bool hasForeignCurrency, decimal exchangeRate, int? tableNumber, bool isRozWithoutSummary, bool isZeroCorrectionInvoice, InvoiceAmountsHelper amounts, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext, List<VatRegisterHelper> vatRegisterHelpers)
        {
            // True when exactly one of netto, VAT and brutto is zero; records with zero amounts
            // are then left out.
            var allEqualZero = new[] { amounts.Netto, amounts.Vat, amounts.Brutto }.Count(k => k == decimal.Zero) == 1;
            var breakdownSide = invoiceBound == InvoiceBoundEnumType.P ? AccountSide.Ma : AccountSide.Wn;

            // A two-record template, or a ROZ without a VAT summary, is booked without a separate
            // VAT record, so only indexes 0 and 1 are used.
            var noBreakdown = records.Count == 2 || isRozWithoutSummary;
            var result = new List<AmsFileRecordDTO>();

            for (int i = 0; i < records.Count; i++)
            {
                // With a breakdown register percent, at most four records (indexes 0–3) are
                // produced; extra template records are ignored.
                if ((noBreakdown && i >= 2) || (bookingArgs.BreakdownRegisterPercent > decimal.Zero && i >= 4))
                    break;

                var record = records[i];
                var accountSideText = GetAccountSideText(record.Side);
                var recordAmounts = GetRecordAmounts(i, breakdownSide, amounts, hasForeignCurrency, noBreakdown, isRozWithoutSummary, bookingArgs.BreakdownRegisterPercent, vatRegisterHelpers);
                if (record.Side != recordAmounts.ExpectedSide)
                    throw new InvalidOperationException($"Nieprawidłowa strona {accountSideText} zapisu nr {record.Order} we wzorcu.");

                if (allEqualZero && recordAmounts.Amount == decimal.Zero && recordAmounts.CurrencyAmount == decimal.Zero)
                    continue;
                // For a zero correction, the VAT record at index 2 is left out.
                if (isZeroCorrectionInvoice && i == 2)
                    continue;

                var isContractorAccount = false;
                // Only records flagged as contractor accounts by GetRecordAmounts are checked
                // against the accounts plan for the K/X suffix.
                if (recordAmounts.ContractorAccount)
                    isContractorAccount = IsContractorAnalyticAccount(record.Account, exportContext);

                // IdForSettlement numbers the emitted records 1, 2, 3… in order; skipped template
                // records use no number.
                var outRecord = new AmsFileRecordDTO
                {
                    Position = record.Position,
                    Order = record.Order,
                    Side = record.Side,
                    Account = record.Account,
                    AccountLastLevelValue = isContractorAccount ? GetContractorAmsSuffix(bookingArgs) : null,
                    ParallelPostingMarker = record.ParallelPostingMarker,
                    Amount = recordAmounts.Amount,
                    CurrencyAmount = recordAmounts.CurrencyAmount,
                    ExchangeRate = exchangeRate,
                    TableNumber = tableNumber,
                    Currency = currency,
                    IdForSettlement = result.Count + 1
                };
                result.Add(outRecord);
            }

            return result;
        }

        /// <summary>
        /// Sales put the breakdown on Ma and never use the breakdown register split. Purchases use
        /// it only when the percent is above zero.
        /// </summary>
        protected KSefAmountHelper GetRecordAmounts(int recordNr, AccountSide breakdownSide, InvoiceAmountsHelper amounts, bool hasForeignCurrency, bool noBreakdown, bool isRozWithoutSummary, decimal breakdownRegisterPercent, List<VatRegisterHelper> vatRegisterHelpers)
        {
            if (breakdownSide == AccountSide.Ma)
                return GetSaleRecordAmounts(recordNr, amounts, hasForeignCurrency, noBreakdown, isRozWithoutSummary);
            if (breakdownSide == AccountSide.Wn && breakdownRegisterPercent > decimal.Zero)
                return GetPurchaseRecordAmountsWithBreakdownRegister(recordNr, amounts, hasForeignCurrency, breakdownRegisterPercent, vatRegisterHelpers);

            return GetPurchaseRecordAmounts(recordNr, amounts, hasForeignCurrency, noBreakdown, isRozWithoutSummary);
        }

        /// <summary>
        /// Sale layout: index 0 is the Wn contractor record with brutto (netto for ROZ without a
        /// summary), index 1 is Ma netto, index 2 is Ma VAT. Any other index gets zero amounts on
        /// Ma.
        /// </summary>
        private KSefAmountHelper GetSaleRecordAmounts(int recordNr, InvoiceAmountsHelper amounts, bool hasForeignCurrency, bool noBreakdown, bool isRozWithoutSummary)
        {
            switch (recordNr)
            {
                case 0:
                    if (isRozWithoutSummary)
                    {
                        var nr0 = hasForeignCurrency ? amounts.InPln().NettoInPln : amounts.Netto;
                        var nrCur0 = hasForeignCurrency ? amounts.Netto : decimal.Zero;
                        return new KSefAmountHelper(AccountSide.Wn, nr0, nrCur0, true);
                    }
                    else
                    {
                        var nr0 = hasForeignCurrency ? amounts.InPln().BruttoInPln : amounts.Brutto;
                        var nrCur0 = hasForeignCurrency ? amounts.Brutto : decimal.Zero;
                        return new KSefAmountHelper(AccountSide.Wn, nr0, nrCur0, true);
                    }
                case 1:
                    // Without a VAT record, the Ma side must balance the brutto on Wn, so it takes
                    // brutto. ROZ without a summary keeps netto because its Wn side is netto as
                    // well.
                    var nrBruttoInsteadOfNetto = noBreakdown && !isRozWithoutSummary;
                    var nr1 = nrBruttoInsteadOfNetto ? hasForeignCurrency ? amounts.InPln().BruttoInPln : amounts.Brutto : hasForeignCurrency ? amounts.InPln().NettoInPln : amounts.Netto;
                    var nrCur1 = hasForeignCurrency ? nrBruttoInsteadOfNetto ? amounts.Brutto : amounts.Netto : decimal.Zero;
                    return new KSefAmountHelper(AccountSide.Ma, nr1, nrCur1);
                case 2:
                    var nr2 = hasForeignCurrency ? amounts.InPln().VatInPln : amounts.Vat;
                    var nrCur2 = hasForeignCurrency ? amounts.Vat : decimal.Zero;
                    return new KSefAmountHelper(AccountSide.Ma, nr2, nrCur2);
                default:
                    return new KSefAmountHelper(AccountSide.Ma, decimal.Zero, decimal.Zero);
            }
        }

        /// <summary>
        /// Purchase layout mirrors the sale: index 0 is Wn netto (or brutto without a VAT record),
        /// index 1 is the Ma contractor record, index 2 is Wn VAT, and any other index gets zero on
        /// Wn.
        /// </summary>
        private KSefAmountHelper GetPurchaseRecordAmounts(int recordNr, InvoiceAmountsHelper amounts, bool hasForeignCurrency, bool noBreakdown, bool isRozWithoutSummary)
        {
            switch (recordNr)
            {
                case 0:
                    var nrBruttoInsteadOfNetto = noBreakdown && !isRozWithoutSummary;
                    var nr0 = nrBruttoInsteadOfNetto ? hasForeignCurrency ? amounts.InPln().BruttoInPln : amounts.Brutto : hasForeignCurrency ? amounts.InPln().NettoInPln : amounts.Netto;
                    var nrCur0 = hasForeignCurrency ? nrBruttoInsteadOfNetto ? amounts.Brutto : amounts.Netto : decimal.Zero;
                    return new KSefAmountHelper(AccountSide.Wn, nr0, nrCur0);
                case 1:
                    // The contractor record carries brutto, or netto for a ROZ without a VAT
                    // summary.
                    var v1 = isRozWithoutSummary ? hasForeignCurrency ? amounts.InPln().NettoInPln : amounts.Netto : hasForeignCurrency ? amounts.InPln().BruttoInPln : amounts.Brutto;
                    var vCur1 = hasForeignCurrency ? isRozWithoutSummary ? amounts.Netto : amounts.Brutto : decimal.Zero;
                    return new KSefAmountHelper(AccountSide.Ma, v1, vCur1, true);
                case 2:
                    var nr2 = hasForeignCurrency ? amounts.InPln().VatInPln : amounts.Vat;
                    var nrCur2 = hasForeignCurrency ? amounts.Vat : decimal.Zero;
                    return new KSefAmountHelper(AccountSide.Wn, nr2, nrCur2);
                default:
                    return new KSefAmountHelper(AccountSide.Wn, decimal.Zero, decimal.Zero);
            }
        }

        /// <summary>
        /// Splits the purchase between two cost records by breakdownRegisterPercent. The base is
        /// all netto plus the VAT of IsChild pieces. mrn is the percent share and prn the rest, sn
        /// is the non-child VAT, and the contractor record takes total netto plus all VAT.
        /// </summary>
        private KSefAmountHelper GetPurchaseRecordAmountsWithBreakdownRegister(int recordNr, InvoiceAmountsHelper amounts, bool hasForeignCurrency, decimal breakdownRegisterPercent, List<VatRegisterHelper> vatRegisterHelpers)
        {
            var mrn = Math.Round(breakdownRegisterPercent * (vatRegisterHelpers.Sum(v => v.Netto) + vatRegisterHelpers.Where(v => v.IsChild).Sum(v => v.Vat)), 2, MidpointRounding.AwayFromZero);
            var mrv = Math.Round(breakdownRegisterPercent * (vatRegisterHelpers.Sum(v => v.NettoInCurrency) + vatRegisterHelpers.Where(v => v.IsChild).Sum(v => v.VatInCurrency)), 2, MidpointRounding.AwayFromZero);
            var prn = Math.Round((decimal.One - breakdownRegisterPercent) * (vatRegisterHelpers.Sum(v => v.Netto) + vatRegisterHelpers.Where(v => v.IsChild).Sum(v => v.Vat)), 2, MidpointRounding.AwayFromZero);
            var prv = Math.Round((decimal.One - breakdownRegisterPercent) * (vatRegisterHelpers.Sum(v => v.NettoInCurrency) + vatRegisterHelpers.Where(v => v.IsChild).Sum(v => v.VatInCurrency)), 2, MidpointRounding.AwayFromZero);
            var sn = Math.Round(vatRegisterHelpers.Where(v => !v.IsChild).Sum(v => v.Vat), 2, MidpointRounding.AwayFromZero);
            var sv = Math.Round(vatRegisterHelpers.Where(v => !v.IsChild).Sum(v => v.VatInCurrency), 2, MidpointRounding.AwayFromZero);

            // The currency total stays zero for non-foreign invoices.
            var totalNetto = vatRegisterHelpers.Sum(v => v.Netto) + vatRegisterHelpers.Sum(v => v.Vat);
            var totalNettoInCurrency = hasForeignCurrency ? vatRegisterHelpers.Sum(v => v.NettoInCurrency) + vatRegisterHelpers.Sum(v => v.VatInCurrency) : decimal.Zero;

            //Wyrównanie sum netto jeśli źle obliczone
            if (totalNetto != mrn + prn + sn)
            {
                // Rounding the two shares separately can miss the total by a cent, and mrn absorbs
                // the difference. Example: base 111.49 at 0.5 rounds to 55.75 twice, plus sn 11.51
                // gives 123.01 against 123.00, so mrn becomes 55.74.
                var diff = totalNetto - (mrn + prn + sn);
                mrn += diff;
            }
            if (totalNettoInCurrency != mrv + prv + sv)
            {
                var diffCurrency = totalNettoInCurrency - (mrv + prv + sv);
                mrv += diffCurrency;
            }

            // Records 0, 2 and 3 are Wn (first share, second share, deductible VAT) and record 1
            // is the Ma contractor record.
            switch (recordNr)
            {
                case 0:
                    return new KSefAmountHelper(AccountSide.Wn, mrn, mrv);
                case 1:
                    return new KSefAmountHelper(AccountSide.Ma, totalNetto, totalNettoInCurrency, true);
                case 2:
                    return new KSefAmountHelper(AccountSide.Wn, prn, prv);
                case 3:
                    return new KSefAmountHelper(AccountSide.Wn, sn, sv);
                default:
                    return new KSefAmountHelper(AccountSide.Wn, decimal.Zero, decimal.Zero);
            }
        }

        protected InvoiceAmountsHelper CalculateZeroCorrectionInvoice(decimal exchangeRate)
        {
            // Every amount argument is zero and only the exchange rate is passed through.
            return new InvoiceAmountsHelper(decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, decimal.Zero, exchangeRate); //ustawiamy zera dla obsługi dokumentów korygujących bez pozycji, a tylko ze stawkami np. do zera lub np. 23%
        }

        /// <summary>
        /// Null or empty gives an empty string. Longer than 256 characters gives the first 253
        /// characters plus "...", exactly 256 in total.
        /// </summary>
        protected static string TruncateDescriptionIfItIsTooLong(string description)
        {
            if (string.IsNullOrEmpty(description))
                return string.Empty;

            if (description.Length > 256)
                return description.Substring(0, 253) + "...";

            return description;
        }
        protected static string BuildAtrJpkV7(IEnumerable<string> gtuValues)
        {
            // Blank codes are dropped and duplicates removed by exact string match. Codes are
            // sorted by the number after "GTU_", and codes without a number go last. Example:
            // "GTU_12", "GTU_2", "GTU_2" become "GTU_2,GTU_12".
            var uniqueSortedGtus = gtuValues
                .Where(gtu => !string.IsNullOrWhiteSpace(gtu))
                .Distinct()
                .OrderBy(gtu => int.TryParse(gtu.Replace("GTU_", ""), out int val) ? val : int.MaxValue);

            return string.Join(",", uniqueSortedGtus);
        }

        /// <summary>
        /// Any side other than Ma is shown as "WN"; the text is used in the wrong-side error of
        /// GetMainRecords.
        /// </summary>
        protected static string GetAccountSideText(AccountSide accountSide)
        {
            return accountSide == AccountSide.Ma ? "MA" : "WN";
        }
    }
}
