// Stand-in for the JPK_KR_PD schema class TZOiSBase.
namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TZOiSBase
    {
        public string IdentyfikatorKonta { get; set; }
        public string NazwaKonta { get; set; }
        public string IdentyfikatorKontaNadrzednego { get; set; }
        public decimal BO_WN { get; set; }
        public decimal BO_MA { get; set; }
        public decimal Obroty_WN { get; set; }
        public decimal Obroty_MA { get; set; }
        public decimal ObrotyNarastajaco_WN { get; set; }
        public decimal ObrotyNarastajaco_MA { get; set; }
        public decimal Saldo_WN { get; set; }
        public decimal Saldo_MA { get; set; }
        public string ZnacznikKonta { get; set; }
        public string ZnacznikKontaDodatkowy { get; set; }
        public string ZnacznikKontaDodatkowyPD { get; set; }
    }
}
