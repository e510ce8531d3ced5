namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
	/// <summary>
	/// An arrangement (balance sheet or income statement layout) of a year; Type holds an AccountingArrangementType.
	/// </summary>
	public class AccountingArrangementDTO
	{
		public int Id { get; set; }
		public int YearId { get; set; }
		public string Name { get; set; }
		public int Type { get; set; }
	}
}
