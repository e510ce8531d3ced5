/*
 * Pairs an amount and its currency amount with the account side it is expected on and a
 * contractor-account flag.
 */
using Sage.PL.FK.Api.Interfaces.Constants;

namespace Sage.PL.FK.Api.ApplicationLayer.Helpers
{
	public class KSefAmountHelper
	{
		/// <summary>
		/// Nullable although the constructor always sets it, so it can be cleared later.
		/// </summary>
		public AccountSide? ExpectedSide { get; set; }
		public decimal Amount { get; set; }
		public decimal CurrencyAmount { get; set; }
		public bool ContractorAccount { get; set; }

		public KSefAmountHelper(AccountSide expectedSide, decimal amount, decimal currencyAmount, bool contractorAccount = false)
		{
			ExpectedSide = expectedSide;
			Amount = amount;
			CurrencyAmount = currencyAmount;
			ContractorAccount = contractorAccount;
		}
	}
}
