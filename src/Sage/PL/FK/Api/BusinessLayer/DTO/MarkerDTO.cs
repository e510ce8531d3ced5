namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
	/// <summary>
	/// A marker (of contractors, documents, registers or settlements).
	/// </summary>
	public class MarkerDTO
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Active { get; set; }
	}
}
