// Stand-in for the company module's company data.
using System;

namespace Sage.PL.Company.Interfaces.DTO
{
    public class CompanyDataDTO
    {
        /// <summary>
        /// The day from which these data hold.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public string Nip { get; set; }
        public string Name { get; set; }
        public string Regon { get; set; }
        public AddressDTO Address { get; set; }
    }
}
