namespace Sage.PL.FK.Api.Interfaces.Constants
{
	/// <summary>
	/// The side of an account: Wn (debit) or Ma (credit).
	/// </summary>
	public enum AccountSide
	{
		Wn,
		Ma
	}
}
