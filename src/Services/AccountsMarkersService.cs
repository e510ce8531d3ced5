/*
 * Assigns, copies and seeds JPK KR and PD marker rows for chart-of-accounts entries, and checks
 * whether a selection may receive them. Marker values follow one rule throughout: null leaves a
 * marker unchanged, an empty string clears it, and any other string overwrites it. KR assignments
 * either spread through whole account branches (auto-inherit, built on SelectAccountsBranchesRoots
 * and GetAccountsForAutoInherit) or go straight to SaveAccountsMarkers, while PD assignments
 * always go straight there. Reads go through the accounts-plan repository and writes through the
 * generic marker repository. The user-driven write paths wrap their repository calls in a
 * TransactionScope that is completed only after that batch's writes succeed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Transactions;
using System.Xml;
using Sage.PL.App.Interfaces;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class AccountsMarkersService : IAccountsMarkersService
    {
        /// <summary>
        /// Supplies accounts with their branches and arrangement positions, and the per-year
        /// account plan used when seeding markers.
        /// </summary>
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        /// <summary>
        /// Reads, creates and updates marker rows; callers match rows either by AccountId from the
        /// plan or by the Account text within a year.
        /// </summary>
        private readonly IGenericRepository<AccountMarkersDTO> _accountMarkersRepository;
        private readonly IDateProvider _dateProvider;
        /// <summary>
        /// Only used to locate the application folder that holds the XML marker models.
        /// </summary>
        private readonly IApplicationFolders _applicationFolders;
        /// <summary>
        /// These four descriptions denote a position that is not a concrete arrangement position;
        /// they are compared by exact, case-sensitive string equality in
        /// CanAutoInheritMarkersToAnalyticalAccounts and CanAssignKRMarkersToAccounts.
        /// </summary>
        private const string NoDefinition = "brak definicji pozycji";
        private const string FromTheSyntheticLevel = "wchodzi z poziomu syntetyki";
        private const string FromALowerLevel = "wchodzi z niższego poziomu";
        private const string FromAHigherLevel = "wchodzi z wyższego poziomu";
        /// <summary>
        /// Texts placed into DataFieldMessage results by the KR and PD availability checks below.
        /// </summary>
        private const string AccountContainingDictionaryOrDirectoryItem = "Wybrano co najmniej jedno konto, na którym znajduje się element słownika lub kartoteki. Nie jest możliwe nadawanie znaczników do takiego konta. Aby nadać znacznik do konta, na którym znajdują się elementy słownika lub kartoteki, należy nadać znacznik do konta nadrzędnego, wskazany znacznik zostanie odziedziczony do ostatniego poziomu analityki.";
        private const string NoDefinitionOfPosition = "Wybrano konto z \"Brak definicji pozycji\". Przed nadaniem  znacznika sugerowane jest podpięcie konta do pozycji w układzie.";
        private const string DifferentTypeAccountsOrNoDefinitionOfPosition = "Wybrano konta różnego typu lub konta nie mające wskazanej konkretnej pozycji. Należy wybrać konta tego samego typu, podpięte do tej samej, konkretnej pozycji, aby zbiorczo nadać znaczniki KR.";
        private const string BalanceTypeAccountForJpkPd = "Wybrano co najmniej jedno konto bilansowe. Konta bilansowe nie powinny mieć znaczników PD.";
        private const string NonTaxAccountNotForJpkPd = "Wybrano co najmniej jedno konto bez oznaczenia \"Konta niepodatkowe\". Dla spójności danych zalecane jest, by konto ze znacznikiem PD było wskazane w funkcjonalności Konta niepodatkowe.";
        private const string LowerLevelMarkerOverwriteWarning = "Jeśli do konta na niższym poziomie analityki nadano już znaczniki PD, kopiowanie znacznika z konta wyższego poziomu spowoduje jego nadpisanie.";
        private const string AccountHasDictionaryAncestor = "Wybrano co najmniej jedno konto znajdujące się pod słownikiem. Nie jest możliwe nadanie znacznika do takiego konta. Aby nadać znacznik do konta, które znajduje się pod słownikiem, należy nadać znacznik do konta nadrzędnego, wskazany znacznik zostanie odziedziczony do ostatniego poziomu analityki.";

        public AccountsMarkersService(IAccountsPlanRepository accountsPlanRepository,
            IGenericRepository<AccountMarkersDTO> accountMarkersRepository, IDateProvider dateProvider,
            IApplicationFolders applicationFolders)
        {
            _accountMarkersRepository = accountMarkersRepository;
            _accountsPlanRepository = accountsPlanRepository;
            _dateProvider = dateProvider;
            _applicationFolders = applicationFolders;
        }

        /// <summary>
        /// Entry point for bulk assign or delete. In selectedMarkers, null means "not chosen", so
        /// an all-null tuple is a no-op that returns an empty list, and choosing any KR marker
        /// together with PD throws ArgumentException. Example: (null, "", null) with
        /// isDeleteOperation true takes the KR path and clears KR2 on each account while keeping
        /// KR1 and PD. The returned tuples describe each marker row written, with its final values.
        /// </summary>
        public List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AssignMarkersToAccounts(IList<AccountMarkersOperationArgs> accounts, int balanceArrangementId,
                int profitAndLossArrangementId, (string MarkerKR1, string MarkerKR2, string MarkerPD) selectedMarkers,
                bool isDeleteOperation)
        {
            if (selectedMarkers.MarkerKR1 == null && selectedMarkers.MarkerKR2 == null &&
                selectedMarkers.MarkerPD == null)
            {
                return new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2,
                    string JpkMarkerPD)>();
            }

            // Presence, not content, decides the kind: an empty string counts as chosen, because
            // it means "clear this marker".
            var isKRMarkers = selectedMarkers.MarkerKR1 != null || selectedMarkers.MarkerKR2 != null;
            var isPDMarkers = selectedMarkers.MarkerPD != null;
            if (isKRMarkers && isPDMarkers)
            {
                throw new ArgumentException("Nie można nadawać ani usuwać znaczników KR i PD jednocześnie.");
            }

            if (isKRMarkers)
            {
                return AssignKRMarkersToAccounts(accounts, balanceArrangementId, profitAndLossArrangementId,
                    selectedMarkers, isDeleteOperation);
            }

            return AssignPDMarkersToAccounts(accounts, selectedMarkers);
        }

        /// <summary>
        /// Routing depends only on the first account. When assigning and its Position1Description
        /// is a concrete position, the whole selection is auto-inherited down its branches with
        /// position validation. Otherwise (every delete, or a placeholder position), dictionary
        /// accounts still go through auto-inherit without position validation, and the rest are
        /// written directly through SaveAccountsMarkers with no branch spreading.
        /// </summary>
        private List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AssignKRMarkersToAccounts(IList<AccountMarkersOperationArgs> accounts, int balanceArrangementId,
                int profitAndLossArrangementId,
                (string MarkerKr1, string MarkerKr2, string MarkerPd) selectedMarkers, bool isDeleteOperation)
        {
            var assignedAccounts =
                new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>();
            var firstAccount = accounts.FirstOrDefault();
            // An empty selection writes nothing.
            if (firstAccount == null)
            {
                return assignedAccounts;
            }

            if (!isDeleteOperation && CanAutoInheritMarkersToAnalyticalAccounts(firstAccount.Position1Description))
            {
                var registersArgs = AutoInheritMarkersToAnalyticalAccounts(accounts, balanceArrangementId,
                    profitAndLossArrangementId, selectedMarkers, false);
                assignedAccounts.AddRange(registersArgs);
            }
            else
            {
                var yearId = firstAccount.YearId;
                // Accounts with IsDictionary above zero are sent through auto-inherit so the
                // change reaches their whole branch, even on delete; accounts with zero are saved
                // on their own.
                var accountsWithDictionary = accounts.Where(acc => acc.IsDictionary > 0).ToList();
                var accountsWithoutDictionary = accounts.Where(acc => acc.IsDictionary == 0).ToList();
                if (accountsWithDictionary.Count > 0)
                {
                    var registersArgs = AutoInheritMarkersToAnalyticalAccounts(accountsWithDictionary,
                        balanceArrangementId, profitAndLossArrangementId, selectedMarkers, true);
                    assignedAccounts.AddRange(registersArgs);
                }

                if (accountsWithoutDictionary.Count > 0)
                {
                    var accountsIds = accountsWithoutDictionary.Select(d => (d.AccountId, d.Account)).ToList();

                    // The first account's year is applied to every account; the cast to short
                    // matches SaveAccountsMarkers' signature.
                    var registersArgs = SaveAccountsMarkers(accountsIds, (short) yearId, selectedMarkers.MarkerKr1,
                        selectedMarkers.MarkerKr2, selectedMarkers.MarkerPd);

                    assignedAccounts.AddRange(registersArgs);
                }
            }

            return assignedAccounts;
        }

        /// <summary>
        /// PD markers are never spread through branches: the selected accounts are written directly
        /// in the first account's year. The KR values in selectedMarkers are null here, as the
        /// caller enforces, so existing KR markers stay untouched.
        /// </summary>
        private List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AssignPDMarkersToAccounts(IList<AccountMarkersOperationArgs> accounts,
                (string MarkerKr1, string MarkerKr2, string MarkerPd) selectedMarkers)
        {
            var firstAccount = accounts.FirstOrDefault();
            if (firstAccount == null)
            {
                return new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2,
                    string JpkMarkerPD)>();
            }

            var yearId = firstAccount.YearId;
            var accountsIds = accounts.Select(d => (d.AccountId, d.Account)).ToList();

            return SaveAccountsMarkers(accountsIds, (short) yearId, selectedMarkers.MarkerKr1, selectedMarkers.MarkerKr2,
                selectedMarkers.MarkerPd);
        }

        /// <summary>
        /// Thin pass-through to the repository; its result is used both by the copy path and,
        /// through GetAccountsForAutoInherit, by auto-inherit as the requested accounts plus their
        /// branches.
        /// </summary>
        public List<AccountWithArrangementsDTO> GetAccountsWithBranches(IList<int> accountsIds, int yearId,
            int balanceArrangementId, int profitAndLossArrangementId)
        {
            return _accountsPlanRepository.GetAccountsWithBranches(accountsIds, yearId, balanceArrangementId,
                profitAndLossArrangementId);
        }

        /// <summary>
        /// Collects errors instead of throwing. A missing selection and incomplete account data
        /// (AccountId zero or less, or empty Account) return at once; the year check and the KR
        /// check both run, so one result can hold two errors. Passing needs a single year and at
        /// least one account with a non-empty KR1 or KR2.
        /// </summary>
        public ValidationResult CanCopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy)
        {
            var validationResult = new ValidationResult();
            if (accountsToCopy == null || accountsToCopy.Count == 0)
            {
                validationResult.Errors.Add("Nie wybrano kont.");
                return validationResult;
            }

            if (accountsToCopy.Any(d => d.AccountId <= 0 || string.IsNullOrEmpty(d.Account)))
            {
                validationResult.Errors.Add("Brak danych konta.");
                return validationResult;
            }

            // Every account is compared with the first one's year; e.g. years 5, 5 and 6 add one
            // error.
            var yearId = accountsToCopy[0].YearId;
            if (accountsToCopy.Any(d => d.YearId != yearId))
            {
                validationResult.Errors.Add("Wybrano konta z różnych lat obrachunkowych.");
            }

            if (!accountsToCopy.Any(d => !string.IsNullOrEmpty(d.JpkMarkerKR1) || !string.IsNullOrEmpty(d.JpkMarkerKR2)))
            {
                validationResult.Errors.Add("Nie wybrano kont posiadających znacznik KR.");
            }

            return validationResult;
        }

        /// <summary>
        /// Throwing form used before copying; the message joins all errors with
        /// Environment.NewLine.
        /// </summary>
        public void ValidateCanCopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy)
        {
            var validationResult = CanCopyKRMarkersToAccountsInBranches(accountsToCopy);
            if (validationResult?.HasErrors == true)
            {
                throw new ArgumentException(string.Join(Environment.NewLine, validationResult.Errors));
            }
        }

        /// <summary>
        /// Copies each root account's own KR1 and KR2 to every account in its branch, overwriting
        /// what they had, while each account keeps its PD marker, note and important-note flag.
        /// Accounts without a KR marker are filtered out first, and nested selections are reduced
        /// to branch roots, so a selected child receives its topmost selected ancestor's values.
        /// Each root gets its own TransactionScope.
        /// </summary>
        public List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            CopyKRMarkersToAccountsInBranches(IList<AccountMarkersOperationArgs> accountsToCopy,
                int balanceArrangementId, int profitAndLossArrangementId)
        {
            ValidateCanCopyKRMarkersToAccountsInBranches(accountsToCopy);
            accountsToCopy = accountsToCopy.Where(d => !string.IsNullOrEmpty(d.JpkMarkerKR1) ||
                                                       !string.IsNullOrEmpty(d.JpkMarkerKR2)).ToList();
            var accountsToCopyBranchesRoots = SelectAccountsBranchesRoots(accountsToCopy);

            var assignedAccounts =
                new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>();
            foreach (var accountsToCopyBranchesRoot in accountsToCopyBranchesRoots)
            {
                // Required joins a caller's ambient transaction if there is one; without it each
                // root commits separately, so a failure on a later root leaves earlier roots
                // saved.
                using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
                {
                    var accountsWithBranches = GetAccountsWithBranches(new List<int>
                            {accountsToCopyBranchesRoot.AccountId}, accountsToCopyBranchesRoot.YearId, balanceArrangementId,
                        profitAndLossArrangementId);

                    // Nothing was written; Complete keeps an ambient transaction alive, so this
                    // only skips the root.
                    if (accountsWithBranches == null || accountsWithBranches.Count <= 0)
                    {
                        transactionScope.Complete();
                        continue;
                    }

                    var createCandidates = new List<AccountMarkersDTO>();
                    var updateCandidates = new List<AccountMarkersDTO>();
                    foreach (var account in accountsWithBranches)
                    {
                        // The root's KR values are copied as they are, so a root with KR2 null
                        // sets KR2 to null across its branch. Inherited is false here, unlike in
                        // auto-inherit.
                        var accountMarker = new AccountMarkersDTO
                        {
                            AccountId = account.AccountId,
                            YearId = account.YearId,
                            JpkMarkerKR1 = accountsToCopyBranchesRoot.JpkMarkerKR1,
                            JpkMarkerKR2 = accountsToCopyBranchesRoot.JpkMarkerKR2,
                            JpkMarkerPD = account.JpkMarkerPD,
                            IsImportantNote = account.IsImportantNote.GetValueOrDefault(),
                            Note = account.Note,
                            Account = account.Account,
                            Inherited = false
                        };

                        // MarkersExist tells whether a marker row is already stored, which decides
                        // Update versus Create.
                        if (account.MarkersExist)
                        {
                            updateCandidates.Add(accountMarker);
                        }
                        else
                        {
                            createCandidates.Add(accountMarker);
                        }

                        assignedAccounts.Add((accountMarker.AccountId, accountMarker.Account,
                            accountMarker.JpkMarkerKR1, accountMarker.JpkMarkerKR2, accountMarker.JpkMarkerPD));
                    }

                    // Each list is written in a single repository call per root, updates before
                    // creates.
                    if (updateCandidates.Count > 0)
                    {
                        _accountMarkersRepository.Update(updateCandidates);
                    }

                    if (createCandidates.Count > 0)
                    {
                        _accountMarkersRepository.Create(createCandidates);
                    }

                    transactionScope.Complete();
                }
            }

            return assignedAccounts;
        }

        /// <summary>
        /// Keeps only the selected accounts that have no selected ancestor, reading ancestry from
        /// the account text as a prefix followed by '-'. Example: "201" (level 1), "201-1" and
        /// "202-3" (level 2), "201-1-5" (level 3) give roots "201" and "202-3"; "2010" would not
        /// count as under "201". Levels are scanned upward so each candidate is checked against
        /// roots already chosen. Min throws on an empty list, so callers must pass at least one
        /// account.
        /// </summary>
        private static List<AccountMarkersOperationArgs> SelectAccountsBranchesRoots(
            IList<AccountMarkersOperationArgs> accountsToCopy)
        {
            var accountsBranchesRoots = new List<AccountMarkersOperationArgs>();
            var minLevel = accountsToCopy.Min(r => r.Level);
            var maxLevel = accountsToCopy.Max(r => r.Level);
            accountsBranchesRoots.AddRange(accountsToCopy.Where(r => r.Level == minLevel));
            for (var level = minLevel + 1; level <= maxLevel; level++)
            {
                var tmp = accountsToCopy.Where(r =>
                    r.Level == level && !accountsBranchesRoots.Exists(rc =>
                        r.Account.Length > rc.Account.Length && r.Account.StartsWith(rc.Account) &&
                        r.Account[rc.Account.Length] == '-')).ToList();
                accountsBranchesRoots.AddRange(tmp);
            }

            return accountsBranchesRoots;
        }

        /// <summary>
        /// True only for a concrete position: non-empty and none of the four placeholder
        /// descriptions. Also used as a filter predicate when validating positions.
        /// </summary>
        public bool CanAutoInheritMarkersToAnalyticalAccounts(string position)
        {
            return !string.IsNullOrEmpty(position) && position != NoDefinition && position != FromTheSyntheticLevel
                   && position != FromALowerLevel && position != FromAHigherLevel;
        }

        /// <summary>
        /// Validation for same position of accounts
        /// </summary>
        private void ValidatePositionOfAccountsForAutoInherit(List<AccountWithArrangementsDTO> accountsForAutoInherit)
        {
            // Ignores empty and placeholder positions, so only concrete positions must agree, and
            // checks the two arrangements independently. Example: Position1 values "A", "A" and
            // FromALowerLevel pass; "A" and "B" throw ArgumentException. Enumeration is deferred
            // until Distinct().Count() runs.
            var accountsDestributionPositions =
                accountsForAutoInherit.Select(a => a.Position1Description)
                    .Where(CanAutoInheritMarkersToAnalyticalAccounts);
            var accountsRequirementsPositions =
                accountsForAutoInherit.Select(a => a.Position2Description)
                    .Where(CanAutoInheritMarkersToAnalyticalAccounts);
            if (accountsDestributionPositions.Distinct().Count() > 1 ||
                accountsRequirementsPositions.Distinct().Count() > 1)
            {
                throw new ArgumentException(
                    "Błąd automatycznego kopiowania znaczników. Znaleziono konta przypisane do różnych pozycji w układzie.");
            }
        }

        /// <summary>
        /// Auto inherit markers to analytical accounts
        /// </summary>
        public List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            AutoInheritMarkersToAnalyticalAccounts(IList<AccountMarkersOperationArgs> accountsToInherit, int balanceArrangementId,
                int profitAndLossArrangementId, (string MarkerKr1, string MarkerKr2, string MarkerPd) markers, bool skipPositionValidation)
        {
            // Writes the given markers to each selected branch root and every account read under
            // it, in one TransactionScope. Accounts are read for the roots' ids in the first
            // root's year, with flagged sub-branches pruned by GetAccountsForAutoInherit, and
            // position agreement is checked unless skipPositionValidation is set. The list must
            // not be empty, since SelectAccountsBranchesRoots and the [0] index both need an
            // element.
            var accountsToInheritBranchesRoots = SelectAccountsBranchesRoots(accountsToInherit);
            var yearId = accountsToInheritBranchesRoots[0].YearId;
            var accountsIds = accountsToInheritBranchesRoots.Select(r => r.AccountId).ToList();
            
            var accountsForAutoInherit = GetAccountsForAutoInherit(accountsIds, yearId, balanceArrangementId, profitAndLossArrangementId);
            if (!skipPositionValidation)
            {
                ValidatePositionOfAccountsForAutoInherit(accountsForAutoInherit);
            }
            var assignedAccounts = new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>();

            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                var createCandidates = new List<AccountMarkersDTO>();
                var updateCandidates = new List<AccountMarkersDTO>();
                foreach (var accountForAutoInherit in accountsForAutoInherit)
                {
                    // The conditional binds looser than ??, so an empty marker clears to null,
                    // null keeps the account's current value, and anything else overwrites.
                    // Example: markers ("", null, "P1") on an account with KR1 "A" and KR2 "B"
                    // give KR1 null, KR2 "B", PD "P1". Inherited is true for every account other
                    // than the selected roots.
                    var accountForInherit = new AccountMarkersDTO
                    {
                        AccountId = accountForAutoInherit.AccountId, YearId = accountForAutoInherit.YearId,
                        Account = accountForAutoInherit.Account,
                        JpkMarkerKR1 = markers.MarkerKr1 == string.Empty ? null : markers.MarkerKr1 ?? accountForAutoInherit.JpkMarkerKR1,
                        JpkMarkerKR2 = markers.MarkerKr2 == string.Empty ? null : markers.MarkerKr2 ?? accountForAutoInherit.JpkMarkerKR2,
                        JpkMarkerPD = markers.MarkerPd == string.Empty ? null : markers.MarkerPd ?? accountForAutoInherit.JpkMarkerPD,
                        IsImportantNote = accountForAutoInherit.IsImportantNote.GetValueOrDefault(),
                        Note = accountForAutoInherit.Note,
                        Inherited = !accountsIds.Contains(accountForAutoInherit.AccountId)
                    };

                    // Existing rows are updated and missing ones created, so an account without a
                    // row gets one even when all its markers end up null.
                    if (accountForAutoInherit.MarkersExist)
                    {
                        updateCandidates.Add(accountForInherit);
                    }
                    else
                    {
                        createCandidates.Add(accountForInherit);
                    }

                    assignedAccounts.Add((accountForInherit.AccountId, accountForInherit.Account,
                        accountForInherit.JpkMarkerKR1, accountForInherit.JpkMarkerKR2, accountForInherit.JpkMarkerPD));
                }

                if (updateCandidates.Count > 0)
                {
                    _accountMarkersRepository.Update(updateCandidates);
                }

                if (createCandidates.Count > 0)
                {
                    _accountMarkersRepository.Create(createCandidates);
                }

                transactionScope.Complete();
            }

            return assignedAccounts;
        }

        /// <summary>
        /// Select all accounts under inheritBy accounts
        /// </summary>
        private List<AccountWithArrangementsDTO> GetAccountsForAutoInherit(IList<int> accountsIds, int yearId,
            int balanceArrangementId, int profitAndLossArrangementId)
        {
            // Reads the roots' branches, then drops sub-branches headed by an account with bit
            // 0x0002 of RemarksFlags set, unless that account is itself one of the requested ids.
            // If no account is flagged, or only requested ones are, the repository result is
            // returned unchanged.
            var accounts = _accountsPlanRepository.GetAccountsWithBranches(accountsIds, yearId, balanceArrangementId,
                profitAndLossArrangementId);
            var accountsWithStar = GetAccountsWithStar(accounts)?.ToList() ??
                                   new List<AccountWithArrangementsDTO>();

            if (!accountsWithStar.Any())
            {
                return accounts;
            }

            var toExcludeNodes = accountsWithStar.Where(account => !accountsIds.Contains(account.AccountId)).ToList();
            
            if (!toExcludeNodes.Any())
            {
                return accounts;
            }
            
            // An excluded node matches an account when Level0 is equal and each deeper level is
            // either equal or zero in the node, so the node removes itself and everything beneath
            // it. Example: a node with Level0 201, Level1 3 and the rest 0 removes every account
            // with Level0 201 and Level1 3 at any depth, but keeps Level1 4.
            return accounts.Where(account => !toExcludeNodes.Exists(excluded =>
                excluded.Level0 == account.Level0 &&
                (excluded.Level1 == account.Level1 || excluded.Level1 == 0) &&
                (excluded.Level2 == account.Level2 || excluded.Level2 == 0) &&
                (excluded.Level3 == account.Level3 || excluded.Level3 == 0) &&
                (excluded.Level4 == account.Level4 || excluded.Level4 == 0) &&
                (excluded.Level5 == account.Level5 || excluded.Level5 == 0))).ToList();
        }

        /// <summary>
        /// Enumeration is deferred until the caller materialises the result with ToList.
        /// </summary>
        private IEnumerable<AccountWithArrangementsDTO> GetAccountsWithStar(IList<AccountWithArrangementsDTO> accounts)
        {
            return accounts.Where(account => (account.RemarksFlags & 0x0002) != 0);
        }

        /// <summary>
        /// Writes markers for the given accounts in one year, matching existing rows by the Account
        /// text rather than AccountId, with the same null/empty rule as auto-inherit. Throws on a
        /// null or empty list. After each page, the stored rows are read back and compared; a
        /// mismatch throws before Complete, so the scope rolls back. The result lists each page's
        /// stored rows after the write.
        /// </summary>
        public List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>
            SaveAccountsMarkers(List<(int AccountId, string Account)> accountsIds, short yearId, string markerKR1, string markerKR2, string markerPD)
        {
            if (accountsIds == null)
            {
                throw new ArgumentNullException(nameof(accountsIds));
            }

            if (accountsIds.Count == 0)
            {
                throw new ArgumentException("Nie przekazano identyfikatorów kont.", nameof(accountsIds));
            }

            // Pobieranie znaczników od razu dla wszystkich kont z accounts, a nie jedynie pojedynczo
            // ma to na celu zbiorcze nadawanie znaczników (nie jedynie pojedyncze)
            var assignedAccounts =
                new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2, string JpkMarkerPD)>();
            using (var transactionScope = new TransactionScope(TransactionScopeOption.Required))
            {
                // Pages bound the size of the Contains filter: 2500 accounts give Ceiling(2.5) = 3
                // pages of 1000, 1000 and 500.
                var limit = 1000;
                var bulkPageNumber = (int) Math.Ceiling(accountsIds.Count / (double) limit);
                for (var iterator = 0; iterator < bulkPageNumber; iterator++)
                {
                    var accountBulk = accountsIds.Skip(iterator * limit).Take(limit).ToList();
                    // Distinct keeps repeated account texts out of the Contains filter.
                    var accounts = accountBulk.Select(d => d.Account).Distinct().ToList();
                    var accountsMarkers = _accountMarkersRepository.Read(
                            m => m.YearId == yearId && accounts.Contains(m.Account), q => q.OrderBy(d => d.Account))
                        .ToList();

                    var create = new List<AccountMarkersDTO>();
                    var update = new List<AccountMarkersDTO>();
                    foreach (var accountRow in accountBulk)
                    {
                        // The match is by Account text only; YearId and AccountId are then taken
                        // from the input, so an existing row takes the caller's AccountId.
                        var accountMarker = accountsMarkers.Find(d => d.Account == accountRow.Account);
                        var found = accountMarker != null;
                        if (accountMarker == null)
                        {
                            accountMarker = new AccountMarkersDTO();
                        }

                        accountMarker.YearId = yearId;
                        accountMarker.AccountId = accountRow.AccountId;
                        accountMarker.Account = accountRow.Account;
                        accountMarker.JpkMarkerKR1 = markerKR1 == string.Empty
                            ? null
                            : markerKR1 ?? accountMarker.JpkMarkerKR1;
                        accountMarker.JpkMarkerKR2 = markerKR2 == string.Empty
                            ? null
                            : markerKR2 ?? accountMarker.JpkMarkerKR2;
                        accountMarker.JpkMarkerPD = markerPD == string.Empty
                            ? null
                            : markerPD ?? accountMarker.JpkMarkerPD;
                        accountMarker.Account = accountRow.Account;
                        accountMarker.Inherited = false;

                        // Existing rows are always updated, even when all three markers became
                        // null; a new row is created only if at least one marker is set, so
                        // clearing markers on an account without a row writes nothing and leaves
                        // it out of the result.
                        if (found)
                        {
                            update.Add(accountMarker);
                        }
                        else if (accountMarker.JpkMarkerKR1 != null || accountMarker.JpkMarkerKR2 != null ||
                                 accountMarker.JpkMarkerPD != null)
                        {
                            create.Add(accountMarker);
                            // The new object joins accountsMarkers so the read-back comparison
                            // expects it and the result returns it.
                            accountsMarkers.Add(accountMarker);
                        }
                    }

                    if (update.Count > 0)
                    {
                        // Distinct drops repeated references if the same row was queued twice.
                        _accountMarkersRepository.Update(update.Distinct().ToList());
                    }

                    if (create.Count > 0)
                    {
                        _accountMarkersRepository.Create(create.Distinct().ToList());
                    }

                    // Sorted by Account so it lines up with the read-back query's ordering before
                    // SequenceEqual.
                    accountsMarkers = accountsMarkers.OrderBy(d => d.Account).ToList();

                    // SequenceEqual compares element by element using AccountMarkersDTO's
                    // equality, so the count, the order and every element must match what was just
                    // written.
                    var validationResult = _accountMarkersRepository.Read(
                        m => m.YearId == yearId &&
                             accounts.Contains(m.Account), q => q.OrderBy(d => d.Account)).ToList().SequenceEqual(accountsMarkers);
                    if (!validationResult)
                    {
                        throw new InvalidOperationException("Znaczniki nie zostały poprawnie zapisane!");
                    }

                    assignedAccounts.AddRange(accountsMarkers.Select(x => ((x.AccountId), x.Account, x.JpkMarkerKR1,
                        x.JpkMarkerKR2, x.JpkMarkerPD)));
                }

                // Reached only when every page passed the check; Complete commits unless an outer
                // ambient transaction owns the commit.
                transactionScope.Complete();
            }

            return assignedAccounts;
        }

        /// <summary>
        /// Dispatches on jpkType and returns the collected messages; any value other than KR or PD
        /// throws ArgumentException. KR problems are mostly reported as Critical, while PD checks
        /// only produce Information messages.
        /// </summary>
        public List<DataFieldMessage> CanAssignMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck,
            JpkMarkersType jpkType)
        {
            List<DataFieldMessage> dataFieldMessages;
            switch (jpkType)
            {
                case JpkMarkersType.KR:
                    CanAssignKRMarkersToAccounts(accountsToCheck, out dataFieldMessages);
                    break;
                case JpkMarkersType.PD:
                    CanAssignPDMarkersToAccounts(accountsToCheck, out dataFieldMessages);
                    break;
                default:
                    throw new ArgumentException("Nieprawidłowy typ znacznika JPK.");
            }

            return dataFieldMessages;
        }

        /// <summary>
        /// Seeds marker rows for the current year from model entries. Each entry is matched against
        /// that year's plan; SingleOrDefault throws InvalidOperationException if two plan accounts
        /// match, and entries with no match are skipped. Rows are created one at a time and marked
        /// Inherited, with empty marker strings stored as null, without a TransactionScope or a
        /// check for an existing row. Throws if the year has no plan accounts.
        /// </summary>
        public virtual void SaveAccountsMarkersFromAccountingModelToCurrentYear(
            List<AccountingModelAccountMarkersDTO> accountsMarkersList)
        {
            var yearId = _dateProvider.GetCurrentYearId();
            var accountsPlans = _accountsPlanRepository.GetAccountsByYear(yearId);
            if (accountsPlans == null || accountsPlans.Count == 0)
            {
                throw new InvalidOperationException("Brak kont w planie kont dla danego roku.");
            }

            foreach (var marker in accountsMarkersList)
            {
                // For each of the five levels: if the model's TypN is above zero, the plan account
                // needs typN above zero and wartN 0; otherwise it needs wartN equal to the model's
                // WartN and typN zero or less. Example: Syntet 401, Typ1 0, Wart1 3, Typ2 7, rest
                // 0 matches syntet 401 with wart1 3 and typ1 ≤ 0, wart2 0 and typ2 > 0, and levels
                // 3 to 5 with wart 0 and typ ≤ 0.
                var accountPlan = accountsPlans.SingleOrDefault(a => a.syntet == marker.Syntet &&
                                                                     (marker.Typ1 > 0
                                                                         ? a.wart1 == 0 && a.typ1 > 0
                                                                         : a.wart1 == marker.Wart1 && a.typ1 <= 0) &&
                                                                     (marker.Typ2 > 0
                                                                         ? a.wart2 == 0 && a.typ2 > 0
                                                                         : a.wart2 == marker.Wart2 && a.typ2 <= 0) &&
                                                                     (marker.Typ3 > 0
                                                                         ? a.wart3 == 0 && a.typ3 > 0
                                                                         : a.wart3 == marker.Wart3 && a.typ3 <= 0) &&
                                                                     (marker.Typ4 > 0
                                                                         ? a.wart4 == 0 && a.typ4 > 0
                                                                         : a.wart4 == marker.Wart4 && a.typ4 <= 0) &&
                                                                     (marker.Typ5 > 0
                                                                         ? a.wart5 == 0 && a.typ5 > 0
                                                                         : a.wart5 == marker.Wart5 &&
                                                                           a.typ5 <= 0));
                if (accountPlan != null)
                {
                    // Account comes from the model's Konto text, while AccountId comes from the
                    // matched plan account.
                    var accountMarker = new AccountMarkersDTO
                    {
                        YearId = yearId,
                        AccountId = accountPlan.id,
                        JpkMarkerKR1 = string.IsNullOrEmpty(marker.ZnacznikJpk1) ? null : marker.ZnacznikJpk1,
                        JpkMarkerKR2 = string.IsNullOrEmpty(marker.ZnacznikJpk2) ? null : marker.ZnacznikJpk2,
                        JpkMarkerPD = string.IsNullOrEmpty(marker.ZnacznikJpkPd) ? null : marker.ZnacznikJpkPd,
                        Account = marker.Konto,
                        Inherited = true
                    };

                    _accountMarkersRepository.Create(accountMarker);
                }
            }
        }

        /// <summary>
        /// Loads the model file named after the enum value, under
        /// ApplicationExeFolder/Resources/XML/JPK_KR_PD; if that file does not exist, nothing is
        /// saved and no error is raised.
        /// </summary>
        public void SaveAccountsMarkersFromXmlByAccountingCost(AccountingCostType accountingCostType)
        {
            var filePath = Path.Combine(new[]
            {
                _applicationFolders.ApplicationExeFolder, "Resources", "XML", "JPK_KR_PD",
                $"{accountingCostType.ToString()}.xml"
            });

            if (File.Exists(filePath))
            {
                using (var reader = XmlReader.Create(filePath))
                {
                    var accountsMarkersList = new List<AccountingModelAccountMarkersDTO>();
                    // Every "znacznik" element anywhere in the document becomes one entry; all
                    // other nodes are ignored.
                    while (reader.Read())
                    {
                        if (reader.NodeType == XmlNodeType.Element && reader.Name == "znacznik")
                        {
                            // Missing typN and wartN attributes default to 0, but syntet has no
                            // default, so int.Parse throws if it is absent or not a number; marker
                            // attributes stay null when missing.
                            var marker = new AccountingModelAccountMarkersDTO
                            {
                                Konto = reader.GetAttribute("konto"),
                                Syntet = int.Parse(reader.GetAttribute("syntet")),
                                Typ1 = int.Parse(reader.GetAttribute("typ1") ?? "0"),
                                Typ2 = int.Parse(reader.GetAttribute("typ2") ?? "0"),
                                Typ3 = int.Parse(reader.GetAttribute("typ3") ?? "0"),
                                Typ4 = int.Parse(reader.GetAttribute("typ4") ?? "0"),
                                Typ5 = int.Parse(reader.GetAttribute("typ5") ?? "0"),
                                Wart1 = int.Parse(reader.GetAttribute("wart1") ?? "0"),
                                Wart2 = int.Parse(reader.GetAttribute("wart2") ?? "0"),
                                Wart3 = int.Parse(reader.GetAttribute("wart3") ?? "0"),
                                Wart4 = int.Parse(reader.GetAttribute("wart4") ?? "0"),
                                Wart5 = int.Parse(reader.GetAttribute("wart5") ?? "0"),
                                ZnacznikJpk1 = reader.GetAttribute("znacznikJpk1"),
                                ZnacznikJpk2 = reader.GetAttribute("znacznikJpk2"),
                                ZnacznikJpkPd = reader.GetAttribute("znacznikJpkPd")
                            };

                            accountsMarkersList.Add(marker);
                        }
                    }

                    // The whole list is saved in one call after reading ends, while the reader is
                    // still open inside the using block.
                    SaveAccountsMarkersFromAccountingModelToCurrentYear(accountsMarkersList);
                }
            }
        }

        /// <summary>
        /// Builds the KR availability messages; several can be returned for one selection.
        /// </summary>
        private void CanAssignKRMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck,
            out List<DataFieldMessage> dataFieldMessages)
        {
            dataFieldMessages = new List<DataFieldMessage>();

            // Any dictionary element in the selection adds a Critical message.
            if (accountsToCheck.FirstOrDefault(x => x.IsDictionaryElement) != null)
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = AccountContainingDictionaryOrDirectoryItem,
                    Severity = MessageSeverity.Critical
                });
            }

            // Selecting both "wynikowe" and "bilansowe" account types is Critical; types are
            // compared as exact strings.
            if (accountsToCheck.FirstOrDefault(x => x.AccountType == "wynikowe") != null)
            {
                if (accountsToCheck.FirstOrDefault(x => x.AccountType == "bilansowe") != null)
                {
                    dataFieldMessages.Add(new DataFieldMessage
                    {
                        Message =
                            "Wybrano konta różnego typu, aby nadać znaczniki KR należy wybrać konta tego samego typu.",
                        Severity = MessageSeverity.Critical
                    });
                }
            }

            // Sums four counts, one per placeholder description, each counting accounts where
            // either arrangement position has it. Example: two accounts with Position1
            // NoDefinition give 2; a single account with Position1 NoDefinition and Position2
            // FromALowerLevel also gives 2. A total above 1 triggers the Critical message below.
            var accountsToCheckNotEqualConcreteFields =
                accountsToCheck.Count(x =>
                    x.Position1Description == NoDefinition || x.Position2Description == NoDefinition) +
                accountsToCheck.Count(x =>
                    x.Position1Description == FromTheSyntheticLevel || x.Position2Description == FromTheSyntheticLevel) +
                accountsToCheck.Count(x =>
                    x.Position1Description == FromALowerLevel || x.Position2Description == FromALowerLevel) +
                accountsToCheck.Count(x =>
                    x.Position1Description == FromAHigherLevel || x.Position2Description == FromAHigherLevel);

            // On an empty list selectedItem is null, but the Count lambdas never run, so both
            // comparisons become 0 == 0 and nothing is dereferenced.
            var selectedItem = accountsToCheck.FirstOrDefault();

            // 0 means every account shares the first account's Position1Description and
            // Position2Description; any difference gives 1 and the Critical message below.
            var accountsToCheckPosDescriptions =
                (accountsToCheck.Count == accountsToCheck.Count(x => x.Position1Description == selectedItem.Position1Description) &&
                 accountsToCheck.Count == accountsToCheck.Count(x => x.Position2Description == selectedItem.Position2Description))
                    ? 0
                    : 1;

            if (accountsToCheckNotEqualConcreteFields > 1 || accountsToCheckPosDescriptions != 0)
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = DifferentTypeAccountsOrNoDefinitionOfPosition,
                    Severity = MessageSeverity.Critical
                });
            }

            // Critical when an account sits under a dictionary without being a dictionary element
            // itself; elements are already reported above.
            if (accountsToCheck.FirstOrDefault(x => !x.IsDictionaryElement && x.HasDictionaryAncestor) != null)
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = AccountHasDictionaryAncestor,
                    Severity = MessageSeverity.Critical
                });
            }

            // Exactly one account with NoDefinition in either arrangement adds only an Information
            // hint; two or more already push the placeholder count above 1.
            if (accountsToCheck.Count(x => x.Position1Description == NoDefinition) == 1 ||
                accountsToCheck.Count(x => x.Position2Description == NoDefinition) == 1)
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = NoDefinitionOfPosition,
                    Severity = MessageSeverity.Information
                });
            }
        }

        /// <summary>
        /// Any balance-type account and any account with NonTaxAccount false each add one
        /// Information message; these checks produce no Critical message.
        /// </summary>
        private void CanAssignPDMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck,
            out List<DataFieldMessage> dataFieldMessages)
        {
            dataFieldMessages = new List<DataFieldMessage>();

            if (accountsToCheck.FirstOrDefault(x => x.AccountType == "bilansowe") != null)
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = BalanceTypeAccountForJpkPd,
                    Severity = MessageSeverity.Information
                });
            }

            if (accountsToCheck.Any(x => x.NonTaxAccount == false))
            {
                dataFieldMessages.Add(new DataFieldMessage
                {
                    Message = NonTaxAccountNotForJpkPd,
                    Severity = MessageSeverity.Information
                });
            }
        }
    }
}
