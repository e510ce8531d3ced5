// Stand-in for the JPK_KR_PD schema class TIdentyfikatorOsobyNiefizycznej.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TIdentyfikatorOsobyNiefizycznej
    {
        public string NIP { get; set; }
        public string PelnaNazwa { get; set; }
        public string REGON { get; set; }
    }
}
