// Stand-in for the platform's working context: keeps one instance per type for the life of one operation.
using System;
using System.Collections.Generic;

namespace Sage.PL.Common.Application
{
    public class WorkingContext : IDisposable
    {
        private readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

        public T Resolve<T>(Func<T> create)
        {
            if (!instances.TryGetValue(typeof(T), out var instance))
            {
                instance = create();
                instances[typeof(T)] = instance;
            }
            return (T)instance;
        }

        public void Dispose()
        {
            foreach (var instance in instances.Values)
            {
                (instance as IDisposable)?.Dispose();
            }
            instances.Clear();
        }
    }
}
