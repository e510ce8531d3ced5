/*
 * Builds a VIU-DO declaration model from two data sources, and defines XmlSerializer types for
 * part of its output. FillDeclarationModel takes a model that must be a VIU_DO_Declaration. It
 * reads header fields by declaration id and OSS grid rows by data GUID, and throws if either
 * result is null. The header step copies form fields into Naglowek, Podmiot and the reporting
 * period. The details step walks the grid rows section by section, starting a new country block
 * whenever the country code changes, then adds balances and grand totals.
 */
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Interfaces.Validation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.VIU_DO
{
    /// <summary>
    /// Both repositories are injected once and only read from, so one instance can fill several
    /// models one after another; it keeps no state between calls.
    /// </summary>
    public class VIU_DO_DataPlugin: IDeclarationDataPlugin
    {
        private readonly IOSSProcedureDataService ossProcedureDataService;
        private readonly IDeclarationDataRepository declarationDetailsRepository;

        public VIU_DO_DataPlugin(IOSSProcedureDataService OssProcedureDataService, IDeclarationDataRepository DeclarationDetailsRepository)
        {
            ossProcedureDataService = OssProcedureDataService;
            declarationDetailsRepository = DeclarationDetailsRepository;
        }

        public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid)
        {
            // The cast throws InvalidCastException for any other model type, so this plugin can
            // only fill VIU-DO declarations.
            VIU_DO_Declaration declaration = (VIU_DO_Declaration)declarationModel;

            // Both sources are read before the null check, so a missing header still costs one
            // grid query.
            IEnumerable<OSSDetailedDataDTO> gridData = ossProcedureDataService.GetOSSDetailedData(dataGuid);

            IEnumerable<DeclarationDataFieldDTO> headerData = declarationDetailsRepository.ReadDeclarationFields(declarationId);

            if(gridData == null || headerData == null)
            {
                throw new ArgumentException($"Brak danych dla e-Deklaracji 'VIU-DO'");
            }

            // The header runs first. A header failure leaves the model untouched by the details
            // step, but header values already written remain set.
            FillDeclarationHeader(declaration, headerData);

            FillDeclarationDetails(declaration, gridData);
        }

        public ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
        {
            return null;
        }

        /// <summary>
        /// Each header value is found by its enum field number, and the first matching field wins.
        /// The nested Naglowek, Podmiot and period objects must already exist on the declaration.
        /// </summary>
        private void FillDeclarationHeader(VIU_DO_Declaration declaration, IEnumerable<DeclarationDataFieldDTO> fields)
        {
            // ZŁOŻENIE is purpose 1 and KOREKTA purpose 2, so a ticked correction box (CheckValue 1)
            // gives "2" and any other value "1".
            declaration.Naglowek.CelZlozenia = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.FORMULARZ_KOREKTA).CheckValue == 1 ? "2" : "1";
            // Year and quarter are stored as integers and written out as their decimal text, so 3
            // becomes "3".
            declaration.Naglowek.Rok = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.ROK).IntegerValue.ToString();
            declaration.Naglowek.Kwartal = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.KWARTAL).IntegerValue.ToString();
            declaration.Naglowek.KodUrzedu = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.KODURZEDU).StringValue;
            // The fill date is a precondition: if DateValue is null, reading Value throws
            // InvalidOperationException.
            declaration.Naglowek.DataWypelnienia = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.DATAWYPELNIENIA).DateValue.Value;
            // A ticked TYPNIP box selects the entity branch, and any other value selects a natural
            // person. Only one of the two identity objects is created, so the serializer emits
            // just that one.
            if (fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.TYPNIP).CheckValue == 1) //osoba niefizyczna
            {
                declaration.Podmiot.OsobaNiefizyczna = new TIdentyfikatorOsobyNiefizycznejMoss();
                // One form field holds either a surname or a full name, depending on the branch.
                // Here it becomes the full entity name.
                declaration.Podmiot.OsobaNiefizyczna.PelnaNazwa = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.NAZWISKOALBONAZWAPELNA).StringValue;
                declaration.Podmiot.OsobaNiefizyczna.NIP = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.NUMERIDENTYFIKACYJNY).StringValue;
            }
            else //osoba fizyczna
            {
                declaration.Podmiot.OsobaFizyczna = new TIdentyfikatorOsobyFizycznejMoss();
                // The same shared field becomes the surname of a natural person.
                declaration.Podmiot.OsobaFizyczna.Nazwisko = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.NAZWISKOALBONAZWAPELNA).StringValue;
                declaration.Podmiot.OsobaFizyczna.ImiePierwsze = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.IMIEPIERWSZE).StringValue;
                declaration.Podmiot.OsobaFizyczna.NIP = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.NUMERIDENTYFIKACYJNY).StringValue;
            }
            //okres

            declaration.PozycjeSzczegolowe.Period.StartDate = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.DATAOD).DateValue ?? DateTime.MinValue;
            // A missing start or end date becomes DateTime.MinValue. TPeriod turns that into null,
            // so the element is left out of the XML rather than written as year one.
            declaration.PozycjeSzczegolowe.Period.EndDate = fields.FirstOrDefault(x => x.FieldNumber == (int)VIU_DO_DeclarationFieldsEnum.DATADO).DateValue ?? DateTime.MinValue;

        }

        /// <summary>
        /// Rows must arrive sorted by the delivery country code (skrotDostawy) within each section.
        /// A block starts only when the code differs from the previous row, so the order DE, DE,
        /// FR, DE gives three blocks: DE with two rows, FR with one and DE with one.
        /// </summary>
        public void FillDeclarationDetails(VIU_DO_Declaration declaration, IEnumerable<OSSDetailedDataDTO> data)
        {
            // The previous-code tracker is reset before each grouped section, so every section
            // starts its first block afresh.
            var prevSkrotDostawy = string.Empty;

            #region MSID
            TMSIDSupplies msid = null;

            // Only tier 0 rows are taken here. Other tiers in the same section do not become
            // supply lines.
            foreach (var row in data.Where(x => x.tier == 0 && x.section == (int)GridSections.SECTION_MSID))
            {
                if (row.skrotDostawy.CompareTo(prevSkrotDostawy) != 0) //zmiana panstwa
                {
                    msid = new TMSIDSupplies();
                    msid.MSCONCountryCode = row.skrotDostawy;
                    prevSkrotDostawy = row.skrotDostawy;
                    declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.MSIDSupplies.Add(msid);
                }

                var item = new TOSSVATReturnDetail();
                // Only the exact text "Towar" maps to GOODS, and every other value maps to
                // SERVICES. Likewise only "podstawowa" maps to STANDARD, and anything else to
                // REDUCED.
                item.SupplyType = row.rodzajDostawy.CompareTo("Towar") == 0 ? "GOODS" : "SERVICES";
                item.VATRate.type = row.rodzajStawki.CompareTo("podstawowa") == 0 ? "STANDARD" : "REDUCED";
                // Null rate, net or VAT values become 0, so a row with missing figures is still
                // written with zero amounts.
                item.VATRate.Value = row.stawka ?? 0;
                item.TaxableAmount.Value = row.nettoEUR ?? 0;
                item.VATAmount.Value = row.vatEUR ?? 0;
                // Each row is appended to the block opened most recently, which is the block for
                // its own country given the sort order.
                msid.MSIDSupply.Add(item);
            }
            #endregion

            #region EST
            TMSESTSupplies est = null;

            prevSkrotDostawy = string.Empty;

            // The EST section groups by delivery country too. Each line also carries a trader
            // identification whose issuedBy is the shipping country (skrotWysylki).
            foreach (var row in data.Where(x => x.tier == 0 && x.section == (int)GridSections.SECTION_EST))
            {
                if (row.skrotDostawy.CompareTo(prevSkrotDostawy) != 0) //zmiana panstwa
                {
                    est = new TMSESTSupplies();
                    est.MSCONCountryCode = row.skrotDostawy;
                    prevSkrotDostawy = row.skrotDostawy;
                    declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.MSESTSupplies.Add(est);
                }

                var vatRetDetails = new TVATReturnDetails();

                // Identification precedence: a VAT number wins, a NIP is used only when no VAT
                // number exists, and with neither only the shipping country code is written.
                if (!string.IsNullOrEmpty(row.identyfikatorVAT))
                {
                    vatRetDetails.EUTraderID = new TEUTraderID();
                    vatRetDetails.EUTraderID.VATIdentificationNumber = new TVATIdentificationNumber();
                    vatRetDetails.EUTraderID.VATIdentificationNumber.issuedBy = row.skrotWysylki;
                    vatRetDetails.EUTraderID.VATIdentificationNumber.Value = row.identyfikatorVAT;
                }
                else if (!string.IsNullOrEmpty(row.identyfikatorNIP))
                {
                    vatRetDetails.EUTraderID = new TEUTraderID();
                    vatRetDetails.EUTraderID.TaxReferenceNumber = new TTaxReferenceNumber();
                    vatRetDetails.EUTraderID.TaxReferenceNumber.issuedBy = row.skrotWysylki;
                    vatRetDetails.EUTraderID.TaxReferenceNumber.Value = row.identyfikatorNIP;
                }
                else
                {
                    vatRetDetails.CountryCode = row.skrotWysylki;
                }

                // These mappings and zero defaults match the MSID section. The detail object is
                // nested in TVATReturnDetails, not added directly.
                vatRetDetails.OSSVATReturnDetail.SupplyType = row.rodzajDostawy.CompareTo("Towar") == 0 ? "GOODS" : "SERVICES";
                vatRetDetails.OSSVATReturnDetail.VATRate.type = row.rodzajStawki.CompareTo("podstawowa") == 0 ? "STANDARD" : "REDUCED";
                vatRetDetails.OSSVATReturnDetail.VATRate.Value = row.stawka ?? 0;
                vatRetDetails.OSSVATReturnDetail.TaxableAmount.Value = row.nettoEUR ?? 0;
                vatRetDetails.OSSVATReturnDetail.VATAmount.Value = row.vatEUR ?? 0;

                // Each line is wrapped in its own TMSESTSupply before being added to the current
                // country block.
                est.MSESTSupply.Add(new TMSESTSupply() { VATReturnDetails = vatRetDetails });
            }

            #endregion

            #region Correction
            TCorrections corr = null;
            prevSkrotDostawy = string.Empty;

            // Corrections are grouped by delivery country in the same way. Each row yields one
            // correction for the period named in korektaRok and korektaKwartal.
            foreach (var row in data.Where(x => x.tier == 0 && x.section == (int)GridSections.SECTION_CORRECTION))
            {
                if (row.skrotDostawy.CompareTo(prevSkrotDostawy) != 0) //zmiana panstwa
                {
                    corr = new TCorrections();
                    corr.MSCONCountryCode = row.skrotDostawy;
                    prevSkrotDostawy = row.skrotDostawy;
                    declaration.PozycjeSzczegolowe.VATReturnMSCON.Corrections.Add(corr);
                }

                var correction = new TCorrection();
                // Missing year, quarter or VAT correction values become 0 through
                // GetValueOrDefault.
                correction.Period.Year = row.korektaRok.GetValueOrDefault();
                correction.Period.Quarter = row.korektaKwartal.GetValueOrDefault();
                correction.TotalVATAmountCorrection.Value = row.vatEUR.GetValueOrDefault();
                corr.MSCONCorrections.Correction.Add(correction);
            }
            #endregion

            #region MSCON Balance

            // Balance rows are not filtered by tier and are not grouped, so each balance row adds
            // its own entry, even when a country repeats.
            foreach (var row in data.Where(x => x.section == (int)GridSections.SECTION_BALANCE))
            {
                var item = new TMSCONBalance();

                item.MSCONCountryCode = row.skrotDostawy;
                item.BalanceOfVATDue.Value = row.vatEUR.GetValueOrDefault();

                declaration.PozycjeSzczegolowe.MSCONBalance.Add(item);
            }
            #endregion

            #region Summary

            // Each total is read from the first row of its summary section, and a section with no
            // rows yields 0. The null-conditional operator covers that case, since FirstOrDefault
            // returns null.
            declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.GrandTotalMSIDServices.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_MSID_ALL_SERVICES)?.vatEUR ?? 0;
            declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.GrandTotalMSIDGoods.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_MSID_ALL_GOODS)?.vatEUR ?? 0;
            declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.GrandTotalMSESTServices.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_EST_ALL_SERVICES)?.vatEUR ?? 0;
            declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.GrandTotalMSESTGoods.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_EST_ALL_GOODS)?.vatEUR ?? 0;
            declaration.PozycjeSzczegolowe.VATReturnMSCON.Supplies.GrandTotal.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_MSID_EST_ALL)?.vatEUR ?? 0;
            declaration.PozycjeSzczegolowe.TotalAmountOfVATDue.Value = data.FirstOrDefault(x => x.section == (int)GridSections.SECTION_SUMMARY)?.vatEUR ?? 0;
            #endregion


        }
    }

    /// <summary>
    /// Holds the XML namespace shared by the element types below that set Namespace. Changing it
    /// moves every such element at once.
    /// </summary>
    internal class DeclarationNamespaces
    {
        public const string etd = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2021/03/12/eD/DefinicjeTypyOss/";
    }

    #region Nagłówek

    //NaglowekType
    public class TNaglowekKodFormularza
    {
        /// <summary>
        /// kodPodatku
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string kodPodatku;
        /// <summary>
        /// kodSystemowy
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string kodSystemowy;
        /// <summary>
        /// rodzajZobowiazania
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string rodzajZobowiazania;
        /// <summary>
        /// wersjaSchemy
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string wersjaSchemy;
        /// <summary>
        /// The form code is the element text, while the four fields above are written as attributes
        /// on the same element.
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public string Value;
    }

    /// <summary>
    /// NagłówekType
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Naglowek")]
    public class TNaglowek
    {
        /// <summary>
        /// KodFormularza is created up front so that its attributes and text can be set without a
        /// null check.
        /// </summary>
        public TNaglowek()
        {
            this.KodFormularza = new TNaglowekKodFormularza();
        }
        /// <summary>
        /// The Order values fix the child element sequence. XmlSerializer requires every serialized
        /// member of a type to declare Order once any member does.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public TNaglowekKodFormularza KodFormularza;
        /// <summary>
        /// WariantFormularza
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public string WariantFormularza;

        /// <summary>
        /// DataWypelnienia
        /// </summary>
        [System.Xml.Serialization.XmlElement(DataType = "date", Order = 3)]
        public DateTime DataWypelnienia;
        /// <summary>
        /// NazwaSystemu
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 4)]
        public string NazwaSystemu;
        /// <summary>
        /// CelZlozenia
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 5)]
        public string CelZlozenia;
        /// <summary>
        /// Rok
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 6)]
        public string Rok;
        /// <summary>
        /// Kwartał
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 7)]
        public string Kwartal;
        /// <summary>
        /// KodUrzedu
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 8)]
        public string KodUrzedu;
    }
    #endregion

    #region Podmiot
    public class TIdentyfikatorOsobyNiefizycznejMoss
    {
        /// <summary>
        /// NIP is emitted before the full name because of the declared Order values.
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 1)]
        public string NIP;
        /// <summary>
        /// PelnaNazwa
        /// </summary>
        [System.Xml.Serialization.XmlElement(Order = 2)]
        public string PelnaNazwa;
    }

    public class TIdentyfikatorOsobyFizycznejMoss
    {
        /// <summary>
        /// NIP
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string NIP;
        /// <summary>
        /// ImiePierwsze
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string ImiePierwsze;
        /// <summary>
        /// Nazwisko
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string Nazwisko;
    }

    //PodmiotTyp
    public class TPodmiot
    {
        /// <summary>
        /// Podatnik która jest osobą fizyczną
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TIdentyfikatorOsobyFizycznejMoss OsobaFizyczna;

        /// <summary>
        /// Podatnik która jest osobą niefizyczną
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TIdentyfikatorOsobyNiefizycznejMoss OsobaNiefizyczna;

        /// <summary>
        /// The role attribute defaults to "Podatnik" for every subject, and the plugin never
        /// changes it.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string rola = "Podatnik";
    }
    #endregion

    #region PozycjeSzczegolowe
    //Okres / PeriodType
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "Period")]
    public class TPeriod
    {
        /// <summary>
        /// The raw dates are kept out of the XML, and the string properties below serialize them
        /// instead.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime StartDate;
        [System.Xml.Serialization.XmlIgnore]
        public DateTime EndDate;

        /// <summary>
        /// StartDate
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "StartDate", IsNullable = false, Namespace = DeclarationNamespaces.etd)]
        public string StartDate_Value
        {
            // XmlSerializer serializes only properties that have a public getter and setter. The
            // empty setter satisfies that, and any value read back during deserialization is
            // discarded.
            get
            {
                // The date is written as year-month-day. MinValue becomes null, which makes
                // XmlSerializer omit the element.
                return this.StartDate != DateTime.MinValue ? this.StartDate.ToString("yyyy-MM-dd") : null;
            }
            set
            {
            }
        }

        /// <summary>
        /// EndDate
        /// </summary>
        [System.Xml.Serialization.XmlElement(ElementName = "EndDate", IsNullable = false, Namespace = DeclarationNamespaces.etd)]
        public string EndDate_Value
        {
            get
            {
                // EndDate follows the same rule as StartDate: MinValue means absent, and any other
                // date becomes year-month-day text.
                return this.EndDate != DateTime.MinValue ? this.EndDate.ToString("yyyy-MM-dd") : null;
            }
            set
            {
            }
        }
    }

    //VATRateType
    public class TVATRate
    {
        /// <summary>
        /// The rate is the element text, and type carries STANDARD or REDUCED as set by the plugin.
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public double Value;
        /// <summary>
        /// type
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string type;
    }

    /// <summary>
    /// A money amount written as element text, with a currency attribute.
    /// </summary>
    public class TAmount
    {
        [System.Xml.Serialization.XmlText]
        public double Value;
        /// <summary>
        /// currency
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string currency;

        /// <summary>
        /// Defaults to EUR and zero, so an amount that is never assigned still serializes as 0 EUR.
        /// </summary>
        public TAmount()
        {
            currency = "EUR";
            Value = 0;
        }
    }

    //OSSVATReturnDetailType
    [System.Xml.Serialization.XmlRootAttribute(ElementName = "OSSVATReturnDetail")]
    public class TOSSVATReturnDetail
    {
        /// <summary>
        /// The nested objects are created here so the plugin can assign their Value and type fields
        /// directly.
        /// </summary>
        public TOSSVATReturnDetail()
        {
            VATRate = new TVATRate();
            TaxableAmount = new TAmount();
            VATAmount = new TAmount();
        }

        /// <summary>
        /// SupplyType
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public string SupplyType;

        /// <summary>
        /// VATRate
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TVATRate VATRate;

        /// <summary>
        /// TaxableAmount
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TAmount TaxableAmount;
        /// <summary>
        /// VATAmount
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TAmount VATAmount;
    }

    //MSIDTyp
    public class TMSIDSupplies
    {
        /// <summary>
        /// The list is created in the constructor so the plugin can add lines to a new block
        /// straight away.
        /// </summary>
        public TMSIDSupplies()
        {
            this.MSIDSupply = new List<TOSSVATReturnDetail>();
        }
        /// <summary>
        /// MSCONCountryCode
        /// </summary>
        [System.Xml.Serialization.XmlElement]
        public string MSCONCountryCode;
        /// <summary>
        /// MSIDSupply
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem("OSSVATReturnDetail", Namespace = DeclarationNamespaces.etd)]

        public List<TOSSVATReturnDetail> MSIDSupply;
    }

    //EUTraderIDType
    public class TVATIdentificationNumber
    {
        /// <summary>
        /// issuedBy
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string issuedBy;
        /// <summary>
        /// value
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public string Value;
    }

    /// <summary>
    /// Same shape as the VAT number type. The plugin fills issuedBy with the shipping country code
    /// and the text with the NIP.
    /// </summary>
    public class TTaxReferenceNumber
    {
        /// <summary>
        /// issuedBy
        /// </summary>
        [System.Xml.Serialization.XmlAttribute]
        public string issuedBy;
        /// <summary>
        /// value
        /// </summary>
        [System.Xml.Serialization.XmlText]
        public string Value;
    }

    /// <summary>
    /// The plugin sets at most one of these two members. The unset one stays null, and
    /// XmlSerializer leaves it out of the output.
    /// </summary>
    public class TEUTraderID
    {
        /// <summary>
        /// VATIdentificationNumber
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TVATIdentificationNumber VATIdentificationNumber;

        /// <summary>
        /// TaxReferenceNumber
        /// </summary>
        [System.Xml.Serialization.XmlElement(Namespace = DeclarationNamespaces.etd)]
        public TTaxReferenceNumber TaxReferenceNumber;
    }

    #endregion

}
