/*
 * Contract that registers declaration model types under string keys and returns a declaration
 * model for a key.
 */
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDeclarationModelProvider
    {
        IDeclarationModel GetDeclarationModel(string declarationKey);
        void RegisterDeclarationModel<T>(string key) where T : IDeclarationModel;
    }
}
