/*
 * Payment data of one invoice for the AMS file: paid flag, due date, settlement id, bank account
 * and interest rate.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsTransactionData
	{
		public bool Zaplacono { get; set; }
		public DateTime? TerminPlatnosci { get; set; }
		public int? IdDlaRozliczen { get; set; }
		public string RachunekBankowy { get; set; }
		public string Stopa { get; set; }
		public int TypStopyOdsetek { get; set; }
	}
}
