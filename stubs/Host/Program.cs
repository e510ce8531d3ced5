// Starts the host stand-in over empty tables, resolves every registered service and prints one line each.
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using FK.Host.Database;
using Sage.PL.FK.Api.ApplicationLayer;

namespace FK.Host
{
    public static class Program
    {
        public static int Main()
        {
            var services = FKHost.CreateServices(new InMemoryDatabase());
            var provider = services.BuildServiceProvider();
            ApplicationLayerModule.Start(provider);
            foreach (var descriptor in services.Where(d => !d.ServiceType.IsGenericTypeDefinition))
            {
                var service = descriptor.IsKeyedService
                    ? provider.GetRequiredKeyedService(descriptor.ServiceType, descriptor.ServiceKey)
                    : provider.GetRequiredService(descriptor.ServiceType);
                var key = descriptor.IsKeyedService ? " [" + descriptor.ServiceKey + "]" : string.Empty;
                Console.WriteLine(descriptor.ServiceType + key + " -> " + service.GetType());
            }
            return 0;
        }
    }
}
