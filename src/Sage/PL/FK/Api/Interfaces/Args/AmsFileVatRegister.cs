/*
 * Carries one VAT register row for the AMS file: the template register's fields plus the Name,
 * RegisterType and RegisterKind of its definition, and breakdown data for rows split from a parent
 * register.
 */
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Args
{
	/// <summary>
	/// A VAT register of the booking template joined with its definition.
	/// </summary>
	public class AmsFileVatRegister
	{
		public int Id { get; set; }
		public int? RegistryDefinitionId { get; set; }
		public string Name { get; set; }
		public string Rate { get; set; }
		public int RegisterType { get; set; }
		public RegisterKind RegisterKind { get; set; }
		public string PurchaseRegisterType { get; set; }
		public string Marker { get; set; }
		public int UeMarker { get; set; }
		public int ServiceMarker { get; set; }
		public int? VatRegisterBreakdownParentId { get; set; }
		public RegisterBreakdownType? VatRegisterBreakdownType { get; set; }
	}
}
