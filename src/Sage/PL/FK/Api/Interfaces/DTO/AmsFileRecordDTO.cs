namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// A posting written to the AMS file: the template record with its amounts.
	/// </summary>
	public class AmsFileRecordDTO : TemplateRecord
	{
		public string AccountLastLevelValue { get; set; }
		public string Currency { get; set; }
		public decimal CurrencyAmount { get; set; }
		public decimal ExchangeRate { get; set; }
		public int? TableNumber { get; set; }
		public int? IdForSettlement { get; set; }
	}
}
