using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
	/// <summary>
	/// A currency's average rate of one day; Id is the number of the rate table.
	/// </summary>
	public class CurrencyRate
	{
		public int Id { get; set; }
		public string Currency { get; set; }
		public DateTime Date { get; set; }
		public decimal AverageRate { get; set; }
		public bool IsNBPACurrencyRate { get; set; }
		public bool IsNBPBCurrencyRate { get; set; }
	}
}
