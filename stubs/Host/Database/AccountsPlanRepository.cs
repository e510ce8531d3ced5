// Stand-in for the FK accounts plan repository, over the in-memory accounts plan.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class AccountsPlanRepository : IAccountsPlanRepository
    {
        private readonly InMemoryDatabase db;

        public AccountsPlanRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public List<AccountsPlanDTO> GetAccountsByYear(int yearId)
        {
            return db.AccountsPlan.Where(a => a.YearId == yearId).ToList();
        }
    }
}
