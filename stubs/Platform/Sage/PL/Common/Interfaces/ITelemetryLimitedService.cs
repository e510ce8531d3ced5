// Stand-in for the platform's limited telemetry service.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface ITelemetryLimitedService
    {
        void TrackLimitedQuantityPageView(string name, int quantity, Dictionary<string, string> properties, Dictionary<string, double> metrics = null);
    }
}
