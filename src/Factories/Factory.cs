/*
 * Wraps a delegate given at construction as a factory; every Get call invokes that delegate
 * afresh, so what comes back is up to the delegate.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Factories
{
    using Sage.PL.FK.Api.Interfaces.Factories;
    using System;

    public class Factory<T> : IFactory<T>
    {
        private readonly Func<T> _func;

        public Factory(Func<T> func)
        {
            _func = func;
        }
        public T Get()
        {
            return _func.Invoke();
        }
    }
}
