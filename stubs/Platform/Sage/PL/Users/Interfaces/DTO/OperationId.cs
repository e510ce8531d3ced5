// Stand-in for the users module's identifier of a guarded operation (a right).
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
