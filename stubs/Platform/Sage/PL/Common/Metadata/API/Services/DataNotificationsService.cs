// Stand-in for the metadata module's data-notifications hub: passes every registered plug-in's notices to the handlers of their data name.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.Events;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class DataNotificationsService : IDataNotificationsService
    {
        private readonly List<(string DataName, DataNotificationHandler Handler)> handlers = new List<(string, DataNotificationHandler)>();

        public DataNotificationsService(IEnumerable<IDataNotificationsServicePlugin> plugins)
        {
            foreach (var plugin in plugins)
                plugin.DataChanged += Dispatch;
        }

        public void RegisterForDataNotifications(string[] dataNames, DataNotificationHandler handler, object filter)
        {
            lock (handlers)
                handlers.AddRange(dataNames.Select(n => (n, handler)));
        }

        public void UnregisterFromDataNotifications(string[] dataNames, DataNotificationHandler handler)
        {
            lock (handlers)
                handlers.RemoveAll(h => dataNames.Contains(h.DataName) && h.Handler == handler);
        }

        private void Dispatch(DataNotificationEventArgs e)
        {
            List<DataNotificationHandler> targets;
            lock (handlers)
                targets = handlers.Where(h => h.DataName == e.DataName).Select(h => h.Handler).ToList();
            foreach (var handler in targets)
                handler(e);
        }
    }
}
