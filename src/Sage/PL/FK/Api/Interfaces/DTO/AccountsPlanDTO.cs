namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// An account of the accounts plan: the synthetic account and five levels, each with its value (wart)
	/// and type (typ: the dictionary of an analytic level, 0 or -1 for a fixed one; wart 0 on a dictionary
	/// level is the dictionary row itself); its number text (konto) and remarks flags (bit 2: starred account).
	/// </summary>
	public class AccountsPlanDTO
	{
		public int id { get; set; }
		public int YearId { get; set; }
		public string konto { get; set; }
		public string nazwa { get; set; }
		public int flagi { get; set; }
		public int syntet { get; set; }
		public int wart1 { get; set; }
		public int wart2 { get; set; }
		public int wart3 { get; set; }
		public int wart4 { get; set; }
		public int wart5 { get; set; }
		public int typ1 { get; set; }
		public int typ2 { get; set; }
		public int typ3 { get; set; }
		public int typ4 { get; set; }
		public int typ5 { get; set; }
	}
}
