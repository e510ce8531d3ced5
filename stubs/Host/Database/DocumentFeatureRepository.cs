// Stand-in for the FK document feature repository, over the in-memory document features.
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DocumentFeatureRepository : IDocumentFeatureRepository
    {
        private readonly InMemoryDatabase db;

        public DocumentFeatureRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public void CreateDocumentFeature(DocumentFeaturesDTO documentFeature)
        {
            db.DocumentFeatures.Add(InMemoryDatabase.Copy(documentFeature));
        }
    }
}
