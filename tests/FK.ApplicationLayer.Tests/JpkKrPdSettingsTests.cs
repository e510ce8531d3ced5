/*
 * Tests the per-year JPK_KR_PD settings service. It checks reading and saving settings, the
 * history, telemetry and event produced by a user change, the metadata update and its marker
 * warning, copying between years, clearing a deleted arrangement, and the data-state checks.
 * Data() extends MarkersTests.Plan() with two arrangements for each of years 1 and 2. Save() reads
 * a year's settings DTO, sets the arrangements, unit type and flat-rate flag, and writes it back.
 * Host services are cast to their concrete types so tests can read the recorded history, page
 * views and published events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FK.Host;
using FK.Host.Database;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.App.Interfaces.BasUpdate;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Application;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Events;
using Sage.PL.FK.Api.Interfaces.Metadata.DTO;
using Sage.PL.FK.Api.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    /// <summary>
    /// The JPK_KR_PD settings, the arrangements they point at, and the data-state checks.
    /// </summary>
    public class JpkKrPdSettingsTests
    {
        /// <summary>
        /// Copying matches arrangements by name: year 1's "Bilans" 10 maps to year 2's 30. Year 1's
        /// "RZiS" has no year-2 namesake, because year 2 has "RZiS nowy".
        /// </summary>
        private static InMemoryDatabase Data()
        {
            var db = MarkersTests.Plan();
            db.AccountingArrangements.AddRange(new[]
            {
                new AccountingArrangementDTO { YearId = 1, Id = 10, Name = "Bilans", Type = (int)AccountingArrangementType.SaldoBilans },
                new AccountingArrangementDTO { YearId = 1, Id = 20, Name = "RZiS", Type = (int)AccountingArrangementType.PorównawczyRachunekZyskIStrat },
                new AccountingArrangementDTO { YearId = 2, Id = 30, Name = "Bilans", Type = (int)AccountingArrangementType.SaldoBilans },
                new AccountingArrangementDTO { YearId = 2, Id = 31, Name = "RZiS nowy", Type = (int)AccountingArrangementType.PorównawczyRachunekZyskIStrat }
            });
            return db;
        }

        /// <summary>
        /// Save calls the two-argument UpdateJPKSettings, unlike the report tests' Start, which
        /// passes false as a third argument.
        /// </summary>
        private static void Save(IServiceProvider provider, int yearId, int balance, int profitAndLoss, string unitType, bool flatRate = false)
        {
            var service = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            var dto = service.GetJPKSettingsDTO(yearId);
            dto.BalanceArrangement.Value = balance;
            dto.ProfitAndLossArrangement.Value = profitAndLoss;
            dto.UnitType.Value = unitType;
            dto.FlatRateTaxPayer.Value = flatRate;
            service.UpdateJPKSettings(yearId, dto);
        }

        [Fact]
        public void SettingsReadInitialDataThenWhatWasSaved()
        {
            var provider = FKHost.Start(Data());
            var service = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            var initial = service.GetJPKSettingsDTO(1);
            // A year never saved is expected to read zero arrangements, a null unit type and
            // cleared flags.
            Assert.Equal((0, 0, (string)null, false), (initial.BalanceArrangement.Value, initial.ProfitAndLossArrangement.Value, initial.UnitType.Value, initial.OverrideKRMarkers.Value));
            Assert.False(service.IsBalanceArrangementSet(1));
            Assert.False(service.IsUnitTypeSelected());

            Save(provider, 1, 10, 20, "MSSF");

            Assert.True(service.IsBalanceArrangementSet(1));
            Assert.True(service.IsProfitAndLossArrangementSet(1));
            Assert.True(service.IsUnitTypeSelected());
            // Only year 1 was saved, so year 2 is expected to have no unit-type name and no
            // profit-and-loss arrangement.
            Assert.Equal("MSSF", service.GetUnitTypeNameForJpkKrPdSettings(1));
            Assert.Null(service.GetUnitTypeNameForJpkKrPdSettings(2));
            Assert.False(service.IsProfitAndLossArrangementSet(2));
        }

        [Fact]
        public void AUserChangeOfTheCurrentYearIsRecordedAndAnnounced()
        {
            var provider = FKHost.Start(Data());

            Save(provider, 1, 10, 0, "SKOK", flatRate: true);

            var history = ((UserOperationsHistoryService)provider.GetRequiredService<IUserOperationsHistoryService>()).Records;
            // Three changes are expected: balance arrangement, unit type and EST. The
            // profit-and-loss arrangement stays 0 and leaves no entry.
            Assert.Equal(new[] { "Zmieniono [układ bilansu]: z \"0\" na \"10\"", "Zmieniono [Typ jednostki]: z \"\" na \"SKOK\"", "Zmieniono [EST]: z \"niezaznaczone\" na \"zaznaczone\"" }, history.Select(r => r.Description));
            Assert.All(history, r => Assert.Equal(("ADMIN", "FKF", "2026"), (r.Login, r.ModuleCode, r.Year)));
            var views = ((TelemetryLimitedService)provider.GetRequiredService<ITelemetryLimitedService>()).PageViews;
            Assert.Equal(3, views.Count);
            Assert.Equal("Zmieniono z 0 na 10", views[0].Properties["układ bilansu"]);
            Assert.IsType<JpkKrPdSettingsChangedEvent>(((EventsDispatcher)provider.GetRequiredService<IEventsDispatcher>()).Published.Single());

            // The history stays at three entries after saving year 2 and running
            // CheckAndUpdateJPKSettings, although the published events grow to three.
            Save(provider, 2, 30, 0, "SKOK");
            provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>().CheckAndUpdateJPKSettings(1, 10);
            Assert.Equal(3, history.Count);
            Assert.Equal(3, ((EventsDispatcher)provider.GetRequiredService<IEventsDispatcher>()).Published.Count);
        }

        [Fact]
        public void ChangingParametersWarnsWhenMarkersAreAssigned()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            Save(provider, 1, 10, 20, "MSSF");
            var metadata = provider.GetRequiredService<IMetadataDTOGenericService>();
            var parameters = new Dictionary<string, object> { { "ModuleCode", "FKF" }, { "Id", 1 } };
            // Reading through the metadata service uses module code and Id parameters to select
            // year 1's settings.
            metadata.Read(out JPK_KR_PD_Settings dto, 1, parameters);
            dto.ProfitAndLossArrangement.Value = 0;

            // With no markers assigned, clearing the profit-and-loss arrangement passes without
            // messages.
            Assert.Empty(metadata.Update(dto, parameters, true).Messages);

            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 1, Account = "401", JpkMarkerKR1 = "KR_A" });
            dto.ProfitAndLossArrangement.Value = 20;
            // Once a KR marker exists, an update with false is refused with one warning and stores
            // nothing, so the arrangement stays 0. Repeating it with true saves and still returns
            // one message.
            var refused = metadata.Update(dto, parameters, false);
            Assert.Equal(MessageSeverity.Warning, refused.Messages.Single().Severity);
            Assert.StartsWith("Na podstawie wcześniej wybranych parametrów", refused.Messages[0].Message);
            Assert.Equal(0, provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>().GetJPKSettingsDTO(1).ProfitAndLossArrangement.Value);

            var saved = metadata.Update(dto, parameters, true);
            Assert.False(saved.IsError);
            Assert.Single(saved.Messages);
            Assert.True(provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>().IsProfitAndLossArrangementSet(1));
        }

        [Fact]
        public void SettingsAreCopiedToAnotherYearByArrangementName()
        {
            var provider = FKHost.Start(Data());
            var service = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            // An update without data stores none, so year 2 reads no settings object.
            provider.GetRequiredService<IMetadataService>().ExecuteOperation(new ExecuteOperationArgs { DataXPath = "/JPK_KR_PD_Settings", OperationName = "Update", OperationParams = { ["ModuleCode"] = "FKF", ["Id"] = 2 } });
            Assert.Null(service.GetJPKSettingsDTO(2));
            service.CopyJPKSettings(2, 1);
            Assert.Null(service.GetJPKSettingsDTO(1).UnitType.Value);

            Save(provider, 1, 10, 20, "OPP", flatRate: true);
            // The copy is expected to map balance 10 to 30 by name and profit-and-loss 20 to 0,
            // and to carry over unit type and flat-rate flag.
            service.CopyJPKSettings(1, 2);

            var copied = service.GetJPKSettingsDTO(2);
            Assert.Equal((30, 0, "OPP", true), (copied.BalanceArrangement.Value, copied.ProfitAndLossArrangement.Value, copied.UnitType.Value, copied.FlatRateTaxPayer.Value));
        }

        [Fact]
        public void ADeletedArrangementIsClearedFromTheSettings()
        {
            var provider = FKHost.Start(Data());
            var service = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            Save(provider, 1, 10, 20, "MSSF");
            var bus = provider.GetRequiredService<IBasUpdateSubscription>();

            // Only the Delete of arrangement 10 clears the balance arrangement, and the
            // profit-and-loss one stays set. CheckAndUpdateJPKSettings(1, 20) then clears that
            // one.
            bus.Publish("uklady", 10, OperationType.Insert, 1);
            Assert.True(service.IsBalanceArrangementSet(1));
            bus.Publish("uklady", 10, OperationType.Delete, 1);

            Assert.False(service.IsBalanceArrangementSet(1));
            Assert.True(service.IsProfitAndLossArrangementSet(1));
            service.CheckAndUpdateJPKSettings(1, 20);
            Assert.False(service.IsProfitAndLossArrangementSet(1));
        }

        [Fact]
        public void DataStateChecks()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            var service = provider.GetRequiredService<IJpkKrPdSettingsAndDataStateService>();
            // A marker of year 2 and a year-1 row holding only a note must not count. A year-1 row
            // with a PD marker does.
            Assert.False(service.AreAnyAccountsMarkersAssignedToAccounts());
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 2, AccountId = 1, Account = "401", JpkMarkerPD = "PD1" });
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 1, Account = "401", Note = "bez znaczników" });
            Assert.False(service.AreAnyAccountsMarkersAssignedToAccounts());
            db.AccountMarkers.Add(new AccountMarkersDTO { YearId = 1, AccountId = 2, Account = "401-1", JpkMarkerPD = "PD1" });
            Assert.True(service.AreAnyAccountsMarkersAssignedToAccounts());

            // An RPD row without an amount does not count, but FinalAmount 5 does. After clearing,
            // the flat-rate flag alone makes the check true. "Nieznany" is not accepted as a
            // selected unit type.
            Assert.False(service.IsFlatRateTaxPayerOrNonZeroRPD());
            db.AccountMarkersRPD.Add(new AccountMarkersRPDDTO { Id = 1, YearId = 1, Symbol = "K_1_1" });
            Assert.False(service.IsFlatRateTaxPayerOrNonZeroRPD());
            db.AccountMarkersRPD[0].FinalAmount = 5;
            Assert.True(service.IsFlatRateTaxPayerOrNonZeroRPD());
            db.AccountMarkersRPD.Clear();
            Save(provider, 1, 0, 0, "Nieznany", flatRate: true);
            Assert.True(service.IsFlatRateTaxPayerOrNonZeroRPD());
            Assert.False(service.IsUnitTypeSelected());
        }

        [Fact]
        public void ArrangementsForFinancialStatementsOfTheCurrentYear()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IFinancialStatementsParametersService>();
            // Only year 1's arrangements, 10 and 20, are expected.
            Assert.Equal(new[] { 10, 20 }, service.GetArrangementsForFinancialStatements().Select(a => a.Id));
        }
    }
}
