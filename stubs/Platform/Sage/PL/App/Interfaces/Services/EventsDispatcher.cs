// Stand-in for the application shell's events bus: keeps every published event.
using System.Collections.Concurrent;

namespace Sage.PL.App.Interfaces.Services
{
    public class EventsDispatcher : IEventsDispatcher
    {
        public ConcurrentQueue<object> Published { get; } = new ConcurrentQueue<object>();

        public void Publish<T>(T evt)
        {
            Published.Enqueue(evt);
        }
    }
}
