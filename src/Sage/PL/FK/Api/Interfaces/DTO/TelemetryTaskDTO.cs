using System;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
	/// <summary>
	/// A telemetry task: the data it collects is sent under its track name every ExecutionIntervalDays.
	/// </summary>
	public class TelemetryTaskDTO
	{
		public int Id { get; set; }
		public string TelemetryTrackName { get; set; }
		public int ExecutionIntervalDays { get; set; }
		public int? ExecutionCount { get; set; }
		public DateTime? LastExecutionDate { get; set; }
		public bool Active { get; set; }
	}
}
