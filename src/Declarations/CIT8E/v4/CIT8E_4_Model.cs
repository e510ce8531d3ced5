/*
 * XmlSerializer model types for version 4 of the CIT-8E return, in a form namespace of their own
 * and with kodSystemowy "CIT-8E (4)". They follow the version 3 types: the same header, taxpayer
 * and address shapes, Specified and ShouldSerialize members for optional positions, and
 * string-plus-selector choice pairs. Two things differ: the address country accepts PL only, and
 * the positions after P_46/P_47 carry new numbers.
 */
using System;
using System.Xml.Serialization;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4
{
	[XmlType(Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class TNaglowek
	{
		public TNaglowekKodFormularza KodFormularza { get; set; }
		public byte WariantFormularza { get; set; }
		public TNaglowekCelZlozenia CelZlozenia { get; set; }
		public TNaglowekOkresOd OkresOd { get; set; }
		public TNaglowekOkresDo OkresDo { get; set; }
		public TKodUS KodUrzedu { get; set; }
	}

	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class TNaglowekKodFormularza
	{
		[XmlAttribute]
		public string kodSystemowy { get; set; } = "CIT-8E (4)";
		[XmlAttribute]
		public string kodPodatku { get; set; } = "CIT";
		[XmlAttribute]
		public string rodzajZobowiazania { get; set; } = "Z";
		[XmlAttribute]
		public string wersjaSchemy { get; set; } = "1-0E";
		[XmlText]
		public TKodFormularza Value { get; set; }
	}

	[XmlType(Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public enum TKodFormularza
	{
		[XmlEnum("CIT-8E")]
		CIT8E
	}

	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class TNaglowekCelZlozenia
	{
		[XmlAttribute]
		public string poz { get; set; } = "P_7";
		[XmlText]
		public sbyte Value { get; set; }
	}

	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class TNaglowekOkresOd
	{
		[XmlAttribute]
		public string poz { get; set; } = "P_4";
		/// <summary>
		/// Only yyyy-MM-dd is written, so the time part of Value is dropped.
		/// </summary>
		[XmlText(DataType = "date")]
		public DateTime Value { get; set; }
	}

	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class TNaglowekOkresDo
	{
		[XmlAttribute]
		public string poz { get; set; } = "P_5";
		[XmlText(DataType = "date")]
		public DateTime Value { get; set; }
	}

	/// <summary>
	/// rola is written as "Podatnik" unless changed. Both child elements sit in the shared
	/// definitions namespace.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class DeklaracjaPodmiot1
	{
		[XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
		public TIdentyfikatorOsobyNiefizycznej1 OsobaNiefizyczna { get; set; }
		[XmlElement(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
		public TOsobaNiefizyczna2AdresSiedziby AdresSiedziby { get; set; }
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
		/// Only TAdresPolski is accepted, written as &lt;AdresPol&gt;. Any other runtime type makes
		/// serialization throw.
		/// </summary>
		[XmlElement("AdresPol", typeof(TAdresPolski))]
		public object Item { get; set; }
	}

	[XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
	public class TAdresPolski
	{
		/// <summary>
		/// PL is the enum's only member and its zero value, so KodKraju is PL even when never set.
		/// </summary>
		public TAdresPolskiKodKraju KodKraju { get; set; }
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
	/// Reading any country code other than PL makes XmlSerializer throw, whereas the version 3
	/// TKodKraju lists many codes.
	/// </summary>
	[XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
	public enum TAdresPolskiKodKraju
	{
		PL
	}

	/// <summary>
	/// The positions the plugin and its validation name; a position P_n is stored as field 1000 + 10 × n.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/wzor/2024/02/23/13325/")]
	public class DeklaracjaPozycjeSzczegolowe
	{
		/// <summary>
		/// P_8 is written only when P_8Specified is true. Reading sets P_8Specified when the
		/// element is present.
		/// </summary>
		public sbyte P_8 { get; set; }
		[XmlIgnore]
		public bool P_8Specified { get; set; }
		public string P_9 { get; set; }
		/// <summary>
		/// P_19 and P_20 are always written. P_21 to P_26 are omitted while they equal
		/// default(DateTime), through their ShouldSerialize methods.
		/// </summary>
		[XmlElement(DataType = "date")]
		public System.DateTime P_19 { get; set; }
		[XmlElement(DataType = "date")]
		public System.DateTime P_20 { get; set; }
		[XmlElement(DataType = "date")]
		public System.DateTime P_21 { get; set; }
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
		/// Item is written under the name that ItemElementName selects, P_46 by default. A null
		/// Item writes neither element.
		/// </summary>
		[XmlElement("P_46", typeof(string))]
		[XmlElement("P_47", typeof(string))]
		[XmlChoiceIdentifier("ItemElementName")]
		public string Item { get; set; }
		[XmlIgnore]
		public ItemChoiceType ItemElementName { get; set; }
		/// <summary>
		/// Eight groups of one int and three decimals, with the ints at 163, 169, 175, …, 205, six
		/// apart, so numbers such as 167 and 168 have no property. All 32 are value types and are
		/// always written, as 0 when unset.
		/// </summary>
		public int P_163 { get; set; }
		public decimal P_164 { get; set; }
		public decimal P_165 { get; set; }
		public decimal P_166 { get; set; }
		public int P_169 { get; set; }
		public decimal P_170 { get; set; }
		public decimal P_171 { get; set; }
		public decimal P_172 { get; set; }
		public int P_175 { get; set; }
		public decimal P_176 { get; set; }
		public decimal P_177 { get; set; }
		public decimal P_178 { get; set; }
		public int P_181 { get; set; }
		public decimal P_182 { get; set; }
		public decimal P_183 { get; set; }
		public decimal P_184 { get; set; }
		public int P_187 { get; set; }
		public decimal P_188 { get; set; }
		public decimal P_189 { get; set; }
		public decimal P_190 { get; set; }
		public int P_193 { get; set; }
		public decimal P_194 { get; set; }
		public decimal P_195 { get; set; }
		public decimal P_196 { get; set; }
		public int P_199 { get; set; }
		public decimal P_200 { get; set; }
		public decimal P_201 { get; set; }
		public decimal P_202 { get; set; }
		public int P_205 { get; set; }
		public decimal P_206 { get; set; }
		public decimal P_207 { get; set; }
		public decimal P_208 { get; set; }
		/// <summary>
		/// The choice pairs P_214/P_215, P_230/P_231 and P_236/P_237 follow the P_46/P_47 pair,
		/// each selected by its own XmlIgnore enum.
		/// </summary>
		[XmlElement("P_214", typeof(string))]
		[XmlElement("P_215", typeof(string))]
		[XmlChoiceIdentifier("Item1ElementName")]
		public string Item1 { get; set; }
		[XmlIgnore]
		public Item1ChoiceType Item1ElementName { get; set; }
		[XmlElement("P_230", typeof(string))]
		[XmlElement("P_231", typeof(string))]
		[XmlChoiceIdentifier("Item2ElementName")]
		public string Item2 { get; set; }
		[XmlIgnore]
		public Item2ChoiceType Item2ElementName { get; set; }
		[XmlElement("P_236", typeof(string))]
		[XmlElement("P_237", typeof(string))]
		[XmlChoiceIdentifier("Item3ElementName")]
		public string Item3 { get; set; }
		[XmlIgnore]
		public Item3ChoiceType Item3ElementName { get; set; }
		public string P_238 { get; set; }
		public string P_239 { get; set; }
		/// <summary>
		/// P_240 has no ShouldSerialize method, so it is written even when unset.
		/// </summary>
		[XmlElement(DataType = "date")]
		public System.DateTime P_240 { get; set; }
	}

	/// <summary>
	/// Member names must equal the element names in the matching XmlElement attributes, because
	/// that is how the serializer maps each selector value to an element.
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
		P_214,
		P_215
	}

	[XmlType(IncludeInSchema = false)]
	public enum Item2ChoiceType
	{
		P_230,
		P_231
	}

	[XmlType(IncludeInSchema = false)]
	public enum Item3ChoiceType
	{
		P_236,
		P_237
	}
}
