/*
 * Reads the data of one telemetry task as string key-value pairs.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories.Telemetry
{
	public interface ITelemetryDataRepository
	{
		Dictionary<string, string> ReadTaskData(TelemetryTaskDTO task);
	}
}
