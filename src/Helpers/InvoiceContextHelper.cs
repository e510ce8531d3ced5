/*
 * Carries an invoice's context flags and its exchange rate as read-only values set once by the
 * constructor.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class InvoiceContextHelper
	{
		public bool IsRoz { get; }
		public bool IsForeignCurrency { get; }
		public decimal ExchangeRate { get; }
		public bool IsCashBasis { get; }

		public InvoiceContextHelper(bool isRoz, bool isForeignCurrency, decimal exchangeRate, bool isCashBasis)
		{
			IsRoz = isRoz;
			IsForeignCurrency = isForeignCurrency;
			ExchangeRate = exchangeRate;
			IsCashBasis = isCashBasis;
		}
	}
}
