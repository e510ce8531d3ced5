// Stand-in for the platform's service factory, over the host's container (keyed services).
using System;
using Microsoft.Extensions.DependencyInjection;

namespace Sage.PL.Common.Interfaces
{
    public class ServiceFactory : IServiceFactory
    {
        private readonly IServiceProvider provider;

        public ServiceFactory(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public T Resolve<T>()
        {
            return provider.GetRequiredService<T>();
        }

        public T Resolve<T>(string key)
        {
            return provider.GetRequiredKeyedService<T>(key);
        }

        public bool IsRegistered(Type type, string key)
        {
            return provider.GetRequiredService<IServiceProviderIsKeyedService>().IsKeyedService(type, key);
        }
    }
}
