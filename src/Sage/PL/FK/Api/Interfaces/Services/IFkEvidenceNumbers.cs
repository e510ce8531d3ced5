using System;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// The evidence number of a document from its definition's shortcut, its number and its period.
	/// </summary>
	public interface IFkEvidenceNumbers
	{
		string GetNumerEwidencyjny(string skrot, int numer, DateTime dataOkresu);
	}
}
