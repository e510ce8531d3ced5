/*
 * Declares a contract for booking templates used with KSeF invoices. It reacts asynchronously to a
 * deleted template and validates a template against VAT registers and invoice kinds, returning
 * message strings.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lorvomex.PL.Common.eArchive.DTO;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	public interface IKSeFBookingTemplateService
	{
		Task ProcessBookingTemplateDeletedAsync(int templateId);
		List<string> Validate(BookingTemplateDTO bookingTemplate, IList<AmsFileVatRegister> vatRegisters, IList<RodzajFaktury> invoicesTypes);
	}
}
