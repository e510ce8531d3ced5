// The KSeF tables of the in-memory database: the booking templates,
// the templates assigned to KSeF invoices, the import profiles with their logs and mappings, and the
// VAT settlement settings.
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<BookingTemplateDTO> BookingTemplates { get; } = new List<BookingTemplateDTO>();
        public List<KsefReconciliationTemplateDTO> KsefReconciliationTemplates { get; } = new List<KsefReconciliationTemplateDTO>();
        public List<ImportProfileDTO> ImportProfiles { get; } = new List<ImportProfileDTO>();
        public List<ImportLogDTO> ImportLogs { get; } = new List<ImportLogDTO>();
        public List<ImportReconciliationDTO> ImportReconciliations { get; } = new List<ImportReconciliationDTO>();
        public List<VatSettlementSettingDTO> VatSettlementSettings { get; } = new List<VatSettlementSettingDTO>();
    }
}
