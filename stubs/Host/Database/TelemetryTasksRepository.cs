// Stand-in for the FK telemetry task repository, over the in-memory telemetry tasks.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories.Telemetry;

namespace FK.Host.Database
{
    public class TelemetryTasksRepository : ITelemetryTasksRepository
    {
        private readonly InMemoryDatabase db;

        public TelemetryTasksRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<TelemetryTaskDTO> GetActive()
        {
            var today = DateTime.Now.Date;
            return db.TelemetryTasks
                .Where(t => t.Active && (t.LastExecutionDate == null || t.LastExecutionDate.Value.Date.AddDays(t.ExecutionIntervalDays) <= today))
                .Select(InMemoryDatabase.Copy)
                .ToList();
        }

        public void Update(List<int> taskIds, DateTime executionDate)
        {
            foreach (var task in db.TelemetryTasks.Where(t => taskIds.Contains(t.Id)))
            {
                task.LastExecutionDate = executionDate;
                task.ExecutionCount = (task.ExecutionCount ?? 0) + 1;
            }
        }
    }
}
