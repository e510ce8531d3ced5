/*
 * Reports invoice states by mapping rows read through the KSeF document elements repository into
 * InvoiceStateDTO objects. Each DTO pairs a state with the row's guidEarch value.
 * GetInvoicesStatusById is the only member with a body.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services.eArchive
{
    using Sage.PL.FK.Api.Interfaces.DTO;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Lorvomex.PL.Common.eArchive.API.DTO;
    using Lorvomex.PL.Common.eArchive.API.Interfaces;
    using Lorvomex.PL.Common.eArchive.DTO;
    using System;
    using System.Collections.Generic;

    public class InvoiceStatusService : IInvoiceStatusService
    {
        private readonly IKsefDocumentElementsRepository documentKsefElementsRepository;

        public InvoiceStatusService(IKsefDocumentElementsRepository documentKsefElementsRepository)
        {
            this.documentKsefElementsRepository = documentKsefElementsRepository;
        }

        public void SetInvoiceStatus(string invoiceNumber, GuidChange guidChange, DateTime? dataWystawieniaKsef, string ksefId, KSeFInvoiceState status)
        {
        }

        public void SetInvoiceStatus(int id, GuidChange guidChange, DateTime? dataWystawieniaKsef, string ksefId, KSeFInvoiceState status)
        {
        }

        public void SetInvoiceStatus(int id, KSeFInvoiceState status)
        {
        }

        public void ClearKsefData(int documentId, Guid eArchiveId)
        {
        }

        public void InvalidateCache(IEnumerable<Guid> eArchiveInvoiceIds)
        {
        }

        public IEnumerable<InvoiceStateDTO> GetInvoicesStatusById(IEnumerable<Guid> ids)
        {
            var result = new List<InvoiceStateDTO>();

            // A null id list is rejected before the repository is called; an empty list is passed
            // on as it is.
            if (ids == null)
            {
                throw new ArgumentNullException();
            }
            
            var invoiceStatuses = documentKsefElementsRepository.ReadInvoicesStatusById(ids);

            // One DTO is produced per returned row, in the repository's order, so an id with no
            // row gets no entry.
            foreach (var i in invoiceStatuses)
            {
                var status = KSeFInvoiceState.None;
                if (i.statusKsef.HasValue)
                {
                    // A null or zero statusKsef leaves the state as None. Any other value is cast
                    // straight to KSeFInvoiceState: 3 becomes the member numbered 3, and an
                    // undefined number is kept as it is.
                    if ((int?)i.statusKsef != 0) status = (KSeFInvoiceState)i.statusKsef;
                }

                result.Add(new InvoiceStateDTO { State = status, LorvomexKsefId = i.guidEarch});
            }
            return result;
        }
    }   
}
