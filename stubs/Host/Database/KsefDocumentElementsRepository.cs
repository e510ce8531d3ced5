// Stand-in for the FK repository of the documents' KSeF elements, over the in-memory table.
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
            return db.KsefDocumentElements.Where(e => set.Contains(e.guidEarch))
                .Select(e => new KsefInvoiceStatusDTO { guidEarch = e.guidEarch, statusKsef = e.statusKsef }).ToList();
        }
    }
}
