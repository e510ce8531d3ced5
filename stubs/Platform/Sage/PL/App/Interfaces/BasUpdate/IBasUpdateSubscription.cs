// Stand-in for the application's bas-update bus: table changes published to the subscribers of that table.
using System;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    public interface IBasUpdateSubscription
    {
        void Subscribe(string tableName, Action<BasUpdateInfoEx> handler);
        void Unsubscribe(string tableName, Action<BasUpdateInfoEx> handler);
        void Publish(BasUpdateInfoEx info);
        void Publish(string tableName, int recordId, OperationType operation);
    }
}
