/*
 * Reads the status of KSeF invoices for the given Guid ids, one DTO per invoice.
 */
using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IKsefDocumentElementsRepository
    {
        IEnumerable<KsefInvoiceStatusDTO> ReadInvoicesStatusById(IEnumerable<Guid> ids);
    }
}
