// Stand-in for the company module's company data.
namespace Sage.PL.Company.Interfaces.DTO
{
    public class CompanyDataDTO
    {
        public string Name { get; set; }
        public string Nip { get; set; }
        public AddressDTO Address { get; set; }
    }
}
