/*
 * Formats an account as dash-separated levels with the synthetic part zero-padded to three digits;
 * both overloads return an empty string when that part is zero or missing.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Helpers;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class AccountToStringHelper : IAccountToStringHelper
	{
		/// <summary>
		/// Levels are read left to right and output stops at the first zero: synt 5, pos1 2, pos2
		/// 0, pos3 7 gives "005-2".
		/// </summary>
		public string AccountToString(int? synt, int pos1, int pos2, int pos3, int pos4, int pos5)
		{
			if (synt == 0 || synt == null)
				return string.Empty;

			if (pos1 == 0)
			{
				return synt == null ? string.Empty : synt.Value.ToString("D3");
			}

			if (pos2 == 0)
			{
				return synt == null ? string.Empty : synt.Value.ToString("D3") + "-" + pos1;
			}

			if (pos3 == 0)
			{
				return synt == null ? string.Empty : synt.Value.ToString("D3") + "-" + pos1 + "-" + pos2;
			}

			if (pos4 == 0)
			{
				return synt == null ? string.Empty : synt.Value.ToString("D3") + "-" + pos1 + "-" + pos2 + "-" + pos3;
			}

			if (pos5 == 0)
			{
				return synt == null ? string.Empty : synt.Value.ToString("D3") + "-" + pos1 + "-" + pos2 + "-" + pos3 + "-" + pos4;
			}

			return synt == null ? string.Empty : synt.Value.ToString("D3") + "-" + pos1 + "-" + pos2 + "-" + pos3 + "-" + pos4 + "-" + pos5;
		}

		public string AccountToString(int[] accountArray, string? lastLevelValue = null)
		{
			if (accountArray == null || accountArray.Length == 0 || accountArray[0] == 0)
				return string.Empty;

			List<string> list = new List<string>();
			list.Add(accountArray[0].ToString("D3"));
			// Unlike the other overload, zero levels are dropped wherever they are: {5, 0, 7}
			// gives "005-7".
			list.AddRange(accountArray.Skip(1).Where(p => p != 0).Select(p => p.ToString()));

			// Replaced only when a level follows the synthetic part: {5, 2} with "X" gives
			// "005-X".
			if (list.Count > 1 && !string.IsNullOrWhiteSpace(lastLevelValue))
			{
				list[list.Count - 1] = lastLevelValue;
			}

			return string.Join("-", list);
		}
	}
}
