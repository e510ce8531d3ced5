// Stand-in for the FK VAT register definition repository, over the in-memory definitions.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class VatRegisterDefinitionRepository : IVatRegisterDefinitionRepository
    {
        private readonly InMemoryDatabase db;

        public VatRegisterDefinitionRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<VatRegisterDefinitionDTO> ReadAllVatRegisterDefinitions()
        {
            return db.VatRegisterDefinitions.OrderBy(d => d.Id).ToList();
        }

        public IList<VatRegisterDefinitionDTO> ReadAllNonBlokcingVatRegisterDefinitions()
        {
            return db.VatRegisterDefinitions.Where(d => !d.Blocking).OrderBy(d => d.Id).ToList();
        }
    }
}
