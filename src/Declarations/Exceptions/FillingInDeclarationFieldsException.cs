/*
 * Raised when filling declaration fields fails; it requires a message and can optionally wrap the
 * exception that caused it.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    public class FillingInDeclarationFieldsException : DeclarationExceptionBase
    {
        public FillingInDeclarationFieldsException(string message) : base(message)
        {
        }

        public FillingInDeclarationFieldsException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
