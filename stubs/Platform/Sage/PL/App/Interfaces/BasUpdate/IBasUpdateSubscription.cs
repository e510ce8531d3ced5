// Stand-in for the application's bas-update bus: changes of database rows published to the modules.
namespace Sage.PL.App.Interfaces.BasUpdate
{
    public interface IBasUpdateSubscription
    {
        void Publish(string tableName, int id, OperationType operation);
    }
}
