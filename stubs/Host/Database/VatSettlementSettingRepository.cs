// Stand-in for the FK repository of VAT settlement settings, over the in-memory table.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class VatSettlementSettingRepository : IVatSettlementSettingRepository
    {
        private readonly InMemoryDatabase db;

        public VatSettlementSettingRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<VatSettlementSettingDTO> ReadVatSettlementSettingForRegisterSettingKind(short yearId, RegisterSettingKind kind)
        {
            return db.VatSettlementSettings.Where(s => s.YearId == yearId && s.Kind == kind).ToList();
        }
    }
}
