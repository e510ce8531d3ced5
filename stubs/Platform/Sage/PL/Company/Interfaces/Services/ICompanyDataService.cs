// Stand-in for the company module's company-data service.
using System;
using Sage.PL.Company.Interfaces.DTO;

namespace Sage.PL.Company.Interfaces.Services
{
    public interface ICompanyDataService
    {
        CompanyDataDTO GetCompanyData();
        CompanyDataDTO GetCompanyData(DateTime date);
    }
}
