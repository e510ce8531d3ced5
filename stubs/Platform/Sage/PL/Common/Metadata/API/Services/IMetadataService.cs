// Stand-in for the metadata module's service that runs an operation on a data path.
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IMetadataService
    {
        OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs);
    }
}
