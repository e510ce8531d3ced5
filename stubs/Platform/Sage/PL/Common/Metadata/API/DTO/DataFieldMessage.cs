// Stand-in for the metadata module's message about a data field.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public class DataFieldMessage
    {
        public DataFieldMessage()
        {
        }

        public DataFieldMessage(string message, string field, MessageSeverity severity)
        {
            Message = message;
            Field = field;
            Severity = severity;
        }

        public string Message { get; set; }
        public string Field { get; set; }
        public MessageSeverity Severity { get; set; }
    }
}
