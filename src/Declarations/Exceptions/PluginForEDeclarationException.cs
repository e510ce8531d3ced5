/*
 * Thrown by DeclarationDataPluginBase when the model is missing or field values cannot be read; an
 * inner exception is optional.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    public class PluginForEDeclarationException : DeclarationExceptionBase
    {
        public PluginForEDeclarationException(string message) : base(message)
        {
        }

        public PluginForEDeclarationException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
