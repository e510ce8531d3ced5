/*
 * Starts the host over an in-memory database and checks how several services it registers resolve
 * and behave. Every test calls StartWithYears, so each gets a fresh provider and no state, such as
 * registry numbers, carries over between tests. The current year runs from April to March, which
 * lets the year-related tests tell a financial year apart from a calendar year.
 */
using System;
using System.Linq;
using System.Reflection;
using FK.Host;
using FK.Host.Database;
using Lorvomex.Business.Cloud.Interfaces.Consts;
using Lorvomex.Business.Cloud.Interfaces.Providers;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.Common.Interfaces.Attributes.UserSettings;
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Metadata.API.Services;
using Sage.PL.Database.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Factories;
using Sage.PL.FK.Api.Interfaces.Providers;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.JPK.ApplicationLayer.Interface;
using Symfonia.Business.Cloud.Interfaces.Services;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class StartTests
    {
        private static IServiceProvider StartWithYears()
        {
            var db = new InMemoryDatabase { CurrentYearId = 2 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2025", BeginDate = new DateTime(2025, 1, 1), EndDate = new DateTime(2025, 12, 31) });
            db.FinancialYears.Add(new FinancialYear { Id = 2, Name = "2026", BeginDate = new DateTime(2026, 4, 1), EndDate = new DateTime(2027, 3, 31) });
            return FKHost.Start(db);
        }

        [Fact]
        public void InstancesRegistryHandsOutTheSmallestFreeNumber()
        {
            var registry = StartWithYears().GetRequiredService<IInstancesRegistry>();
            // The first four calls hand out 1 to 4 in order.
            Assert.Equal(new[] { 1, 2, 3, 4 }, new[] { registry.Increment(), registry.Increment(), registry.Increment(), registry.Increment() });
            registry.Decrement(3);
            // Releasing 3 makes it the smallest free number, so the next call gets 3 back. The
            // call after that gets 5, because 1, 2, 3 and 4 are all taken.
            Assert.Equal(3, registry.Increment());
            Assert.Equal(5, registry.Increment());
        }

        [Fact]
        public void FactoryGetsTheServiceThroughItsDelegate()
        {
            var provider = StartWithYears();
            var factory = provider.GetRequiredService<IFactory<IInstancesRegistry>>();
            // Assert.Same requires the factory to return the very instance the container resolves,
            // not a new one.
            Assert.Same(provider.GetRequiredService<IInstancesRegistry>(), factory.Get());
        }

        [Fact]
        public void CloudDocumentRootNames()
        {
            var provider = StartWithYears().GetRequiredService<ICloudDocumentRootNameProvider>();
            Assert.Equal("KSeFDocument", provider.GetDocumentRootName(CloudDocumentType.KSeF_SubmittedInvoice));
            Assert.Equal("AccountingSodDocument", provider.GetDocumentRootName(CloudDocumentType.Accounting_Dicers));
            // An undefined enum value must give an empty string rather than throw.
            Assert.Equal(string.Empty, provider.GetDocumentRootName((CloudDocumentType)99));
        }

        [Fact]
        public void HostPlugInsResolve()
        {
            var provider = StartWithYears();
            // Both interfaces must resolve to one shared instance.
            Assert.Same(provider.GetRequiredService<IFKFCardIndexFeaturesSwitch>(), provider.GetRequiredService<ICardIndexFeaturesSwitch>());
            Assert.True(provider.GetRequiredService<ICardIndexFeaturesSwitch>().UseAlternativeView);
            // s.Number is read for every property, so the test expects each property of the
            // runtime settings type to carry SectionAttribute. Exactly two sections, 13 and 16,
            // are expected.
            var sections = provider.GetRequiredService<IApplicationRootUserSettings>().GetType().GetProperties()
                .Select(p => p.GetCustomAttribute<SectionAttribute>()).OrderBy(s => s.Number).ToList();
            Assert.Equal(new[] { 13, 16 }, sections.Select(s => s.Number));
            Assert.Equal("Weryfikacja rachunków bankowych kontrahenta", sections[0].Title);
            Assert.Equal(new Guid("73707092-0039-4e3f-8885-83C81D02812C"), provider.GetRequiredService<IModuleRightToCheck>().OperationGuid);
        }

        [Fact]
        public void QuarterOfTheYear()
        {
            var service = StartWithYears().GetRequiredService<IQuarterOfTheYearService>();
            // 20 May 2024 falls in the second quarter, so its start is 1 April and the time of day
            // is dropped.
            Assert.Equal(new DateTime(2024, 4, 1), service.GetQuarterBeginDate(new DateTime(2024, 5, 20, 13, 0, 0)));
            // 2 Nov 2024 lies in the fourth quarter, which runs from 1 Oct to 31 Dec 2024.
            Assert.Equal((new DateTime(2024, 10, 1), new DateTime(2024, 12, 31)), service.GetQuarterDateRange(new DateTime(2024, 11, 2)));
        }

        [Fact]
        public void CurrentFinancialYearComesFromTheDateProvider()
        {
            var provider = StartWithYears().GetRequiredService<ICurrentFinancialYearProvider>();
            Assert.Equal(2, provider.GetCurrentYearId());
            Assert.Equal("2026", provider.GetCurrentYearName());
        }

        [Fact]
        public void JpkFinancialYearIsTheCurrentYear()
        {
            var year = StartWithYears().GetRequiredService<IJpkFinancialYearProvider>().GetCurrentFinancialYear();
            // The expected dates are year Id 2's April–March bounds, not the calendar year 2026.
            Assert.Equal(new DateTime(2026, 4, 1), year.BeginDate);
            Assert.Equal(new DateTime(2027, 3, 31), year.EndDate);
        }

        [Fact]
        public void AutoPostingIsUnavailableAndWorkParametersAreNotRead()
        {
            var provider = StartWithYears();
            Assert.False(provider.GetRequiredService<IAutoPostingService>().IsServiceAvailable);
            // Any key, such as "X", must raise NotSupportedException.
            Assert.Throws<NotSupportedException>(() => provider.GetRequiredService<IWorkParametersService>().GetWorkParameterValue("X"));
        }
    }
}
