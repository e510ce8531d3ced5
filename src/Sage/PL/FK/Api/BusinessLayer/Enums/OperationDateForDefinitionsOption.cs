namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	/// <summary>
	/// The date the KSeF import settings take for the operation date.
	/// </summary>
	public static class OperationDateForDefinitionsOption
	{
		public const int DataOperacji = 1;
		public const int DataWystawieniaFaktury = 2;
	}
}
