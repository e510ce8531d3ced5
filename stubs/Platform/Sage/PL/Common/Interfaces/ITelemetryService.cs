// Stand-in for the platform's telemetry service.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface ITelemetryService
    {
        void TrackEvent(string eventName, Dictionary<string, string> properties, Dictionary<string, double> metrics);
    }
}
