using System.Collections.Generic;
using Symfonia.Business.Cloud.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IKSeFInvoiceBookingTemplateAssignmentService
    {
        /// <summary>
        /// Assigns the template to the KSeF invoices of each (NIP, direction, kind) of the given
        /// invoices; template id 0 removes the assignment.
        /// </summary>
        void AssignBookingTemplate(IList<KSeFCardIndexDTO> invoices, int templateId);

        List<string> ValidateInvoices(IList<KSeFCardIndexDTO> invoices);

        List<string> ValidateTemplate(int? templateId, IList<KSeFCardIndexDTO> invoices);
    }
}
