/*
 * Treats any non-null value other than a trimmed "0" as enabled.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
	internal static class XmlHelper
	{
		public static bool IsSequenceEnabled(string fieldValue)
		{
			return fieldValue != null && fieldValue.Trim() != "0";
		}
	}
}
