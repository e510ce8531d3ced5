/*
 * Declares a contract that checks a year definition exists for the year reached through a
 * YearIterator, returning the result and its messages through the out list.
 */
using System.Collections.Generic;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IYearDefinitionValidationService
    {
        bool YearDefinitionExistsValidation(YearIterator yearIterator, out List<DataFieldMessage> validationdMessages);
    }
}
