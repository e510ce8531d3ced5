// Stand-in for the metadata API's UI metadata services (the two others are taken but never called).
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IUIMetadataService
    {
        UIOperationResult GetUIMetadata(ExecuteUIOperationArgs args);
    }

    public interface IDataToValuesService
    {
    }

    public interface IOperationsPermissionsService
    {
    }

    public class DataToValuesService : IDataToValuesService
    {
    }

    public class OperationsPermissionsService : IOperationsPermissionsService
    {
    }
}
