namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
	/// <summary>
	/// A VAT register definition; a blocking one takes no new entries.
	/// </summary>
	public class VatRegisterDefinitionDTO
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Blocking { get; set; }
		public int RegisterType { get; set; }
		public Sage.PL.FK.Api.BusinessLayer.Enums.RegisterKind RegisterKind { get; set; }
	}
}
