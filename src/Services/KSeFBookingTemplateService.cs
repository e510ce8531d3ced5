/*
 * Validates a booking template's VAT registers, position-0 accounting records and parallel-posting
 * records, returning user-facing error messages. It also publishes a deletion event for a removed
 * template. Validate runs the first-position check and returns its messages if there are any. The
 * parallel-posting check runs only when the first check yields nothing. The first-position check
 * moves to a stricter breakdown-register check only when there are several VAT registers or more
 * than three position-0 records. Each check adds at most one message, so Validate returns zero or
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Services;
using Lorvomex.PL.Common.eArchive.API.Events;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class KSeFBookingTemplateService : IKSeFBookingTemplateService
    {
        private readonly IEventsDispatcher _eventsDispatcher;
        private readonly ILogger _logger;

        /// <summary>
        /// Generic rejection shared by the register-count, main-register and parallel-posting
        /// failures.
        /// </summary>
        private const string VatRegistersOrAccountingRecordsErrorMessage = "\nFaktury można wprowadzić do bufora tylko na podstawie wzorca z jednym rejestrem VAT oraz dekretacją bez rozksięgowań. Funkcjonalność będzie rozwijana w kolejnych wersjach programu.\nWybierz inny wzorzec, aby kontynuować.";
        private const string VatBreakdownRegistersErrorMessage = "                                                                        \nWybrany wzorzec zawiera nieobsługiwane parametry rejestru VAT:\nV (VAT w dekret VAT),\nN (VAT w dekret netto),\nD (VAT w dodatkowy dekret).\nWybierz inny wzorzec, aby kontynuować.";
        private const string VatBreakdownRegistersNotAllowedDocumentTypeErrorMessage = "\nTyp dokumentu ROZ nie obsługuje rozliczenia kosztów pojazdów w użytkowaniu mieszanym z 50% odliczeniem VAT.\nWybierz inny wzorzec, aby kontynuować.";

        public KSeFBookingTemplateService(IEventsDispatcher eventsDispatcher, ILogger<KSeFBookingTemplateService> logger)
        {
            _eventsDispatcher = eventsDispatcher;
            _logger = logger;
        }

        /// <summary>
        /// Publishes on the thread pool. A failure is logged and rethrown, so the awaiting caller
        /// still receives the exception.
        /// </summary>
        public async Task ProcessBookingTemplateDeletedAsync(int templateId)
        {
            await Task.Run(() =>
            {
                try
                {
                    // The event carries the single deleted id as a one-element array.
                    _eventsDispatcher.Publish(new KSeFBookingTemplateDeletedEvent(new[] { templateId }));
                }
                catch (Exception e)
                {
                    _logger.LogError(e, e.Message);
                    throw;
                }
            });
        }

        public List<string> Validate(BookingTemplateDTO bookingTemplate, IList<AmsFileVatRegister> vatRegisters, IList<RodzajFaktury> invoicesTypes)
        {

            var messages = new List<string>();

            messages.AddRange(this.CheckMultipleVatRegistersInFirstPosition(bookingTemplate, vatRegisters, invoicesTypes));

            if (messages.Any())
            {
                return messages;
            }

            messages.AddRange(CheckParallelPosting(bookingTemplate));

            return messages;
        }

        private List<string> CheckMultipleVatRegistersInFirstPosition(BookingTemplateDTO bookingTemplate, IList<AmsFileVatRegister> vatRegisters, IList<RodzajFaktury> invoicesTypes)
        {
            var messages = new List<string>();

            // Either condition triggers the breakdown check. One register with up to three
            // position-0 records passes with no message. A null register or record list counts as
            // not triggering.
            var multipleVatRegsInFirstPosition = vatRegisters != null && vatRegisters.Count > 1;
            var tooManyAccountingRecordsInFirstPosition = bookingTemplate.AccountingRecords != null && bookingTemplate.AccountingRecords.Count(r => r.Position == 0) > 3;

            if (multipleVatRegsInFirstPosition || tooManyAccountingRecordsInFirstPosition)
            {
                messages.AddRange(this.CheckBreakdownRegister(bookingTemplate, vatRegisters, invoicesTypes));

                return messages;
            }

            return messages;
        }

        private List<string> CheckBreakdownRegister(BookingTemplateDTO bookingTemplate, IList<AmsFileVatRegister> vatRegisters, IList<RodzajFaktury> invoicesTypes)
        {
            var allPositionRecords = bookingTemplate.AccountingRecords?.Where(r => r.Position == 0).ToList();

            var messages = new List<string>();

            // Only exactly two registers with three or four position-0 records go further. A null
            // record list gives a null count, which differs from both 3 and 4, so it fails here.
            if (vatRegisters == null || vatRegisters.Count != 2 || (allPositionRecords?.Count != 3 && allPositionRecords?.Count != 4))
            {
                messages.Add(VatRegistersOrAccountingRecordsErrorMessage);
                return messages;
            }

            // Of the two registers, exactly one must lack a breakdown parent. It is the main
            // register that the other must point to.
            var mainRegisters = vatRegisters.Where(x => !x.VatRegisterBreakdownParentId.HasValue).ToList();
            if (mainRegisters.Count != 1)
            {
                messages.Add(VatRegistersOrAccountingRecordsErrorMessage);
                return messages;
            }
            // Example: a main register with Id 5 and a second register with parent id 5, kind VAT
            // and type FixedAssets50 passes. The same second register with any other breakdown
            // type, or with another parent id, gets the breakdown message.
            var breakdownRegister = vatRegisters.FirstOrDefault(x => x.VatRegisterBreakdownParentId == mainRegisters[0].Id
                                                                    && x.RegisterKind == RegisterKind.VAT
                                                                    && (x.VatRegisterBreakdownType == RegisterBreakdownType.FixedAssets100
                                                                    || x.VatRegisterBreakdownType == RegisterBreakdownType.FixedAssets50));

            if (breakdownRegister == null)
            {
                messages.Add(VatBreakdownRegistersErrorMessage);
                return messages;
            }

            // Even a valid breakdown template is refused when the invoice types include
            // FZaliczkowa or ZalDoPZ.
            if (invoicesTypes.Any(x => x == RodzajFaktury.FZaliczkowa) || invoicesTypes.Any(x => x == RodzajFaktury.ZalDoPZ))
            {
                messages.Add(VatBreakdownRegistersNotAllowedDocumentTypeErrorMessage);
                return messages;
            }

            return messages;
        }

        private static List<string> CheckParallelPosting(BookingTemplateDTO bookingTemplate)
        {
            if (bookingTemplate.AccountingRecords != null)
            {
                // Records with Position above 0 are treated as parallel postings.
                var anyParallelPosting = bookingTemplate.AccountingRecords.Any(r => r.Position > 0);

                // True when at least one record with Position above 0 lacks the Create marker.
                // With no such records, All returns true, so this is false.
                var allAccountingRecordsAreParallelPosting = bookingTemplate.AccountingRecords?.Where(r => r.Position > 0).All(r => r.ParallelPostingMarker.HasFlag(ParallelPostingMarkerType.Create)) == false;

                // Example: positions 0, 1, 1 where only one position-1 record has Create. The
                // other lacks it, so the generic message is returned.
                if (anyParallelPosting && allAccountingRecordsAreParallelPosting)
                {
                    return new List<string>
                    {
                        VatRegistersOrAccountingRecordsErrorMessage
                    };
                }
            }

            // Null record lists and templates with no failing parallel posting give an empty list.
            return new List<string>();
        }
    }
}
