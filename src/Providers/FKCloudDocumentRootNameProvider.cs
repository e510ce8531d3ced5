/*
 * Maps a cloud document type to its root element name; only two types have one, and every other
 * type gets an empty string.
 */
using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.Providers;

namespace Sage.PL.FK.Api.ApplicationLayer.Providers
{
	public class FKCloudDocumentRootNameProvider : ICloudDocumentRootNameProvider
	{
		public string GetDocumentRootName(CloudDocumentType type)
		{			
			switch(type)
			{
				case CloudDocumentType.KSeF_SubmittedInvoice:
					return "KSeFDocument";
				case CloudDocumentType.Accounting_Dicers:
					return "AccountingSodDocument";
				default:
					return string.Empty;
			}
		}
	}
}
