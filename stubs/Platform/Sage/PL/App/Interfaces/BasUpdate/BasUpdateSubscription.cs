// Stand-in for the application's bas-update bus: keeps what was published.
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.BasUpdate
{
    public class BasUpdateSubscription : IBasUpdateSubscription
    {
        public List<(string TableName, int Id, OperationType Operation)> Published { get; } = new List<(string, int, OperationType)>();

        public void Publish(string tableName, int id, OperationType operation)
        {
            Published.Add((tableName, id, operation));
        }
    }
}
