using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;
using Lorvomex.PL.Common.eArchive.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IBookingTemplateRepository
    {
        /// <summary>
        /// The template of the year, null when there is none.
        /// </summary>
        BookingTemplateDTO ReadTemplate(short yearId, int id);

        /// <summary>
        /// The templates assigned to the KSeF invoices of each (NIP, direction, kind) key; keys
        /// without an assignment or whose template no longer exists are left out.
        /// </summary>
        IDictionary<(string, InvoiceBoundEnumType, RodzajFaktury), BookingTemplateDTO> ReadReconciliatedTemplates(IEnumerable<(string, InvoiceBoundEnumType, RodzajFaktury)> keys);
    }
}
