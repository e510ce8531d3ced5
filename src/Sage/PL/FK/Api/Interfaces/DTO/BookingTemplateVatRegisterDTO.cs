using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// A VAT register of a booking template; RegistryDefinitionId points at its definition.
	/// </summary>
	public class BookingTemplateVatRegisterDTO
	{
		public int Id { get; set; }
		public int? RegistryDefinitionId { get; set; }
		public string Rate { get; set; }
		public string PurchaseRegisterType { get; set; }
		public string Marker { get; set; }
		public int UeMarker { get; set; }
		public int ServiceMarker { get; set; }
		public int? VatRegisterBreakdownParentId { get; set; }
		public RegisterBreakdownType? VatRegisterBreakdownType { get; set; }
	}
}
