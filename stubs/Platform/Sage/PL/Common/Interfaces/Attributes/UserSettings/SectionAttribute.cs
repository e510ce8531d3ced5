// Stand-in for the platform's user-settings section attribute: a title and its number.
using System;

namespace Sage.PL.Common.Interfaces.Attributes.UserSettings
{
	[AttributeUsage(AttributeTargets.Property)]
	public class SectionAttribute : Attribute
	{
		public string Title { get; }
		public int Number { get; }

		public SectionAttribute(string title, int number)
		{
			Title = title;
			Number = number;
		}
	}
}
