using System.Xml.Serialization;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3 {
    using Sage.PL.FK.Api.Interfaces.Services;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.3928.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/", IsNullable=false)]
    public partial class Zalacznik_CIT_EZ : IDeclarationModel{
        
        private TNaglowek_CIT_EZ naglowekField;
        
        private Zalacznik_CIT_EZPozycjeSzczegolowe pozycjeSzczegoloweField;

        /// <remarks/>
        public TNaglowek_CIT_EZ Naglowek {
            get {
                return this.naglowekField;
            }
            set {
                this.naglowekField = value;
            }
        }
        
        /// <remarks/>
        public Zalacznik_CIT_EZPozycjeSzczegolowe PozycjeSzczegolowe {
            get {
                return this.pozycjeSzczegoloweField;
            }
            set {
                this.pozycjeSzczegoloweField = value;
            }
        }

        public XmlSerializerNamespaces GetDeclarationModelNamespaces() {
            var ns = new XmlSerializerNamespaces();
            ns.Add("czez", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/");
            ns.Add("etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/");
            ns.Add("targetNamespace", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2023/02/09/eD/CITEZ/");

            return ns;
        }
    }
}
