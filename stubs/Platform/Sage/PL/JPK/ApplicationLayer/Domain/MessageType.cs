// Stand-in for the JPK module's kind of pre-export message.
namespace Sage.PL.JPK.ApplicationLayer.Domain
{
    public enum MessageType
    {
        Error,
        Warning
    }
}
