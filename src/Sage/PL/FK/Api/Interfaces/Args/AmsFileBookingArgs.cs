using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Args
{
	/// <summary>
	/// How one KSeF invoice is booked into the AMS file: the template, its records and registers.
	/// </summary>
	public class AmsFileBookingArgs
	{
		public BookingTemplateDTO BookingTemplate { get; set; }
		public List<TemplateRecord> Records { get; set; }
		public List<AmsFileVatRegister> VatRegisters { get; set; }
		public decimal BreakdownRegisterPercent { get; set; }
		public int VatRoundingRegisterAssignment { get; set; }
		public bool IsIncidentalContractor { get; set; }
		public bool AllowZeroAmountsInRecords { get; set; }
		public bool AllowZeroAmountsInVATRegisters { get; set; }
	}
}
