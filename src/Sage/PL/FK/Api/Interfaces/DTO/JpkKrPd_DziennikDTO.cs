/*
 * Plain carrier filled per posting line, so the document fields repeat on every line of the same
 * document.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// One posting line of a journal entry, with the data of its document (JPK_KR_PD journal).
	/// </summary>
	public class JpkKrPd_DziennikDTO
	{
		public int Id { get; set; }
		public string Nazwa { get; set; }
		public string DNazwa { get; set; }
		public string Skrot { get; set; }
		public int Numer { get; set; }
		public int Zrodlo { get; set; }
		public int NumerDK { get; set; }
		public int OkresDK { get; set; }
		/// <summary>
		/// DataOkr, DataOper and DataKPKW are nullable, while DataDok and DataWpr always hold a
		/// value.
		/// </summary>
		public DateTime? DataOkr { get; set; }
		public DateTime DataDok { get; set; }
		public DateTime? DataOper { get; set; }
		public DateTime? DataKPKW { get; set; }
		public DateTime DataWpr { get; set; }
		public string Sygnatura { get; set; }
		public string Tresc { get; set; }
		public string NumerKsef { get; set; }
		public string Kontrahent { get; set; }
		public short Pozycja { get; set; }
		public int Rozbicie { get; set; }
		public string Opis { get; set; }
		/// <summary>
		/// Synt is nullable but Poz1 to Poz5 are not, so a line may lack a synthetic account while
		/// its levels default to 0.
		/// </summary>
		public int? Synt { get; set; }
		public int Poz1 { get; set; }
		public int Poz2 { get; set; }
		public int Poz3 { get; set; }
		public int Poz4 { get; set; }
		public int Poz5 { get; set; }
		public int Strona { get; set; }
		/// <summary>
		/// Kwota and Wkwota are separate amounts; Wkwota goes with the code in Waluta.
		/// </summary>
		public decimal Kwota { get; set; }
		public decimal Wkwota { get; set; }
		public string Waluta { get; set; }
	}
}
