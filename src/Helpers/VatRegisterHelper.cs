using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	/// <summary>
	/// The amounts of one VAT register entry (one tax rate), in PLN and in the invoice currency.
	/// </summary>
	public class VatRegisterHelper
	{
		public string TaxRate { get; }
		public decimal Netto { get; }
		public decimal Vat { get; }
		public decimal NettoInCurrency { get; }
		public decimal VatInCurrency { get; }
		public string AtrJpkV7 { get; }
		public bool IsCashBasis { get; }
		public bool IsChild { get; set; }

		public VatRegisterHelper(string taxRate, decimal netto, decimal vat, decimal nettoInCurrency, decimal vatInCurrency, string atrJpkV7, bool isCashBasis)
		{
			TaxRate = taxRate;
			Netto = netto;
			Vat = vat;
			NettoInCurrency = nettoInCurrency;
			VatInCurrency = vatInCurrency;
			AtrJpkV7 = atrJpkV7;
			IsCashBasis = isCashBasis;
		}

		/// <summary>
		/// Half of each amount, rounded to 2 places half away from zero.
		/// </summary>
		public VatRegisterHelper Half()
		{
			return new VatRegisterHelper(TaxRate, HalfOf(Netto), HalfOf(Vat), HalfOf(NettoInCurrency), HalfOf(VatInCurrency), AtrJpkV7, IsCashBasis);
		}

		public VatRegisterHelper Subtract(VatRegisterHelper other)
		{
			return new VatRegisterHelper(TaxRate, Netto - other.Netto, Vat - other.Vat, NettoInCurrency - other.NettoInCurrency, VatInCurrency - other.VatInCurrency, AtrJpkV7, IsCashBasis);
		}

		private static decimal HalfOf(decimal amount) => Math.Round(amount / 2, 2, MidpointRounding.AwayFromZero);
	}
}
