// Stand-in for the metadata module's XML creation service: initial data of a metadata DTO.
namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IXmlCreationService
    {
        object GetInitialData(string dataName);
    }

    /// <summary>
    /// The initial data is the XML of a new DTO of that name: each field at its initial value.
    /// </summary>
    public class XmlCreationService : IXmlCreationService
    {
        private readonly IMetadataDTOFactory factory;

        public XmlCreationService(IMetadataDTOFactory factory)
        {
            this.factory = factory;
        }

        public object GetInitialData(string dataName)
        {
            return (factory as MetadataDTOFactory)?.CreateByName(dataName)?.ToXml();
        }
    }
}
