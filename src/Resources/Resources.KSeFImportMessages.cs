/*
 * Polish user messages of the KSeF invoice import, each a property of the partial Resources class
 * that returns the same fixed literal on every call.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Resources
{
	public static partial class Resources
	{
		public static string MissingKsefDateForCurrencyRateErrorMessage => "Faktura nie ma daty KSeF, według której należy pobrać kurs waluty.";
		/// <summary>
		/// Both texts concern the NBP average rate from the working day before the invoice date:
		/// one for several rates found, the next for none.
		/// </summary>
		public static string MultipleNbpCurrencyRatesErrorMessage => "Znaleziono więcej niż jeden kurs średni NBP waluty z dnia roboczego poprzedzającego datę faktury.";
		public static string MissingNbpCurrencyRateErrorMessage => "Brak kursu średniego NBP waluty z dnia roboczego poprzedzającego datę faktury.";
		public static string SettingsReadErrorMessage => "Nie udało się odczytać ustawień importu KSeF.";
	}
}
