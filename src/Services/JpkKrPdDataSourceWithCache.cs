/*
 * Serves lookups of accounts, contractors, employees, tax offices and dictionary elements from
 * in-memory caches that each fill from their repository on first use and stay until ClearCache or
 * Dispose empties them. Account lookups split a dash-separated number into a synthetic part and
 * five levels and match it against the current year's accounts plan, where a level with a positive
 * type accepts any value. GetElementNameFromCache ties the rest together: it picks the tax office,
 * contractor, employee or dictionary element cache by the dictionary kind and returns that entry's
 * name or shortcut.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Subjects.Interfaces.Contractors.DTO;
using Sage.PL.Subjects.Interfaces.Contractors.Repositories;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories;
using Sage.PL.Common.Business.Interfaces.Employees.DTO;
using Sage.PL.Common.Business.Interfaces.Employees.Repositories;
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.Common.Business.Interfaces.TaxOffices.DTO;
using Sage.PL.Common.Business.Interfaces.TaxOffices.Repositories;
using Sage.PL.Common.Application;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class JpkKrPdDataSourceWithCache : IJpkKrPdDataSourceWithCache, IDisposable
    {
        private readonly IDateProvider _dateProvider;
        private readonly IAccountsPlanRepository _accountsPlanRepository;
        private readonly IContractorsRepository _contractorsRepository;
        private readonly IEmployeesRepository _employeesRepository;
        private readonly ITaxOfficesRepository _taxOfficesRepository;
        private readonly IDictionaryRepository _dictionaryRepository;
        private readonly IDictionaryElementsRepository _dictionaryElementsRepository;
        /// <summary>
        /// Starts as an empty list rather than null because emptiness is what marks the plan as not
        /// yet read; GetAccountsPlan and GetAccountByAccountNumber reload it whenever it is empty.
        /// </summary>
        private List<AccountsPlanDTO> _accountsPlanCache = new List<AccountsPlanDTO>();
        /// <summary>
        /// Null until the first contractor account lookup builds it from the full plan, and null
        /// again after ClearCache, which forces a rebuild.
        /// </summary>
        private List<AccountsPlanDTO> _accountsPlanContractorsCache;
        private ConcurrentDictionary<int, ContractorShortDTO> _contractorsCache = new ConcurrentDictionary<int, ContractorShortDTO>();
        private ConcurrentDictionary<int, EmployeeShortDTO> _employeesCache = new ConcurrentDictionary<int, EmployeeShortDTO>();
        private ConcurrentDictionary<int, TaxOfficeShortDTO> _taxOfficesCache = new ConcurrentDictionary<int, TaxOfficeShortDTO>();
        /// <summary>
        /// Outer key is the dictionary id and inner key the element position, so each dictionary is
        /// loaded separately on its first lookup.
        /// </summary>
        private ConcurrentDictionary<int, Dictionary<int, DictionaryElement>> _dictionaryElementsCache = new ConcurrentDictionary<int, Dictionary<int, DictionaryElement>>();
        private ConcurrentDictionary<int, string> _dictionaryKindsCache = new ConcurrentDictionary<int, string>();

        private const string _contractorsDictionaryShortcut = "Kontrahenci";
        private const string _employeesDictionaryShortcut = "Pracownicy";
        /// <summary>
        /// Tax office positions are resolved through this id directly, without looking up the
        /// dictionary's shortcut.
        /// </summary>
        private const int _taxOfficesDictionaryId = 1000004;

        public JpkKrPdDataSourceWithCache(
            IAccountsPlanRepository accountsPlanRepository,
            IDateProvider dateProvider,
            IContractorsRepository contractorsRepository,
            IEmployeesRepository employeesRepository,
            ITaxOfficesRepository taxOfficesRepository,
            IDictionaryRepository dictionaryRepository,
            IDictionaryElementsRepository dictionaryElementsRepository
            )
        {
            _accountsPlanRepository = accountsPlanRepository;
            _dateProvider = dateProvider;
            _contractorsRepository = contractorsRepository;
            _employeesRepository = employeesRepository;
            _taxOfficesRepository = taxOfficesRepository;
            _dictionaryRepository = dictionaryRepository;
            _dictionaryElementsRepository = dictionaryElementsRepository;
        }

        /// <summary>
        /// Leaves every cache empty, so a later lookup on this instance reads its list again;
        /// the contractor accounts subset is dropped and rebuilt from the accounts list on its
        /// next lookup. Calling it again, or Dispose after it, does nothing more.
        /// </summary>
        public void ClearCache()
        {
            _accountsPlanCache.Clear();
            if (_accountsPlanContractorsCache != null)
            {
                _accountsPlanContractorsCache.Clear();
                _accountsPlanContractorsCache = null;
            }
            _contractorsCache.Clear();
            _employeesCache.Clear();
            _taxOfficesCache.Clear();
            _dictionaryElementsCache.Clear();
            _dictionaryKindsCache.Clear();
        }

        public AccountsPlanDTO GetContractorAccountPlanByAccountNumber((int syntet, int wart1, int wart2, int wart3, int wart4, int wart5) accountNumber)
        {
            // The subset is built once per fill: accounts where any of the five level types equals
            // the contractors dictionary id. GetAccountsPlan reads the full plan first if it is
            // empty.
            if (_accountsPlanContractorsCache == null)
            {
                var contractorsDictionaryId = _dictionaryRepository.GetDictionaryIdByShortcut(_contractorsDictionaryShortcut);
                // Throws when no dictionary carries the contractors shortcut; nothing is cached
                // then, so the next call queries again.
                if (contractorsDictionaryId == null)
                {
                    throw new InvalidOperationException($"Nie odnaleziono słownika kontrahentów!");
                }
                var pos = contractorsDictionaryId.Id;
                _accountsPlanContractorsCache = GetAccountsPlan().Where(k => k.typ1 == pos || k.typ2 == pos || k.typ3 == pos || k.typ4 == pos || k.typ5 == pos).ToList();
            }
            return GetAccountPlanByAccountNumber(accountNumber, _accountsPlanContractorsCache);
        }

        /// <summary>
        /// Syntet 0 matches any synthetic account, and a level whose type is positive matches any
        /// value there while other levels must equal the given value. For example (201, 15, 0, 0,
        /// 0, 0) matches account 201 with typ1 &gt; 0 whatever its wart1, provided wart2 to wart5
        /// are 0 or their types positive. SingleOrDefault returns null on no match and throws
        /// InvalidOperationException when two accounts match.
        /// </summary>
        private static AccountsPlanDTO GetAccountPlanByAccountNumber((int syntet, int wart1, int wart2, int wart3, int wart4, int wart5) accountNumber, List<AccountsPlanDTO> accountsPlanCache)
        {
            return accountsPlanCache.SingleOrDefault(ap =>
                (accountNumber.syntet == 0 || ap.syntet == accountNumber.syntet)
                && (ap.wart1 == accountNumber.wart1 || ap.typ1 > 0)
                && (ap.wart2 == accountNumber.wart2 || ap.typ2 > 0)
                && (ap.wart3 == accountNumber.wart3 || ap.typ3 > 0)
                && (ap.wart4 == accountNumber.wart4 || ap.typ4 > 0)
                && (ap.wart5 == accountNumber.wart5 || ap.typ5 > 0));
        }
        public AccountsPlanDTO GetAccountByAccountNumber(string accountNumber)
        {
            if (_accountsPlanCache != null && !_accountsPlanCache.Any())
            {
                ReadAccountsPlan();
            }
            // Splits on '-' only; any part longer than six characters returns null before parsing,
            // so "201-1234567" finds nothing.
            var accountParts = accountNumber.Split('-');
            if (accountParts.Any(x => x.Length > 6))
            {
                return null;
            }
            // Missing levels become 0 and non-numeric parts parse as 0, so "201-3" becomes (201,
            // 3, 0, 0, 0, 0) and "abc" gives synthetic 0, which matches any synthetic account.
            var prepAccount = GetAccountFromList(accountParts);
            // First pass wants every level to equal the given value on an account with no positive
            // level types; it throws if two accounts qualify.
            var account = _accountsPlanCache.SingleOrDefault(x =>
                (prepAccount.Item1 == 0 || x.syntet == prepAccount.Item1)
                && x.wart1 == prepAccount.Item2 && x.typ1 < 1
                && x.wart2 == prepAccount.Item3 && x.typ2 < 1
                && x.wart3 == prepAccount.Item4 && x.typ3 < 1
                && x.wart4 == prepAccount.Item5 && x.typ4 < 1
                && x.wart5 == prepAccount.Item6 && x.typ5 < 1);
            if (account == null)
            {
                // Fallback lets each level with a positive type take any value and keeps only
                // accounts with at least one level type below 1; unlike the first pass it takes
                // the first match, so the order of the cached list decides between candidates.
                account = _accountsPlanCache
                    .Where(x => (prepAccount.Item1 == 0 || x.syntet == prepAccount.Item1)
                    && (x.typ1 < 1 ? x.wart1 == prepAccount.Item2 : true)
                    && (x.typ2 < 1 ? x.wart2 == prepAccount.Item3 : true)
                    && (x.typ3 < 1 ? x.wart3 == prepAccount.Item4 : true)
                    && (x.typ4 < 1 ? x.wart4 == prepAccount.Item5 : true)
                    && (x.typ5 >= 1 || x.wart5 == prepAccount.Item6))
                    .FirstOrDefault(ap =>
                        ap.typ1 < 1 ||
                        ap.typ2 < 1 ||
                        ap.typ3 < 1 ||
                        ap.typ4 < 1 ||
                        ap.typ5 < 1);
            }
            // Null when neither pass matches.
            return account;

        }
        public List<AccountsPlanDTO> GetAccountsPlan()
        {
            if (_accountsPlanCache != null && !_accountsPlanCache.Any())
            {
                ReadAccountsPlan();
            }
            // Returns the cached list itself, so a caller holding it sees it emptied by ClearCache
            // or Dispose; an empty result from the repository causes a new read on every call.
            return _accountsPlanCache;
        }
        public ContractorShortDTO GetContractor(int position)
        {
            // Loads all contractors at once when the cache is empty; an unknown position then
            // returns null without another read, but an empty load repeats the read on every call.
            if (_contractorsCache != null && !_contractorsCache.Any())
            {
                GetContractorShortDTOs();
            }
            return _contractorsCache.TryGetValue(position, out var contractor) ? contractor : null;
        }
        public EmployeeShortDTO GetEmployee(int position)
        {
            // Same lazy whole-set load as contractors, keyed by employee Position.
            if (_employeesCache != null && !_employeesCache.Any())
            {
                GetEmployeeShortDTOs();
            }
            return _employeesCache.TryGetValue(position, out var employee) ? employee : null;
        }
        public TaxOfficeShortDTO GetTaxOffice(int position)
        {
            // Same lazy whole-set load, keyed by tax office Position.
            if (_taxOfficesCache != null && !_taxOfficesCache.Any())
            {
                GetTaxOfficeShortDTOs();
            }
            return _taxOfficesCache.TryGetValue(position, out var taxOffice) ? taxOffice : null;
        }
        public DictionaryElement GetDictionaryElement(int dictionaryId, int position)
        {
            // A dictionary is loaded only when its id is not cached yet; once cached, a missing
            // position returns null without reloading.
            if ((_dictionaryElementsCache != null && !_dictionaryElementsCache.Any()) || !_dictionaryElementsCache.ContainsKey(dictionaryId))
            {
                GetDictionaryElements(dictionaryId);
            }
            // Null both when the dictionary id is still absent after loading and when the position
            // is absent from that dictionary.
            return (_dictionaryElementsCache.TryGetValue(dictionaryId, out var innerCache) ? innerCache : null) is Dictionary<int, DictionaryElement> dictionary
                ? dictionary.TryGetValue(position, out var element)
                    ? element
                    : null
                : null;
        }
        public string GetDictionaryKindName(int kindId)
        {
            // Kinds are fetched one id at a time; an id with no dictionary is not cached, so it is
            // queried again on each call and yields an empty string.
            if ((_dictionaryKindsCache != null && !_dictionaryKindsCache.Any()) || !_dictionaryKindsCache.ContainsKey(kindId))
            {
                var dictionary = _dictionaryRepository.GetDictionaryById(new Identifier { Id = kindId, Guid = Guid.Empty });
                if (dictionary != null)
                {
                    _dictionaryKindsCache[kindId] = dictionary.Shortcut;
                }
            }
            return _dictionaryKindsCache.TryGetValue(kindId, out var kind) ? kind : string.Empty;
        }
        public string GetElementNameFromCache(int kindId, int position)
        {
            var result = string.Empty;
            // The tax office id is checked before the kind lookup, so that path never queries the
            // dictionary repository.
            if (kindId == _taxOfficesDictionaryId)
            {
                result = GetTaxOffice(position)?.Name;
            }
            else
            {
                // Contractor and employee dictionaries are recognised by shortcut rather than id;
                // every other kind, including an unknown one whose name comes back empty, goes to
                // the dictionary elements cache and yields the element's Shortcut.
                switch (GetDictionaryKindName(kindId))
                {
                    case _contractorsDictionaryShortcut:
                        result = GetContractor(position)?.Name;
                        break;
                    case _employeesDictionaryShortcut:
                        result = GetEmployee(position)?.Name;
                        break;
                    default:
                        result = GetDictionaryElement(kindId, position)?.Shortcut;
                        break;
                }
            }
            // Null when the chosen cache has no entry for the position, not the empty string set
            // at the start.
            return result;
        }
        public void Dispose()
        {
            // Only clears the caches, so the instance keeps working and refills them on later
            // lookups.
            ClearCache();
        }
        private void ReadAccountsPlan()
        {
            // The plan is read for the year id the date provider reports at the first lookup after
            // the cache was emptied, and that year stays until the next clear.
            var currentYear = _dateProvider.GetCurrentYearId();
            _accountsPlanCache = _accountsPlanRepository.GetAccountsByYear(currentYear);
        }
        private Tuple<int, int, int, int, int, int> GetAccountFromList(IList<string> list)
        {
            // TryParse leaves 0 on failure; list[0] always exists because Split returns at least
            // one element.
            int.TryParse(list[0], out var synt);
            int.TryParse(list.Count >= 2 ? list[1] : "0", out var val1);
            int.TryParse(list.Count >= 3 ? list[2] : "0", out var val2);
            int.TryParse(list.Count >= 4 ? list[3] : "0", out var val3);
            int.TryParse(list.Count >= 5 ? list[4] : "0", out var val4);
            int.TryParse(list.Count >= 6 ? list[5] : "0", out var val5);
            return new Tuple<int, int, int, int, int, int>(synt, val1, val2, val3, val4, val5);
        }
        private void GetContractorShortDTOs()
        {
            // Each read opens its own WorkingContext, disposed when the read ends.
            using (var context = new WorkingContext())
            {
                var contractors = _contractorsRepository.GetContractorShortDTOs(context);
                // Replaces the whole dictionary instead of adding to it; ToDictionary throws
                // ArgumentException if two contractors share a Position.
                _contractorsCache = new ConcurrentDictionary<int, ContractorShortDTO>(contractors.ToDictionary(dto => dto.Position, dto => dto));
            }
        }
        private void GetEmployeeShortDTOs()
        {
            using (var context = new WorkingContext())
            {
                var employees = _employeesRepository.GetEmployeeShortDTOs(context);
                // Replaces the whole dictionary; duplicate employee positions throw
                // ArgumentException.
                _employeesCache = new ConcurrentDictionary<int, EmployeeShortDTO>(employees.ToDictionary(dto => dto.Position, dto => dto));
            }
        }
        private void GetTaxOfficeShortDTOs()
        {
            using (var context = new WorkingContext())
            {
                var taxOffices = _taxOfficesRepository.GetTaxOfficeShortDTOs(context);
                // Replaces the whole dictionary; duplicate tax office positions throw
                // ArgumentException.
                _taxOfficesCache = new ConcurrentDictionary<int, TaxOfficeShortDTO>(taxOffices.ToDictionary(dto => dto.Position, dto => dto));
            }
        }
        private void GetDictionaryElements(int dictionaryId)
        {
            if ((_dictionaryElementsCache != null && !_dictionaryElementsCache.Any()) || !_dictionaryElementsCache.ContainsKey(dictionaryId))
            {
                // The element list is materialised before keying, and ToDictionary throws
                // ArgumentException if two elements share a Position.
                var dictionaryElements = _dictionaryElementsRepository.GetElements(dictionaryId, true).ToList();
                _dictionaryElementsCache[dictionaryId] = dictionaryElements.ToDictionary(e => e.Position, e => e);
            }
            else
            {
                foreach (var dictionaryElement in _dictionaryElementsRepository.GetElements(dictionaryId, true).ToList())
                {
                    if (!_dictionaryElementsCache[dictionaryId].ContainsKey(dictionaryElement.DictionaryId))
                    {
                        _dictionaryElementsCache[dictionaryId][dictionaryElement.DictionaryId] = dictionaryElement;
                    }
                }
            }

        }
    }
}
