// Stand-in for the application's bas-update (table change) operation kinds.
namespace Sage.PL.App.Interfaces.BasUpdate
{
    public enum OperationType
    {
        Unknown,
        Insert,
        Update,
        Delete,
        Add = Insert
    }
}
