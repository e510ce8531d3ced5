/*
 * Contract for serializing a declaration model, either to the file at a given path or to a
 * returned string.
 */
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDeclarationSerializer
    {
        void SerializeToFile(IDeclarationModel declarationModel, string xmlPath);
        string SerializeToString(IDeclarationModel declarationModel);
    }
}
