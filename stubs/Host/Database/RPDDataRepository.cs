// Stand-in for the FK RPD repository: turnover of the ledger entries of the year's books (and buffer) summed per PD marker of their accounts.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;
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
            return db.AccountingRecords.Where(r => r.YearId == yearId)
                .Join(db.Documents.Where(d => d.Source == (byte)DocumentSource.Book || includeBufferData && d.Source == (byte)DocumentSource.Buffer),
                    r => (r.YearId, r.DocumentId), d => (d.YearId, d.Id), (r, d) => r)
                .Join(db.AccountsPlan.Where(a => a.YearId == yearId), r => r.Account, a => a.konto, (r, a) => (Record: r, AccountId: a.id))
                .Join(db.AccountMarkers.Where(m => m.YearId == yearId && m.JpkMarkerPD != null),
                    x => x.AccountId, m => m.AccountId, (x, m) => (m.JpkMarkerPD, Wn: x.Record.Side == AccountSide.Wn ? x.Record.Amount : 0, Ma: x.Record.Side == AccountSide.Ma ? x.Record.Amount : 0))
                .GroupBy(x => x.JpkMarkerPD)
                .Select(g => new MarkerBalanceDTO { ZnacznikPd = g.Key, Wn = g.Sum(x => x.Wn), Ma = g.Sum(x => x.Ma) })
                .ToList();
        }
    }
}
