// The KSeF tables of the in-memory database: the KSeF elements of documents.
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<KsefInvoiceStatusDTO> KsefDocumentElements { get; } = new List<KsefInvoiceStatusDTO>();
    }
}
