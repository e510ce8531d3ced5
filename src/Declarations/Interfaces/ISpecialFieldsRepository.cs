/*
 * Contract that reads the special field definitions for a declaration type and version, both given
 * as strings, and returns them as a read-only collection.
 */
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces
{
    public interface ISpecialFieldsRepository
    {
        IReadOnlyCollection<SpecialFieldDefinition> ReadAllSpecialFields(string declarationType, string declarationVersion);
    }
}
