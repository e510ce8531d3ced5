// Stand-in for the metadata module's operation call: the data path, the operation and its parameters.
using System.Collections.Generic;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class ExecuteOperationArgs
    {
        public string DataXPath { get; set; }
        public string OperationName { get; set; }
        public object Data { get; set; }
        public Dictionary<string, object> Parameters { get; set; } = new Dictionary<string, object>();

        public T GetParam<T>(string name, T defaultValue)
        {
            return Parameters != null && Parameters.TryGetValue(name, out var value) && value is T typed ? typed : defaultValue;
        }
    }
}
