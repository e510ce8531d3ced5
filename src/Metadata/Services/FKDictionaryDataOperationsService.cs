/*
 * Serves read-only data operations for the rooted "FKDictionaryElement" data path. Read and New
 * are reported as available, New returns a blank element, and Read turns OData "eq" filters into a
 * dictionary shortcut, Guid and active flag. Read results are loaded from the elements repository
 * by shortcut and kept in a per-instance cache, while the active-flag filter is applied only to
 * the returned sequence. A data-change notification for a dictionary evicts its cache entries,
 * user log-off empties the cache, and Dispose detaches both handlers attached in the constructor.
 * Cache reads and writes in Read, eviction and log-off all take a lock on the cache dictionary
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Constants;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Events;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Metadata;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Wrappers.Interfaces;

namespace Sage.PL.FK.Api.ApplicationLayer.Metadata.Services
{
    /// <summary>
    /// Each instance is referenced by the two event sources it subscribes to in its constructor
    /// until Dispose(true) runs.
    /// </summary>
    public class FKDictionaryDataOperationsService : IDataOperationsService, IDisposable
    {
        private readonly IDataNotificationsService notificationsService;
        private readonly IFKDictionaryElementsService dictionaryElementsRepository;
        private readonly ILoginService loginService;
        private readonly IODataParseHelperWrapper oDataParseHelper;
        /// <summary>
        /// Keys are the data path with the root prefix removed, then "_", then a shortcut or Guid;
        /// values are lists already materialized by Read.
        /// </summary>
        private readonly Dictionary<string, IEnumerable<DictionaryElement>> readCache = new Dictionary<string, IEnumerable<DictionaryElement>>();

        public FKDictionaryDataOperationsService(
            IDataNotificationsService notificationsService,
            IFKDictionaryElementsService dictionaryElementsRepository,
            ILoginService loginService,
            IODataParseHelperWrapper oDataParseHelperWrapper)
        {
            this.notificationsService = notificationsService;
            this.dictionaryElementsRepository = dictionaryElementsRepository;
            this.loginService = loginService;
            this.oDataParseHelper = oDataParseHelperWrapper;

            // Handlers are attached before the instance is returned, so cache eviction and
            // clearing work from the first operation on.
            SubscribeToEvents();
        }

        private void SubscribeToEvents()
        {
            // Registers only for the data names in dataNames; Dispose unregisters the same array
            // and handler.
            this.notificationsService.RegisterForDataNotifications(dataNames, OnDataChangeNotification, null);
            this.loginService.UserLoggedOff += OnUserLoggedOff;
        }

        /// <summary>
        /// Exact, case-sensitive match against DataXPaths, so a path without the root prefix is not
        /// recognised.
        /// </summary>
        protected virtual bool DoesPathExists(string xPath)
        {
            return DataXPaths.Contains(xPath);
        }

        // Budujemy kryteria filtracji z listy filtrów z metodzi MetadataService.ExecuteRead
        // Specyfikacja danych zgodnie ze specyfikacją OData, gdzie 'Value' jest wyrażeniem filtra:
        // - dla danych typu Dictionary podajemy {DataType: 'Dictionary', DataName: 'FKDictionaryElement', Operator: 'moreSpecific', Value: 'Guid eq :GUID_VALUE:, Shortcut eq 'SHORTCUT_VALUE''}
        // - dla danych typu FKDictionaryElement podajemy {DataType: 'FKDictionaryElement'', DataName: 'FKDictionaryElement', Operator: 'equal', Value: 'IsActive eq true'}
        // - nie ma możliwości przekazania z interfejsu użytkownika filtrów innych niż rekomendowane dla typu danych Dictionary za pomocą kontrolek typu Select
        protected virtual void BuildDictionaryPropertiesFromFilters(Filter[] filters, out string dictShortcut, out Guid dictGuid, out bool? isActive)
        {
            // These defaults mean "not given": Read treats a null shortcut as nothing to load and
            // a null flag as no active filtering.
            dictShortcut = null;
            dictGuid = Guid.Empty;
            isActive = null;

            // Filters are applied in order, so a later matching filter overwrites a value set by
            // an earlier one.
            foreach (var filter in filters)
            {
                if (string.IsNullOrEmpty(filter.Value))
                    continue;
                // Only simple "eq" comparisons are understood; any other expression is skipped
                // without an error.
                if (!oDataParseHelper.TryParseSimpleComparisonExpression(filter.Value, out var dataExpression, "eq"))
                    continue;

                var fieldName = dataExpression.Field.Value;
                // A related filter of type "Dictionary" only supplies Shortcut or Guid; an
                // IsActive expression in such a filter is ignored because of the else branch.
                if (filter is RelatedDataFilter relatedDataFilter && string.Equals(relatedDataFilter.DataType, "Dictionary"))
                {
                    if (string.Equals(fieldName, "Shortcut", StringComparison.OrdinalIgnoreCase))
                    {
                        dictShortcut = dataExpression.Value;
                    }
                    else if (string.Equals(fieldName, "Guid", StringComparison.OrdinalIgnoreCase))
                    {
                        // On a parse failure TryParse sets dictGuid to Guid.Empty, which also
                        // discards a Guid taken from an earlier filter.
                        Guid.TryParse(dataExpression.Value, out dictGuid);
                    }
                }
                else if (string.Equals(fieldName, "IsActive", StringComparison.OrdinalIgnoreCase) && bool.TryParse(dataExpression.Value, out var activeFilter))
                {
                    isActive = activeFilter;
                }
            }
        }

        protected virtual bool GetDictionaryElementsFromCache(string cacheKey, out IEnumerable<DictionaryElement> value)
        {
            // Takes no lock, so callers must already hold the lock on readCache, as ExecuteRead
            // does.
            return readCache.TryGetValue(cacheKey, out value);
        }

        protected virtual bool RemoveDictionaryElementsFromCache(string cacheKey)
        {
            // A null or empty key means no shortcut or Guid was known, so nothing is looked up.
            if (string.IsNullOrEmpty(cacheKey))
            {
                return false;
            }

            lock (readCache)
            {
                return readCache.Remove(cacheKey);
            }
        }

        private void OnDataChangeNotification(DataNotificationEventArgs e)
        {
            // Notifications whose related data is not a Dictionary leave the cache untouched.
            if (e.RelatedData is Common.Metadata.API.DTO.Dictionary dictionary)
            {
                // Generujemy odpowiedni dla typów FKDictionary i Dictionary klucz
                string cacheKey = null;
                string cacheKeyGuid = null;
                if (!string.IsNullOrEmpty(dictionary.Shortcut))
                {
                    // Two keys are built because an entry could be keyed by shortcut or by Guid; a
                    // key stays null when the dictionary lacks that value.
                    cacheKey = GetDictElemsCacheKey(e.DataName, dictionary.Shortcut, Guid.Empty);
                }
                if (dictionary.Guid != Guid.Empty)
                {
                    cacheKeyGuid = GetDictElemsCacheKey(e.DataName, string.Empty, dictionary.Guid);
                }

                // Keys are compared as exact strings, so only entries whose stripped path equals
                // e.DataName are evicted.
                RemoveDictionaryElementsFromCache(cacheKey);
                RemoveDictionaryElementsFromCache(cacheKeyGuid);

            }
        }
        /// <summary>
        /// Shortcut wins over Guid: ("FKDictionaryElement", "ABC", g) gives
        /// "FKDictionaryElement_ABC", (…, null, g) gives the path plus "_" plus g, and with neither
        /// the result is an empty string.
        /// </summary>
        protected virtual string GetDictElemsCacheKey(string dataXPath, string dictShortcut, Guid dictGuid)
        {
            if (dataXPath.StartsWith(XPathExtensions.Root))
            {
                dataXPath = dataXPath.Remove(0, XPathExtensions.Root.Length);
            }
            if (!string.IsNullOrEmpty(dictShortcut))
            {
                return $"{dataXPath}_{dictShortcut}";
            }
            else if (dictGuid != Guid.Empty)
            {
                return $"{dataXPath}_{dictGuid}";
            }
            return string.Empty;

        }
        #region operations API

        /// <summary>
        /// New and Read are allowed, Create, Update and Delete are refused with a plain false
        /// result, and any other name or unknown path gets an error result.
        /// </summary>
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            if (DoesPathExists(operationArgs.DataXPath))
            {
                switch (operationArgs.OperationName)
                {
                    case Operation.New:
                    case Operation.Read:
                        return new OperationResult(operationArgs, true);

                    // nie obsługuje
                    case Operation.Create:
                    case Operation.Update:
                    case Operation.Delete:
                        return new OperationResult(operationArgs, false);
                }
            }

            return ExecuteOperationNotImplemented(operationArgs);
        }
        /// <summary>
        /// Only New and Read do work; every other operation, including the refused ones, returns
        /// the not-implemented error result.
        /// </summary>
        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            if (DoesPathExists(operationArgs.DataXPath))
            {
                switch (operationArgs.OperationName)
                {
                    case Operation.New:
                        return ExecuteNew(operationArgs);
                    case Operation.Read:
                        return ExecuteRead(operationArgs);
                }
            }

            return ExecuteOperationNotImplemented(operationArgs);
        }

        private OperationResult ExecuteNew(ExecuteOperationArgs operationArgs)
        {
            // The blank element is neither stored nor cached.
            var result = new DictionaryElement();

            return new OperationResult(operationArgs, result);
        }

        private OperationResult ExecuteRead(ExecuteOperationArgs operationArgs)
        {
            // Repeats the path check, so the method gives the error result by itself when the path
            // is unknown.
            if (!DoesPathExists(operationArgs.DataXPath))
            {
                return ExecuteOperationNotImplemented(operationArgs);
            }
            // A missing or empty filter list throws instead of returning an error result.
            var filters = operationArgs.GetParam("Filters", (Filter[])null);
            if (filters == null || filters.Length == 0)
            {
                throw new ArgumentException("Odczyt elementów wymaga podania filtra", "Filters");
            }

            BuildDictionaryPropertiesFromFilters(filters, out string dictShortcut, out Guid dictGuid, out bool? isActive);


            // Odczyt z cache
            IEnumerable<DictionaryElement> result = null;
            lock (readCache)
            {
                // When neither a shortcut nor a non-empty Guid was found, the key is the empty
                // string.
                string cacheKey = GetDictElemsCacheKey(operationArgs.DataXPath, dictShortcut, dictGuid);
                // The dictionaries are read by shortcut only, so a filter without one (a Guid
                // alone, or neither) reads and caches nothing and gets the no-results error below.
                if (!GetDictionaryElementsFromCache(cacheKey, out result) && !string.IsNullOrEmpty(dictShortcut))
                {
                    result = dictionaryElementsRepository.GetElements(dictShortcut);
                    // Materializing stores a fixed list, so later cache hits enumerate it without
                    // calling the repository again.
                    result = result.ToList();
                    // The miss check and the Add happen under one lock, so two concurrent reads
                    // cannot add the same key twice.
                    readCache.Add(cacheKey, result);
                }
            }

            // The repository may return null. In that case ToList above would already have thrown,
            // so this branch covers a filter without a shortcut and an override of
            // GetDictionaryElementsFromCache that yields null.
            if (result == null)
            {
                // An empty result is reported as an error result rather than an empty list.
                return new OperationResult(operationArgs, $"Operacja '{operationArgs.OperationName}' dla danych '{operationArgs.DataXPath}' nie zwróciła wyników", MessageSeverity.Error);
            }

            // uwaga: tutaj pobieramy dane z cache, a nie mamy wpływu na zawartość dictionaryElements, dlatego odfiltrowanie elementów aktywnych robimy wyłącznie na liście zwracanej obiektowi operationArgs. Dzięki temu w cache mamy wszystkie pobrane rekordy z listy FKDictionaryElement.
            result = result.Where(e => !isActive.HasValue || e.IsActive == isActive);

            // The Where is deferred and runs when the caller enumerates; with isActive null every
            // cached element passes, with false only inactive ones.
            return new OperationResult(operationArgs, result);
        }

        private OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            // Shared error result for unknown paths and unsupported operations.
            return new OperationResult(operationArgs, $"Operacja '{operationArgs.OperationName}' dla danych '{operationArgs.DataXPath}' nie jest zaimplementowana", MessageSeverity.Error);
        }

        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            // For an unknown path GetOperations returns an empty list, so the lookup runs against
            // no operations.
            var result = GetOperations(dataXPath).GetOperationByName(operationName);

            return result;
        }

        public IList<DataOperation> GetOperations(string dataXPath)
        {
            var result = new List<DataOperation>();

            if (DoesPathExists(dataXPath))
            {
                // Both operations carry the same category details, the built-in category plus
                // "Dictionary".
                var details = new[] { Category.BuildIn, "Dictionary" };
                result.AddRange(new DataOperation[] {
                    new DataOperation(dataXPath, Operation.Read, details),
                    new DataOperation(dataXPath, Operation.New, details)
                });
            }

            return result;
        }

        #endregion

        #region cache.
        /// <summary>
        /// Clearing everything on log-off makes the next read reload elements from the repository.
        /// </summary>
        private void OnUserLoggedOff(object sender, EventArgs e)
        {
            lock (readCache)
            {
                readCache.Clear();
            }
        }

        #endregion

        #region dispose

        private bool disposedValue;

        /// <summary>
        /// Used for both registration and unregistration, so the two calls always name the same
        /// data.
        /// </summary>
        private static readonly string[] dataNames = new[]
        {
            "FKDictionaryElement"
        };

        /// <summary>
        /// The single path recognised by DoesPathExists and listed by GetOperations.
        /// </summary>
        private static readonly string[] dataXPaths = new[]
        {
            XPathExtensions.JoinWithRoot("FKDictionaryElement")
        };

        public static IList<string> DataXPaths => dataXPaths;

        /// <summary>
        /// The disposedValue flag makes a second call do nothing, so handlers are detached at most
        /// once.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    // The same names and handler as in SubscribeToEvents are passed so the
                    // registration is matched.
                    notificationsService.UnregisterFromDataNotifications(dataNames, OnDataChangeNotification);
                    loginService.UserLoggedOff -= OnUserLoggedOff;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Nie zmieniaj tego kodu. Umieść kod czyszczący w metodzie „Dispose (bool dyspozycji) ”.
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
