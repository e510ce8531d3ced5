/*
 * Contract for a declaration data plugin: it fills a declaration model from the data identified by
 * a declaration id and a data guid, and validates the data of a declaration given its id, type and
 * type number.
 */
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.Interfaces.Services;
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface IDeclarationDataPlugin
    {
        void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid);
        ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber);
    }
}
