/*
 * Lazily loads and caches, per instance, three values an AMS export needs: the current year's
 * accounts plan, the identifier of the contractors dictionary, and a copy of the KSeF import
 * settings. Each repository or provider call runs on the first read of the matching property, and
 * every later read returns the same cached object. With the default Lazy mode, concurrent first
 * reads run each factory once, and an exception thrown by a factory is cached and rethrown on
 * later reads.
 */
using Sage.PL.Common.Business.Interfaces.Dictionaries.Repositories;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.Common.Business.Interfaces.Common;
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	public class KSeFAmsExportContext : IKSeFAmsExportContext
	{
		public KSeFAmsExportContext(
			IAccountsPlanRepository accountsPlanRepository,
			IDateProvider dateProvider,
			IDictionaryRepository dictionaryRepository,
			IKSeFImportSettingsProvider importSettingsProvider)
		{
			// The year id comes from the date provider at first access, not at construction, so it
			// is the year current when AccountsPlan is first read.
			_accountsPlan = new Lazy<List<AccountsPlanDTO>>(() =>
				accountsPlanRepository.GetAccountsByYear(dateProvider.GetCurrentYearId()));

			_contractorDictionaryId = new Lazy<Identifier>(() =>
				dictionaryRepository.GetDictionaryIdByShortcut(ContractorsDictionaryShortcut));

			// The provider's result is copied field by field into a new DTO, so this context holds
			// its own settings instance.
			_importSettings = new Lazy<KSeFImportSettingsDTO>(() =>
			{
				var settings = importSettingsProvider.GetKSeFImportSettings();

				return new KSeFImportSettingsDTO
				{
					OperationDateForPeriod = settings.OperationDateForPeriod,
					OperationDateForItems = settings.OperationDateForItems,
					OperationDateForIssueDate = settings.OperationDateForIssueDate,
					CurrencyRateVatEqualsCitPit = settings.CurrencyRateVatEqualsCitPit,
					VatCurrencyRateMethod = settings.VatCurrencyRateMethod,
					CitPitCurrencyRateMethod = settings.CitPitCurrencyRateMethod
				};
			});
		}

		public List<AccountsPlanDTO> AccountsPlan => _accountsPlan.Value;
		public Identifier ContractorDictionaryIdentifier => _contractorDictionaryId.Value;
		public KSeFImportSettingsDTO ImportSettings => _importSettings.Value;
		/// <summary>
		/// Shortcut passed to the dictionary repository to find the contractors dictionary
		/// identifier.
		/// </summary>
		private const string ContractorsDictionaryShortcut = "Kontrahenci";
		private readonly Lazy<List<AccountsPlanDTO>> _accountsPlan;
		private readonly Lazy<Identifier> _contractorDictionaryId;
		private readonly Lazy<KSeFImportSettingsDTO> _importSettings;
	}
}
