/*
 * Declares a contract that builds each part of one AMS document for a KSeF invoice: a validation
 * text, then the header, VAT register, accounting record, contractor, correction and transaction
 * data. Most members take the booking arguments and the shared export context, the contractor
 * member takes no context, and the correction member takes only the invoice.
 */
using Lorvomex.PL.Common.eArchive.API.DTO;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// The data of one KSeF invoice version for the AMS file.
	/// </summary>
	public interface IKSeFInvoiceAmsDataProvider
	{
		string Validate(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext);
		AmsHeaderData GetHeaderData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext);
		AmsVatRegisterData GetVatRegisters(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext);
		AmsAccountingRecordsData GetAccountingRecords(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext);
		AmsContractorData GetContractorData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs);
		AmsCorrectionData GetCorrectionData(KsefInvoice invoice);
		/// <summary>
		/// idForSettlement is nullable, so transaction data can be requested without a settlement
		/// id.
		/// </summary>
		AmsTransactionData GetTransactionData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, int? idForSettlement);
	}
}
