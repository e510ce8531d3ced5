/*
 * Returns an enum value's Description attribute text, falling back to the value's name when it has
 * none, and an empty string for null.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public static class EnumHelper
	{
		public static string GetDescriptionFromEnumValue(Enum? value)
		{
			if (value == null)
				return string.Empty;

			DescriptionAttribute attribute = value.GetType().GetField(value.ToString())
				.GetCustomAttributes(typeof(DescriptionAttribute), false)
				.SingleOrDefault() as DescriptionAttribute;

			return attribute?.Description ?? value.ToString();
		}
	}
}
