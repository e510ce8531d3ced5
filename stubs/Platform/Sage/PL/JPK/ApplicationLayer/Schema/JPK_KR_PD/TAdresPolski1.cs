// Stand-in for the JPK_KR_PD schema class TAdresPolski1.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TAdresPolski1
    {
        public string KodKraju { get; set; }
        public string Wojewodztwo { get; set; }
        public string Powiat { get; set; }
        public string Gmina { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string Miejscowosc { get; set; }
        public string KodPocztowy { get; set; }
    }
}
