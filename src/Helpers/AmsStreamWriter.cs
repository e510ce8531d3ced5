using System;
using System.Globalization;
using System.IO;
using System.Text;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	/// <summary>
	/// Writes the AMS text format in code page 1250: "Name{" opens a section, "}" closes it, fields are
	/// "name = value"; each line is indented with one tab per open section. The caller's stream stays open.
	/// </summary>
	public class AmsStreamWriter
	{
		private readonly StreamWriter _writer;
		private int _depth;

		public AmsStreamWriter(Stream stream)
		{
			_writer = new StreamWriter(stream, Encoding.GetEncoding(1250), 1024, leaveOpen: true);
		}

		public void WriteSectionBegin(string name)
		{
			WriteIndented(Clean(name) + "{");
			_depth++;
		}

		public void WriteSectionEnd()
		{
			_depth--;
			WriteIndented("}");
		}

		public void WriteField(string name, object value)
		{
			var text = value is IFormattable formattable ? formattable.ToString(null, CultureInfo.InvariantCulture) : value?.ToString();
			WriteIndented(string.IsNullOrEmpty(text) ? name + " =" : name + " = " + Clean(text));
		}

		public void WriteField(string name, DateTime? value, string format)
		{
			WriteField(name, value?.ToString(format, CultureInfo.InvariantCulture));
		}

		public void WriteLine()
		{
			_writer.WriteLine();
		}

		public void Flush()
		{
			_writer.Flush();
		}

		private void WriteIndented(string line)
		{
			_writer.Write(new string('\t', _depth));
			_writer.WriteLine(line);
		}

		/// <summary>
		/// Values may not break the format: line breaks become spaces, braces and "=" are replaced.
		/// </summary>
		private static string Clean(string value)
		{
			return value.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ').Replace('{', '(').Replace('}', ')').Replace('=', '-');
		}
	}
}
