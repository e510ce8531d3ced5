// Stand-in for the metadata module's data-notifications hub.
using Sage.PL.Common.Metadata.API.Events;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IDataNotificationsService
    {
        void RegisterForDataNotifications(string[] dataNames, DataNotificationHandler handler, object filter);
        void UnregisterFromDataNotifications(string[] dataNames, DataNotificationHandler handler);
    }
}
