// Stand-in for the cloud module's provider of a document type's root name.
using Lorvomex.Business.Cloud.Interfaces.Consts;

namespace Lorvomex.Business.Cloud.Interfaces.Providers
{
	public interface ICloudDocumentRootNameProvider
	{
		string GetDocumentRootName(CloudDocumentType type);
	}
}
