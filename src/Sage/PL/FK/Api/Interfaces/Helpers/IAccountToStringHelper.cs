/*
 * Turns an account's level values, given as six ints or as an array with an optional last-level
 * text, into a string.
 */
namespace Sage.PL.FK.Api.Interfaces.Helpers
{
	public interface IAccountToStringHelper
	{
		string AccountToString(int? synt, int pos1, int pos2, int pos3, int pos4, int pos5);
		string AccountToString(int[] accountArray, string? lastLevelValue = null);
	}
}
