// Stand-in for the company module's company-data service, over the in-memory company data.
using System;
using System.Linq;
using Sage.PL.Company.Interfaces.DTO;
using Sage.PL.Company.Interfaces.Services;

namespace FK.Host.Database
{
    public class CompanyDataService : ICompanyDataService
    {
        private readonly InMemoryDatabase db;

        public CompanyDataService(InMemoryDatabase db)
        {
            this.db = db;
        }

        public CompanyDataDTO GetCompanyData()
        {
            return GetCompanyData(DateTime.Today);
        }

        /// <summary>
        /// The version valid on the day: the latest one that starts on or before it.
        /// </summary>
        public CompanyDataDTO GetCompanyData(DateTime date)
        {
            return db.CompanyData.Where(c => c.ValidFrom <= date.Date).OrderBy(c => c.ValidFrom).LastOrDefault();
        }
    }
}
