// Stand-in for the FK repository of filter parameters, tax rates and thresholds: the numbering of document types per year.
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class FilterParametersOrTaxRateAndThresholdDataRepository : IFilterParametersOrTaxRateAndThresholdDataRepository
    {
        private readonly InMemoryDatabase db;

        public FilterParametersOrTaxRateAndThresholdDataRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public NumberingTemplateType? ReadNumberingTemplateType(short yearId, string shortcut)
        {
            return db.DocumentNumberings.FirstOrDefault(n => n.YearId == yearId && n.Shortcut == shortcut)?.Type;
        }
    }
}
