// Stand-in for the metadata module's service: routes an operation to the registered plug-in serving its data path.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.Common.Metadata.API.Services
{
    public class MetadataService : IMetadataService
    {
        private readonly IEnumerable<IDataOperationsService> plugins;

        public MetadataService(IEnumerable<IDataOperationsService> plugins)
        {
            this.plugins = plugins;
        }

        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            var plugin = plugins.FirstOrDefault(p => p.GetOperations(operationArgs.DataXPath).Any())
                ?? throw new InvalidOperationException($"Brak obsługi danych '{operationArgs.DataXPath}'");
            var can = plugin.CanExecuteOperation(operationArgs);
            return can.Success ? plugin.ExecuteOperation(operationArgs) : can;
        }
    }
}
