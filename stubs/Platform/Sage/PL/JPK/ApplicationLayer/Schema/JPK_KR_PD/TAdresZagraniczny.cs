// Stand-in for the JPK_KR_PD schema class TAdresZagraniczny.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TAdresZagraniczny
    {
        public string KodKraju { get; set; }
        public string KodPocztowy { get; set; }
        public string Miejscowosc { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
    }
}
