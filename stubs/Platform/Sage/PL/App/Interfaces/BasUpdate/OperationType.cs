// Stand-in for the application's bas-update operation kinds.
namespace Sage.PL.App.Interfaces.BasUpdate
{
    public enum OperationType
    {
        Add,
        Delete
    }
}
