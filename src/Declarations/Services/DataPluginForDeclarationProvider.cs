/*
 * Looks up, for a declaration key, the data plugin that fills a declaration model. It does this by
 * asking the service factory for an IDeclarationDataPlugin registered under that key.
 */
using System;
using Sage.PL.Common.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DataPluginForDeclarationProvider : IDataPluginForDeclarationProvider
    {
        private readonly IServiceFactory serviceFactory;

        public DataPluginForDeclarationProvider(IServiceFactory serviceFactory)
        {
            this.serviceFactory = serviceFactory;
        }

        public IDeclarationDataPlugin GetDataPluginForDeclaration(string declarationKey)
        {
            try
            {
                return serviceFactory.Resolve<IDeclarationDataPlugin>(declarationKey);
            }
            catch (Exception e)
            {
                // Any exception from Resolve is wrapped here, with the original kept as the inner
                // exception. Callers therefore see this one exception type whether the key is
                // unregistered or the plugin fails to construct.
                throw new PluginForEDeclarationException(
                    "Brak wtyczki do obsługi generowania e-Deklaracji typu '" + declarationKey + "'.", e);
            }
        }
    }
}
