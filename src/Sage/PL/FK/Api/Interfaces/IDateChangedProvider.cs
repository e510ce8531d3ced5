using System;

namespace Sage.PL.FK.Api.Interfaces
{
	/// <summary>
	/// Tells when the user switches to another financial year.
	/// </summary>
	public interface IDateChangedProvider
	{
		event Action YearChanged;
	}
}
