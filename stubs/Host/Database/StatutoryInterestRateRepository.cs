// Stand-in for the platform's statutory interest rates table.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Metadata.DTO;
using Sage.PL.Common.Business.Interfaces.Metadata.Repositories;

namespace FK.Host.Database
{
    public class StatutoryInterestRateRepository : IStatutoryInterestRateRepository
    {
        private readonly InMemoryDatabase db;

        public StatutoryInterestRateRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<StatutoryInterestRateDTO> GetStatutoryInterestRatetData(ChargingInterestSubject subject)
        {
            return db.StatutoryInterestRates.Where(r => r.Subject == subject).ToList();
        }
    }
}
