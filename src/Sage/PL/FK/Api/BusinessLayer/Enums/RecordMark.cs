namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	/// <summary>
	/// The KSeF feature of a template record; 0 = none.
	/// </summary>
	public enum RecordMark
	{
		Obciazenie = 1,
		Odliczenie = 2
	}
}
