using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/wzor/2024/02/23/13325/")]
	[System.Xml.Serialization.XmlRootAttribute(ElementName="Deklaracja", Namespace="http://crd.gov.pl/wzor/2024/02/23/13325/")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class CIT8E_4_Declaration : DeclarationCIT8Ev4_Base, IDeclarationModel
	{
		private string torefField;

		[System.Xml.Serialization.XmlAttributeAttribute(Namespace="http://www.w3.org/2001/XMLSchema-instance", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
		public string schemaLocation
		{
			get
			{
				return torefField;
			}
			set
			{
				torefField = value;
			}
		}

		public CIT8E_4_Declaration()
		{
			schemaLocation = "http://crd.gov.pl/wzor/2024/02/23/13325/ http://crd.gov.pl/wzor/2024/02/23/13325/schemat.xsd";
		}

		public System.Xml.Serialization.XmlSerializerNamespaces GetDeclarationModelNamespaces()
		{
			var ns = new System.Xml.Serialization.XmlSerializerNamespaces();
			ns.Add("etd", "http://crd.gov.pl/xml/schematy/dziedzinowe/mf/2022/09/13/eD/DefinicjeTypy/");

			return ns;
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.8.9037.0")]
	[System.SerializableAttribute()]
	[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://crd.gov.pl/wzor/2024/02/23/13325/")]
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://crd.gov.pl/wzor/2024/02/23/13325/", IsNullable=false)]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class DeclarationCIT8Ev4_Base
	{

		private TNaglowek naglowekField;

		private DeklaracjaPodmiot1 podmiot1Field;

		private DeklaracjaPozycjeSzczegolowe pozycjeSzczegoloweField;

		private decimal pouczeniaField;

		private DeklaracjaZalaczniki zalacznikiField;

		public TNaglowek Naglowek
		{
			get
			{
				return naglowekField;
			}
			set
			{
				naglowekField = value;
			}
		}

		public DeklaracjaPodmiot1 Podmiot1
		{
			get
			{
				return podmiot1Field;
			}
			set
			{
				podmiot1Field = value;
			}
		}

		public DeklaracjaPozycjeSzczegolowe PozycjeSzczegolowe
		{
			get
			{
				return pozycjeSzczegoloweField;
			}
			set
			{
				pozycjeSzczegoloweField = value;
			}
		}

		public decimal Pouczenia
		{
			get
			{
				return pouczeniaField;
			}
			set
			{
				pouczeniaField = value;
			}
		}

		public DeklaracjaZalaczniki Zalaczniki
		{
			get
			{
				return zalacznikiField;
			}
			set
			{
				zalacznikiField = value;
			}
		}
	}
}
