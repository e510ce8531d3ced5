// Stand-in for the platform's tax offices repository, over the in-memory tax offices.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.Repositories;

namespace FK.Host.Database
{
    public class TaxOfficesRepository : ITaxOfficesRepository
    {
        private readonly InMemoryDatabase db;

        public TaxOfficesRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<TaxOfficeShortDTO> GetTaxOfficeShortDTOs(WorkingContext context)
        {
            return db.TaxOffices.Select(t => new TaxOfficeShortDTO { Position = t.Position, Name = t.Name }).ToList();
        }
    }
}
