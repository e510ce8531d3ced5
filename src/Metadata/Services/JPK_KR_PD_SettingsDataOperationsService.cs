/*
 * Reads, validates and saves the JPK_KR_PD settings, which are kept as one serialized value in the
 * common user settings repository, keyed by the module code, the fixed key "JPK_KR_PD_Settings"
 * and a per-year settings name. ExecuteOperation picks a handler by operation name and runs it
 * inside an OperationContext. Read returns the stored value, or initial data when nothing is
 * stored yet. Validation compares the incoming DTO with the stored one and adds a warning when
 * parameters that were already set change while account markers exist for that year. Update first
 * writes user-history and telemetry entries for each changed field, using the still-unchanged
 * stored value as the baseline, then saves the new value and publishes a
 * JpkKrPdSettingsChangedEvent.
 */
using Sage.PL.Common;
using Sage.PL.Common.Application;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Entities;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Extensions;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Common.Metadata.ApplicationLayer.Server.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.ApplicationLayer.Metadata.Services
{
    /// <summary>
    /// Operacje na danych Ustawienia JPK_KR_PD
    /// </summary>
    public class JPK_KR_PD_SettingsDataOperationsService : IDataOperationsService
    {
        /// <summary>
        /// Builds JPK_KR_PD_Settings DTOs either from stored data or from operation arguments, and
        /// turns the validated DTO back into an OperationResult.
        /// </summary>
        private readonly IMetadataDTOFactory _metadataDTOFactory;
        private readonly IXmlCreationService _xmlCreationService;
        /// <summary>
        /// Holds the settings record that Read, Validation, Update and LoadSettingsDtos all address
        /// with the same module code, key and year settings name.
        /// </summary>
        private readonly ICommonUserSettingsRepository _userSettingsRepository;
        /// <summary>
        /// Queried only in Validation to find out whether account markers were already assigned for
        /// the year being edited.
        /// </summary>
        private readonly IGenericRepository<AccountMarkersDTO> _accountsMarkersRepository;
        private readonly IUserOperationsHistoryService _userOperationsHistoryService;
        private readonly ILoginService _loginService;
        private readonly IDateProvider _dateProvider;
        /// <summary>
        /// Receives one limited-quantity page view per changed field, sent from
        /// TelemetryTrackPageView.
        /// </summary>
        private readonly ITelemetryLimitedService _telemetryService;
        private readonly IEventsDispatcher _eventsDispatcher;

        /// <summary>
        /// Lista obłsugiwanych XPath
        /// </summary>
        public static IList<string> DataXPaths
        {
            // Builds a new single-element array on every access, holding the settings name joined
            // with the root by JoinWithRoot.
            get
            {
                return new[]
                {
                    "JPK_KR_PD_Settings".JoinWithRoot()
                };
            }
        }

        /// <summary>
        /// Ctor
        /// </summary>
        public JPK_KR_PD_SettingsDataOperationsService(IMetadataDTOFactory metadataDTOFactory,
                                                       IXmlCreationService xmlCreationService,
                                                       ICommonUserSettingsRepository userSettingsRepository,
                                                       IGenericRepository<AccountMarkersDTO> accountsMarkersRepository,
                                                       IUserOperationsHistoryService userOperationsHistoryService,
                                                       ILoginService loginService,
                                                       IDateProvider dateProvider,
                                                       ITelemetryLimitedService telemetryService,
                                                       IEventsDispatcher eventsDispatcher)
        {
            _metadataDTOFactory            = metadataDTOFactory;
            _xmlCreationService            = xmlCreationService;
            _userSettingsRepository        = userSettingsRepository;
            _accountsMarkersRepository     = accountsMarkersRepository;
            _userOperationsHistoryService  = userOperationsHistoryService;
            _loginService                  = loginService;
            _dateProvider                  = dateProvider;
            _telemetryService              = telemetryService;
            _eventsDispatcher              = eventsDispatcher;
        }

        /// <inheritdoc />
        public OperationResult CanExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // Accepts exactly the three names that ExecuteOperation dispatches and GetOperations
            // lists; any other name yields a false result, so these three places must change
            // together.
            switch (operationArgs.OperationName)
            {
                case "Read":
                case "Update":
                case "Validation":
                    return new OperationResult(operationArgs, true);
                default:
                    return new OperationResult(operationArgs, false);
            }
        }

        /// <inheritdoc />
        public OperationResult ExecuteOperation(ExecuteOperationArgs operationArgs)
        {
            // The context is disposed when the chosen handler returns, so every handler, including
            // history writing and the event publish in Update, runs inside it.
            using (new OperationContext())
            {
                switch (operationArgs.OperationName)
                {
                    case "Read":
                        return ExecuteRead(operationArgs);
                    case "Update":
                        return ExecuteUpdate(operationArgs);
                    case "Validation":
                        return Validation(operationArgs);
                    default:
                        // Unknown names reach this branch only if CanExecuteOperation was skipped,
                        // and they get an error result instead of an exception.
                        return ExecuteOperationNotImplemented(operationArgs);
                }
            }
        }

        #region ExecuteOperationsMethods
        private OperationResult ExecuteRead(ExecuteOperationArgs operationArgs)
        {
            // The parameters object supplies ModuleCode and YearSettingsKey, which pick the stored
            // record for the module and year.
            var result = new JpkKrPdSettingsOperationParameters(operationArgs);
            var  userSetting = _userSettingsRepository.ReadSetting(null, result.ModuleCode, "JPK_KR_PD_Settings", result.YearSettingsKey);
            if (userSetting != null)
            {
                result.Data = userSetting.Value;
            }
            else
            {
                // When nothing has been saved yet for this module and year, Read still returns
                // data, built by the XML creation service for the settings name.
                result.Data = _xmlCreationService.GetInitialData("JPK_KR_PD_Settings");
            }

            // Only the data is returned; the parameters object serves as a local holder.
            return new OperationResult(operationArgs, result.Data);
        }


        private OperationResult Validation(ExecuteOperationArgs operationArgs)
        {
            var parameters = new JpkKrPdSettingsOperationParameters(operationArgs);
            var moduleCode = parameters.ModuleCode;

            // The null-conditional turns a missing record into a null string, which sends control
            // to the plain success result below.
            string actualDataXml = _userSettingsRepository.ReadSetting(null, moduleCode, "JPK_KR_PD_Settings", parameters.YearSettingsKey)?.Value;
            
            // With no stored settings there is nothing to compare against, so validation succeeds
            // without adding warnings.
            if (actualDataXml != null)
            {
                JPK_KR_PD_Settings dbDto = _metadataDTOFactory.CreateFromData<JPK_KR_PD_Settings>(actualDataXml);
                var argsDto    = _metadataDTOFactory.Create<JPK_KR_PD_Settings>(operationArgs, true);

                // A warning is considered only when a field differs from the stored value and the
                // stored value was actually set: arrangements count as set when they are zero or
                // more, unit type when it is non-empty. For example, stored BalanceArrangement 2
                // and incoming 3 passes, but stored -1 and incoming 3 does not. A null stored
                // value also fails, because a lifted comparison with null is false. && binds
                // tighter than ||, so each difference is paired with its own set-check.
                if (argsDto != null && dbDto != null &&
                    ((argsDto.BalanceArrangement?.Value != dbDto.BalanceArrangement?.Value) && dbDto.BalanceArrangement?.Value >= 0 ||
                     (argsDto.ProfitAndLossArrangement?.Value != dbDto.ProfitAndLossArrangement?.Value) && dbDto.ProfitAndLossArrangement?.Value >= 0 ||
                     (argsDto.UnitType?.Value != dbDto.UnitType?.Value) && !string.IsNullOrEmpty(dbDto.UnitType?.Value)))
                {
                    // A marker counts as assigned when any of its three JPK columns is non-null
                    // for the year of the parameters.
                    var markersAlreadyExists = _accountsMarkersRepository.Read(
                        m => m.YearId == parameters.YearId &&
                        (m.JpkMarkerKR1 != null || m.JpkMarkerKR2 != null || m.JpkMarkerPD != null)).Any();
                    
                    // The message is attached as a warning on the DTO; the result is then built
                    // from that DTO by GetResult.
                    if (markersAlreadyExists)
                        argsDto.AddWarning(ParametersChangeWarningString);
                }

                return _metadataDTOFactory.GetResult(argsDto, operationArgs);
            }

            return new OperationResult(operationArgs, true);
        }

        /// <summary>
        /// Builds the two-line message with Environment.NewLine each time it is read.
        /// </summary>
        private static String ParametersChangeWarningString => String.Join(Environment.NewLine,
            "Na podstawie wcześniej wybranych parametrów zostały już przypisane znaczniki do kont.",
            "Zmiana parametrów spowoduje konieczność ponownej weryfikacji poprawności przypisań.");

        private OperationResult ExecuteUpdate(ExecuteOperationArgs operationArgs)
        {
            var parameters = new JpkKrPdSettingsOperationParameters(operationArgs);

            // This must run before SaveSetting, because LoadSettingsDtos treats the stored record
            // as the old values; after saving, old and new would match and no changes would be
            // recorded.
            SaveJpkSettingsUserOperationsHistory(parameters);

            // The data is stored through ToString, so a null Data saves a null Value.
            var dataXml = parameters.Data?.ToString();

            _userSettingsRepository.SaveSetting(new CommonUserSetting
            {
                App = parameters.ModuleCode,
                SettingKey = "JPK_KR_PD_Settings",
                SettingName = parameters.YearSettingsKey,
                Value = dataXml
            });
            
            // Wywołanie zdarzenia zapisu ustawień struktury JPK_KR_PD
            _eventsDispatcher.Publish(new JpkKrPdSettingsChangedEvent());

            // Update reports success with BreakOperationsSequence set to false.
            return new OperationResult(operationArgs, true) { BreakOperationsSequence = false };
        }
        #endregion

        #region Other methods from metadata operations service
        /// <inheritdoc />
        public DataOperation GetOperation(string dataXPath, string operationName)
        {
            // Resolves the name against the list from GetOperations, so only Read, Update and
            // Validation can be found.
            return GetOperations(dataXPath).GetOperationByName(operationName);
        }

        /// <inheritdoc />
        public IList<DataOperation> GetOperations(string dataXPath)
        {
            // Creates a new list on each call, tagging the same three operation names with the
            // requested XPath.
            return new List<DataOperation>
            {
                new DataOperation(dataXPath, "Read"),
                new DataOperation(dataXPath, "Update"),
                new DataOperation(dataXPath, "Validation")
            };
        }

        private OperationResult ExecuteOperationNotImplemented(ExecuteOperationArgs operationArgs)
        {
            // The error text includes the requested operation name, so the caller can see which
            // name was rejected.
            return new OperationResult(operationArgs, $"Operacja '{operationArgs.OperationName}' nie jest zaimplementowana", MessageSeverity.Error, null);
        }
        #endregion

        #region Historia operacji
        private void SaveJpkSettingsUserOperationsHistory(JpkKrPdSettingsOperationParameters parameters)
        {
            // When history is not wanted, no DTOs are loaded and no telemetry is sent either.
            if (!ShouldSaveHistory(parameters))
            {
                return;
            }

            // The old DTO comes from the repository and the new one from the operation arguments,
            // so this has to happen before the save.
            var (oldSettingsDto, newSettingsDto) = LoadSettingsDtos(parameters);
            
            // The history record stores the login without its domain prefix, and the year string
            // comes from the date provider, not from the edited settings year.
            string login = ExtractLoginWithoutDomain(_loginService.CurrentUser.Login);
            string currentYear = _dateProvider.GetCurrentYear();
            string moduleCode = parameters.ModuleCode;
            
            TrackSettingChanges(oldSettingsDto, newSettingsDto, moduleCode, currentYear, login);
        }

        private bool ShouldSaveHistory(JpkKrPdSettingsOperationParameters parameters)
        {
            // Both conditions are required. For example, a user changing settings of a past year,
            // or a change flagged as not made by the user, leaves no history.
            return (parameters.IsUserChange && _dateProvider.GetCurrentYearId() == parameters.YearId);
        }

        /// <summary>
        /// Ładuje DTO starych i nowych ustawień
        /// </summary>
        /// <param name="parameters">Parametry operacji</param>
        /// <returns>Krotka (stare ustawienia, nowe ustawienia)</returns>
        private (JPK_KR_PD_Settings oldSettings, JPK_KR_PD_Settings newSettings) LoadSettingsDtos(
            JpkKrPdSettingsOperationParameters parameters)
        {
            string actualDataXml = _userSettingsRepository.ReadSetting(
                null, 
                parameters.ModuleCode,
                "JPK_KR_PD_Settings",
                parameters.YearSettingsKey)?.Value;
            
            // With no stored record, the factory builds a DTO from the settings name instead, so
            // the first save is compared against whatever values that DTO has.
            var oldSettingsDto = actualDataXml == null 
                ? _metadataDTOFactory.Create<JPK_KR_PD_Settings>("JPK_KR_PD_Settings", true) 
                : _metadataDTOFactory.CreateFromData<JPK_KR_PD_Settings>(actualDataXml);

            // The new DTO is built from the original arguments in the same way Validation builds
            // its argsDto.
            var newSettingsDto = _metadataDTOFactory.Create<JPK_KR_PD_Settings>(parameters.OriginalArgs, true);
            return (oldSettingsDto, newSettingsDto);
        }

        /// <summary>
        /// Wyodrębnia login bez prefiksu domeny
        /// </summary>
        /// <param name="fullLogin">Pełny login (np. "DOMAIN\user")</param>
        /// <returns>Login bez prefiksu domeny (np. "user")</returns>
        private string ExtractLoginWithoutDomain(string fullLogin)
        {
            int backslashIndex = fullLogin.IndexOf("\\");
            if (backslashIndex < 0)
            {
                return fullLogin;
            }
            return fullLogin.Substring(backslashIndex + 1);
        }

        /// <summary>
        /// Śledzi wszystkie zmiany ustawień i zapisuje je do historii
        /// </summary>
        private void TrackSettingChanges(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            // Each field is checked on its own, and this order sets the order in which history
            // records and telemetry entries are written.
            TrackBalanceArrangementChange(oldDto, newDto, moduleCode, currentYear, login);
            TrackProfitAndLossArrangementChange(oldDto, newDto, moduleCode, currentYear, login);
            TrackUnitTypeChange(oldDto, newDto, moduleCode, currentYear, login);
            TrackFlatRateTaxPayerChange(oldDto, newDto, moduleCode, currentYear, login);
            TrackMedicalUnitChange(oldDto, newDto, moduleCode, currentYear, login);
            TrackOverrideKRMarkersChange(oldDto, newDto, moduleCode, currentYear, login);
        }

        /// <summary>
        /// Śledzi zmianę układu bilansu
        /// </summary>
        private void TrackBalanceArrangementChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            // Change is detected on Value, while the history text and telemetry use DisplayValue.
            if (!newDto.BalanceArrangement.Value.Equals(oldDto.BalanceArrangement.Value))
            {
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [układ bilansu]: z \"{oldDto.BalanceArrangement.DisplayValue}\" na \"{newDto.BalanceArrangement.DisplayValue}\"");
                
                // Telemetry receives the display texts; if both texts are equal,
                // TelemetryTrackPageView sends nothing even though the history record was already
                // written.
                TelemetryTrackPageView(
                    "układ bilansu", 
                    oldDto.BalanceArrangement.DisplayValue, 
                    newDto.BalanceArrangement.DisplayValue);
            }
        }

        /// <summary>
        /// Śledzi zmianę układu rachunku zysków i strat
        /// </summary>
        private void TrackProfitAndLossArrangementChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            if (!newDto.ProfitAndLossArrangement.Value.Equals(oldDto.ProfitAndLossArrangement.Value))
            {
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [układ RZiS]: z \"{oldDto.ProfitAndLossArrangement.DisplayValue}\" na \"{newDto.ProfitAndLossArrangement.DisplayValue}\"");
                
                TelemetryTrackPageView(
                    "układ RZiS", 
                    oldDto.ProfitAndLossArrangement.DisplayValue, 
                    newDto.ProfitAndLossArrangement.DisplayValue);
            }
        }

        /// <summary>
        /// Śledzi zmianę typu jednostki
        /// </summary>
        private void TrackUnitTypeChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            // The static string.Equals treats two null unit types as equal, so no change is
            // recorded in that case.
            if (!string.Equals(newDto.UnitType.Value, oldDto.UnitType.Value))
            {
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [Typ jednostki]: z \"{oldDto.UnitType.DisplayValue}\" na \"{newDto.UnitType.DisplayValue}\"");
                
                TelemetryTrackPageView(
                    "typ jednostki", 
                    oldDto.UnitType.DisplayValue, 
                    newDto.UnitType.DisplayValue);
            }
        }

        /// <summary>
        /// Śledzi zmianę pola wyboru EST (Flat Rate Tax Payer)
        /// </summary>
        private void TrackFlatRateTaxPayerChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            if (!newDto.FlatRateTaxPayer.Value.Equals(oldDto.FlatRateTaxPayer.Value))
            {
                // Both the history entry and telemetry show the checkbox state as "zaznaczone" or
                // "niezaznaczone" rather than true or false.
                var (oldText, newText) = ConvertBooleanToDisplayText(
                    oldDto.FlatRateTaxPayer.Value, 
                    newDto.FlatRateTaxPayer.Value);
                
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [EST]: z \"{oldText}\" na \"{newText}\"");
                
                TelemetryTrackPageView("Pole wyboru EST", oldText, newText);
            }
        }

        /// <summary>
        /// Śledzi zmianę pola wyboru Jednostka medyczna
        /// </summary>
        private void TrackMedicalUnitChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            // Uses the same pattern as the EST checkbox: compare the booleans, then write display
            // text to history and telemetry.
            if (!newDto.MedicalUnit.Value.Equals(oldDto.MedicalUnit.Value))
            {
                var (oldText, newText) = ConvertBooleanToDisplayText(
                    oldDto.MedicalUnit.Value, 
                    newDto.MedicalUnit.Value);
                
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [Jednostka medyczna]: z \"{oldText}\" na \"{newText}\"");
                
                TelemetryTrackPageView("Pole wyboru Jednostka medyczna", oldText, newText);
            }
        }

        /// <summary>
        /// Śledzi zmianę pola wyboru Nadpisawanie znaczników KR
        /// </summary>
        private void TrackOverrideKRMarkersChange(
            JPK_KR_PD_Settings oldDto, 
            JPK_KR_PD_Settings newDto,
            string moduleCode,
            string currentYear,
            string login)
        {
            // Uses the same pattern as the other checkboxes, with its own label in the history
            // text and in telemetry.
            if (!newDto.OverrideKRMarkers.Value.Equals(oldDto.OverrideKRMarkers.Value))
            {
                var (oldText, newText) = ConvertBooleanToDisplayText(
                    oldDto.OverrideKRMarkers.Value, 
                    newDto.OverrideKRMarkers.Value);
                
                SaveUserOperationsHistory(
                    moduleCode,
                    currentYear,
                    login,
                    $"Zmieniono [Nadpisywanie znaczników KR]: z \"{oldText}\" na \"{newText}\"");
                
                TelemetryTrackPageView("Pole wyboru Nadpisywanie znaczników KR", oldText, newText);
            }
        }

        /// <summary>
        /// Konwertuje wartości boolean na tekst wyświetlany na UI
        /// </summary>
        private static (string oldText, string newText) ConvertBooleanToDisplayText(bool oldValue, bool newValue)
        {
            // Shared by all three checkbox trackers, so the wording stays the same across their
            // history entries.
            var oldText = oldValue ? "zaznaczone" : "niezaznaczone";
            var newText = newValue ? "zaznaczone" : "niezaznaczone";
            return (oldText, newText);
        }

        /// <summary>
        /// Wysyła informację o zmianie pola do telemetrii
        /// </summary>
        private void TelemetryTrackPageView(string properyty, string oldValue, string newValue)
        {
            try
            {
                // A null is replaced by a single space, so the Equals call and the concatenation
                // below do not fail.
                if (oldValue == null)
                {
                    oldValue = " ";
                }

                if (newValue == null)
                {
                    newValue = " ";
                }

                // Guards against sending a page view when the display texts match, even if the
                // underlying values differed.
                if (oldValue.Equals(newValue))
                {
                    return;
                }

                // A single-entry dictionary keyed by the field label, for example "Pole wyboru
                // EST" mapped to "Zmieniono z zaznaczone na niezaznaczone".
                var Pair = new Dictionary<string, string> { { properyty, "Zmieniono z " + oldValue + " na " + newValue } };
                // Each changed field is reported as its own page view with quantity 1, under one
                // shared page name.
                _telemetryService.TrackLimitedQuantityPageView("Zmiana parametrów JPK_KR_PD", 1, Pair);
            }
            catch (Exception ex)
            {
                // Exceptions are traced rather than rethrown, so a telemetry failure does not stop
                // Update before the setting is saved.
                Trace.WriteLine("Trace >> " + ex.Message + " " + ex.InnerException?.Message + " " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Zapisuje rekord do historii operacji użytkownika
        /// </summary>
        private void SaveUserOperationsHistory(string moduleCode, string currentYear, string login, string description)
        {
            // Category "Ustawienia", action "Modyfikacja" and object "Parametry JPK_KR_PD" are
            // fixed; only the login, description, module code and year vary, and the other
            // positional arguments are empty strings, 0 and null.
            _userOperationsHistoryService.AddNewRecord(
                login,
                "Ustawienia",
                "Modyfikacja",
                string.Empty, string.Empty, string.Empty, string.Empty,
                "Parametry JPK_KR_PD",
                description,
                moduleCode,
                0,
                currentYear,
                string.Empty,
                null);
        }
        #endregion
    }
}
