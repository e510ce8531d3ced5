/*
 * Kinds of VAT register breakdown; Other is 0, the default.
 */
namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	public enum RegisterBreakdownType
	{
		Other,
		FixedAssets100,
		FixedAssets50
	}
}
