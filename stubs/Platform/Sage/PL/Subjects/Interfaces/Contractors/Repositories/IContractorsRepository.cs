// Stand-in for the subjects module's contractor repository (short form).
using System.Collections.Generic;
using Sage.PL.Common.Application;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;

namespace Sage.PL.Subjects.Interfaces.Contractors.Repositories
{
    public interface IContractorsRepository
    {
        IEnumerable<ContractorShortDTO> GetContractorShortDTOs(WorkingContext context);
    }
}
