// Stand-in for the metadata module's DTO service: routes Read/Update of a DTO to the data-operation plug-in registered for its XPath.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;

namespace Sage.PL.Common.Metadata.API.Services
{
    public interface IMetadataDTOGenericService
    {
        OperationResult Read<T>(out T dto, int id, Dictionary<string, object> parameters) where T : MetadataDTO, new();

        OperationResult Update<T>(T dto, Dictionary<string, object> parameters, bool ignoreWarnings) where T : MetadataDTO, new();
    }

    public class MetadataDTOGenericService : IMetadataDTOGenericService
    {
        private readonly IServiceProvider provider;
        private readonly IMetadataDTOFactory factory;

        public MetadataDTOGenericService(IServiceProvider provider, IMetadataDTOFactory factory)
        {
            this.provider = provider;
            this.factory = factory;
        }

        public OperationResult Read<T>(out T dto, int id, Dictionary<string, object> parameters) where T : MetadataDTO, new()
        {
            dto = null;
            var parametersWithId = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
            parametersWithId.TryAdd("Id", id);
            var result = Execute<T>("Read", null, parametersWithId);
            if (!result.IsError && result.Data != null)
            {
                dto = result.Data as T ?? factory.CreateFromData<T>(result.Data.ToString());
            }
            return result;
        }

        /// <summary>
        /// Runs the plug-in's validation first: an error stops the update, and so do warnings unless
        /// they are to be ignored. The warnings come back with the update's result.
        /// </summary>
        public OperationResult Update<T>(T dto, Dictionary<string, object> parameters, bool ignoreWarnings) where T : MetadataDTO, new()
        {
            var data = dto.ToXml();
            var validation = Execute<T>("Validation", data, parameters);
            if (validation.IsError || (!ignoreWarnings && validation.Messages.Count > 0))
            {
                return validation;
            }
            var result = Execute<T>("Update", data, parameters);
            result.Messages.InsertRange(0, validation.Messages);
            return result;
        }

        private OperationResult Execute<T>(string operationName, object data, Dictionary<string, object> parameters)
        {
            var args = new ExecuteOperationArgs
            {
                DataXPath = typeof(T).Name.JoinWithRoot(),
                OperationName = operationName,
                Data = data,
                OperationParams = parameters ?? new Dictionary<string, object>()
            };
            var plugin = provider.GetKeyedService<IDataOperationsService>(args.DataXPath);
            if (plugin == null)
            {
                return new OperationResult(args, $"Brak obsługi danych '{args.DataXPath}'.", MessageSeverity.Error);
            }
            if (!plugin.CanExecuteOperation(args).Result)
            {
                return operationName == "Validation"
                    ? new OperationResult(args, true)
                    : new OperationResult(args, $"Operacja '{operationName}' nie jest dostępna dla danych '{args.DataXPath}'.", MessageSeverity.Error);
            }
            return plugin.ExecuteOperation(args);
        }
    }
}
