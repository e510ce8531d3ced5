// Stand-in for the application's bas-update bus: delivers each published change to the subscribers of its table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    public class BasUpdateSubscription : IBasUpdateSubscription
    {
        private readonly List<(string Table, Action<BasUpdateInfoEx> Handler)> subscribers = new List<(string, Action<BasUpdateInfoEx>)>();

        public void Subscribe(string tableName, Action<BasUpdateInfoEx> handler)
        {
            lock (subscribers)
                subscribers.Add((tableName, handler));
        }

        public void Unsubscribe(string tableName, Action<BasUpdateInfoEx> handler)
        {
            lock (subscribers)
                subscribers.Remove((tableName, handler));
        }

        public void Publish(BasUpdateInfoEx info)
        {
            List<Action<BasUpdateInfoEx>> handlers;
            lock (subscribers)
                handlers = subscribers.Where(s => string.Equals(s.Table, info.TableName, StringComparison.OrdinalIgnoreCase)).Select(s => s.Handler).ToList();
            foreach (var handler in handlers)
                handler(info);
        }

        public void Publish(string tableName, int recordId, OperationType operation)
        {
            Publish(new BasUpdateInfoEx { TableName = tableName, RecordId = recordId, Operation = operation });
        }
    }
}
