/*
 * Lists the invoices a correction corrects; CorrectedDocuments is get-only and starts empty, so
 * items are added, not replaced.
 */
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsCorrectionData
	{
		public List<AmsCorrectedDocument> CorrectedDocuments { get; } = new List<AmsCorrectedDocument>();
	}

	public class AmsCorrectedDocument
	{
		public string NrFaKorygowanej { get; set; }
		public DateTime DataWystFaKorygowanej { get; set; }
		public string NrKSeFFaKorygowanej { get; set; }
	}
}
