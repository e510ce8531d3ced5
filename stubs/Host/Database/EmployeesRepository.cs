// Stand-in for the platform's employees repository, over the in-memory employees.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Application;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.Repositories;

namespace FK.Host.Database
{
    public class EmployeesRepository : IEmployeesRepository
    {
        private readonly InMemoryDatabase db;

        public EmployeesRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IEnumerable<EmployeeShortDTO> GetEmployeeShortDTOs(WorkingContext context)
        {
            return db.Employees.Select(e => new EmployeeShortDTO { Position = e.Position, Name = e.Name }).ToList();
        }
    }
}
