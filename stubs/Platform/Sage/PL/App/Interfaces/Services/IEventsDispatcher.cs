// Stand-in for the application shell's events bus.
namespace Sage.PL.App.Interfaces.Services
{
    public interface IEventsDispatcher
    {
        void Publish<T>(T evt);
    }
}
