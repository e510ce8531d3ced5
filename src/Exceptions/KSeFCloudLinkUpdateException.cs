/*
 * Defines a serializable exception that carries a message together with the exception that caused
 * it.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Exceptions
{
    using System;

    [Serializable]
    public class KSeFCloudLinkUpdateException : Exception
    {
        public KSeFCloudLinkUpdateException(string message, Exception innerException) 
            : base (message, innerException) 
        { 
        }
    }
}
