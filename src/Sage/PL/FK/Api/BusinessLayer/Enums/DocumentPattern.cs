using System.ComponentModel;

namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	/// <summary>
	/// The pattern (character) of a document definition.
	/// </summary>
	public enum DocumentPattern : short
	{
		[Description("Zapis ogólny")]
		ZO,
		[Description("Rejestr zakupu")]
		RZS,
		[Description("Rejestr sprzedaży")]
		RO,
		[Description("Rejestr sprzedaży z płatnością")]
		ROP,
		[Description("Rejestr zakupu z płatnością")]
		RUP,
		[Description("Rejestr VAT zakupu nieujęty w księgach")]
		ExpenseVatRegisterNotIncludedInBalance,
		[Description("Rejestr VAT zakupu ujęty w księgach")]
		ExpenseVatRegisterIncludedInBalance,
		[Description("Rejestr VAT sprzedaży nieujęty w księgach")]
		IncomeVatRegisterNotIncludedInBalance,
		[Description("Rejestr VAT sprzedaży ujęty w księgach")]
		IncomeVatRegisterIncludedInBalance,
		[Description("Przesunięcie międzymagazynowe")]
		MM,
		[Description("Bilans otwarcia")]
		BO,
		[Description("Korekta otwarcia")]
		KO,
		[Description("Kontrola płatności dostawcy")]
		KontrPD,
		[Description("Kontrola płatności odbiorcy")]
		KontrPP
	}
}
