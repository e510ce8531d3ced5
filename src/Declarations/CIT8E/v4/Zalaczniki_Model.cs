using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4
{
	[XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
	public class TNaglowek_CIT_EZ
	{
		public TNaglowek_CIT_EZKodFormularza KodFormularza { get; set; }
		public byte WariantFormularza { get; set; }
	}

	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
	public class TNaglowek_CIT_EZKodFormularza
	{
		[XmlAttribute]
		public string kodSystemowy { get; set; } = "CIT/EZ (4)";
		[XmlAttribute]
		public string wersjaSchemy { get; set; } = "1-0E";
		[XmlText]
		public TKodFormularza_CIT_EZ Value { get; set; }
	}

	[XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
	public enum TKodFormularza_CIT_EZ
	{
		[XmlEnum("CIT/EZ")]
		CITEZ
	}

	/// <summary>
	/// The positions of the CIT/EZ attachment that its plugin fills; P_n is stored as field 1000 + 10 × n.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
	public class Zalacznik_CIT_EZPozycjeSzczegolowe
	{
		public sbyte P_7 { get; set; }
		public sbyte P_8 { get; set; }
		public decimal P_9 { get; set; }
	}

	/// <summary>
	/// The ORD-ZU attachment of version 4: the version 3 form under the same schema namespace.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/")]
	[XmlRoot("Zalacznik_ORD-ZU", Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/", IsNullable = false)]
	public class Zalacznik_ORDZU : v3.Zalacznik_ORDZU
	{
	}
}
