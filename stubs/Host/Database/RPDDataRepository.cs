// Stand-in for the FK RPD repository: turnover of the postings of the year summed per PD marker of their accounts.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class RPDDataRepository : IRPDDataRepository
    {
        private readonly InMemoryDatabase db;

        public RPDDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<MarkerBalanceDTO> GetBalancesForPDMarkers(int yearId, bool includeBufferData)
        {
            return db.AccountPostings.Where(p => p.YearId == yearId && (includeBufferData || !p.InBuffer))
                .Join(db.AccountMarkers.Where(m => m.YearId == yearId && m.JpkMarkerPD != null),
                    p => p.AccountId, m => m.AccountId, (p, m) => (m.JpkMarkerPD, p.Wn, p.Ma))
                .GroupBy(x => x.JpkMarkerPD)
                .Select(g => new MarkerBalanceDTO { ZnacznikPd = g.Key, Wn = g.Sum(x => x.Wn), Ma = g.Sum(x => x.Ma) })
                .ToList();
        }
    }
}
