using System;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.FK.Api.Interfaces.Models
{
	/// <summary>
	/// The parameters of one JPK_KR_PD export.
	/// </summary>
	public class JpkKrPdExportParams : JpkExportParams
	{
		public DateTime FiscalYearEndDate { get; set; }
		public bool IsJpkKrMarkersOverridingEnabled { get; set; }
	}
}
