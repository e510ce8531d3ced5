/*
 * Immutable net, VAT and gross amounts plus the rate, built from a net or a gross amount and a
 * rate string such as 23 or VAT_23. The computed amount is rounded to two decimals with midpoints
 * away from zero, and the remaining one is derived so that netto plus vat equals brutto.
 */
using System;
using System.Globalization;

namespace Sage.PL.FK.Api.ApplicationLayer.ValueObjects
{
    public sealed class AmountsBreakdown
    {
        public decimal Netto { get; }
        public decimal Vat { get; }
        public decimal Brutto { get; }
        public decimal VatRate { get; }

        public static readonly AmountsBreakdown Zero = new(0, 0, 0, 0);

        private AmountsBreakdown(decimal netto, decimal vat, decimal brutto, decimal vatRate)
        {
            Netto = netto;
            Vat = vat;
            Brutto = brutto;
            VatRate = vatRate;
        }

        public static AmountsBreakdown FromNetto(decimal netto, string vatRate)
        {
            var rate = ParseVatRate(vatRate);
            // Example: netto 100 with VAT_23 gives vat 23.00 and brutto 123.00.
            var vat = Math.Round(netto * rate / 100m, 2, MidpointRounding.AwayFromZero);
            return new AmountsBreakdown(netto, vat, netto + vat, rate);
        }

        public static AmountsBreakdown FromBrutto(decimal brutto, string vatRate)
        {
            var rate = ParseVatRate(vatRate);
            // A zero rate skips the division. Taking vat as brutto minus netto keeps the sum
            // exact: brutto 100 at 23 gives netto 81.30 and vat 18.70.
            var netto = rate == 0
                ? brutto
                : Math.Round(brutto * 100m / (100m + rate), 2, MidpointRounding.AwayFromZero);
            return new AmountsBreakdown(netto, brutto - netto, brutto, rate);
        }

        public static AmountsBreakdown FromLine(decimal? netto, decimal? brutto, string vatRate)
        {
            // netto wins when both values are given; with neither, the shared Zero instance is
            // returned.
            if (netto.HasValue) return FromNetto(netto.Value, vatRate);
            if (brutto.HasValue) return FromBrutto(brutto.Value, vatRate);
            return Zero;
        }

        private static decimal ParseVatRate(string vatRate)
        {
            // Null, empty or unparsable rates become 0. NumberStyles.Integer also turns 5.5 into
            // 0.
            if (string.IsNullOrEmpty(vatRate)) return 0;

            var normalized = vatRate.StartsWith("VAT_") ? vatRate.Substring(4) : vatRate;
            return decimal.TryParse(
                normalized,
                NumberStyles.Integer,
                CultureInfo.InvariantCulture,
                out var rate)
                ? rate
                : 0;
        }
    }
}
