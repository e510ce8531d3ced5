// Stand-in for the platform's employee repository (short form).
using System.Collections.Generic;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;

namespace Sage.PL.Common.Business.Interfaces.Employees.Repositories
{
    public interface IEmployeesRepository
    {
        IEnumerable<EmployeeShortDTO> GetEmployeeShortDTOs(WorkingContext context);
    }
}
