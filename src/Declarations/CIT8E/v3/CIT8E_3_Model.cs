/*
 * XmlSerializer model of the version 3 CIT-8E return. The root Deklaracja holds a header, the
 * taxpayer, the detailed positions and the attachments, and the attributes on each type fix
 * element names, namespaces and which values are left out. Header and position types sit in the
 * form's namespace, while the taxpayer's identity and address sit in a shared definitions
 * namespace, which GetDeclarationModelNamespaces maps to the prefix etd. Optional positions use
 * Specified or ShouldSerialize members. Paired alternatives use one string plus an XmlIgnore enum
 * that names the element to write.
 */
using System;
using System.Xml.Serialization;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
    /// <summary>
    /// The CIT-8E version 3 declaration: header, taxpayer, the positions the plugin fills and the attachments.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    [XmlRoot("Deklaracja", Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/", IsNullable = false)]
    public partial class CIT8E_3_Declaration : IDeclarationModel
    {
        /// <summary>
        /// Reference-typed parts such as this header are left out of the XML when null. Pouczenia
        /// is a decimal, so it is always written, as 0 when unset.
        /// </summary>
        public TNaglowek Naglowek { get; set; }
        public DeklaracjaPodmiot1 Podmiot1 { get; set; }
        public DeklaracjaPozycjeSzczegolowe PozycjeSzczegolowe { get; set; }
        public decimal Pouczenia { get; set; }
        public DeklaracjaZalaczniki Zalaczniki { get; set; }

        /// <summary>
        /// Returns a new set on each call that maps the prefix "etd" to the shared definitions
        /// namespace. When passed to XmlSerializer.Serialize, it makes the Podmiot1 elements
        /// declared in that namespace appear with that prefix.
        /// </summary>
        public XmlSerializerNamespaces GetDeclarationModelNamespaces()
        {
            var ns = new XmlSerializerNamespaces();
            ns.Add("etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/");
            return ns;
        }
    }

    [XmlType(Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class TNaglowek
    {
        public TNaglowekKodFormularza KodFormularza { get; set; }
        /// <summary>
        /// A byte value type, so it is always written, as 0 unless the filling code sets the
        /// variant.
        /// </summary>
        public byte WariantFormularza { get; set; }
        public TNaglowekCelZlozenia CelZlozenia { get; set; }
        public TNaglowekOkresOd OkresOd { get; set; }
        public TNaglowekOkresDo OkresDo { get; set; }
        public TKodUS KodUrzedu { get; set; }
    }

    /// <summary>
    /// With the initializer defaults and Value CIT8E, this serializes as &lt;KodFormularza
    /// kodSystemowy="CIT-8E (3)" kodPodatku="CIT" rodzajZobowiazania="Z"
    /// wersjaSchemy="1-0E"&gt;CIT-8E&lt;/KodFormularza&gt;. Setting an attribute property to null
    /// drops that attribute.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class TNaglowekKodFormularza
    {
        [XmlAttribute]
        public string kodSystemowy { get; set; } = "CIT-8E (3)";
        [XmlAttribute]
        public string kodPodatku { get; set; } = "CIT";
        [XmlAttribute]
        public string rodzajZobowiazania { get; set; } = "Z";
        [XmlAttribute]
        public string wersjaSchemy { get; set; } = "1-0E";
        [XmlText]
        public TKodFormularza Value { get; set; }
    }

    [XmlType(Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public enum TKodFormularza
    {
        /// <summary>
        /// XmlEnum makes the serializer write and read the text "CIT-8E". Without it the member
        /// name CIT8E would be used, and input text has to match exactly.
        /// </summary>
        [XmlEnum("CIT-8E")]
        CIT8E
    }

    /// <summary>
    /// With Value 1, for example, this element serializes as &lt;CelZlozenia
    /// poz="P_7"&gt;1&lt;/CelZlozenia&gt;.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class TNaglowekCelZlozenia
    {
        [XmlAttribute]
        public string poz { get; set; } = "P_7";
        [XmlText]
        public sbyte Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class TNaglowekOkresOd
    {
        [XmlAttribute]
        public string poz { get; set; } = "P_4";
        /// <summary>
        /// DataType "date" writes only the calendar part as yyyy-MM-dd, so any time of day in Value
        /// is dropped.
        /// </summary>
        [XmlText(DataType = "date")]
        public DateTime Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class TNaglowekOkresDo
    {
        [XmlAttribute]
        public string poz { get; set; } = "P_5";
        [XmlText(DataType = "date")]
        public DateTime Value { get; set; }
    }

    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class DeklaracjaPodmiot1
    {
        /// <summary>
        /// The Namespace here puts the element itself in the definitions namespace. Its children
        /// follow the XmlType namespace of TIdentyfikatorOsobyNiefizycznej1.
        /// </summary>
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
        public TIdentyfikatorOsobyNiefizycznej1 OsobaNiefizyczna { get; set; }
        [XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
        public TOsobaNiefizyczna2AdresSiedziby AdresSiedziby { get; set; }
        /// <summary>
        /// Written as rola="Podatnik" unless the property is changed.
        /// </summary>
        [XmlAttribute]
        public string rola { get; set; } = "Podatnik";
    }

    /// <summary>
    /// Filled by name through the definitions file (NIP and PelnaNazwa have no position in their names).
    /// </summary>
    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
    public class TIdentyfikatorOsobyNiefizycznej1
    {
        public string NIP { get; set; }
        public string PelnaNazwa { get; set; }
    }

    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
    public class TOsobaNiefizyczna2AdresSiedziby
    {
        /// <summary>
        /// The object property accepts only TAdresPolski, written as &lt;AdresPol&gt;. Any other
        /// runtime type makes serialization throw InvalidOperationException, and a null Item leaves
        /// AdresSiedziby without children.
        /// </summary>
        [XmlElement("AdresPol", typeof(TAdresPolski))]
        public object Item { get; set; }
    }

    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
    public class TAdresPolski
    {
        /// <summary>
        /// KodKraju is an enum value type, so an unset value writes AD, the zero member, not PL.
        /// </summary>
        public TKodKraju KodKraju { get; set; }
        public string Wojewodztwo { get; set; }
        public string Powiat { get; set; }
        public string Gmina { get; set; }
        public string Ulica { get; set; }
        public string NrDomu { get; set; }
        public string NrLokalu { get; set; }
        public string Miejscowosc { get; set; }
        public string KodPocztowy { get; set; }
    }

    /// <summary>
    /// There are no XmlEnum attributes, so member names are the XML text, and reading a code not
    /// listed here throws.
    /// </summary>
    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
    public enum TKodKraju
    {
        AD,
        AE,
        AF,
        AG,
        AI,
        AL,
        AM,
        AO,
        AQ,
        AR,
        AS,
        AT,
        AU,
        AW,
        AX,
        AZ,
        BA,
        BB,
        BD,
        BE,
        BF,
        BG,
        BH,
        BI,
        BJ,
        BL,
        BM,
        BN,
        BO,
        BQ,
        BR,
        BS,
        BT,
        BV,
        BW,
        BY,
        BZ,
        CA,
        CC,
        CD,
        CF,
        CG,
        CH,
        CI,
        CK,
        CL,
        CM,
        CN,
        CO,
        CR,
        CU,
        CV,
        CW,
        CX,
        CY,
        CZ,
        DE,
        DJ,
        DK,
        DM,
        DO,
        DZ,
        EC,
        EE,
        EG,
        EH,
        ER,
        ES,
        ET,
        FI,
        FJ,
        FK,
        FM,
        FO,
        FR,
        GA,
        GB,
        GD,
        GE,
        GF,
        GG,
        GH,
        GI,
        GL,
        GM,
        GN,
        GP,
        GQ,
        GR,
        GS,
        GT,
        GU,
        GW,
        GY,
        HK,
        HM,
        HN,
        HR,
        HT,
        HU,
        ID,
        IE,
        IL,
        IM,
        IN,
        IO,
        IQ,
        IR,
        IS,
        IT,
        JE,
        JM,
        JO,
        JP,
        KE,
        KG,
        KH,
        KI,
        KM,
        KN,
        KP,
        KR,
        KW,
        KY,
        KZ,
        LA,
        LB,
        LC,
        LI,
        LK,
        LR,
        LS,
        LT,
        LU,
        LV,
        LY,
        MA,
        MC,
        MD,
        ME,
        MF,
        MG,
        MH,
        MK,
        ML,
        MM,
        MN,
        MO,
        MP,
        MQ,
        MR,
        MS,
        MT,
        MU,
        MV,
        MW,
        MX,
        MY,
        MZ,
        NA,
        NC,
        NE,
        NF,
        NG,
        NI,
        NL,
        NO,
        NP,
        NR,
        NU,
        NZ,
        OM,
        PA,
        PE,
        PF,
        PG,
        PH,
        PK,
        PL,
        PM,
        PN,
        PR,
        PS,
        PT,
        PW,
        PY,
        QA,
        RE,
        RO,
        RS,
        RU,
        RW,
        SA,
        SB,
        SC,
        SD,
        SE,
        SG,
        SH,
        SI,
        SJ,
        SK,
        SL,
        SM,
        SN,
        SO,
        SR,
        SS,
        ST,
        SV,
        SX,
        SY,
        SZ,
        TC,
        TD,
        TF,
        TG,
        TH,
        TJ,
        TK,
        TL,
        TM,
        TN,
        TO,
        TR,
        TT,
        TV,
        TW,
        TZ,
        UA,
        UG,
        UM,
        US,
        UY,
        UZ,
        VA,
        VC,
        VE,
        VG,
        VI,
        VN,
        VU,
        WF,
        WS,
        YE,
        YT,
        ZA,
        ZM,
        ZW
    }

    /// <summary>
    /// The positions the plugin and its validation name; a position P_n is stored as field 1000 + 10 × n.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13324/")]
    public class DeklaracjaPozycjeSzczegolowe
    {
        /// <summary>
        /// P_8 is written only when P_8Specified is true, and reading sets P_8Specified when the
        /// element is present. Without this pair, the sbyte would always be written.
        /// </summary>
        public sbyte P_8 { get; set; }
        [XmlIgnore]
        public bool P_8Specified { get; set; }
        public string P_9 { get; set; }
        /// <summary>
        /// P_19 and P_20 have no ShouldSerialize method, so they are always written, even when
        /// unset as the date of DateTime.MinValue.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime P_19 { get; set; }
        [XmlElement(DataType = "date")]
        public System.DateTime P_20 { get; set; }
        [XmlElement(DataType = "date")]
        public System.DateTime P_21 { get; set; }
        /// <summary>
        /// The serializer calls ShouldSerializeP_21 and omits P_21 when it returns false, so a date
        /// left at default(DateTime) never appears. P_22 to P_26 follow the same rule.
        /// </summary>
        public bool ShouldSerializeP_21() => P_21 != default;
        [XmlElement(DataType = "date")]
        public System.DateTime P_22 { get; set; }
        public bool ShouldSerializeP_22() => P_22 != default;
        [XmlElement(DataType = "date")]
        public System.DateTime P_23 { get; set; }
        public bool ShouldSerializeP_23() => P_23 != default;
        [XmlElement(DataType = "date")]
        public System.DateTime P_24 { get; set; }
        public bool ShouldSerializeP_24() => P_24 != default;
        [XmlElement(DataType = "date")]
        public System.DateTime P_25 { get; set; }
        public bool ShouldSerializeP_25() => P_25 != default;
        [XmlElement(DataType = "date")]
        public System.DateTime P_26 { get; set; }
        public bool ShouldSerializeP_26() => P_26 != default;
        public sbyte P_34 { get; set; }
        /// <summary>
        /// A choice pair: one string, written under the element name that ItemElementName selects.
        /// For example, Item "1" with ItemElementName P_47 writes &lt;P_47&gt;1&lt;/P_47&gt;. Left
        /// at its default, the selector is P_46, and a null Item writes neither element.
        /// </summary>
        [XmlElement("P_46", typeof(string))]
        [XmlElement("P_47", typeof(string))]
        [XmlChoiceIdentifier("ItemElementName")]
        public string Item { get; set; }
        /// <summary>
        /// Kept out of the XML. On reading, the serializer sets it from whichever of P_46 or P_47
        /// it finds.
        /// </summary>
        [XmlIgnore]
        public ItemChoiceType ItemElementName { get; set; }
        /// <summary>
        /// A second choice pair, P_117 or P_118, following the same rules as Item.
        /// </summary>
        [XmlElement("P_117", typeof(string))]
        [XmlElement("P_118", typeof(string))]
        [XmlChoiceIdentifier("Item1ElementName")]
        public string Item1 { get; set; }
        [XmlIgnore]
        public Item1ChoiceType Item1ElementName { get; set; }
        /// <summary>
        /// P_119 to P_150 form eight groups of one int followed by three decimals, with the groups
        /// starting at 119, 123, …, 147. All are value types, so every one of the 32 elements is
        /// written, as 0 when unset.
        /// </summary>
        public int P_119 { get; set; }
        public decimal P_120 { get; set; }
        public decimal P_121 { get; set; }
        public decimal P_122 { get; set; }
        public int P_123 { get; set; }
        public decimal P_124 { get; set; }
        public decimal P_125 { get; set; }
        public decimal P_126 { get; set; }
        public int P_127 { get; set; }
        public decimal P_128 { get; set; }
        public decimal P_129 { get; set; }
        public decimal P_130 { get; set; }
        public int P_131 { get; set; }
        public decimal P_132 { get; set; }
        public decimal P_133 { get; set; }
        public decimal P_134 { get; set; }
        public int P_135 { get; set; }
        public decimal P_136 { get; set; }
        public decimal P_137 { get; set; }
        public decimal P_138 { get; set; }
        public int P_139 { get; set; }
        public decimal P_140 { get; set; }
        public decimal P_141 { get; set; }
        public decimal P_142 { get; set; }
        public int P_143 { get; set; }
        public decimal P_144 { get; set; }
        public decimal P_145 { get; set; }
        public decimal P_146 { get; set; }
        public int P_147 { get; set; }
        public decimal P_148 { get; set; }
        public decimal P_149 { get; set; }
        public decimal P_150 { get; set; }
        /// <summary>
        /// The choice pairs P_151/P_152, P_156/P_157, P_172/P_173 and P_178/P_179 work like Item,
        /// each with its own selector.
        /// </summary>
        [XmlElement("P_151", typeof(string))]
        [XmlElement("P_152", typeof(string))]
        [XmlChoiceIdentifier("Item2ElementName")]
        public string Item2 { get; set; }
        [XmlIgnore]
        public Item2ChoiceType Item2ElementName { get; set; }
        [XmlElement("P_156", typeof(string))]
        [XmlElement("P_157", typeof(string))]
        [XmlChoiceIdentifier("Item3ElementName")]
        public string Item3 { get; set; }
        [XmlIgnore]
        public Item3ChoiceType Item3ElementName { get; set; }
        [XmlElement("P_172", typeof(string))]
        [XmlElement("P_173", typeof(string))]
        [XmlChoiceIdentifier("Item4ElementName")]
        public string Item4 { get; set; }
        [XmlIgnore]
        public Item4ChoiceType Item4ElementName { get; set; }
        [XmlElement("P_178", typeof(string))]
        [XmlElement("P_179", typeof(string))]
        [XmlChoiceIdentifier("Item5ElementName")]
        public string Item5 { get; set; }
        [XmlIgnore]
        public Item5ChoiceType Item5ElementName { get; set; }
        /// <summary>
        /// These string positions are left out of the XML when null.
        /// </summary>
        public string P_180 { get; set; }
        public string P_181 { get; set; }
        /// <summary>
        /// P_182 has no ShouldSerialize method, so it is always written.
        /// </summary>
        [XmlElement(DataType = "date")]
        public System.DateTime P_182 { get; set; }
    }

    /// <summary>
    /// The choice enums are not schema types. Their member names must equal the element names in
    /// the matching XmlElement attributes, so renaming a member breaks reading and writing of that
    /// pair.
    /// </summary>
    [XmlType(IncludeInSchema = false)]
    public enum ItemChoiceType
    {
        P_46,
        P_47
    }

    [XmlType(IncludeInSchema = false)]
    public enum Item1ChoiceType
    {
        P_117,
        P_118
    }

    [XmlType(IncludeInSchema = false)]
    public enum Item2ChoiceType
    {
        P_151,
        P_152
    }

    [XmlType(IncludeInSchema = false)]
    public enum Item3ChoiceType
    {
        P_156,
        P_157
    }

    [XmlType(IncludeInSchema = false)]
    public enum Item4ChoiceType
    {
        P_172,
        P_173
    }

    [XmlType(IncludeInSchema = false)]
    public enum Item5ChoiceType
    {
        P_178,
        P_179
    }
}
