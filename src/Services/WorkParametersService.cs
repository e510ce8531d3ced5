/*
 * Implements the work-parameter lookup by throwing NotSupportedException for every id, null
 * included.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    using Sage.PL.Common.Metadata.API.Services;
    using System;

    public class WorkParametersService : IWorkParametersService
    {
        public object GetWorkParameterValue(string id)
        {
            throw new NotSupportedException();
        }
    }
}
