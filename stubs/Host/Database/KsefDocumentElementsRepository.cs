// Stand-in for the FK repository of the documents' KSeF elements: the KSeF columns of the in-memory documents.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class KsefDocumentElementsRepository : IKsefDocumentElementsRepository
    {
        private readonly InMemoryDatabase db;

        public KsefDocumentElementsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<KsefInvoiceStatusDTO> ReadInvoicesStatusById(IEnumerable<Guid> ids)
        {
            var set = new HashSet<Guid>(ids);
            return db.Documents.Where(d => d.ExternalGuid.HasValue && set.Contains(d.ExternalGuid.Value))
                .Select(d => new KsefInvoiceStatusDTO { guidEarch = d.ExternalGuid.Value, statusKsef = d.KsefStatus }).ToList();
        }
    }
}
