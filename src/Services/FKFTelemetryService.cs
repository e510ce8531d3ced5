/*
 * Collects telemetry for one group of active telemetry tasks and sends it as a single event,
 * guarded by an exclusive lock. CollectAndSendTelemetry takes the lock and returns false when it
 * is not granted. Otherwise the parameterless private method picks one group of tasks sharing a
 * track name. The grouped overload then reads each task's data, merges it by key, tracks one event
 * and stamps the run date on every task in the group. The lock is released in a finally block
 * whether collection succeeds or throws.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    using Sage.PL.Common.Interfaces;
    using Sage.PL.FK.Api.Interfaces.DTO;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.FK.Api.Interfaces.Repositories.Telemetry;
    using Sage.PL.FK.Api.Interfaces.Services;
    using Sage.PL.LockService.Interfaces;
    using Sage.PL.LockService.Interfaces.DTO;
    using Sage.PL.LockService.Interfaces.Enums;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using Microsoft.Extensions.Logging;

    public class FKFTelemetryService : IFKFTelemetryService
    {
        private readonly IDocumentGroupByRegisterTypeCountRepository _documentGroupByRegisterTypeCountRepository;
        private readonly ILockService _lockService;
        private readonly ITelemetryService _telemetryService;
        private readonly ITelemetryDataRepository _telemetryDataRepository;
        private readonly ITelemetryTasksRepository _telemetryTasksRepository;
        private const string ExecTimeName = "ExecTime";
        private const string ExecCountName = "ExecCount";
        private const string ErrorName = "Error";
        private readonly ILogger _logger;

        public FKFTelemetryService(IDocumentGroupByRegisterTypeCountRepository documentGroupByRegisterTypeCountRepository,
                                   ILockService lockService,
                                   ITelemetryService telemetryService,
                                   ITelemetryDataRepository telemetryDataRepository,
                                   ITelemetryTasksRepository telemetryTasksRepository,
                                   ILogger<FKFTelemetryService> logger)
        {
            _documentGroupByRegisterTypeCountRepository = documentGroupByRegisterTypeCountRepository;
            _lockService = lockService;
            _telemetryService = telemetryService;
            _telemetryDataRepository = telemetryDataRepository;
            _telemetryTasksRepository = telemetryTasksRepository;
            _logger = logger;
        }

        /// <summary>
        /// Handles one group of tasks sharing TelemetryTrackName. The run time is captured before
        /// any reading, so Update below stamps the moment the run started, not when it ended.
        /// </summary>
        private void CollectAndSendTelemetryTasksData(IGrouping<string, TelemetryTaskDTO> telemetryTask)
        {
            var today = DateTime.Now;
            var stopwatch = Stopwatch.StartNew();
            var data = new Dictionary<string, string>();
            try
            {
                foreach (var task in telemetryTask)
                {
                    var taskData = _telemetryDataRepository.ReadTaskData(task);
                    // The null-conditional makes a null result compare as false, so a null or
                    // empty dictionary leaves data unchanged.
                    if (taskData?.Count > 0)
                    {
                        // Merges values per key across tasks. If both values parse as doubles,
                        // they are summed, so "2" and "3.5" give "5.5". Otherwise they are joined
                        // with a comma, so "a" and "b" give "a,b". Numbers are read and written
                        // with the invariant culture, whatever the server's culture is.
                        data = data.Concat(taskData)
                            .GroupBy(pair => pair.Key)
                            .ToDictionary(group => group.Key, group => group
                                .Select(g => g.Value)
                                .Aggregate((value, next) =>
                                {
                                    var isNextDouble = double.TryParse(next, NumberStyles.Float, CultureInfo.InvariantCulture, out var nextValue);
                                    if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) && isNextDouble)
                                    {
                                        return (nextValue + v).ToString(CultureInfo.InvariantCulture);
                                    }

                                    // Once a key's merged value holds a comma it no longer parses
                                    // as a double, because NumberStyles.Float does not allow
                                    // thousands separators. Later numbers for that key are then
                                    // appended, not summed: "a", "2", "3" gives "a,2,3".
                                    return string.Join(",", value, next);
                                }));
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from any task ends the loop. Keys merged from earlier tasks are
                // kept and the message is added under Error, so data is non-empty and an event is
                // still sent.
                data[ErrorName] = ex.Message;
            }

            // With no data and no error, no event is tracked, but the tasks are still updated
            // below.
            if (data.Any())
            {
                stopwatch.Stop();
                // ExecCount is the group's highest execution count plus one: tasks with counts 2
                // and 4 report 5. ExecTime covers reading and merging every task in the group.
                var sharedProperties = new Dictionary<string, double>() {
                    {ExecTimeName, stopwatch.ElapsedMilliseconds },
                    {ExecCountName, telemetryTask.Max(x => x.ExecutionCount).Value + 1 }
                };

                _telemetryService.TrackEvent(telemetryTask.Key, data, sharedProperties);
            }

            // Every task id in the group gets the start time, whether or not an event was sent.
            _telemetryTasksRepository.Update(telemetryTask.Select(x => x.Id).ToList(), today);
        }

        private void CollectAndSendTelemetryTasksData()
        {
            // Only the first group is processed per call, so other tracks wait for later calls.
            // Ordering happens before grouping. When GetActive yields an in-memory sequence,
            // GroupBy keeps the order in which each track first appears. The first group then
            // belongs to the task with the smallest ExecutionIntervalDays, ties going to the
            // lowest ExecutionCount.
            var task = _telemetryTasksRepository.GetActive()
                .OrderBy(x => x.ExecutionIntervalDays)
                .ThenBy(x => x.ExecutionCount)
                .GroupBy(x => x.TelemetryTrackName)
                .FirstOrDefault();

            // With no active tasks nothing is read, sent or updated.
            if(task != null)
            {
                CollectAndSendTelemetryTasksData(task);
            }
        }

        public bool CollectAndSendTelemetry()
        {
            // The resource id is the class name, so every instance of this service contends for
            // the same exclusive lock.
            var @lock = new Lock()
            {
                ResourceId = nameof(FKFTelemetryService),
                LockMode = LockMode.Exclusive
            };
            try
            {
                // When the lock is not granted, the method reports false without collecting
                // anything.
                if (!_lockService.Lock(@lock))
                {
                    return false;
                }

                CollectAndSendTelemetryTasksData();
                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Błąd w CollectAndSendTelemetry");
                // The error is logged and rethrown so the caller still sees it; the finally block
                // runs before it leaves.
                throw;
            }
            finally
            {
                _lockService.Release(@lock);
            }
        }
    }
}
