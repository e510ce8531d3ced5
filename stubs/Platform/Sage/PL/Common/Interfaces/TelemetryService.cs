// Stand-in for the platform's telemetry service: keeps the events it is given instead of sending them.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public class TelemetryService : ITelemetryService
    {
        public List<(string Name, Dictionary<string, string> Properties, Dictionary<string, double> Metrics)> Events { get; } = new List<(string, Dictionary<string, string>, Dictionary<string, double>)>();

        public void TrackEvent(string eventName, Dictionary<string, string> properties, Dictionary<string, double> metrics)
        {
            lock (Events)
                Events.Add((eventName, properties, metrics));
        }
    }
}
