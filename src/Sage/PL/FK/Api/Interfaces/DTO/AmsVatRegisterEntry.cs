/*
 * One VAT register line for the AMS file: register name, rate and markers, net, VAT and gross
 * amounts and, in the Waluta fields, the same in the currency, plus optional breakdown kind and
 * id.
 */
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsVatRegisterEntry
	{
		public string Nazwa { get; set; }
		public string StawkaPodatku { get; set; }
		public decimal Netto { get; set; }
		public decimal Vat { get; set; }
		public decimal Brutto { get; set; }
		public decimal NettoWaluta { get; set; }
		public decimal VatWaluta { get; set; }
		public decimal BruttoWaluta { get; set; }
		public string AtrJpkV7 { get; set; }
		public bool MetodaKasowa { get; set; }
		public string TypRejestru { get; set; }
		public string ZnacznikRejestru { get; set; }
		public int Usluga { get; set; }
		public int UE { get; set; }
		public RegisterBreakdownType? TypRozbiciaRejestru { get; set; }
		public int? Rozbicie { get; set; }
	}
}
