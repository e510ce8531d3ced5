// Stand-in for the application's events dispatcher: keeps the events published to it.
using System.Collections.Generic;

namespace Sage.PL.App.Interfaces.Services
{
    public interface IEventsDispatcher
    {
        void Publish<T>(T applicationEvent);
    }

    public class EventsDispatcher : IEventsDispatcher
    {
        public List<object> Published { get; } = new List<object>();

        public void Publish<T>(T applicationEvent)
        {
            Published.Add(applicationEvent);
        }
    }
}
