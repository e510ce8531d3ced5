// Stand-in for the company module's service of the company's data.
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
