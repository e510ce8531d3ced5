namespace Sage.PL.FK.Api.Interfaces.Enums
{
	// The KSeF import settings store these as ints; 2 for the period and the items, 1 for the issue
	// date are the defaults (OperationDateForDefinitionsOption).
	public enum KSeFOperationDateForPeriodType
	{
		DataOd = 1
	}

	public enum KSeFOperationDateForItemsType
	{
		FirstDeliveryOfTheMonth = 1
	}

	public enum KSeFOperationDateForIssueDateType
	{
		LastDayOfTheMonthOfIssue = 2
	}
}
