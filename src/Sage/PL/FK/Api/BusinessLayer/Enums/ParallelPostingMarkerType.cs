/*
 * Marks a posting's parallel roles as combinable bit flags; Parallel|Settlement gives 3.
 */
using System;

namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
	[Flags]
	public enum ParallelPostingMarkerType : short
	{
		Parallel = 1,
		Settlement = 2,
		Surplus = 4,
		Create = 8
	}
}
