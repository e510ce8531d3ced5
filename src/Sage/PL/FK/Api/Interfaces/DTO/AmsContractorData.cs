/*
 * Contractor data for the AMS file; Kontrahent2 nests a second contractor of the same shape, so
 * the type recurses and may be null.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsContractorData
	{
		public string NIP { get; set; }
		public string Nazwa { get; set; }
		public bool? BrakId { get; set; }
		public bool MaDaneIdentyfikacyjne { get; set; }
		public bool MaAdres { get; set; }
		public string KodKraju { get; set; }
		public string AdresL1 { get; set; }
		public string AdresL2 { get; set; }
		public string Email { get; set; }
		public string Telefon { get; set; }
		public AmsContractorData Kontrahent2 { get; set; }
	}
}
