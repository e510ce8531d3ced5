namespace Sage.PL.FK.Api.Interfaces
{
	public interface ICurrentFinancialYearProvider
	{
		short GetCurrentYearId();
		string GetCurrentYearName();
	}
}
