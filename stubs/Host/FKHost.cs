// The host stand-in: the container that the program's shell would build around the module.
using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using FK.Host.Database;
using Sage.PL.App.Interfaces.Transactions;
using Sage.PL.App.Interfaces;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Application;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Wrappers.Interfaces;
using Sage.PL.LockService.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer;
using Symfonia.Business.Cloud.Interfaces.Repositories;
using Symfonia.PL.Common.eArchive.API.Interfaces;

namespace FK.Host
{
    public static class FKHost
    {
        /// <summary>
        /// Starts the module over the given database and hands back the started container.
        /// </summary>
        public static IServiceProvider Start(InMemoryDatabase database)
        {
            var provider = CreateServices(database).BuildServiceProvider();
            ApplicationLayerModule.Start(provider);
            return provider;
        }

        public static IServiceCollection CreateServices(InMemoryDatabase database)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            services.AddSingleton(database);
            AddPlatform(services);
            AddDatabase(services);
            services.AddApplicationLayer();
            return services;
        }

        /// <summary>
        /// The stand-ins of the program's other modules.
        /// </summary>
        private static void AddPlatform(IServiceCollection services)
        {
            services.AddSingleton<IServiceFactory, ServiceFactory>();
            services.AddSingleton<IBasUpdateSubscription, BasUpdateSubscription>();
            services.AddSingleton<IDataNotificationsService, DataNotificationsService>();
            services.AddSingleton<IMetadataService, MetadataService>();
            services.AddSingleton<TelemetryLimitedService>();
            services.AddSingleton<ITelemetryLimitedService>(p => p.GetRequiredService<TelemetryLimitedService>());
            services.AddSingleton<IDbTransactionFactory, DbTransactionFactory>();
            services.AddSingleton<Sage.PL.App.Interfaces.Services.IEventsDispatcher, Sage.PL.App.Interfaces.Services.EventsDispatcher>();
            services.AddSingleton<Sage.PL.Common.Metadata.API.Services.IMetadataDTOFactory, Sage.PL.Common.Metadata.API.Services.MetadataDTOFactory>();
            services.AddSingleton<IApplicationInfo, ApplicationInfo>();
            services.AddSingleton<ILoginService, LoginService>();
            services.AddSingleton<IODataParseHelperWrapper, ODataParseHelperWrapper>();
            services.AddSingleton<ITelemetryService, TelemetryService>();
            services.AddSingleton<ILockService, Sage.PL.LockService.Interfaces.LockService>();
            services.AddSingleton<IMetadataDTOGenericService, MetadataDTOGenericService>();
            services.AddSingleton<IXmlCreationService, XmlCreationService>();
            services.AddSingleton<IUserOperationsHistoryService, UserOperationsHistoryService>();
            services.AddSingleton<IApplicationFolders, ApplicationFolders>();
            services.AddSingleton<IKSeFInvoicesImportService, KSeFInvoicesImportService>();
            services.AddSingleton<IKSeFCardIndexLocalDataRepository, KSeFCardIndexLocalDataRepository>();
            services.AddSingleton<Sage.PL.Users.Interfaces.Services.PermissionsManager>();
            services.AddSingleton<Sage.PL.Users.Interfaces.Services.IPermissionsManager>(p => p.GetRequiredService<Sage.PL.Users.Interfaces.Services.PermissionsManager>());
            services.AddSingleton<Sage.PL.JPK.ApplicationLayer.Interface.JpkToXmlExportService>();
            services.AddSingleton<Sage.PL.JPK.ApplicationLayer.Interface.IJpkToXmlExportService>(p => p.GetRequiredService<Sage.PL.JPK.ApplicationLayer.Interface.JpkToXmlExportService>());
            services.AddSingleton<Sage.PL.Common.Metadata.API.Services.IDataToValuesService, Sage.PL.Common.Metadata.API.Services.DataToValuesService>();
            services.AddSingleton<Sage.PL.Common.Metadata.API.Services.IOperationsPermissionsService, Sage.PL.Common.Metadata.API.Services.OperationsPermissionsService>();
        }

        /// <summary>
        /// Every repository of the database folder (not the row classes), once, under each interface it implements.
        /// </summary>
        private static void AddDatabase(IServiceCollection services)
        {
            var types = typeof(InMemoryDatabase).Assembly.GetTypes()
                .Where(t => t.Namespace == typeof(InMemoryDatabase).Namespace && t.IsClass && !t.IsAbstract && t.IsPublic && t != typeof(InMemoryDatabase) && t.GetInterfaces().Length > 0);
            foreach (var type in types)
            {
                if (type.IsGenericTypeDefinition)
                {
                    foreach (var i in type.GetInterfaces())
                        services.AddSingleton(i.GetGenericTypeDefinition(), type);
                    continue;
                }
                services.AddSingleton(type);
                foreach (var i in type.GetInterfaces())
                    services.AddSingleton(i, p => p.GetRequiredService(type));
            }
        }
    }
}
