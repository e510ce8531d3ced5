// Stand-in for the eArchive module's FA(3) invoice and its parts, with the members the FK module reads.
using System;
using System.Collections.Generic;

namespace Lorvomex.PL.Common.eArchive.DTO.FA3
{
    /// <summary>
    /// Several FA(3) classes derive from FA(2) ones, so FA(2)-typed code such as GetNip reads them
    /// too; WierszV3 adds a row DataDostawy and Podmiot3V3 a Rola.
    /// </summary>
    public class FakturaV3
    {
        public NaglowekV3 Naglowek { get; set; }
        public Adnotacje Adnotacje { get; set; }
        public List<PodsumowanieVatV3> PodsumowanieVat { get; set; }
        public List<WierszV3> Wiersze { get; set; }
        public PodmiotV3Base Sprzedawca { get; set; }
        public PodmiotV3Base Nabywca { get; set; }
        public List<Podmiot3V3> TrzeciPodmiot { get; set; }
        public Korekta Korekta { get; set; }
        public Platnosc Platnosc { get; set; }
        public Rozliczenie Rozliczenie { get; set; }
    }

    public class NaglowekV3
    {
        public bool TP { get; set; }
        public bool FP { get; set; }
        public string RodzajFaktury { get; set; }
        public string KodWaluty { get; set; }
        public string Numer { get; set; }
        public DateTime DataWystawienia { get; set; }
        public DateTime? DataDostawy { get; set; }
        public ZakresDatV3 OkresFaktury { get; set; }
        public decimal? KursWalutyZaliczka { get; set; }
    }

    public class ZakresDatV3 : ZakresDat
    {
    }

    public class PodsumowanieVatV3 : PodsumowanieVat
    {
    }

    public class WierszV3 : WierszV2
    {
        public DateTime? DataDostawy { get; set; }
    }

    public class PodmiotV3Base
    {
        public TDaneIdentyfikacyjneV3 DaneIdentyfikacyjne { get; set; }
        public Adres Adres { get; set; }
        public List<DaneKontaktowe> DaneKontaktowe { get; set; }

        public class TDaneIdentyfikacyjneV3 : DaneIdentyfikacyjne
        {
        }
    }

    public class Podmiot3V3 : PodmiotV3Base
    {
        public RolaPodmiotu3V3 Rola { get; set; }
    }

    public enum RolaPodmiotu3V3
    {
        Sprzedawca = 1,
        Platnik = 5
    }
}
