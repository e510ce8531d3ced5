// Stand-in for the metadata module's operation arguments, results and messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Sage.PL.Common.Metadata.API.DTO
{
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error,
        Critical
    }

    public class DataFieldMessage
    {
        public DataFieldMessage()
        {
        }

        public DataFieldMessage(string message, string fieldName, MessageSeverity severity)
        {
            Message = message;
            FieldName = fieldName;
            Severity = severity;
        }

        public string Message { get; set; }
        public string FieldName { get; set; }
        public MessageSeverity Severity { get; set; }
    }

    public class ExecuteOperationArgs
    {
        public string DataXPath { get; set; }
        public string OperationName { get; set; }
        public object Data { get; set; }
        public Dictionary<string, object> OperationParams { get; set; } = new Dictionary<string, object>();

        public T GetParam<T>(string name, T defaultValue)
        {
            if (OperationParams == null || !OperationParams.TryGetValue(name, out var value) || value == null)
            {
                return defaultValue;
            }
            return value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class OperationResult
    {
        public OperationResult(ExecuteOperationArgs args, bool result)
        {
            Result = result;
        }

        public OperationResult(ExecuteOperationArgs args, object data)
        {
            Data = data;
            Result = true;
        }

        public OperationResult(ExecuteOperationArgs args, string message, MessageSeverity severity, object details = null)
        {
            Result = severity < MessageSeverity.Error;
            Messages.Add(new DataFieldMessage(message, null, severity));
        }

        public bool Result { get; set; }
        public object Data { get; set; }
        public bool BreakOperationsSequence { get; set; }
        public List<DataFieldMessage> Messages { get; } = new List<DataFieldMessage>();

        public bool IsError => Messages.Any(m => m.Severity >= MessageSeverity.Error);
    }

    public class DataOperation
    {
        public DataOperation(string dataXPath, string name, object[] details = null)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
