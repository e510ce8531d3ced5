// The company data.
using System.Collections.Generic;
using Sage.PL.Company.Interfaces.DTO;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        /// <summary>
        /// The company's data, each version valid from its ValidFrom day.
        /// </summary>
        public List<CompanyDataDTO> CompanyData { get; } = new List<CompanyDataDTO>();
    }
}
