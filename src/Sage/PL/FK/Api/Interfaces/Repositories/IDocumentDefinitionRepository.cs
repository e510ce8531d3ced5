/*
 * Reads the document definitions of a year, either all of them or the one matching a shortcut and
 * a DocumentPattern.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IDocumentDefinitionRepository
    {
        IList<DocumentDefinitionDTO> ReadDocumentDefinitions(short yearId);
        DocumentDefinitionDTO ReadDocumentDefinition(short yearId, string shortcut, DocumentPattern pattern);
    }
}
