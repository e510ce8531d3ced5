// Stand-in for the cloud module's event that carries the results of a KSeF import.
using System.Collections.Generic;
using Lorvomex.PL.Common.eArchive.API.DTO;

namespace Lorvomex.Business.Cloud.Interfaces.Events
{
	public class KSeFInvoicesImportErrorsEvent
	{
		public KSeFInvoicesImportErrorsEvent(List<InvoiceImportResult> results)
		{
			Results = results;
		}

		public List<InvoiceImportResult> Results { get; }
	}
}
