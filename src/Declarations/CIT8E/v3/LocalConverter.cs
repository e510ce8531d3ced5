/*
 * Converts nullable dates and decimals to and from XML text, passing null straight through in both
 * directions for absent or blank values.
 */
using System;
using System.Xml;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
	internal static class LocalConverter
	{
		public static string GetDateAsString(DateTime? date)
		{
			if (date == null)
				return null;
			return date.Value.ToString("yyyy-MM-dd");
		}

		public static DateTime? GetStringAsDate(string s)
		{
			if (string.IsNullOrWhiteSpace(s))
			{
				return null;
			}
			return XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Local);
		}

		public static string GetDecimalAsString(decimal? value)
		{
			return !value.HasValue ? null : XmlConvert.ToString(value.Value);
		}
		public static decimal? GetStringAsDecimal(string s)
		{
			if (string.IsNullOrWhiteSpace(s))
			{
				return null;
			}
			// Replacing the comma lets input such as "12,50" parse as 12.50, because XmlConvert
			// accepts only a dot as the decimal separator.
			return XmlConvert.ToDecimal(s.Replace(',', '.'));
		}
	}
}
