// Stand-in for the company module's company data service, over the in-memory database's one company.
using System;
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
            return db.Company;
        }

        public CompanyDataDTO GetCompanyData(DateTime date)
        {
            return db.Company;
        }
    }
}
