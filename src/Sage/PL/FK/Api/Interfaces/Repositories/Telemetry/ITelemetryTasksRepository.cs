using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories.Telemetry
{
	public interface ITelemetryTasksRepository
	{
		/// <summary>
		/// The active tasks whose interval has passed since their last run.
		/// </summary>
		IEnumerable<TelemetryTaskDTO> GetActive();

		/// <summary>
		/// Stores the run date of the tasks and counts the run.
		/// </summary>
		void Update(List<int> taskIds, DateTime executionDate);
	}
}
