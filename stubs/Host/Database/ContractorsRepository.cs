// Stand-in for the subjects module's contractors repository, over the in-memory contractors.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Application;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;

namespace FK.Host.Database
{
    public class ContractorsRepository : IContractorsRepository
    {
        private readonly InMemoryDatabase db;

        public ContractorsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<ContractorShortDTO> GetContractorShortDTOs(WorkingContext context)
        {
            return db.Contractors.Select(c => new ContractorShortDTO { Position = c.Position, Name = c.Name, Nip = c.Nip }).ToList();
        }
    }
}
