using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	/// <summary>
	/// The tax difference (EDP) entries.
	/// </summary>
	public interface IEDPEntriesRepository
	{
		/// <summary>
		/// The exchange-rate difference entries of the periods from-to, numbered in order; buffer
		/// entries only with includeBuffer.
		/// </summary>
		List<ExchangeRateDifferenceEntryDTO> ReadEdpEntriesForExchangeRateDifferences(string periodFrom, string periodTo, bool includeBuffer);
	}
}
