namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// A contractor of the exported documents: its code (position, optionally with "-EX") and tax id.
	/// </summary>
	public class JpkKrPd_KontrahentDTO
	{
		public string Pozycja { get; set; }
		public string Nip { get; set; }
	}
}
