/*
 * Reads every marker of one kind, contractor, document, register or settlement, each kind through
 * its own method.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface IMarkerRepository
	{
		IEnumerable<MarkerDTO> ReadAllContractorMarkers();
		IEnumerable<MarkerDTO> ReadAllDocumentMarkers();
		IEnumerable<MarkerDTO> ReadAllRegisterMarkers();
		IEnumerable<MarkerDTO> ReadAllSettlementMarkers();
	}
}
