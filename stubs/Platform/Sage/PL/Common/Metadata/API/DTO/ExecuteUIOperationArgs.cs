// Stand-in for the metadata API's UI operation arguments: the screen's metadata XML, the operation and its parameters.
using System.Collections.Generic;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class ExecuteUIOperationArgs
    {
        public string UIMetadata { get; set; }
        public string OperationName { get; set; }
        public IDictionary<string, object> OperationParams { get; set; } = new Dictionary<string, object>();

        public T GetParam<T>(string name, T defaultValue)
        {
            return OperationParams != null && OperationParams.TryGetValue(name, out var value) && value is T typed ? typed : defaultValue;
        }
    }
}
