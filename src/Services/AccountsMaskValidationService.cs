/*
 * Answers whether an account mask matches any account in a given year by handing the question to
 * the accounts-plan repository, after answering false for a null or empty mask.
 */
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Implementacja serwisu sprawdzającego, czy maska konta wskazuje jakiekolwiek konto w danym roku
	/// </summary>
	public class AccountsMaskValidationService : IAccountsMaskValidationService
	{
		private readonly IAccountsPlanRepository _accountsPlanRepository;

		public AccountsMaskValidationService(IAccountsPlanRepository accountsPlanRepository)
		{
			_accountsPlanRepository = accountsPlanRepository;
		}

		public bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string accountMask)
		{
			// A null or empty mask yields false without a repository call.
			if (string.IsNullOrEmpty(accountMask))
			{
				return false;
			}
			return _accountsPlanRepository.CheckIfMaskTargetsAnyAccountInSpecificYear(yearId, accountMask);
		}
	}
}
