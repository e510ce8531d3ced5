// Stand-in for the metadata module's DTO factory: the stored data is the DTO's XML (field elements for metadata DTOs).
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class MetadataDTOFactory : IMetadataDTOFactory
    {
        public T CreateFromData<T>(string data)
        {
            if (typeof(MetadataDTO).IsAssignableFrom(typeof(T)))
            {
                var dto = (MetadataDTO)Activator.CreateInstance(typeof(T));
                if (!string.IsNullOrEmpty(data))
                {
                    dto.LoadXml(data);
                }
                return (T)(object)dto;
            }
            using var reader = new StringReader(data);
            return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public T Create<T>(ExecuteOperationArgs operationArgs, bool withData) where T : MetadataDTO, new()
        {
            return operationArgs.Data as T ?? CreateFromData<T>(operationArgs.Data?.ToString());
        }

        public T Create<T>(string dataName, bool initial) where T : MetadataDTO, new()
        {
            return new T();
        }

        /// <summary>
        /// The DTO's XML with its warnings as messages.
        /// </summary>
        public OperationResult GetResult<T>(T dto, ExecuteOperationArgs operationArgs) where T : MetadataDTO
        {
            var result = new OperationResult(operationArgs, (object)dto?.ToXml());
            if (dto != null)
            {
                result.Messages.AddRange(dto.Warnings);
            }
            return result;
        }

        /// <summary>
        /// A new DTO of the metadata type with that name.
        /// </summary>
        public MetadataDTO CreateByName(string dataName)
        {
            var type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic)
                .SelectMany(a => { try { return a.GetTypes(); } catch { return Type.EmptyTypes; } })
                .FirstOrDefault(t => t.Name == dataName && typeof(MetadataDTO).IsAssignableFrom(t) && !t.IsAbstract);
            return type == null ? null : (MetadataDTO)Activator.CreateInstance(type);
        }
    }
}
