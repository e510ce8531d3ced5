namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4 {
  using System.Xml.Serialization;
  using Sage.PL.FK.Api.Interfaces.Services;
  
  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
  [System.Xml.Serialization.XmlRootAttribute(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/", IsNullable=false)]
  public class Zalacznik_CIT_EZ : IDeclarationModel {
    
    private TNaglowek_CIT_EZ naglowekField;
    
    private Zalacznik_CIT_EZPozycjeSzczegolowe pozycjeSzczegoloweField;
    
    public TNaglowek_CIT_EZ Naglowek {
      get {
        return this.naglowekField;
      }
      set {
        this.naglowekField = value;
      }
    }
    
    
    public Zalacznik_CIT_EZPozycjeSzczegolowe PozycjeSzczegolowe {
      get {
        return this.pozycjeSzczegoloweField;
      }
      set {
        this.pozycjeSzczegoloweField = value;
      }
    }
    public XmlSerializerNamespaces GetDeclarationModelNamespaces() {
      var namespaces = new System.Xml.Serialization.XmlSerializerNamespaces();
      namespaces.Add("czez", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/");
      namespaces.Add("etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/");
      namespaces.Add("targetNamespace", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/");
      return namespaces;
    }
  }
}
