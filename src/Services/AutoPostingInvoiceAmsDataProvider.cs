/*
 * Supplies the IKSeFInvoiceAmsDataProvider contract for KSeF invoices, with each of its seven
 * methods throwing NotImplementedException with the same message instead of returning data. The
 * class keeps no state and never reads its arguments, so the order of calls does not matter. Any
 * caller reaching one of these methods gets the exception, and must catch it or let it propagate.
 */
using Microsoft.Extensions.Logging;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.DTO;
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class AutoPostingInvoiceAmsDataProvider : IKSeFInvoiceAmsDataProvider
    {
        public AmsContractorData GetContractorData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        public AmsCorrectionData GetCorrectionData(KsefInvoice invoice)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        /// <summary>
        /// Whether idForSettlement is null or holds a value makes no difference, because the call
        /// throws either way.
        /// </summary>
        public AmsTransactionData GetTransactionData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, int? idForSettlement)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        /// <summary>
        /// The method throws before returning, so callers get an exception here and never a string
        /// result.
        /// </summary>
        public string Validate(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        public AmsHeaderData GetHeaderData(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        public AmsVatRegisterData GetVatRegisters(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }

        public AmsAccountingRecordsData GetAccountingRecords(KsefInvoice invoice, AmsFileBookingArgs bookingArgs, IKSeFAmsExportContext exportContext)
        {
            throw new NotImplementedException("AutoPosting provider nie jest jeszcze zaimplementowany.");
        }
    }
}
