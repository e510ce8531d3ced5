/*
 * Lookups for a JPK_KR_PD export: accounts by number string or by contractor account tuple, the
 * whole accounts plan, contractors, employees, tax offices and dictionary elements by position,
 * and dictionary kind and element names by id.
 */
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// The accounts plan and lookup names for one JPK_KR_PD export, read once and kept in memory.
	/// </summary>
	public interface IJpkKrPdDataSourceWithCache
	{
		/// <summary>
		/// Empties the data kept in memory.
		/// </summary>
		void ClearCache();
		/// <summary>
		/// The account number comes as a tuple of the syntet value and five wart values.
		/// </summary>
		AccountsPlanDTO GetContractorAccountPlanByAccountNumber((int syntet, int wart1, int wart2, int wart3, int wart4, int wart5) accountNumber);
		AccountsPlanDTO GetAccountByAccountNumber(string accountNumber);
		List<AccountsPlanDTO> GetAccountsPlan();
		ContractorShortDTO GetContractor(int position);
		EmployeeShortDTO GetEmployee(int position);
		TaxOfficeShortDTO GetTaxOffice(int position);
		DictionaryElement GetDictionaryElement(int dictionaryId, int position);
		string GetDictionaryKindName(int kindId);
		string GetElementNameFromCache(int kindId, int position);
	}
}
