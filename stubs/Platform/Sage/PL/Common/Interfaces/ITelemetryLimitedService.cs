// Stand-in for the platform's telemetry: keeps the page views it is told.
using System.Collections.Generic;

namespace Sage.PL.Common.Interfaces
{
    public interface ITelemetryLimitedService
    {
        void TrackLimitedQuantityPageView(string name, int quantity, Dictionary<string, string> properties,
            Dictionary<string, double> metrics = null);
    }

    public class TelemetryLimitedService : ITelemetryLimitedService
    {
        public List<(string Name, int Quantity, Dictionary<string, string> Properties)> PageViews { get; }
            = new List<(string, int, Dictionary<string, string>)>();

        public void TrackLimitedQuantityPageView(string name, int quantity, Dictionary<string, string> properties,
            Dictionary<string, double> metrics = null)
        {
            PageViews.Add((name, quantity, properties));
        }
    }
}
