// Stand-in for the JPK_KR_PD schema class TKontrahent.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TKontrahent
    {
        public string KodKontrahenta { get; set; }
        public string KodKraju { get; set; }
        public string Nip { get; set; }
    }
}
