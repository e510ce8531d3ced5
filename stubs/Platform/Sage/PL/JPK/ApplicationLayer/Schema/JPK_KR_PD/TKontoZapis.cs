// Stand-in for the JPK_KR_PD schema class TKontoZapis.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TKontoZapis
    {
        public string NumerZapisu { get; set; }
        public string OpisLiniiZapisu { get; set; }
        public string NumerKonta { get; set; }
        public decimal? Kwota_Wn { get; set; }
        public decimal? KwotaWaluta_Wn { get; set; }
        public string KodWaluty_Wn { get; set; }
        public decimal? Kwota_Ma { get; set; }
        public decimal? KwotaWaluta_Ma { get; set; }
        public string KodWaluty_Ma { get; set; }
    }
}
