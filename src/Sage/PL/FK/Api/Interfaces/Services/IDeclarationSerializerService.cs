/*
 * Writes a declaration, picked by key, id and data Guid, to an XML file.
 */
using System;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IDeclarationSerializerService
    {
        void SerializeDeclarationToXml(string declarationKey, int declarationId, Guid dataGuid, string xmlFilePath);
    }
}
