// Stand-in for the JPK_KR_PD schema class TDziennik.
using System;
using System.Collections.Generic;

namespace Sage.PL.JPK.ApplicationLayer.Schema.JPK_KR_PD
{
    public class TDziennik
    {
        public string NumerZapisu { get; set; }
        public string OpisDziennika { get; set; }
        public string KodKontrahenta { get; set; }
        public string DaneOsoby { get; set; }
        public string NumerDokumentu { get; set; }
        public string RodzajDokumentu { get; set; }
        public DateTime DataOperacji { get; set; }
        public DateTime DataDokumentu { get; set; }
        public DateTime DataKsiegowania { get; set; }
        public string OpisOperacji { get; set; }
        public string NumerKSeF { get; set; }
        public decimal KwotaOperacji { get; set; }
        public List<TKontoZapis> KontoZapis { get; set; }
    }
}
