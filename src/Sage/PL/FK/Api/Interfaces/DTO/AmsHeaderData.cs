/*
 * Header fields of one invoice for the AMS file.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsHeaderData
	{
		public string Opis { get; set; }
		public string RodzajFaktury { get; set; }
		/// <summary>
		/// Of the dates only DataWystawienia is not nullable, so it is always present,
		/// DateTime.MinValue if never set.
		/// </summary>
		public DateTime DataWystawienia { get; set; }
		public DateTime? DataDostawy { get; set; }
		public DateTime? DataOperacji { get; set; }
		public string KodWaluty { get; set; }
		public string Numer { get; set; }
		public DateTime? OkresOd { get; set; }
		public DateTime? OkresDo { get; set; }
		public bool? FlagaMpp { get; set; }
		public string AtrJpkV7 { get; set; }
		/// <summary>
		/// Kurs with Tabela, KursVat with DataVat and TabelaKursuVat, and KursCit with DataCit and
		/// TabelaKursuCit form three rate groups.
		/// </summary>
		public decimal? Kurs { get; set; }
		public int? Tabela { get; set; }
		public decimal? KursVat { get; set; }
		public DateTime? DataVat { get; set; }
		public int? TabelaKursuVat { get; set; }
		public decimal? KursCit { get; set; }
		public DateTime? DataCit { get; set; }
		public int? TabelaKursuCit { get; set; }
	}
}
