/*
 * Plain data, one object per report row; OrdinalNumber numbers the rows and Period is kept as
 * text.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// One row of the tax exchange-rate differences report.
	/// </summary>
	public class ExchangeRateDifferenceEntryDTO
	{
		public int OrdinalNumber { get; set; }
		public string Period { get; set; }
		public DateTime DocumentDate { get; set; }
		public DateTime OperationDate { get; set; }
		public string EvidenceNumber { get; set; }
		public string Description { get; set; }
		public string TransactionAccount { get; set; }
		/// <summary>
		/// The accounting difference and its tax counterpart sit side by side, with the tax
		/// exceptions split into credit and debit.
		/// </summary>
		public decimal ExchangeRateDifferenceAmount { get; set; }
		public decimal TaxExchangeRateDifferenceAmount { get; set; }
		public decimal TaxExceptionCredit { get; set; }
		public decimal TaxExceptionDebit { get; set; }
	}
}
