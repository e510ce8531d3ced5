/*
 * XML header types for the CIT/EZ and ORD-ZU attachments, each in its own schema namespace. The
 * form code is element text taken from an enum, and kodSystemowy and wersjaSchemy are attributes
 * whose values come from their initializers.
 */
using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/")]
    public class TNaglowek_CIT_EZ
    {
        public TNaglowek_CIT_EZKodFormularza KodFormularza { get; set; }
        public byte WariantFormularza { get; set; }
    }

    /// <summary>
    /// With the defaults and Value CITEZ, this serializes as &lt;KodFormularza kodSystemowy="CIT/EZ
    /// (3)" wersjaSchemy="1-0E"&gt;CIT/EZ&lt;/KodFormularza&gt;.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/")]
    public class TNaglowek_CIT_EZKodFormularza
    {
        [XmlAttribute]
        public string kodSystemowy { get; set; } = "CIT/EZ (3)";
        [XmlAttribute]
        public string wersjaSchemy { get; set; } = "1-0E";
        [XmlText]
        public TKodFormularza_CIT_EZ Value { get; set; }
    }

    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/")]
    public enum TKodFormularza_CIT_EZ
    {
        [XmlEnum("CIT/EZ")]
        CITEZ
    }

    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/")]
    public class TNaglowek_ORDZU
    {
        public TNaglowek_ORDZUKodFormularza KodFormularza { get; set; }
        public byte WariantFormularza { get; set; }
    }

    /// <summary>
    /// The ORD-ZU code uses schema version "8-0E" rather than the CIT/EZ "1-0E". The version 4
    /// ORD-ZU plugin also builds its header from these types.
    /// </summary>
    [XmlType(AnonymousType = true, Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/")]
    public class TNaglowek_ORDZUKodFormularza
    {
        [XmlAttribute]
        public string kodSystemowy { get; set; } = "ORD-ZU (3)";
        [XmlAttribute]
        public string wersjaSchemy { get; set; } = "8-0E";
        [XmlText]
        public TKodFormularza_ZU Value { get; set; }
    }

    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/")]
    public enum TKodFormularza_ZU
    {
        [XmlEnum("ORD-ZU")]
        ORDZU
    }
}
