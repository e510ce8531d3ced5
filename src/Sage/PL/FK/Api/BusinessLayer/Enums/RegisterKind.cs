/*
 * Register kinds; VAT is the only member, value 0.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	public enum RegisterKind
	{
		VAT
	}
}
