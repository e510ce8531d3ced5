// Stand-in for the metadata module's factory of DTOs from and to their stored data.
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IMetadataDTOFactory
    {
        T CreateFromData<T>(string data);

        T Create<T>(ExecuteOperationArgs operationArgs, bool withData) where T : MetadataDTO, new();

        T Create<T>(string dataName, bool initial) where T : MetadataDTO, new();

        OperationResult GetResult<T>(T dto, ExecuteOperationArgs operationArgs) where T : MetadataDTO;
    }
}
