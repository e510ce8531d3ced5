using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E
{
    /// <summary>
    /// Tax office codes of the CIT-8E schemas (both versions); the member name is "Item" + code.
    /// </summary>
    [XmlType(Namespace = "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/")]
    public enum TKodUS
    {
        [XmlEnum("0271")] Item0271,
        [XmlEnum("0471")] Item0471,
        [XmlEnum("0671")] Item0671,
        [XmlEnum("0871")] Item0871,
        [XmlEnum("1071")] Item1071,
        [XmlEnum("1271")] Item1271,
        [XmlEnum("1431")] Item1431,
        [XmlEnum("1432")] Item1432,
        [XmlEnum("1433")] Item1433,
        [XmlEnum("1434")] Item1434,
        [XmlEnum("1435")] Item1435,
        [XmlEnum("1436")] Item1436,
        [XmlEnum("1437")] Item1437,
        [XmlEnum("1438")] Item1438,
        [XmlEnum("1439")] Item1439,
        [XmlEnum("1440")] Item1440,
        [XmlEnum("1441")] Item1441,
        [XmlEnum("1442")] Item1442,
        [XmlEnum("1443")] Item1443,
        [XmlEnum("1444")] Item1444,
        [XmlEnum("1445")] Item1445,
        [XmlEnum("1446")] Item1446,
        [XmlEnum("1447")] Item1447,
        [XmlEnum("1448")] Item1448,
        [XmlEnum("1449")] Item1449,
        [XmlEnum("1471")] Item1471,
        [XmlEnum("1472")] Item1472,
        [XmlEnum("1473")] Item1473,
        [XmlEnum("1671")] Item1671,
        [XmlEnum("1871")] Item1871,
        [XmlEnum("2071")] Item2071,
        [XmlEnum("2271")] Item2271,
        [XmlEnum("2471")] Item2471,
        [XmlEnum("2671")] Item2671,
        [XmlEnum("2871")] Item2871,
        [XmlEnum("3071")] Item3071,
        [XmlEnum("3271")] Item3271,
    }
}
