namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	/// <summary>
	/// Document counts by register type; the telemetry service takes it but calls none of its members.
	/// </summary>
	public interface IDocumentGroupByRegisterTypeCountRepository
	{
	}
}
