// Stand-in for the eArchive module's FA(2) invoice and its parts, with the members the FK module reads.
using System;
using System.Collections.Generic;

namespace Lorvomex.PL.Common.eArchive.DTO
{
    /// <summary>
    /// Every class here is a plain settable tree with no initializers, so each list and sub-object
    /// stays null until set and readers must check for null. DaneIdentyfikacyjne is also the base
    /// of the FA(3) identification data, which lets GetNip read either version.
    /// </summary>
    public class FakturaV2
    {
        public Naglowek Naglowek { get; set; }
        public Adnotacje Adnotacje { get; set; }
        public List<PodsumowanieVat> PodsumowanieVat { get; set; }
        public List<WierszV2> Wiersze { get; set; }
        public PodmiotV2 Sprzedawca { get; set; }
        public PodmiotV2 Nabywca { get; set; }
        public Korekta Korekta { get; set; }
        public Platnosc Platnosc { get; set; }
        public Rozliczenie Rozliczenie { get; set; }
    }

    public class Naglowek
    {
        public bool TP { get; set; }
        public bool FP { get; set; }
        public string RodzajFaktury { get; set; }
        public string KodWaluty { get; set; }
        public string Numer { get; set; }
        public DateTime DataWystawienia { get; set; }
        public DateTime? DataDostawy { get; set; }
        public ZakresDat OkresFaktury { get; set; }
        public decimal? KursWalutyZaliczka { get; set; }
    }

    public class ZakresDat
    {
        public DateTime? DataOd { get; set; }
        public DateTime? DataDo { get; set; }
    }

    public class Adnotacje
    {
        public bool PodzielonaPlatnosc { get; set; }
        public bool MetodaKasowa { get; set; }
    }

    public class PodsumowanieVat
    {
        public string StawkaPodatku { get; set; }
        public decimal WartoscNetto { get; set; }
        public decimal KwotaVat { get; set; }
        public decimal KwotaVatKurs { get; set; }
    }

    public class WierszV2
    {
        public string Nazwa { get; set; }
        public string StawkaPodatku { get; set; }
        public string GTU { get; set; }
        public string Procedura { get; set; }
        public decimal? WartoscNetto { get; set; }
        public decimal? WartoscVat { get; set; }
        public decimal? WartoscBrutto { get; set; }
        public decimal? KursWaluty { get; set; }
        public bool? StanPrzed { get; set; }
    }

    public class PodmiotV2
    {
        public DaneIdentyfikacyjne DaneIdentyfikacyjne { get; set; }
        public Adres Adres { get; set; }
        public List<DaneKontaktowe> DaneKontaktowe { get; set; }
    }

    public class DaneIdentyfikacyjne
    {
        public string NIP { get; set; }
        public string KodUE { get; set; }
        public string NrVatUE { get; set; }
        public string KodKraju { get; set; }
        public string NrID { get; set; }
        public bool? BrakId { get; set; }
        public string PelnaNazwa { get; set; }
    }

    public class Adres
    {
        public string KodKraju { get; set; }
        public string AdresL1 { get; set; }
        public string AdresL2 { get; set; }
    }

    public class DaneKontaktowe
    {
        public string Email { get; set; }
        public string Telefon { get; set; }
    }

    public class Korekta
    {
        public List<FaKorygowana> FaKorygowana { get; set; }
    }

    public class FaKorygowana
    {
        public string NrFaKorygowanej { get; set; }
        public DateTime DataWystFaKorygowanej { get; set; }
        public string NrKSeFFaKorygowanej { get; set; }
    }

    public class Platnosc
    {
        public bool Zaplacono { get; set; }
        public List<Termin> TerminPlatnosci { get; set; }
        public List<RachunekBankowy> RachunekBankowy { get; set; }
    }

    public class Termin
    {
        public DateTime? TerminPlatnosci { get; set; }
    }

    public class RachunekBankowy
    {
        public string NrRBPL { get; set; }
    }

    public class Rozliczenie
    {
        public List<Obciazenie> Obciazenia { get; set; }
        public List<Odliczenie> Odliczenia { get; set; }
    }

    public class Obciazenie
    {
        public decimal KwotaObciazenia { get; set; }
    }

    public class Odliczenie
    {
        public decimal KwotaOdliczenia { get; set; }
    }
}
