// Stand-in for the eArchive module's interface of the invoice KSeF status service, which a module supplies.
using System;
using System.Collections.Generic;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Lorvomex.PL.Common.eArchive.API.Interfaces
{
    /// <summary>
    /// Interface only: the implementing module decides how states are stored, cleared and cached.
    /// </summary>
    public interface IInvoiceStatusService
    {
        void SetInvoiceStatus(string invoiceNumber, GuidChange guidChange, DateTime? dataWystawieniaKsef, string ksefId, KSeFInvoiceState status);

        void SetInvoiceStatus(int id, GuidChange guidChange, DateTime? dataWystawieniaKsef, string ksefId, KSeFInvoiceState status);

        void SetInvoiceStatus(int id, KSeFInvoiceState status);

        void ClearKsefData(int documentId, Guid eArchiveId);

        void InvalidateCache(IEnumerable<Guid> eArchiveInvoiceIds);

        IEnumerable<InvoiceStateDTO> GetInvoicesStatusById(IEnumerable<Guid> ids);
    }
}
