using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IAccountsPlanRepository
    {
        /// <summary>
        /// The listed accounts and every account below them, with their markers and their
        /// positions in the two arrangements.
        /// </summary>
        List<AccountWithArrangementsDTO> GetAccountsWithBranches(IList<int> accountsIds, int yearId,
            int balanceArrangementId, int profitAndLossArrangementId);

        List<AccountsPlanDTO> GetAccountsByYear(int yearId);

        /// <summary>
        /// Whether any account number of the year matches the mask ('*' any text, '?' one character).
        /// </summary>
        bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string accountMask);
    }

    public interface IAccountsMarkersExtRepository
    {
        /// <summary>
        /// Writes the overriding KR markers of the accounts (null keeps, empty clears) and returns the rows.
        /// </summary>
        List<AccountMarkersExtDTO> SaveAccountsMarkers(List<(int AccountId, string Account)> accountsIds, short yearId,
            string markerKR1, string markerKR2);
    }

    public interface IRPDDataRepository
    {
        /// <summary>
        /// Debit and credit turnover of the year per PD marker, from approved postings and, when
        /// asked, the buffer.
        /// </summary>
        IEnumerable<MarkerBalanceDTO> GetBalancesForPDMarkers(int yearId, bool includeBufferData);
    }
}
