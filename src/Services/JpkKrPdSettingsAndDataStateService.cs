/*
 * Reads, copies and updates the per-year JPK_KR_PD settings through the metadata DTO service, and
 * answers readiness questions about them. Every settings read goes through GetJPKSettingsDTO,
 * which throws InvalidOperationException when the result is missing or flagged as an error, so the
 * boolean checks built on it can throw instead of returning false. When settings are copied
 * between years, arrangement ids are mapped by arrangement name within the destination year.
 * CheckAndUpdateJPKSettings clears references to a deleted arrangement. Several checks take the
 * year from the date provider's current year instead of a parameter.
 */
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
  /// <summary>
  /// Provides logic for determining whether the JPK_KR_PD settings are properly configured,
  /// including checks for assigned accounts markers, RPD presence, and unit type.
  /// </summary>
  public class JpkKrPdSettingsAndDataStateService : IJpkKrPdSettingsAndDataStateService
  {
    private readonly IMetadataDTOGenericService _metadataDTOService;
    private readonly IGenericRepository<AccountingArrangementDTO> _accountingArrangementsRepository;
    private readonly IDateProvider _dateProvider;
    private readonly IGenericRepository<AccountMarkersDTO> _accountMarkersRepository;
    private readonly IAccountsMarkersRPDService _accountsMarkersRPDService;

    public JpkKrPdSettingsAndDataStateService(
      IMetadataDTOGenericService metadataDTOService,
      IGenericRepository<AccountingArrangementDTO> accountingArrangementsRepository,
      IDateProvider dateProvider,
      IGenericRepository<AccountMarkersDTO> accountMarkersRepository,
      IAccountsMarkersRPDService accountsMarkersRPDService)
    {
      _metadataDTOService = metadataDTOService;
      _accountingArrangementsRepository = accountingArrangementsRepository;
      _dateProvider = dateProvider;
      _accountMarkersRepository = accountMarkersRepository;
      _accountsMarkersRPDService = accountsMarkersRPDService;
    }

    public bool IsBalanceArrangementSet(int yearId)
    {
      var dto = GetJPKSettingsDTO(yearId);

      if (dto == null)
        return false;

      // An absent arrangement and a Value of 0 both count as not set; a Value of 3 gives true.
      return (dto.BalanceArrangement?.Value ?? 0) > 0;
    }

    public bool IsProfitAndLossArrangementSet(int yearId)
    {
      var dto = GetJPKSettingsDTO(yearId);

      if (dto == null)
        return false;

      return (dto.ProfitAndLossArrangement?.Value ?? 0) > 0;
    }

    public JPK_KR_PD_Settings GetJPKSettingsDTO(int yearId)
    {
      Dictionary<string, object> opParameters = JpkKrPdSettingsOperationParameters.CreateReadParameters(yearId);

      JPK_KR_PD_Settings dto;
      // The settings come back through the out parameter, while the returned result only reports
      // success or failure.
      var result = _metadataDTOService.Read(out dto, yearId, opParameters);

      // A null result is treated like an error, and the message carries the first reported message
      // if there is one.
      if (result?.IsError ?? true)
        throw new InvalidOperationException($"Błąd odczytu ustawień JPK_KR_PD:{Environment.NewLine}{result?.Messages?.FirstOrDefault()?.Message}");

      // A successful read may still yield null settings, and callers differ in how they treat
      // that.
      return dto;
    }

    public void CopyJPKSettings(int sourceYearId, int destYearId)
    {
      var sourceSettings = GetJPKSettingsDTO(sourceYearId);
      // Copying is skipped entirely when the source year has no settings or no unit type, leaving
      // the destination year untouched.
      if (sourceSettings?.UnitType.Value == null)
        return;
      // A destination year whose read gives no settings object gets new settings.
      var destSettings = GetJPKSettingsDTO(destYearId) ?? new JPK_KR_PD_Settings();

      // Source arrangement ids are translated into the destination year by name, and the result is
      // 0 when there is no counterpart.
      destSettings.BalanceArrangement.Value = GetSuitableArrangementId(AccountingArrangementType.SaldoBilans, sourceYearId, sourceSettings.BalanceArrangement.Value, destYearId);
      destSettings.ProfitAndLossArrangement.Value = GetSuitableArrangementId(AccountingArrangementType.PorównawczyRachunekZyskIStrat, sourceYearId, sourceSettings.ProfitAndLossArrangement.Value, destYearId);

      // The remaining fields are copied as they are, with no mapping.
      destSettings.UnitType.Value = sourceSettings.UnitType.Value;
      destSettings.FlatRateTaxPayer.Value = sourceSettings.FlatRateTaxPayer.Value;
      destSettings.MedicalUnit.Value = sourceSettings.MedicalUnit.Value;
      destSettings.OverrideKRMarkers.Value = sourceSettings.OverrideKRMarkers.Value;


      // The keys match CreateUpdateParameters but omit CommandOperationTags, which
      // JpkKrPdSettingsOperationParameters.IsUserChange reads as a user change when absent.
      var result = _metadataDTOService.Update(destSettings, new Dictionary<string, object>() { {"ModuleCode", "FKF"}, { "Id", destYearId } }, true);

      if (result?.IsError ?? true)
        throw new InvalidOperationException($"Błąd kopiowania ustawień JPK_KR_PD:{Environment.NewLine}{result?.Messages?.FirstOrDefault()?.Message}");
    }

    /// <summary>
    /// Finds the source arrangement by id, then returns the id of the first destination-year
    /// arrangement of the same type with the same name. For example, source id 5 named "A" in year
    /// 7 maps to id 12 if year 8 has an arrangement "A" with id 12. It returns 0 when the source id
    /// does not resolve or no name matches.
    /// </summary>
    private int GetSuitableArrangementId(AccountingArrangementType arrangementType, int sourceYearId, int sourceArrangementId, int destYearId)
    {
      var sourceArrangement = GetAccountingArrangements(arrangementType, sourceYearId, sourceArrangementId).FirstOrDefault();

      if (sourceArrangement != null)
      {
        var sourceName = sourceArrangement.Name;
        // If several destination arrangements share the name, the first one returned wins.
        var destArrangement = GetAccountingArrangements(arrangementType, destYearId)?.FirstOrDefault(a => a.Name == sourceName);

        if (destArrangement == null)
          return 0;

        return destArrangement.Id;
      }

      return 0;
    }

    /// <summary>
    /// With an id, the lookup is a primary-key read by year and id that ignores the type, and a
    /// missing row yields a one-element list containing null. Without an id, it filters by both
    /// year and type.
    /// </summary>
    private IEnumerable<AccountingArrangementDTO> GetAccountingArrangements(AccountingArrangementType type, int yearId, int? accountingArrangementId = null)
    {
      if (accountingArrangementId != null)
      {
        var result = new List<AccountingArrangementDTO>();
        result.Add(_accountingArrangementsRepository.ReadByPK(yearId, accountingArrangementId));
        return result;
      }
      else
        return _accountingArrangementsRepository.Read(dto => dto.YearId == yearId && dto.Type == (int)type, null);
    }

    /// <summary>
    /// Resets each arrangement setting that points at the deleted id to 0. It saves only when a
    /// value actually changed, and tags the save as a system change.
    /// </summary>
    public void CheckAndUpdateJPKSettings(int yearId, int deletedArrangementId)
    {
      var dto = GetJPKSettingsDTO(yearId);
      // Settings with no unit type are left untouched.
      if (dto.UnitType.Value == null)
        return;
      if (dto.BalanceArrangement.Value == deletedArrangementId)
        dto.BalanceArrangement.SetValue(0);

      if (dto.ProfitAndLossArrangement.Value == deletedArrangementId)
        dto.ProfitAndLossArrangement.SetValue(0);

      if (dto.IsChanged)
        UpdateJPKSettings(yearId, dto, false);
    }

    /// <summary>
    /// isUserChange selects the CommandOperationTags value, either userChange or systemChange.
    /// </summary>
    public void UpdateJPKSettings(int yearId, JPK_KR_PD_Settings settings, bool isUserChange = true)
    {
      var opParameters = JpkKrPdSettingsOperationParameters.CreateUpdateParameters(yearId, isUserChange);

      var result = _metadataDTOService.Update(settings, opParameters, true);

      if (result?.IsError ?? true)
        throw new InvalidOperationException($"Błąd aktualizacji ustawień JPK_KR_PD:{Environment.NewLine}{result?.Messages?.FirstOrDefault()?.Message}");
    }

    public bool AreAnyAccountsMarkersAssignedToAccounts()
    {
      short yearId = _dateProvider.GetCurrentYearId();

      // All markers are read and then filtered in memory to the current year.
      var data = _accountMarkersRepository.Read(null, null).Where(k => k.YearId == yearId).ToList();
      if (data?.Count == 0)
        return false;
      // Any single KR1, KR2 or PD marker on any account of the year is enough for true.
      if (data.Any(k => k.JpkMarkerKR1 != null || k.JpkMarkerKR2 != null || k.JpkMarkerPD != null))
        return true;
      return false;
    }

    /// <summary>
    /// Returns true when the current year's settings mark a flat-rate taxpayer. Otherwise it
    /// returns true only if some RPD row has a non-zero FinalAmount.
    /// </summary>
    public bool IsFlatRateTaxPayerOrNonZeroRPD()
    {
      bool flatRateTaxpayerIndicator = false;

      short yearId = _dateProvider.GetCurrentYearId();

      // Missing settings count as not a flat-rate taxpayer.
      flatRateTaxpayerIndicator = GetJPKSettingsDTO(yearId)?.FlatRateTaxPayer.Value ?? false;
      if (!flatRateTaxpayerIndicator)
      {
        var rPDData = _accountsMarkersRPDService.GetRPDData().ToList();
        if (rPDData?.Count == 0)
          return false;
        return rPDData.Any(k => k.FinalAmount != 0);
      }
      return flatRateTaxpayerIndicator;
    }

    public bool IsUnitTypeSelected()
    {
      short yearId = _dateProvider.GetCurrentYearId();
      var dto = GetJPKSettingsDTO(yearId);
      // The stored unit type must exactly match, including case, one of the JPK_KR_PD_UnitType
      // enum member names.
      if (string.IsNullOrEmpty(dto?.UnitType.Value) || !Enum.GetNames(typeof(Sage.PL.FK.Api.Interfaces.Enums.JPK_KR_PD_UnitType)).Contains(dto.UnitType.Value))
        return false;
      return true;
    }

    public string GetUnitTypeNameForJpkKrPdSettings(int yearId)
    {
      var dto = GetJPKSettingsDTO(yearId);
      // An empty unit type is reported as null rather than an empty string.
      if (!string.IsNullOrEmpty(dto?.UnitType.Value))
        return dto.UnitType.Value;
      else return null;
    }
  }
}
