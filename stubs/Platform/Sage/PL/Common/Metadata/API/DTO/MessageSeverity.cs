// Stand-in for the metadata module's message severity.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public enum MessageSeverity
    {
        Information,
        Error,
        Critical
    }
}
