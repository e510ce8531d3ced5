// Stand-in for the application's bas-update helper: subscribes handlers to tables and drops them all on Dispose.
using System;
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    public class BasUpdateHelper : IDisposable
    {
        private readonly IBasUpdateSubscription subscription;
        private readonly List<(string Table, Action<BasUpdateInfoEx> Handler)> subscribed = new List<(string, Action<BasUpdateInfoEx>)>();

        public BasUpdateHelper(IBasUpdateSubscription subscription)
        {
            this.subscription = subscription;
        }

        public void Subscribe(Action<BasUpdateInfoEx> handler, string tableName)
        {
            subscription.Subscribe(tableName, handler);
            subscribed.Add((tableName, handler));
        }

        public void Dispose()
        {
            foreach (var (table, handler) in subscribed)
                subscription.Unsubscribe(table, handler);
            subscribed.Clear();
        }
    }
}
