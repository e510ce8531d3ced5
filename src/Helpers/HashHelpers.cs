using System;
using System.Text;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class HashHelpers
	{
		/// <summary>
		/// Calculate CRC 32 for a string.
		/// </summary>
		/// <param name="input">String to be calculated.</param>
		/// <returns>Text representation of CRC 32 hash in upper case.</returns>
		public static string GetCrc32Hash(string input)
		{
			// Empty or whitespace input gives an empty string; other input is trimmed before
			// hashing, so " a" and "a" give the same hash.
			if (string.IsNullOrWhiteSpace(input))
				return string.Empty;

			// Reflected CRC-32 with polynomial 0xEDB88320, starting value and final XOR of all
			// ones; returns 8 uppercase hex digits.
			uint hash = UInt32.MaxValue;

			byte[] inputBytes = Encoding.UTF8.GetBytes(input.Trim());

			for (int i = 0; i < inputBytes.Length; i++)
			{
				hash ^= inputBytes[i];

				for (int j = 0; j < 8; j++)
				{
					if ((hash & 1) == 1)
					{
						hash = (hash >> 1) ^ 0xEDB88320;
					}
					else
					{
						hash >>= 1;
					}
				}
			}
			hash ^= UInt32.MaxValue;
			return hash.ToString("X8");
		}
	}
}
