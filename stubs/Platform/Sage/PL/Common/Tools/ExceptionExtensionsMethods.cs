// Stand-in for the platform's exception helpers.
using System;
using System.Text;

namespace Sage.PL.Common.Tools
{
	public static class ExceptionExtensionsMethods
	{
		/// <summary>
		/// The messages of the exception and its inner exceptions, one a line, cut to maxLength characters.
		/// </summary>
		public static string GetAllMessages(this Exception exception, int maxLength)
		{
			var text = new StringBuilder();
			for (var e = exception; e != null; e = e.InnerException)
				text.AppendLine(e.Message);
			var all = text.ToString().TrimEnd();
			return all.Length > maxLength ? all.Substring(0, maxLength) : all;
		}
	}
}
