/*
 * Declaration error whose only constructor requires a message together with the exception that
 * caused it.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    public class SerializerForEDeclarationException : DeclarationExceptionBase
    {
        public SerializerForEDeclarationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
