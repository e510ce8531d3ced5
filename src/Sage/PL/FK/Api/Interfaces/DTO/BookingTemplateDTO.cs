/*
 * A booking template of one year: its document pattern and type, accounting records and VAT
 * registers; AmsFileBookingArgs carries it when an invoice is booked.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	public class BookingTemplateDTO
	{
		public int Id { get; set; }
		public short YearId { get; set; }
		public DocumentPattern Pattern { get; set; }
		public string DocumentType { get; set; }
		public string Description { get; set; }
		public string Marker { get; set; }
		public List<TemplateRecord> AccountingRecords { get; set; }
		public List<BookingTemplateVatRegisterDTO> VatRegisters { get; set; }
	}
}
