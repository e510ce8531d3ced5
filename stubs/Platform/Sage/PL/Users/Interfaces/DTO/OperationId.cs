// Stand-in for the users module's operation id: the name or guid of a right.
namespace Sage.PL.Users.Interfaces.DTO
{
    public class OperationId
    {
        public OperationId(string id)
        {
            Id = id;
        }

        public string Id { get; }
    }
}
