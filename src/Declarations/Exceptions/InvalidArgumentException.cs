/*
 * Declaration error for bad arguments; its only constructor requires both a message and an inner
 * exception.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    public class InvalidArgumentException : DeclarationExceptionBase
    {
        public InvalidArgumentException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
