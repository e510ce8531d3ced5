// Stand-in for the FK repository of overriding KR markers, over the in-memory table of them.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class AccountsMarkersExtRepository : IAccountsMarkersExtRepository
    {
        private readonly InMemoryDatabase db;

        public AccountsMarkersExtRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        /// <summary>
        /// Per account of the year: null keeps a marker, empty clears it, text sets it; a row is
        /// created only when it gets a marker.
        /// </summary>
        public List<AccountMarkersExtDTO> SaveAccountsMarkers(List<(int AccountId, string Account)> accountsIds, short yearId,
            string markerKR1, string markerKR2)
        {
            var saved = new List<AccountMarkersExtDTO>();
            lock (db.AccountMarkersExt)
            {
                foreach (var account in accountsIds)
                {
                    var row = db.AccountMarkersExt.FirstOrDefault(m => m.YearId == yearId && m.Account == account.Account);
                    var kr1 = markerKR1 == string.Empty ? null : markerKR1 ?? row?.JpkMarkerKR1;
                    var kr2 = markerKR2 == string.Empty ? null : markerKR2 ?? row?.JpkMarkerKR2;
                    if (row == null)
                    {
                        if (kr1 == null && kr2 == null)
                        {
                            continue;
                        }
                        row = new AccountMarkersExtDTO { YearId = yearId, Account = account.Account };
                        db.AccountMarkersExt.Add(row);
                    }
                    row.AccountId = account.AccountId;
                    row.JpkMarkerKR1 = kr1;
                    row.JpkMarkerKR2 = kr2;
                    saved.Add(new AccountMarkersExtDTO { YearId = row.YearId, AccountId = row.AccountId, Account = row.Account, JpkMarkerKR1 = kr1, JpkMarkerKR2 = kr2 });
                }
            }
            return saved;
        }
    }
}
