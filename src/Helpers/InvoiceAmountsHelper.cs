/*
 * Holds an invoice's amounts in its currency and in PLN; InPln returns a copy with missing PLN VAT
 * and gross filled in.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class InvoiceAmountsHelper
	{
		public decimal Netto { get; }
		public decimal Vat { get; }
		public decimal Brutto { get; }
		public decimal NettoInPln { get; }
		public decimal VatInPln { get; }
		public decimal BruttoInPln { get; }
		public decimal ExchangeRate { get; }

		public InvoiceAmountsHelper(decimal netto, decimal vat, decimal brutto, decimal nettoInPln, decimal vatInPln, decimal bruttoInPln, decimal exchangeRate)
		{
			Netto = netto;
			Vat = vat;
			Brutto = brutto;
			NettoInPln = nettoInPln;
			VatInPln = vatInPln;
			BruttoInPln = bruttoInPln;
			ExchangeRate = exchangeRate;
		}

		public InvoiceAmountsHelper InPln()
		{
			// A zero PLN VAT is recomputed: 23.45 at rate 4.3 gives 100.835, rounded away from
			// zero to 100.84; gross then becomes net plus that VAT.
			var vatInPln = VatInPln == 0 ? Math.Round(Vat * ExchangeRate, 2, MidpointRounding.AwayFromZero) : VatInPln;
			var bruttoInPln = BruttoInPln == 0 ? NettoInPln + vatInPln : BruttoInPln;

			return new InvoiceAmountsHelper(Netto, Vat, Brutto, NettoInPln, vatInPln, bruttoInPln, ExchangeRate);
		}
	}
}
