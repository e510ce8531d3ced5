// Stand-in for the metadata module's DTO factory: the stored data is the DTO's XML.
using System.IO;
using System.Xml.Serialization;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class MetadataDTOFactory : IMetadataDTOFactory
    {
        public T CreateFromData<T>(string data)
        {
            using var reader = new StringReader(data);
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }
    }
}
