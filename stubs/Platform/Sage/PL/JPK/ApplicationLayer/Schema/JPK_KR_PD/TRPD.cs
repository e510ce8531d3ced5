// Stand-in for the JPK_KR_PD schema class TRPD.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TRPD
    {
        public decimal PrzychodyZwolZOpodat { get; set; }
        public decimal PrzychodyNiepodlOpodat { get; set; }
        public decimal PrzychodyPodlOpodatUjeteWKsiegach { get; set; }
        public decimal KosztyNiestanowiaceKosztowUzyskaniaPrzychodow { get; set; }
        public decimal KosztyNieuznawaneZaKosztyUzyskaniaPrzychodow { get; set; }
        public decimal KosztyUzyskaniaPrzychodowUjeteWKsiegach { get; set; }
        public decimal PrzychodyPodlOpodatNieUjeteWKsiegach { get; set; }
        public decimal KosztyUzyskaniaPrzychodowNieUjeteWKsiegach { get; set; }
    }
}
