/*
 * Supplies the elements of a fixed set of named dictionaries and reports when they change.
 * GetElements(string, int?) maps each dictionary shortcut to a reader that builds
 * DictionaryElement rows from marker, VAT register, accounting arrangement or period repositories,
 * or from enum values. Change reports arrive in two ways: row updates for three database tables
 * come through OnBasUpdate, and a year change comes through DateChangedProvider_YearChanged. Both
 * paths raise ElementChanged, which the constructor forwards as DataChanged. The constructor sets
 * up both subscriptions, and Dispose(bool) removes them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Metadata.API.Events;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.Common.Metadata.API;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	public class FKDictionaryElementsService : IFKDictionaryElementsService, IDataNotificationsServicePlugin, IDisposable
	{
		private readonly IGenericRepository<AccountingArrangementDTO> _accountingArrangementRepository;
		private readonly BasUpdateHelper _basUpdateHelper;
		private readonly IBasUpdateSubscription _basUpdateSubscription;
		private readonly IDateProvider _dateProvider;
		private readonly IDateChangedProvider _dateChangedProvider;
		private readonly IPeriodRepository _periodRepository;
		private readonly IMarkerRepository _markerRepository;
		private readonly IVatRegisterDefinitionRepository _vatRegisterDefinitionRepository;
		/// <summary>
		/// Set by the first Dispose call so that later calls skip the release steps.
		/// </summary>
		private bool disposedValue;

		public FKDictionaryElementsService(IBasUpdateSubscription basUpdateSubscription,
			IMarkerRepository markerRepository, IVatRegisterDefinitionRepository vatRegisterDefinitionRepository,
			IGenericRepository<AccountingArrangementDTO> accountingArrangementRepository, IDateProvider dateProvider,
			IPeriodRepository periodRepository, IDateChangedProvider dateChangedProvider)
		{
			_basUpdateSubscription = basUpdateSubscription;

			// Each table name registered here must also be recognised in GetDictionaryShortcut;
			// otherwise OnBasUpdate gets null back and raises nothing.
			_basUpdateHelper = new BasUpdateHelper(_basUpdateSubscription);
			_basUpdateHelper.Subscribe(OnBasUpdate, "AMXTFK");
			_basUpdateHelper.Subscribe(OnBasUpdate, "defRej");
			_basUpdateHelper.Subscribe(OnBasUpdate, "uklady");

			_markerRepository = markerRepository;
			_vatRegisterDefinitionRepository = vatRegisterDefinitionRepository;
			_accountingArrangementRepository = accountingArrangementRepository;
			_dateProvider = dateProvider;
			_periodRepository = periodRepository;
			_dateChangedProvider = dateChangedProvider;

			// The provider's event keeps a reference to this instance until Dispose removes the
			// handler.
			dateChangedProvider.YearChanged += DateChangedProvider_YearChanged;

			// Each change is also sent as an "FKDictionaryElement" data notice, which empties the
			// dictionary's cached elements (FKDictionaryDataOperationsService).
			ElementChanged += (s, e) => DataChanged?.Invoke(new DataNotificationEventArgs { DataName = "FKDictionaryElement", ChangeType = e.ChangeType, RelatedData = new Dictionary { Shortcut = e.DictionaryShortcut } });
		}

		public event EventHandler<FKDictionaryElementChangedEventArgs> ElementChanged;
		public event DataNotificationHandler DataChanged;
		/// <summary>
		/// A new array is built on each read. IsDictionaryServiced answers from this list, but the
		/// elements come from the switch in GetElements(string, int?), so a name must be added to
		/// both places.
		/// </summary>
		private IEnumerable<string> ServicedDictionaries => new[]
		{
			"Znaczniki: kontrahenci",
			"Znaczniki: kontrahenci (z pustym)",
			"Znaczniki: rejestry",
			"Znaczniki: dokumenty",
			"Znaczniki: transakcje",
			"Rejestry",
			"CharakteryDokumentu",
			"Typy jednostek JPK_KR_PD",
			"Układy RZiS",
			"Układy Bilansów",
			"Okresy bieżącego roku finansowego"
		};

		/// <summary>
		/// SingleOrDefault gives null when nothing matches, including for an unknown shortcut. It
		/// throws if the reader returns more than one row. This call does not go through the
		/// try/catch in GetElements(string), so repository exceptions reach the caller.
		/// </summary>
		public DictionaryElement GetElement(string dictionaryShortcut, int elementId)
		{
			return GetElements(dictionaryShortcut, elementId).SingleOrDefault();
		}

		public DictionaryElement GetElement(string dictionaryShortcut, string elementTitle)
		{
			return GetElements(dictionaryShortcut, elementTitle).SingleOrDefault();
		}

		public IEnumerable<DictionaryElement> GetElements(string dictionaryShortcut)
		{
			try
			{
				// The cast selects the int? overload; a bare null would be ambiguous between the
				// string and int? overloads.
				return GetElements(dictionaryShortcut, null as int?);
			}
			catch (Exception e)
			{
				var msg = e.Message;
			}

			// This is reached only when the lookup threw, so a failure looks to the caller the
			// same as an empty dictionary.
			return new DictionaryElement[] { };
		}

		/// <summary>
		/// Metoda służąca do sprawdzania czy dany słownik jest objęty serwisem.
		/// </summary>
		/// <param name="dictShortcut">shorcut słownika</param>
		public bool IsDictionaryServiced(string dictShortcut)
		{
			// Contains uses the default string comparer, so the shortcut must match in exact case,
			// e.g. "rejestry" is not serviced but "Rejestry" is.
			return ServicedDictionaries.Contains(dictShortcut);
		}

		private void DateChangedProvider_YearChanged()
		{
			// These three dictionaries are the ones whose readers depend on
			// _dateProvider.GetCurrentYearId(), so a year change makes their cached elements
			// stale.
			var dictionaryNames = new string[] { "Układy RZiS", "Układy Bilansów", "Okresy bieżącego roku finansowego" };

			foreach (var dictionaryName in dictionaryNames)
			{
				ElementChanged?.Invoke(
					this,
					new FKDictionaryElementChangedEventArgs
					{
						IdsList = new List<Identifier> { new Identifier(0, Guid.Empty) },
						ChangeType = DataChangeType.Updated,
						DictionaryShortcut = dictionaryName
					}
				);
			}
		}

		private List<DictionaryElement> GetAccountingArrangementElements(AccountingArrangementType type,
			int? elementId)
		{
			// Both branches below are limited to the current year, so the same element id can give
			// different rows after a year change.
			var currentYear = _dateProvider.GetCurrentYearId();

			List<AccountingArrangementDTO> accountingArrangementDTOs;
			if (elementId.HasValue)
			{
				// With an id, the single row read by key (year, id) becomes the whole list, so the
				// Select below maps one row.
				accountingArrangementDTOs = new List<AccountingArrangementDTO>
					{ _accountingArrangementRepository.ReadByPK(currentYear, elementId) };
			}
			else
			{
				// The two enums are compared by numeric value, so the Balance and IncomeSatement
				// numbers in AccountingArrangementType must match the values stored in dto.Type.
				accountingArrangementDTOs = _accountingArrangementRepository.Read(dto =>
					dto.YearId == currentYear
					&& (int)dto.Type == (int)type);
			}

			var elements =
				accountingArrangementDTOs.Select(dto =>
						new DictionaryElement
						{
							Id = dto.Id,
							Shortcut = dto.Name,
							Title = dto.Name,
							IsActive = true
						})
					.ToList();

			return elements;
		}

		private IEnumerable<DictionaryElement> GetContractorMarkerElements(int? elementId, bool withEmpty)
		{
			// Markers with Id 0 or below are kept only when withEmpty is true, e.g. a marker with
			// Id 0 appears in "Znaczniki: kontrahenci (z pustym)" but not in "Znaczniki:
			// kontrahenci". Equals on the boxed int? compares values, so Id 5 matches elementId 5.
			return _markerRepository.ReadAllContractorMarkers()
				.Where(r => (!elementId.HasValue || r.Id.Equals(elementId)) && (withEmpty || r.Id > 0))
				.Select(elem => new DictionaryElement
				{
					Id = elem.Id,
					Shortcut = elem.Name,
					Title = elem.Name,
					IsActive = elem.Active
				})
				.ToArray();
		}

		private IEnumerable<DictionaryElement> GetDocumentMarkerElements(int? elementId)
		{
			return _markerRepository.ReadAllDocumentMarkers()
				.Where(r => !elementId.HasValue || r.Id.Equals(elementId))
				.Select(elem => new DictionaryElement
				{
					Id = elem.Id,
					Shortcut = elem.Name,
					Title = elem.Name,
					IsActive = elem.Active
				})
				.ToArray();
		}

		private IEnumerable<DictionaryElement> GetDocumentTemplateElements(int? elementId)
		{
			var elements = new List<DictionaryElement>();
			// The numeric enum value becomes the element Id. The first value equal to elementId is
			// returned alone, which ends the loop early.
			foreach (DocumentPattern pattern in Enum.GetValues(typeof(DocumentPattern)))
			{
				var element = new DictionaryElement
				{
					Id = (int)pattern,
					IsActive = true,
					Shortcut = pattern.ToString(),
					Title = pattern.GetDescription(),
					Description = pattern.GetDescription()
				};

				if (elementId.HasValue && element.Id == elementId.GetValueOrDefault())
				{
					return new List<DictionaryElement>() { element };
				}

				elements.Add(element);
			}

			return elements;
		}

		private IEnumerable<DictionaryElement> GetElements(string dictionaryShortcut, string elementTitle)
		{
			/*
			 * Funkcjonalność nie dotyczy żadnego ze serwisowanych słowników.
			 */
			return Array.Empty<DictionaryElement>();
		}

		private IEnumerable<DictionaryElement> GetElements(string dictionaryShortcut, int? elementId)
		{
			// These case labels must stay the same strings as ServicedDictionaries. An unknown
			// shortcut gives an empty array, not an exception.
			switch (dictionaryShortcut)
			{
				case "CharakteryDokumentu":
					return GetDocumentTemplateElements(elementId);
				case "Znaczniki: kontrahenci":
					return GetContractorMarkerElements(elementId, false);
				case "Znaczniki: kontrahenci (z pustym)":
					return GetContractorMarkerElements(elementId, true);
				case "Znaczniki: rejestry":
					return GetRegistryMarkerElements(elementId);
				case "Znaczniki: dokumenty":
					return GetDocumentMarkerElements(elementId);
				case "Znaczniki: transakcje":
					return GetSettlementMarkerElements(elementId);
				case "Rejestry":
					return GetRegistryDefinitionElements(elementId);
				case "Typy jednostek JPK_KR_PD":
					return GetJPK_KR_PD_UnitTypesElements(elementId);
				case "Układy Bilansów":
					return GetAccountingArrangementElements(AccountingArrangementType.Balance, elementId);
				case "Układy RZiS":
					return GetAccountingArrangementElements(AccountingArrangementType.IncomeSatement, elementId);
				case "Okresy bieżącego roku finansowego":
					return GetCurrentFinancialYearPeriods(elementId);
				default:
					return new DictionaryElement[] { };
			}
		}

		private List<DictionaryElement> GetJPK_KR_PD_UnitTypesElements(int? elementId)
		{
			var elements = new List<DictionaryElement>();
			// This follows the same pattern as GetDocumentTemplateElements: the numeric enum value
			// is the Id, and a matching elementId returns that single element.
			foreach (JPK_KR_PD_UnitType unitType in Enum.GetValues(typeof(JPK_KR_PD_UnitType)))
			{
				var element = new DictionaryElement
				{
					Id = (int)unitType,
					IsActive = true,
					Shortcut = unitType.ToString(),
					Title = unitType.GetDescription(),
					Description = unitType.GetDescription()
				};

				if (elementId.HasValue && element.Id == elementId.GetValueOrDefault())
				{
					return new List<DictionaryElement>() { element };
				}

				elements.Add(element);
			}

			return elements;
		}

		private IEnumerable<DictionaryElement> GetRegistryDefinitionElements(int? elementId)
		{
			return _vatRegisterDefinitionRepository.ReadAllNonBlokcingVatRegisterDefinitions()
				.Where(r => !elementId.HasValue || r.Id.Equals(elementId))
				.Select(elem => new DictionaryElement
				{
					Id = elem.Id,
					Shortcut = elem.Name,
					Title = elem.Name,
					IsActive = true //rejestry nie mają pola Active zwracam true na towarzystwo
				})
				.ToArray();
		}

		private IEnumerable<DictionaryElement> GetRegistryMarkerElements(int? elementId)
		{
			return _markerRepository.ReadAllRegisterMarkers()
				.Where(r => !elementId.HasValue || r.Id.Equals(elementId))
				.Select(elem => new DictionaryElement
				{
					Id = elem.Id,
					Shortcut = elem.Name,
					Title = elem.Name,
					IsActive = elem.Active
				})
				.ToArray();
		}

		private IEnumerable<DictionaryElement> GetSettlementMarkerElements(int? elementId)
		{
			return _markerRepository.ReadAllSettlementMarkers()
				.Where(r => !elementId.HasValue || r.Id.Equals(elementId))
				.Select(elem => new DictionaryElement
				{
					Id = elem.Id,
					Shortcut = elem.Name,
					Title = elem.Name,
					IsActive = elem.Active
				})
				.ToArray();
		}

		private IEnumerable<DictionaryElement> GetCurrentFinancialYearPeriods(int? elementId)
		{
			var currentYear = _dateProvider.GetCurrentYearId();

			var index = 0;
			// Ids are positions, not database keys. index++ runs while ToList enumerates the
			// Select, before the Where filter is applied, so periods "a", "b", "c" get Ids 0, 1, 2
			// and elementId 1 returns only "b". The counter is local, so numbering restarts at 0
			// on each call.
			return _periodRepository.ReadAllPeriodsForDocuments(currentYear)
				.Select(p => new DictionaryElement
				{
					Id = index++,
					IsActive = true,
					Shortcut = p,
					Title = p,
					Description = null
				}).Where(r => !elementId.HasValue || r.Id.Equals(elementId)).ToList();
		}

		private void OnBasUpdate(BasUpdateInfoEx infoEx)
		{
			// Without subscribers, nothing would consume the event, so the table data is not
			// examined.
			if (ElementChanged == null)
			{
				return;
			}

			var dictShortcuts = GetDictionaryShortcut(infoEx);
			if (dictShortcuts == null)
			{
				return;
			}

			// One event is raised per affected dictionary, e.g. an "uklady" change raises two
			// events, one for balances and one for income statements.
			foreach (var dictShortcut in dictShortcuts)
			{
				ElementChanged.Invoke(
					this,
					new FKDictionaryElementChangedEventArgs
					{
						IdsList = new List<Identifier> { new Identifier(GetDictionaryElementId(infoEx)) },
						ChangeType = GetDataChangeTypeFromOperationType(infoEx.Operation),
						DictionaryShortcut = dictShortcut
					}
				);
			}
		}

		private int GetDictionaryElementId(BasUpdateInfoEx infoEx)
		{
			return 0;
		}

		private string[] GetDictionaryShortcut(BasUpdateInfoEx infoEx)
		{
			// Table names are compared ordinally and case-sensitively, using the same strings
			// passed to Subscribe in the constructor.
			if (string.Equals(infoEx.TableName, "AMXTFK"))
			{
				if (infoEx.HasData() && infoEx.HasField("super"))
				{
					// The "super" field picks the marker group. For example, super = 110 maps to
					// both contractor marker dictionaries, since they list the same markers with
					// and without the empty ones. Any other value, or a field that does not
					// convert, falls through and gives null.
					var super = infoEx.FieldToInt("super");
					if (super.Valid)
					{
						switch (super.Value)
						{
							case 110:
								return new[]
									{ "Znaczniki: kontrahenci", "Znaczniki: kontrahenci (z pustym)" };
							case 101:
								return new[] { "Znaczniki: rejestry" };
							case 200:
								return new[] { "Znaczniki: transakcje" };
							case 100:
								return new[] { "Znaczniki: dokumenty" };
						}
					}
				}
			}

			if (string.Equals(infoEx.TableName, "defRej"))
			{
				// A delete counts even when the update carries no row data, so removing a register
				// or arrangement still raises a change.
				if (infoEx.HasData() || infoEx.Operation == OperationType.Delete)
				{
					return new[] { "Rejestry" };
				}
			}

			if (string.Equals(infoEx.TableName, "uklady"))
			{
				if (infoEx.HasData() || infoEx.Operation == OperationType.Delete)
				{
					return new[] { "Układy Bilansów", "Układy RZiS" };
				}
			}

			return null;
		}

		private DataChangeType GetDataChangeTypeFromOperationType(OperationType operationType)
		{
			// Update and any operation not listed map to Updated.
			switch (operationType)
			{
				case OperationType.Delete:
					return DataChangeType.Deleted;
				case OperationType.Insert:
					return DataChangeType.Added;
				case OperationType.Update:
				default:
					return DataChangeType.Updated;
			}
		}

		#region dispose pattern

		/// <summary>
		/// Releases the update helper and the year-change handler. A second call does nothing
		/// because of disposedValue.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposedValue)
			{
				if (disposing)
				{
					_basUpdateHelper.Dispose();
					_dateChangedProvider.YearChanged -= DateChangedProvider_YearChanged;
				}

				disposedValue = true;
			}
		}
		public void Dispose()
		{
			// Nie zmieniaj tego kodu. Umieść kod czyszczący w metodzie „Dispose(bool disposing)”.
			Dispose(disposing: true);
		}

		#endregion dispose pattern
	}
}
