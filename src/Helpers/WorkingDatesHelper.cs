/*
 * Finds the nearest earlier working day by stepping back one day at a time past weekends and
 * Polish public holidays. These include the holidays whose dates move each year with Easter.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class WorkingDatesHelper
	{
		/// <summary>
		/// The given date itself is never returned: for a Monday, the preceding Friday comes back
		/// unless that Friday is a holiday.
		/// </summary>
		public static DateTime GetWorkingDayBefore(DateTime date)
		{
			date = date.AddDays(-1);
			while(isDayOffWork(date))
			{
				date = date.AddDays(-1);
			}
			return date;
		}


		private static bool isDayOffWork(DateTime date)
		{
			if(date.DayOfWeek == DayOfWeek.Saturday || date.DayOfWeek == DayOfWeek.Sunday)
			{
				return true;
			}

			switch(date.Month)
			{
				//Nowy Rok, Trzech Króli
				case 1 when date.Day == 1 || date.Day == 6:
				//Święto Pracy, Święto Konstytucji
				case 5 when date.Day == 1 || date.Day == 3:
				//Wniebowzięcie Najświętszej Maryi Panny
				case 8 when date.Day == 15:
				//Wszystkich Świętych, Święto odzyskania niepodległości
				case 11 when date.Day == 1 || date.Day == 11:
				//Boże Narodzenie
				case 12 when date.Day == 24 || date.Day == 25 || date.Day == 26:
					return true;
				default:
					// The holidays tied to Easter fall between March and June, so Easter is
					// computed only for dates in those months.
					if (date.Month >= 3 && date.Month <= 6)
					{
						// Gregorian Easter computation: for 2024, h = 4, l = 5 and m = 0, so 123
						// gives month 123 / 31 = 3 and day 123 % 31 + 1 = 31, which is March 31.
						int a = date.Year % 19;
						int b = (int)Math.Floor((decimal)(date.Year / 100));
						int c = date.Year % 100;
						int d = (int)Math.Floor((decimal)(b / 4));
						int e = b % 4;
						int f = (int)Math.Floor((decimal)((b + 8) / 25));
						int g = (int)Math.Floor((decimal)((b - f + 1) / 3));
						int h = (19 * a + b - d - g + 15) % 30;
						int i = (int)Math.Floor((decimal)(c / 4));
						int k = c % 4;
						int l = (32 + 2 * e + 2 * i - h - k) % 7;
						int m = (int)Math.Floor((decimal)((a + 11 * h + 22 * l) / 451));
						int day = (h + l - 7 * m + 114) % 31 + 1;
						int month = (int)Math.Floor((decimal)((h + l - 7 * m + 114) / 31));

						DateTime easter = new DateTime(date.Year, month, day);

						//Niedziela Wielkanocna, Poniedziałek Wielkanocny, Zielone Świątki, Boże Ciało
						if(date.Date == easter || date.Date == easter.AddDays(1) || date.Date == easter.AddDays(49) || date.Date == easter.AddDays(60))
						{
							return true;
						}
					}
					return false;
			}
		}
	}
}
