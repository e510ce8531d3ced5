// Stand-in for the FK document definition repository, over the in-memory definitions per year.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DocumentDefinitionRepository : IDocumentDefinitionRepository
    {
        private readonly InMemoryDatabase db;

        public DocumentDefinitionRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<DocumentDefinitionDTO> ReadDocumentDefinitions(short yearId)
        {
            return db.DocumentDefinitions.Where(d => d.YearId == yearId).Select(InMemoryDatabase.Copy).ToList();
        }

        public DocumentDefinitionDTO ReadDocumentDefinition(short yearId, string shortcut, DocumentPattern pattern)
        {
            var definition = db.DocumentDefinitions.FirstOrDefault(d => d.YearId == yearId && d.DocumentShortcut == shortcut && d.DocumentPattern == pattern);
            return definition == null ? null : InMemoryDatabase.Copy(definition);
        }
    }
}
