namespace Sage.PL.FK.Api.BusinessLayer.Helper
{
	public static class DocumentNumberHelper
	{
		/// <summary>
		/// The document's own (foreign) number as written on it, trimmed and cut to the given length.
		/// </summary>
		public static string GetForeignNumberOnly(string number, int maxLength)
		{
			number = (number ?? string.Empty).Trim();
			return number.Length > maxLength ? number.Substring(0, maxLength) : number;
		}
	}
}
