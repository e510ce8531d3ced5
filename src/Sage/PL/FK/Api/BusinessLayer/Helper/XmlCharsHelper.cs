/*
 * Strips characters XML 1.0 disallows and returns the input unchanged when all chars pass. Lone
 * surrogates fail the per-char test, so any text with a surrogate pair takes the loop.
 */
using System.Linq;
using System.Xml;

namespace Sage.PL.FK.Api.BusinessLayer.Helper
{
	public static class XmlCharsHelper
	{
		/// <summary>
		/// The text without the characters XML 1.0 does not allow; null stays null.
		/// </summary>
		public static string RemoveInvalidXmlChars(this string text)
		{
			if (text == null || text.All(XmlConvert.IsXmlChar))
			{
				return text;
			}
			var chars = text.ToCharArray();
			var result = new System.Text.StringBuilder(text.Length);
			for (var i = 0; i < chars.Length; i++)
			{
				if (XmlConvert.IsXmlChar(chars[i]))
				{
					result.Append(chars[i]);
				}
				else if (i + 1 < chars.Length && XmlConvert.IsXmlSurrogatePair(chars[i + 1], chars[i]))
				{
					// The high char comes first in the text but second in IsXmlSurrogatePair's
					// arguments; ++i consumes its partner.
					result.Append(chars[i]).Append(chars[++i]);
				}
			}
			return result.ToString();
		}
	}
}
