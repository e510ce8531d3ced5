// Stand-in for the FK marker repository, over the in-memory marker tables.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class MarkerRepository : IMarkerRepository
    {
        private readonly InMemoryDatabase db;

        public MarkerRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<MarkerDTO> ReadAllContractorMarkers() => Copy(db.ContractorMarkers);
        public IEnumerable<MarkerDTO> ReadAllDocumentMarkers() => Copy(db.DocumentMarkers);
        public IEnumerable<MarkerDTO> ReadAllRegisterMarkers() => Copy(db.RegisterMarkers);
        public IEnumerable<MarkerDTO> ReadAllSettlementMarkers() => Copy(db.SettlementMarkers);

        private static List<MarkerDTO> Copy(List<MarkerDTO> table)
        {
            return table.OrderBy(m => m.Id).Select(InMemoryDatabase.Copy).ToList();
        }
    }
}
