/*
 * Produces a value of type T through a single argument-free Get call.
 */
namespace Sage.PL.FK.Api.Interfaces.Factories
{
    public interface IFactory<T>
    {
        T Get();
    }
}
