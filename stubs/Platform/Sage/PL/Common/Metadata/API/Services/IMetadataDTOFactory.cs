// Stand-in for the metadata module's DTO factory: DTOs from and to their XML data.
using System;
using System.Linq;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IMetadataDTOFactory
    {
        T CreateFromData<T>(string data) where T : MetadataDTO, new();

        T Create<T>(ExecuteOperationArgs operationArgs, bool withData) where T : MetadataDTO, new();

        T Create<T>(string dataName, bool initial) where T : MetadataDTO, new();

        OperationResult GetResult<T>(T dto, ExecuteOperationArgs operationArgs) where T : MetadataDTO;
    }

    public class MetadataDTOFactory : IMetadataDTOFactory
    {
        public T CreateFromData<T>(string data) where T : MetadataDTO, new()
        {
            var dto = new T();
            if (!string.IsNullOrEmpty(data))
            {
                dto.LoadXml(data);
            }
            return dto;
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
