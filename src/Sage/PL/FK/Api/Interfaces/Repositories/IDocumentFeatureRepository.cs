/*
 * Creates one document features row from the given DTO.
 */
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IDocumentFeatureRepository
    {
        void CreateDocumentFeature(DocumentFeaturesDTO documentFeature);
    }
}
