// Stand-in for the FK telemetry data repository: the values collected for a task from the in-memory telemetry data.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories.Telemetry;

namespace FK.Host.Database
{
    public class TelemetryDataRepository : ITelemetryDataRepository
    {
        private readonly InMemoryDatabase db;

        public TelemetryDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public Dictionary<string, string> ReadTaskData(TelemetryTaskDTO task)
        {
            return db.TelemetryData.Where(r => r.TaskId == task.Id).ToDictionary(r => r.Key, r => r.Value);
        }
    }
}
