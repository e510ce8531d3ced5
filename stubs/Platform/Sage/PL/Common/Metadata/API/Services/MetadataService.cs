// Stand-in for the metadata module's service: runs an operation on the data-operation plug-in registered for its data path.
using System;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class MetadataService : IMetadataService
    {
        private readonly IServiceProvider provider;

        public MetadataService(IServiceProvider provider)
        {
            this.provider = provider;
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            var plugin = provider.GetKeyedService<IDataOperationsService>(operationArgs.DataXPath);
            if (plugin == null)
            {
                return new OperationResult(operationArgs, $"Brak obsługi danych '{operationArgs.DataXPath}'.", MessageSeverity.Error);
            }
            var can = plugin.CanExecuteOperation(operationArgs);
            return can.Result ? plugin.ExecuteOperation(operationArgs) : can;
        }
    }
}
