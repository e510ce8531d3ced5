// Stand-in for the metadata module's data-notification source plug-in.
using Sage.PL.Common.Metadata.API.Events;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IDataNotificationsServicePlugin
    {
        event DataNotificationHandler DataChanged;
    }
}
