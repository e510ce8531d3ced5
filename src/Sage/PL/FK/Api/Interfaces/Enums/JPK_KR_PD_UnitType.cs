using System.ComponentModel;

namespace Sage.PL.FK.Api.Interfaces.Enums
{
	public enum JPK_KR_PD_UnitType
	{
		[Description("Jednostka stosująca MSSF")]
		MSSF,
		[Description("Pozostałe jednostki")]
		Pozostale,
		[Description("Spółdzielcze kasy oszczędnościowo-kredytowe")]
		SKOK,
		[Description("Domy maklerskie")]
		DomyMaklerskie,
		[Description("Fundusze inwestycyjne")]
		FunduszeInwestycyjne,
		[Description("Organizacje pożytku publicznego")]
		OPP,
		[Description("Zakłady ubezpieczeń")]
		Ubezpieczyciele,
		[Description("Banki")]
		Banki
	}
}
