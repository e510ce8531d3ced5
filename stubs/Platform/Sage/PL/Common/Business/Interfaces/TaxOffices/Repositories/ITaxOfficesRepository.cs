// Stand-in for the platform's tax office repository (short form).
using System.Collections.Generic;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;

namespace Sage.PL.Common.Business.Interfaces.TaxOffices.Repositories
{
    public interface ITaxOfficesRepository
    {
        IEnumerable<TaxOfficeShortDTO> GetTaxOfficeShortDTOs(WorkingContext context);
    }
}
