/*
 * Abstract base for the declaration exceptions, deriving from Exception, so callers can catch any
 * of them with a single handler.
 */
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions
{
    [Serializable]
    public abstract class DeclarationExceptionBase : Exception
    {
        public DeclarationExceptionBase()
        {
        }

        public DeclarationExceptionBase(string message) : base(message)
        {
        }

        public DeclarationExceptionBase(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
