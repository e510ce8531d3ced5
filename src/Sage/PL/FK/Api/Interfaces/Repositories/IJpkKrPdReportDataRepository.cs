/*
 * Supplies the data of a JPK_KR_PD export: Dziennik, Kontrahent and ZOiS rows, and whether the
 * period has documents; the last two take JpkKrPdExportParams, the first two the base
 * JpkExportParams.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface IJpkKrPdReportDataRepository
	{
		IEnumerable<JpkKrPd_DziennikDTO> GetDziennik(JpkExportParams exportParams);
		IEnumerable<JpkKrPd_KontrahentDTO> GetKontrahent(JpkExportParams exportParams);
		IEnumerable<JpkKrPd_ZOiSDTO> GetZOiS(JpkKrPdExportParams exportParams);
		bool HasDocumentsInPeriod(JpkKrPdExportParams exportParams);
	}
}
