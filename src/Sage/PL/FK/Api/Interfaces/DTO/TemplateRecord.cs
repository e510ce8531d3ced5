using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// A record of a booking template: position 0 is the main posting, later positions the parallel ones.
	/// Account holds the synthetic account and its five analytic levels.
	/// </summary>
	public class TemplateRecord
	{
		public int Position { get; set; }
		public int Order { get; set; }
		public AccountSide Side { get; set; }
		public int[] Account { get; set; }
		public ParallelPostingMarkerType ParallelPostingMarker { get; set; }
		public RecordMark Mark { get; set; }
		public decimal Amount { get; set; }
	}
}
