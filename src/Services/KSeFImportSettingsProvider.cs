/*
 * Reads the KSeF import settings stored as a common user setting for the current module and turns
 * them into a KSeFImportSettingsDTO. The stored text is parsed by the metadata DTO factory. If
 * there is no setting, or its value is blank, the built-in defaults are returned. If the setting
 * is present, each numeric field stored as zero and each blank rate-method string is replaced by
 * the same default that CreateDefault uses, and the boolean flag is taken as stored. Any failure
 * while parsing or mapping is logged and rethrown as an InvalidOperationException carrying a
 * resource message, with the original exception as the inner exception.
 */
using Microsoft.Extensions.Logging;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.App.Interfaces;
using Lorvomex.Business.Cloud.Interfaces.Metadata.DTO;
using System;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class KSeFImportSettingsProvider : IKSeFImportSettingsProvider
    {
        private const string KSeFImportSettingsKey = "KSeFImportSettings";
        private const string KSeFImportSettingsName = "Settings";
        private const string DefaultCurrencyRateMethod = "pobrany z faktury KSeF";
        private readonly ICommonUserSettingsRepository _commonUserSettingsRepository;
        private readonly IApplicationInfo _applicationInfo;
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly ILogger<KSeFImportSettingsProvider> _logger;

        public KSeFImportSettingsProvider(
            ICommonUserSettingsRepository commonUserSettingsRepository,
            IApplicationInfo applicationInfo,
            IMetadataDTOFactory metadataDTOFactory,
            ILogger<KSeFImportSettingsProvider> logger)
        {
            _commonUserSettingsRepository = commonUserSettingsRepository;
            _applicationInfo = applicationInfo;
            _metadataDTOFactory = metadataDTOFactory;
            _logger = logger;
        }

        public KSeFImportSettingsDTO GetKSeFImportSettings()
        {
            // The setting is looked up by module code, key and name, with null as the first
            // argument.
            CommonUserSetting setting = _commonUserSettingsRepository.ReadSetting(
                null,
                _applicationInfo.ModuleCode,
                KSeFImportSettingsKey,
                KSeFImportSettingsName);

            // A whitespace-only value counts as no setting, so it yields defaults instead of a
            // parse error.
            if (setting == null || string.IsNullOrWhiteSpace(setting.Value))
                return CreateDefault();

            try
            {
                // A null factory result is turned into an exception inside the try block, so it is
                // logged and wrapped exactly like a parse failure.
                var settings = _metadataDTOFactory.CreateFromData<KSeFImportSettings>(setting.Value)
                    ?? throw new InvalidOperationException("Fabryka metadanych zwróciła pusty obiekt ustawień importu KSeF.");

                // Zero means unset for the three numeric fields. For example, a stored
                // OperationDateForItems of 0 becomes 2, and a stored 3 stays 3. A stored setting
                // whose numeric fields are all zero and whose strings are all blank therefore maps
                // to the same values as CreateDefault.
                return new KSeFImportSettingsDTO
                {
                    OperationDateForPeriod = settings.OperationDateForPeriod.GetValue() != 0
                        ? settings.OperationDateForPeriod.GetValue()
                        : 2,
                    OperationDateForItems = settings.OperationDateForItems.GetValue() != 0
                        ? settings.OperationDateForItems.GetValue()
                        : 2,
                    OperationDateForIssueDate = settings.OperationDateForIssueDate.GetValue() != 0
                        ? settings.OperationDateForIssueDate.GetValue()
                        : 1,
                    CurrencyRateVatEqualsCitPit = settings.CurrencyRateVatEqualsCitPit.GetValue(),
                    VatCurrencyRateMethod = string.IsNullOrWhiteSpace(settings.VatCurrencyRateMethod.GetValue())
                        ? DefaultCurrencyRateMethod
                        : settings.VatCurrencyRateMethod.GetValue(),
                    CitPitCurrencyRateMethod = string.IsNullOrWhiteSpace(settings.CitPitCurrencyRateMethod.GetValue())
                        ? DefaultCurrencyRateMethod
                        : settings.CitPitCurrencyRateMethod.GetValue()
                };
            }
            catch (Exception ex)
            {
                // The catch covers exceptions from the factory, from the null check and from the
                // GetValue calls, so callers see a single exception type.
                LogSettingsReadError(ex);
                throw new InvalidOperationException(Resources.Resources.SettingsReadErrorMessage, ex);
            }
        }

        /// <summary>
        /// Used when nothing is stored; these values must stay in step with the fallbacks in the
        /// mapping above.
        /// </summary>
        private static KSeFImportSettingsDTO CreateDefault()
        {
            return new KSeFImportSettingsDTO
            {
                OperationDateForPeriod = 2,
                OperationDateForItems = 2,
                OperationDateForIssueDate = 1,
                CurrencyRateVatEqualsCitPit = false,
                VatCurrencyRateMethod = DefaultCurrencyRateMethod,
                CitPitCurrencyRateMethod = DefaultCurrencyRateMethod
            };
        }

        /// <summary>
        /// Logs a fixed message with the exception attached, before the exception is wrapped and
        /// rethrown.
        /// </summary>
        private void LogSettingsReadError(Exception exception)
        {
            _logger.LogError(exception, "Nie udało się odczytać ustawień importu KSeF.");
        }
    }
}
