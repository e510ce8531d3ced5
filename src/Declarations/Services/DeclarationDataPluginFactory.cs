/*
 * Offers a lookup of declaration plugins that does not throw: a key with no registration for the
 * requested type yields null.
 */
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.Common.Interfaces;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DeclarationDataPluginFactory : IDeclarationDataPluginFactory
    {
        private readonly IServiceFactory serviceFactory = null;
        
        public DeclarationDataPluginFactory(IServiceFactory serviceFactory)
        {
            this.serviceFactory = serviceFactory;
        }

        public T TryResolve<T>(string declarationKey) where T : class, IDeclarationDataPlugin
        {
            // Checking first means an unregistered key returns null, and Resolve only runs for a
            // registration that exists; any error Resolve throws still propagates.
            if (serviceFactory.IsRegistered(typeof(T), declarationKey))
            {
                return serviceFactory.Resolve<T>(declarationKey);
            }
            return null;
        }
    }
}
