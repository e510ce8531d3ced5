// Stand-in for the FK one-time contractor repository, over the in-memory one-time contractors of each year.
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class OneTimeContractorRepository : IOneTimeContractorRepository
    {
        private readonly InMemoryDatabase db;

        public OneTimeContractorRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public OneTimeContractorDTO ReadOneTimeContractor(int id)
        {
            var contractor = db.OneTimeContractors.FirstOrDefault(c => c.Id == id);
            return contractor == null ? null : InMemoryDatabase.Copy(contractor);
        }

        public OneTimeContractorDTO ReadOneTimeContractor(string nip, short yearId)
        {
            var contractor = db.OneTimeContractors.FirstOrDefault(c => c.Nip == nip && c.YearId == yearId);
            return contractor == null ? null : InMemoryDatabase.Copy(contractor);
        }
    }
}
