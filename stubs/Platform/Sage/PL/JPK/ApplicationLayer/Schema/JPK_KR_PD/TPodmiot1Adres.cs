// Stand-in for the JPK_KR_PD schema class TPodmiot1Adres.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TPodmiot1Adres
    {
        public TAdresPolski1 AdresPolski1 { get; set; }
        public TAdresZagraniczny AdresZagraniczny { get; set; }
    }
}
