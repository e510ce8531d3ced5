using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.Common.Business.Interfaces.Metadata.DTO;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public static class KSeFInvoiceHelper
	{
		/// <summary>
		/// The contractor's tax number: the NIP, else the EU VAT number, else another identifier; with
		/// withCountryCode the last two carry their country code in front.
		/// </summary>
		public static string GetNipFromContractorDataV2(DaneIdentyfikacyjne dane, bool withCountryCode)
		{
			if (dane == null)
				return null;
			if (!string.IsNullOrWhiteSpace(dane.NIP))
				return dane.NIP;
			if (!string.IsNullOrWhiteSpace(dane.NrVatUE))
				return (withCountryCode ? dane.KodUE : null) + dane.NrVatUE;
			if (!string.IsNullOrWhiteSpace(dane.NrID))
				return (withCountryCode ? dane.KodKraju : null) + dane.NrID;
			return null;
		}

		public static string GetNipFromContractorDataV3(PodmiotV3Base.TDaneIdentyfikacyjneV3 dane)
		{
			return GetNipFromContractorDataV2(dane, false);
		}

		/// <summary>
		/// Interest in commercial transactions when the other party (the buyer of a sale, the seller of
		/// a purchase) has a tax number, else statutory interest.
		/// </summary>
		public static ChargingInterestSubject GetChargingInterestSubjectV2(FakturaV2 invoice, InvoiceBoundEnumType invoiceBound)
		{
			var party = invoiceBound == InvoiceBoundEnumType.Purchase ? invoice?.Sprzedawca : invoice?.Nabywca;
			return GetSubject(GetNipFromContractorDataV2(party?.DaneIdentyfikacyjne, false));
		}

		public static ChargingInterestSubject GetChargingInterestSubjectV3(FakturaV3 invoice, InvoiceBoundEnumType invoiceBound)
		{
			var party = invoiceBound == InvoiceBoundEnumType.Purchase ? invoice?.Sprzedawca : invoice?.Nabywca;
			return GetSubject(GetNipFromContractorDataV3(party?.DaneIdentyfikacyjne));
		}

		private static ChargingInterestSubject GetSubject(string nip)
		{
			return string.IsNullOrWhiteSpace(nip) ? ChargingInterestSubject.Ustawowe : ChargingInterestSubject.TransakcjeHandlowe;
		}
	}
}
