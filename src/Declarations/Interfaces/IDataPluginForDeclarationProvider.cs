/*
 * Contract for getting the data plugin that serves a given declaration key.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDataPluginForDeclarationProvider
    {
        IDeclarationDataPlugin GetDataPluginForDeclaration(string declarationKey);
    }
}
