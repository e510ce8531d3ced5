/*
 * Declaration exception built from a message only, with no inner exception.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    public class ModelForEDeclarationException : DeclarationExceptionBase
    {
        public ModelForEDeclarationException(string message) : base(message)
        {
        }
    }
}
