/*
 * Manages the per-year KR marker records kept for accounts. It reads the JPK KR/PD settings
 * through the metadata service to decide whether overriding is switched on, and it rejects a
 * selection that mixes balance and result accounts. Marker pairs for chosen accounts are saved
 * through the dedicated repository. Markers from an accounting model are copied onto matching
 * accounts of the current year's plan through the generic repository.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Odpowiedzialna za operacje na tabeli SC_FK_AccountsMarkersExt
    /// </summary>
    public class AccountsMarkersExtService :
        IAccountsMarkersExtService
    {
        private readonly IMetadataDTOGenericService _metadataDTOService;
        private readonly IAccountsMarkersExtRepository _accountsMarkersExtRepository;
        private readonly IGenericRepository<AccountMarkersExtDTO> _accountsMarkersExtGenRepository;
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IDateProvider _dateProvider;

        /// <summary>
        /// Inicjalizuje instancję obiektu <see cref="AccountsMarkersExtService"/>.
        /// </summary>
        public AccountsMarkersExtService(
            IMetadataDTOGenericService metadataDTOService,
            IAccountsMarkersExtRepository accountsMarkersExtRepository,
            IGenericRepository<AccountMarkersExtDTO> accountsMarkersExtGenRepository,
            IAccountsPlanRepository accountsPlanRepository,
            IDateProvider dateProvider)
        {
            _metadataDTOService = metadataDTOService;
            _accountsMarkersExtRepository = accountsMarkersExtRepository;
            _accountsMarkersExtGenRepository = accountsMarkersExtGenRepository;
            _accountsPlanRepository = accountsPlanRepository;
            _dateProvider = dateProvider;
        }

        /// <summary>
        /// Sprawdza na podstawie ustawień JPK KR/PD czy jest włączone nadpisywanie kont znacznikami KR
        /// </summary>
        public bool IsJpkKRMarkersOverridingEnabled(int yearId)
        {
            // When no settings exist for the year, or they hold no OverrideKRMarkers field,
            // overriding counts as off.
            return GetJpkKrPdSettings(yearId)?.OverrideKRMarkers?.Value ?? false;
        }

        private JPK_KR_PD_Settings GetJpkKrPdSettings(int yearId)
        {
            // The settings arrive through the out parameter, read for the given year and filtered
            // to module code "FKF".
            var r = _metadataDTOService.Read(out JPK_KR_PD_Settings setting, yearId, new Dictionary<string, object>() { { "ModuleCode", "FKF" } });
            // A failed read throws with the first message's text, or with a null message when the
            // result carries none.
            if (r.IsError)
            {
                throw new InvalidOperationException(r.Messages.FirstOrDefault()?.Message);
            }
            
            // IsJpkKRMarkersOverridingEnabled guards this value with the null-conditional
            // operator.
            return setting;
        }

        /// <summary>
        /// Sprawdza czy istnieje możliwość nadania znaczników KR, nie istnieje gdy na liście są obecne konta typu bilansowe i wynikowe jednocześnie
        /// </summary>
        public List<DataFieldMessage> CanAssignMarkersToAccounts(IList<AccountMarkersAvailabilityArgs> accountsToCheck)
        {
            var result = new List<DataFieldMessage>();

            // The error is raised only when both types are present together. For example, one
            // "wynikowe" and one "bilansowe" account give one error, while two "wynikowe" accounts
            // give none. Other type values are ignored, and an empty list returns an empty result.
            if (accountsToCheck.FirstOrDefault(x => x.AccountType == "wynikowe") != null &&
                accountsToCheck.FirstOrDefault(x => x.AccountType == "bilansowe") != null)
            {
               result.Add(new DataFieldMessage()
               {
                   Message = "Wybrano konta różnego typu, aby nadać znaczniki KR należy wybrać konta tego samego typu.",
                   Severity = MessageSeverity.Error
               });
               
               return result;
            }

            // An empty list tells the caller that the markers may be assigned.
            return result;
        }

        /// <summary>
        /// Zapisuje znaczniki kont w tabeli SC_FK_AccountsMarkersExt
        /// </summary>
        public List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2)> SaveAccountsMarkersExt(List<(int AccountId, string Account)> accountsIds, short yearId, string markerKR1, string markerKR2)
        {
            if (accountsIds == null)
                throw new ArgumentNullException(nameof(accountsIds));
            if (accountsIds.Count == 0)
                throw new ArgumentException($"Nie przekazano identyfikatorów kont.", nameof(accountsIds));

            var emptyResult = new List<(int AccountId, string Account, string JpkMarkerKR1, string JpkMarkerKR2)>();
            // Nothing is saved when both markers are null. If only one is null, the call still
            // goes to the repository.
            if (markerKR1 == null && markerKR2 == null)
            {
                return emptyResult;
            }

            var savedMarkers = _accountsMarkersExtRepository.SaveAccountsMarkers(accountsIds, yearId, markerKR1, markerKR2);
            // Projects the rows the repository reports as saved into the tuple shape this method
            // returns.
            return savedMarkers.Select(x => (x.AccountId, x.Account, x.JpkMarkerKR1, x.JpkMarkerKR2)).ToList();
        }

        public void SaveOverriddenAccountsMarkersKRFromAccountingModelToCurrentYear(List<AccountingModelAccountMarkersDTO> accountsMarkersList)
        {
            if (accountsMarkersList == null)
            {
                throw new ArgumentNullException(nameof(accountsMarkersList));
            }

            var yearId = _dateProvider.GetCurrentYearId();
            // The account plan is always that of the current year from the date provider, whatever
            // year the markers came from.
            var accountsPlan = _accountsPlanRepository.GetAccountsByYear(yearId);
            // This check runs before the loop, so an empty plan throws even when the marker list
            // is empty.
            if(accountsPlan == null ||accountsPlan.Count == 0)
            {
                throw new InvalidOperationException("Brak kont w planie kont dla danego roku.");
            }

            foreach (var marker in accountsMarkersList)
            {
                // Matches on the synthetic account and on all five levels. Where the marker's Typ
                // is above 0, the account's typ must also be above 0 and its wart must be 0.
                // Otherwise the warts must be equal and the account's typ must not be above 0. For
                // example, marker Typ1 0 with Wart1 5 matches only an account with wart1 5 and
                // typ1 at most 0. SingleOrDefault throws if two accounts match.
                var accountFromYear = accountsPlan.SingleOrDefault(a =>
                    a.syntet == marker.Syntet &&
                    (marker.Typ1 > 0 ? (a.wart1 == 0 && a.typ1 > 0) : (a.wart1 == marker.Wart1 && !(a.typ1 > 0))) &&
                    (marker.Typ2 > 0 ? (a.wart2 == 0 && a.typ2 > 0) : (a.wart2 == marker.Wart2 && !(a.typ2 > 0))) &&
                    (marker.Typ3 > 0 ? (a.wart3 == 0 && a.typ3 > 0) : (a.wart3 == marker.Wart3 && !(a.typ3 > 0))) &&
                    (marker.Typ4 > 0 ? (a.wart4 == 0 && a.typ4 > 0) : (a.wart4 == marker.Wart4 && !(a.typ4 > 0))) &&
                    (marker.Typ5 > 0 ? (a.wart5 == 0 && a.typ5 > 0) : (a.wart5 == marker.Wart5 && !(a.typ5 > 0)))
                );

                // Markers with no matching account are skipped without any message.
                if (accountFromYear != null)
                {
                    var newMarker = new AccountMarkersExtDTO()
                    {
                        YearId = yearId,
                        AccountId = accountFromYear.id,
                        JpkMarkerKR1 = string.IsNullOrEmpty(marker.ZnacznikJpk1) ? null : marker.ZnacznikJpk1,
                        JpkMarkerKR2 = string.IsNullOrEmpty(marker.ZnacznikJpk2) ? null : marker.ZnacznikJpk2,
                        Account = marker.Konto,
                    };

                    // Each match is created on its own call, with no check here for a row that
                    // already exists.
                    _accountsMarkersExtGenRepository.Create(newMarker);
                }
            }
        }
    }
}
