// Stand-in for the FK repository of contractor data stored with documents, over the in-memory rows of all years.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DocumentContractorDataRepository : IDocumentContractorDataRepository
    {
        private readonly InMemoryDatabase db;

        public DocumentContractorDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<DocumentContractorDataDTO> ReadContractorDataFromMultipleYears(string nip)
        {
            return db.DocumentContractorData.Where(c => c.Nip == nip).Select(InMemoryDatabase.Copy).ToList();
        }

        public int CreateContractorData(DocumentContractorDataDTO contractorData)
        {
            var row = InMemoryDatabase.Copy(contractorData);
            row.Id = db.DocumentContractorData.Select(c => c.Id).DefaultIfEmpty().Max() + 1;
            db.DocumentContractorData.Add(row);
            return row.Id;
        }
    }
}
