using System.Collections.Generic;
using System.IO;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Sage.PL.FK.Api.Interfaces.Args;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	public interface IKSeFInvoicesExportToAmsFileService
	{
		/// <summary>
		/// Writes the invoices to an AMS file; one result per invoice, with its error or none.
		/// </summary>
		IList<InvoiceImportResult> ExportInvoicesToAmsFile(IEnumerable<(KsefInvoice KsefInvoice, AmsFileBookingArgs BookingArgs)> invoicesWithAssignedBookingArgs, string amsFilePath);

		/// <summary>
		/// Writes the invoices to an AMS stream, which stays open.
		/// </summary>
		IList<InvoiceImportResult> ExportInvoicesToAmsStream(IEnumerable<(KsefInvoice KsefInvoice, AmsFileBookingArgs BookingArgs)> invoicesWithAssignedBookingArgs, Stream outputStream);
	}
}
