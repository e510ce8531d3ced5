namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4 {
  using System.Xml.Serialization;

  [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
  [System.SerializableAttribute()]
  [System.Diagnostics.DebuggerStepThroughAttribute()]
  [System.ComponentModel.DesignerCategoryAttribute("code")]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/wzor/2024/02/23/13325/")]
  public class DeklaracjaZalaczniki {
    
    private Zalacznik_CIT_EZ zalacznik_CIT_EZField;
    
    private Zalacznik_ORDZU zalacznik_ORDZUField;
    
    [System.Xml.Serialization.XmlElementAttribute(Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2024/01/16/eD/CITEZ/")]
    public Zalacznik_CIT_EZ Zalacznik_CIT_EZ {
      get {
        return this.zalacznik_CIT_EZField;
      }
      set {
        this.zalacznik_CIT_EZField = value;
      }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("Zalacznik_ORD-ZU", Namespace="http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/ORDZU/")]
    public Zalacznik_ORDZU Zalacznik_ORDZU {
      get {
        return this.zalacznik_ORDZUField;
      }
      set {
        this.zalacznik_ORDZUField = value;
      }
    }
  }
}
