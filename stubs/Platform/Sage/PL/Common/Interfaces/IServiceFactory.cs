// Stand-in for the platform's service factory: the container seen by the modules, with keyed lookups.
using System;

namespace Sage.PL.Common.Interfaces
{
    public interface IServiceFactory
    {
        T Resolve<T>();
        T Resolve<T>(string key);
        bool IsRegistered(Type type, string key);
    }
}
