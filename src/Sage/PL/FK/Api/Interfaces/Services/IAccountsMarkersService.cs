/*
 * Declares four services over JPK account markers: one assigns, copies, inherits, checks and saves
 * the KR1, KR2 and PD markers of accounts; one handles overriding KR markers; one reads, saves,
 * deletes and calculates RPD rows; one checks account masks. Several marker operations take the
 * balance and profit-and-loss arrangement ids and return rows of account id, account text and
 * marker values.
 */
using System.Collections.Generic;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// JPK KR/PD markers of the accounts plan.
    /// </summary>
    public interface IAccountsMarkersService
    {
        /// <summary>
        /// Each returned tuple pairs an account id and its account text with KR1, KR2 and PD marker
        /// values; the markers to apply come as one tuple.
        /// </summary>
        List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AssignMarkersToAccounts(IList<AccountMarkersOperationArgs> accounts, int balanceArrangementId,
                int profitAndLossArrangementId, (string MarkerKR1, string MarkerKR2, string MarkerPD) selectedMarkers,
                bool isDeleteOperation);

        /// <summary>
        /// Has the same signature as IAccountsPlanRepository.GetAccountsWithBranches, reading the
        /// listed accounts with their branches for a year and the two arrangement ids.
        /// </summary>
        List<AccountWithArrangementsDTO> GetAccountsWithBranches(IList<int> accountsIds, int yearId,
            int balanceArrangementId, int profitAndLossArrangementId);

        /// <summary>
        /// Returns a ValidationResult for the accounts whose KR markers would be copied.
        /// </summary>
        ValidationResult CanCopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy);

        /// <summary>
        /// Takes the same list as CanCopyKRMarkersToAccountsInBranches but returns nothing.
        /// </summary>
        void ValidateCanCopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy);

        /// <summary>
        /// Takes the arrangement ids like AssignMarkersToAccounts and returns rows of the same
        /// shape.
        /// </summary>
        List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            CopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy,
                int balanceArrangementId, int profitAndLossArrangementId);

        /// <summary>
        /// Decides from a single position string alone.
        /// </summary>
        bool CanAutoInheritMarkersToAnalyticalAccounts(string position);

        /// <summary>
        /// The markers to inherit come as one (Kr1, Kr2, Pd) tuple; skipPositionValidation is a
        /// flag the caller sets to skip a position check.
        /// </summary>
        List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AutoInheritMarkersToAnalyticalAccounts(IList<AccountMarkersOperationArgs> accountsToInherit, int balanceArrangementId,
                int profitAndLossArrangementId, (string MarkerKr1, string MarkerKr2, string MarkerPd) markers, bool skipPositionValidation);

        /// <summary>
        /// Unlike IAccountsMarkersExtRepository.SaveAccountsMarkers, this also takes a PD marker
        /// and returns PD values in its rows.
        /// </summary>
        List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            SaveAccountsMarkers(List<(int AccountId, string Account)> accountsIds, short yearId, string markerKR1, string markerKR2, string markerPD);

        /// <summary>
        /// Checks against one JpkMarkersType; the Ext service has the same call without that type.
        /// </summary>
        List<DataFieldMessage> CanAssignMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck,
            JpkMarkersType jpkType);

        /// <summary>
        /// Takes the markers of accounts from an accounting model as a list of
        /// AccountingModelAccountMarkersDTO.
        /// </summary>
        void SaveAccountsMarkersFromAccountingModelToCurrentYear(List<AccountingModelAccountMarkersDTO> accountsMarkersList);

        /// <summary>
        /// The source markers are picked by the given AccountingCostType.
        /// </summary>
        void SaveAccountsMarkersFromXmlByAccountingCost(AccountingCostType accountingCostType);
    }

    /// <summary>
    /// Overriding KR markers (kept apart from the accounts' own markers).
    /// </summary>
    public interface IAccountsMarkersExtService
    {
        /// <summary>
        /// Answers for one year only.
        /// </summary>
        bool IsJpkKRMarkersOverridingEnabled(int yearId);

        List<DataFieldMessage> CanAssignMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck);

        /// <summary>
        /// Its rows hold only the two KR markers and no PD marker.
        /// </summary>
        List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2)> SaveAccountsMarkersExt(
            List<(int AccountId, string Account)> accountsIds, short yearId, string markerKR1, string markerKR2);

        void SaveOverriddenAccountsMarkersKRFromAccountingModelToCurrentYear(List<AccountingModelAccountMarkersDTO> accountsMarkersList);
    }

    /// <summary>
    /// The income and tax reconciliation (RPD) rows of the current year.
    /// </summary>
    public interface IAccountsMarkersRPDService
    {
        IEnumerable<AccountMarkersRPDDTO> GetRPDData();

        void SaveRPDData(IEnumerable<AccountMarkersRPDDTO> dtos);

        void DeleteRPDData(IEnumerable<AccountMarkersRPDDTO> dtos);

        void CalculateRPDAmounts(IList<AccountMarkersRPDDTO> dtos);

        /// <summary>
        /// Takes the same year id and buffer flag as IRPDDataRepository.GetBalancesForPDMarkers.
        /// </summary>
        IEnumerable<RPDCalculatedAmountDTO> GetRPDCalculatedAmounts(int yearId, bool includeBufferData);
    }

    public interface IAccountsMaskValidationService
    {
        /// <summary>
        /// Takes the same arguments as
        /// IAccountsPlanRepository.CheckIfMaskTargetsAnyAccountInSpecificYear.
        /// </summary>
        bool CheckIfMaskTargetsAnyAccountInSpecificYear(int yearId, string accountMask);
    }
}
