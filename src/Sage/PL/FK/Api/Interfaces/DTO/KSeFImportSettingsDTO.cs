/*
 * KSeF import settings; the three operation-date options are ints holding KSeFOperationDate*Type
 * or OperationDateForDefinitionsOption values.
 */
namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class KSeFImportSettingsDTO
	{
		public int OperationDateForPeriod { get; set; }
		public int OperationDateForItems { get; set; }
		public int OperationDateForIssueDate { get; set; }
		public bool CurrencyRateVatEqualsCitPit { get; set; }
		public string VatCurrencyRateMethod { get; set; }
		public string CitPitCurrencyRateMethod { get; set; }
	}
}
