// Stand-in for the metadata module's message severities.
namespace Sage.PL.Common.Metadata.API.DTO
{
    public enum MessageSeverity
    {
        Information,
        Warning,
        Error,
        Critical
    }
}
