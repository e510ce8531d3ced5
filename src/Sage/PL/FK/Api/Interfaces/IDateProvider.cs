namespace Sage.PL.FK.Api.Interfaces
{
	/// <summary>
	/// The financial year the user works in.
	/// </summary>
	public interface IDateProvider
	{
		short GetCurrentYearId();
		string GetCurrentYear();
	}
}
