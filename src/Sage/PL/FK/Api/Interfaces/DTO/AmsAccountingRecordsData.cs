/*
 * Holds a document's main and parallel postings for the AMS file, with a currency-field switch for
 * each list.
 */
using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class AmsAccountingRecordsData
	{
		public List<AmsFileRecordDTO> MainRecords { get; set; }
		public List<AmsFileRecordDTO> ParallelRecords { get; set; }
		public bool ZeroAmounts { get; set; }
		public int? IdForSettlement { get; set; }
		public bool WriteCurrencyFieldsInMain { get; set; }
		public bool WriteCurrencyFieldsInParallel { get; set; }
	}
}
