/*
 * Generic lookup of a declaration data plugin of type T by declaration key.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDeclarationDataPluginFactory
    {
        T TryResolve<T>(string declarationKey) where T : class, IDeclarationDataPlugin;
    }
}
