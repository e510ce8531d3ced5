/*
 * Defines the object model that XmlSerializer turns into the VIU_DO declaration document. It has a
 * root with header, subject, detailed positions and two fixed instruction texts, plus nested types
 * for periods, supplies, corrections and balances. Constructors create most nested objects and
 * every list, so a new model is ready to fill. Members left null and lists left empty produce no
 * XML elements. Most elements inherit the root namespace, while the correction types write theirs
 * in a second namespace, for which the root supplies the dto prefix.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.VIU_DO
{
    using System.Xml.Serialization;

    using ApplicationLayer.Declarations.Annotations;
    using Sage.PL.FK.Api.Interfaces.Services;

    [XmlRoot(ElementName = "Deklaracja", Namespace = "http://crd.gov.pl/wzor/2025/11/27/14028/")]
    public class VIU_DO_Declaration : IDeclarationModel
    {
        [XmlElement]
        public TNaglowek Naglowek;

        /// <summary>
        /// The field is written as element Podmiot1, not under its own name.
        /// </summary>
        [XmlElement(ElementName = "Podmiot1")]
        public TPodmiot Podmiot;

        [XmlElement]
        public TPozycjeSzczegolowe PozycjeSzczegolowe;

        [XmlElement]
        public string Pouczenie1;
        [XmlElement]
        public string Pouczenie2;

        /// <summary>
        /// The header form-code values and the instruction texts are fixed here, so every instance
        /// starts with them set, and callers only fill in the data.
        /// </summary>
        public VIU_DO_Declaration()
        {
            Naglowek = new TNaglowek();
            Podmiot = new TPodmiot();
            PozycjeSzczegolowe = new TPozycjeSzczegolowe();

            Naglowek.KodFormularza.kodPodatku = "VIU";
            Naglowek.KodFormularza.kodSystemowy = "VIU-DO (2)";
            Naglowek.KodFormularza.rodzajZobowiazania = "Z";
            Naglowek.KodFormularza.wersjaSchemy = "2-0E";
            Naglowek.KodFormularza.Value = "VIU-DO";
            Naglowek.WariantFormularza = "2";

            // These fixed texts are written verbatim as the Pouczenie1 and Pouczenie2 elements.
            Pouczenie1 = "Za podanie nieprawdy lub zatajenie prawdy i przez to narażenie podatku na uszczuplenie grozi odpowiedzialność przewidziana w Kodeksie karnym skarbowym.";
            Pouczenie2 = "W przypadku niewpłacenia w obowiązujących terminach podatku z poz. 35 lub wpłacenia go w niepełnej wysokości niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego zgodnie z art. 3a § 1 pkt 1 ustawy z dnia 17 czerwca 1966 r. o postępowaniu egzekucyjnym w administracji (Dz. U. z 2022 r. poz. 479, z późn. zm.). Niniejsza deklaracja stanowi podstawę do wystawienia tytułu wykonawczego również na członka grupy VAT zgodnie z art. 3b § 2 pkt 1 ustawy z dnia 17 czerwca 1966 r. o postępowaniu egzekucyjnym w administracji.";
        }

        /// <summary>
        /// DeclarationSerializer passes this to XmlSerializer.Serialize. It binds the dto prefix to
        /// the namespace used by the TCorrection and TCorrectionPeriod elements.
        /// </summary>
        public XmlSerializerNamespaces GetDeclarationModelNamespaces()
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            ns.Add("dto", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/");
            return ns;
        }
    }
    #region Common

    public class TVATReturnDetails
    {
        [XmlElement]
        public TEUTraderID EUTraderID;

        [XmlElement]
        public string CountryCode;

        [XmlElement]
        public TOSSVATReturnDetail OSSVATReturnDetail;

        /// <summary>
        /// EUTraderID is not created here and CountryCode is set to null, so both are omitted from
        /// the XML until assigned.
        /// </summary>
        public TVATReturnDetails()
        {
            OSSVATReturnDetail = new TOSSVATReturnDetail();
            CountryCode = null;
        }
    }

    #endregion

    #region Pozycje_szczegolowe

    #region VATReturnMSCON

    /// <summary>
    /// VATReturnDetails is not created by any constructor, so it stays null and unwritten until
    /// assigned.
    /// </summary>
    public class TMSESTSupply
    {
        [XmlElement]
        public TVATReturnDetails VATReturnDetails;
    }

    public class TMSESTSupplies
    {
        [XmlElement]
        public string MSCONCountryCode;

        /// <summary>
        /// A List marked XmlElement is written as repeated MSESTSupply elements with no wrapping
        /// element; an empty list writes nothing.
        /// </summary>
        [XmlElement]
        public System.Collections.Generic.List<TMSESTSupply> MSESTSupply;

        public TMSESTSupplies()
        {
            MSESTSupply = new System.Collections.Generic.List<TMSESTSupply>();
        }
    }

    public class TSupplies
    {
        [XmlElement]
        public System.Collections.Generic.List<TMSIDSupplies> MSIDSupplies;
        [XmlElement]
        public TAmount GrandTotalMSIDServices;
        [XmlElement]
        public TAmount GrandTotalMSIDGoods;

        [XmlElement]
        public System.Collections.Generic.List<TMSESTSupplies> MSESTSupplies;
        [XmlElement]
        public TAmount GrandTotalMSESTServices;
        [XmlElement]
        public TAmount GrandTotalMSESTGoods;
        [XmlElement]
        public TAmount GrandTotal;

        /// <summary>
        /// Every total starts as a new TAmount, so its element is written even if never filled. The
        /// supply lists start empty and write nothing.
        /// </summary>
        public TSupplies()
        {
            MSIDSupplies = new System.Collections.Generic.List<TMSIDSupplies>();
            GrandTotalMSIDServices = new TAmount();
            GrandTotalMSIDGoods = new TAmount();

            MSESTSupplies = new System.Collections.Generic.List<TMSESTSupplies>();
            GrandTotalMSESTServices = new TAmount();
            GrandTotalMSESTGoods = new TAmount();

            GrandTotal = new TAmount();
        }
    }

    public class TCorrectionPeriod
    {
        /// <summary>
        /// Year and Quarter are value types, so both elements are always written, as 0 when unset.
        /// </summary>
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/")]
        public int Year;
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/")]
        public int Quarter;
    }

    public class TCorrection
    {
        /// <summary>
        /// This Namespace places the elements in the namespace that GetDeclarationModelNamespaces
        /// maps to dto.
        /// </summary>
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/")]
        public TCorrectionPeriod Period;
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/")]
        public TAmount TotalVATAmountCorrection;
        public TCorrection()
        {
            Period = new TCorrectionPeriod();
            TotalVATAmountCorrection = new TAmount();
        }
    }

    public class TMSCONCorrections
    {
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/")]
        public System.Collections.Generic.List<TCorrection> Correction;

        public TMSCONCorrections()
        {
            Correction = new System.Collections.Generic.List<TCorrection>();
        }
    }

    public class TCorrections
    {
        [XmlElement]
        public string MSCONCountryCode;

        [XmlElement]
        public TMSCONCorrections MSCONCorrections;

        public TCorrections()
        {
            MSCONCorrections = new TMSCONCorrections();
        }
    }

    public class TVATReturnMSCON
    {
        [XmlElement]
        public TSupplies Supplies;
        [XmlElement]
        public System.Collections.Generic.List<TCorrections> Corrections;
        /// <summary>
        /// Corrections starts empty, so no Corrections elements appear unless entries are added.
        /// </summary>
        public TVATReturnMSCON()
        {
            Supplies = new TSupplies();
            Corrections = new System.Collections.Generic.List<TCorrections>();
        }
    }

    #endregion

    public class TMSCONBalance
    {
        [XmlElement]
        public string MSCONCountryCode;
        [XmlElement]
        public TAmount BalanceOfVATDue;

        public TMSCONBalance()
        {
            BalanceOfVATDue = new TAmount();
        }
    }

    /// <summary>
    /// Once one serialized member has an Order, XmlSerializer requires an Order on every serialized
    /// member of the type. Period is excluded by XmlIgnore and reaches the XML only through
    /// Period_Value.
    /// </summary>
    public class TPozycjeSzczegolowe
    {
        [XmlIgnore]
        public TPeriod Period;

        /// <summary>
        /// This is a read/write property so that XmlSerializer serializes it; the empty setter
        /// discards any value read back from XML. DeclarationsFillOutService skips it, because its
        /// name without _Value matches its ElementName.
        /// </summary>
        [XmlElement(ElementName = "Period", Order = 1, IsNullable = false)]
        public TPeriod Period_Value
        {
            get
            {
                // Both dates at MinValue mark an unset period. Returning null here, with
                // IsNullable false, leaves the Period element out entirely.
                if ((Period.StartDate == System.DateTime.MinValue) && (Period.EndDate == System.DateTime.MinValue))
                {
                    return null;
                }

                return Period;
            }

            set { }

        }

        [XmlElement(Order = 2)]
        public TVATReturnMSCON VATReturnMSCON;
        [XmlElement(Order = 3)]
        public System.Collections.Generic.List<TMSCONBalance> MSCONBalance;
        [XmlElement(Order = 4)]
        public TAmount TotalAmountOfVATDue;

        /// <summary>
        /// Period must be non-null before serialization, because Period_Value reads its dates
        /// directly.
        /// </summary>
        public TPozycjeSzczegolowe()
        {
            Period = new TPeriod();
            VATReturnMSCON = new TVATReturnMSCON();
            MSCONBalance = new System.Collections.Generic.List<TMSCONBalance>();
            TotalAmountOfVATDue = new TAmount();
        }
    }

    #endregion
}
