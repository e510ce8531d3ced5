using System.IO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// PDF reports of the tax exchange-rate differences (EDP entries).
	/// </summary>
	public interface IEDPEntriesExportService
	{
		void ExportExchangeRateDifferencesToPdf(string periodFrom, string periodTo, bool includeBuffer, Stream stream);
	}
}
