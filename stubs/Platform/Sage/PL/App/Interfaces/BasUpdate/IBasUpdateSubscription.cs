// Stand-in for the application's table-change bus (bas update): published changes go to the subscribers of the table.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    /// <summary>
    /// In-process table-change bus: Publish wraps the arguments in a BasUpdateInfoEx and invokes,
    /// synchronously on the caller's thread, each handler subscribed under that table name,
    /// ignoring case. Handlers are copied under the lock first, so one may unsubscribe while
    /// running.
    /// </summary>
    public enum OperationType
    {
        Unknown,
        Insert,
        Update,
        Delete
    }

    public class BasUpdateInfoEx
    {
        public string TableName { get; set; }
        public OperationType Operation { get; set; }
        public int YearId { get; set; }
        public int RecordId { get; set; }
        public Dictionary<string, string> Data { get; set; }

        public bool HasData()
        {
            return Data != null && Data.Count > 0;
        }

        public bool HasField(string name)
        {
            return Data != null && Data.ContainsKey(name);
        }

        public (bool Valid, int Value) FieldToInt(string name)
        {
            return HasField(name) && int.TryParse(Data[name], out var value) ? (true, value) : (false, 0);
        }
    }

    public interface IBasUpdateSubscription
    {
        void Subscribe(string tableName, Action<BasUpdateInfoEx> handler);

        void Unsubscribe(string tableName, Action<BasUpdateInfoEx> handler);

        void Publish(string tableName, int recordId, OperationType operation, int yearId = 0, Dictionary<string, string> data = null);
    }

    public class BasUpdateSubscription : IBasUpdateSubscription
    {
        private readonly List<(string Table, Action<BasUpdateInfoEx> Handler)> subscribers = new List<(string, Action<BasUpdateInfoEx>)>();

        public void Subscribe(string tableName, Action<BasUpdateInfoEx> handler)
        {
            lock (subscribers)
            {
                subscribers.Add((tableName, handler));
            }
        }

        public void Unsubscribe(string tableName, Action<BasUpdateInfoEx> handler)
        {
            lock (subscribers)
            {
                // Removes one matching pair, so a handler subscribed twice needs two calls.
                subscribers.Remove((tableName, handler));
            }
        }

        public void Publish(string tableName, int recordId, OperationType operation, int yearId = 0, Dictionary<string, string> data = null)
        {
            var info = new BasUpdateInfoEx { TableName = tableName, RecordId = recordId, Operation = operation, YearId = yearId, Data = data };
            List<Action<BasUpdateInfoEx>> handlers;
            lock (subscribers)
            {
                handlers = subscribers.Where(s => string.Equals(s.Table, tableName, StringComparison.OrdinalIgnoreCase)).Select(s => s.Handler).ToList();
            }
            handlers.ForEach(h => h(info));
        }
    }

    /// <summary>
    /// Subscriptions of one owner; Dispose ends them all.
    /// </summary>
    public class BasUpdateHelper : IDisposable
    {
        private readonly IBasUpdateSubscription subscription;
        private readonly List<(string Table, Action<BasUpdateInfoEx> Handler)> own = new List<(string, Action<BasUpdateInfoEx>)>();

        public BasUpdateHelper(IBasUpdateSubscription subscription)
        {
            this.subscription = subscription;
        }

        public void Subscribe(Action<BasUpdateInfoEx> handler, string tableName)
        {
            subscription.Subscribe(tableName, handler);
            own.Add((tableName, handler));
        }

        public void Dispose()
        {
            own.ForEach(s => subscription.Unsubscribe(s.Table, s.Handler));
            own.Clear();
        }
    }
}
