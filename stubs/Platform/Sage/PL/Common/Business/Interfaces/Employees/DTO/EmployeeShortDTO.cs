// Stand-in for the platform's employee (short form).
namespace Sage.PL.Common.Business.Interfaces.Employees.DTO
{
    public class EmployeeShortDTO
    {
        public int Position { get; set; }
        public string Name { get; set; }
    }
}
