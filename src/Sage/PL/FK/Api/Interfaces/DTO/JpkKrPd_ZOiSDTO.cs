namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// One account of the trial balance: opening balance (BO), turnover of the opening-balance
	/// period (OR), of the exported range (Okres) and from the year start (Narastajaco), and its markers.
	/// </summary>
	public class JpkKrPd_ZOiSDTO
	{
		public int synt { get; set; }
		public int poz1 { get; set; }
		public int poz2 { get; set; }
		public int poz3 { get; set; }
		public int poz4 { get; set; }
		public int poz5 { get; set; }
		public decimal wnBO { get; set; }
		public decimal maBO { get; set; }
		public decimal wnOR { get; set; }
		public decimal maOR { get; set; }
		public decimal wnOkres { get; set; }
		public decimal maOkres { get; set; }
		public decimal wnNarastajaco { get; set; }
		public decimal maNarastajaco { get; set; }
		public string znacznikJpk1 { get; set; }
		public string znacznikJpk2 { get; set; }
		public string znacznikJpkPD { get; set; }
	}
}
