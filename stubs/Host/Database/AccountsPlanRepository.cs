// Stand-in for the FK accounts-plan repository, over the in-memory accounts plan, arrangement positions and markers.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class AccountsPlanRepository : IAccountsPlanRepository
    {
        private const string NoDefinition = "brak definicji pozycji";
        private readonly InMemoryDatabase db;

        public AccountsPlanRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public List<AccountWithArrangementsDTO> GetAccountsWithBranches(IList<int> accountsIds, int yearId,
            int balanceArrangementId, int profitAndLossArrangementId)
        {
            var year = db.AccountsPlan.Where(a => a.YearId == yearId).ToList();
            var roots = year.Where(a => accountsIds.Contains(a.id)).ToList();
            return year.Where(a => roots.Any(r => a.konto == r.konto || a.konto.StartsWith(r.konto + "-")))
                .OrderBy(a => a.konto)
                .Select(a =>
                {
                    var markers = db.AccountMarkers.FirstOrDefault(m => m.YearId == yearId && m.AccountId == a.id);
                    return new AccountWithArrangementsDTO
                    {
                        AccountId = a.id,
                        YearId = yearId,
                        Account = a.konto,
                        JpkMarkerKR1 = markers?.JpkMarkerKR1,
                        JpkMarkerKR2 = markers?.JpkMarkerKR2,
                        JpkMarkerPD = markers?.JpkMarkerPD,
                        Note = markers?.Note,
                        IsImportantNote = markers?.IsImportantNote,
                        MarkersExist = markers != null,
                        Position1Description = Position(yearId, balanceArrangementId, a.id),
                        Position2Description = Position(yearId, profitAndLossArrangementId, a.id),
                        RemarksFlags = a.flagi,
                        Level0 = a.syntet,
                        Level1 = a.wart1,
                        Level2 = a.wart2,
                        Level3 = a.wart3,
                        Level4 = a.wart4,
                        Level5 = a.wart5
                    };
                }).ToList();
        }

        private string Position(int yearId, int arrangementId, int accountId)
        {
            return db.ArrangementPositions.FirstOrDefault(p => p.YearId == yearId && p.ArrangementId == arrangementId && p.AccountId == accountId)
                ?.Description ?? NoDefinition;
        }

        public List<AccountsPlanDTO> GetAccountsByYear(int yearId)
        {
            return db.AccountsPlan.Where(a => a.YearId == yearId).ToList();
        }

        public bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string accountMask)
        {
            var pattern = new Regex("^" + Regex.Escape(accountMask).Replace("\\*", ".*").Replace("\\?", ".") + "$");
            return db.AccountsPlan.Any(a => a.YearId == yearId && pattern.IsMatch(a.konto));
        }
    }
}
