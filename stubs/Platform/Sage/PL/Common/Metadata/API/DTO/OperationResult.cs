// Stand-in for the metadata module's operation result: a flag, the data or a message.
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public class OperationResult
    {
        public OperationResult(ExecuteOperationArgs args, bool success)
        {
            Args = args;
            Success = success;
        }

        public OperationResult(ExecuteOperationArgs args, object data)
        {
            Args = args;
            Success = true;
            Data = data;
        }

        public OperationResult(ExecuteOperationArgs args, string message, MessageSeverity severity, string field = null)
        {
            Args = args;
            Messages.Add(new DataFieldMessage(message, field, severity));
            Success = !IsError;
        }

        public ExecuteOperationArgs Args { get; }
        public bool Success { get; }
        public object Data { get; }
        public List<DataFieldMessage> Messages { get; } = new List<DataFieldMessage>();
        public bool BreakOperationsSequence { get; set; }
        public bool IsError => Messages.Any(m => m.Severity >= MessageSeverity.Error);
    }
}
