// Stand-in for the JPK_KR_PD schema class TPodmiot1.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TPodmiot1
    {
        public TIdentyfikatorOsobyNiefizycznej IdentyfikatorPodmiotu { get; set; }
        public TPodmiot1Adres Adres { get; set; }
        public sbyte? Znacznik_EST { get; set; }
        public sbyte? Znacznik_MSSF { get; set; }
    }
}
