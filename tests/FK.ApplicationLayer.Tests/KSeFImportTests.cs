using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FK.Host;
using FK.Host.Database;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using Microsoft.Extensions.DependencyInjection;
using Sage.PL.FK.Api.ApplicationLayer.Exceptions;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.Users.Interfaces.Services;
using Symfonia.Business.Cloud.Interfaces.DTO;
using Symfonia.Business.Cloud.Interfaces.Enums;
using Symfonia.Business.Cloud.Interfaces.Repositories;
using Symfonia.Business.Cloud.Interfaces.Services;
using Symfonia.PL.Common.eArchive.API.Interfaces;
using Xunit;

namespace FK.ApplicationLayer.Tests
{
    public class KSeFImportTests
    {
        private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

        private static List<KSeFCardIndexDTO> CardIndex() => new List<KSeFCardIndexDTO>
        {
            new KSeFCardIndexDTO { Guid = A, RegistrationNumber = "FZ/1/2026" },
            new KSeFCardIndexDTO { Guid = B, DownloadedByModulesBits = (int)KSeFModules.FK },
            new KSeFCardIndexDTO { Guid = C, RegistrationNumber = "FZ/2/2026", DownloadedByModulesBits = (int)KSeFModules.FK },
        };

        [Fact]
        public async Task CloudFlagsFollowTheRegistrationNumbers()
        {
            var provider = FKHost.Start(new InMemoryDatabase { CurrentYearId = 1 });
            var cloud = (KSeFInvoicesImportService)provider.GetRequiredService<IKSeFInvoicesImportService>();
            cloud.DownloadedByModulesBits[B] = (int)KSeFModules.FK | 4;
            var reports = new List<int>();

            var result = await provider.GetRequiredService<IKSeFCardIndexCloudSynchronizationService>()
                .SynchronizeCloudWithLocalDataAsync(CardIndex(), new SyncProgress(reports), null);

            Assert.Equal((int)KSeFModules.FK, cloud.DownloadedByModulesBits[A]);
            Assert.Equal(4, cloud.DownloadedByModulesBits[B]);
            Assert.False(cloud.DownloadedByModulesBits.ContainsKey(C));
            var local = (KSeFCardIndexLocalDataRepository)provider.GetRequiredService<IKSeFCardIndexLocalDataRepository>();
            Assert.Equal(KSeFCardIndexDTOLocalFlags.CloudNotSynchronized, local.Rows[A].LocalFlags);
            Assert.Equal(KSeFCardIndexDTOLocalFlags.None, local.Rows[C].LocalFlags);
            Assert.Equal(3, result.SynchronizedCount);
            Assert.Equal(100, reports.Last());
        }

        [Fact]
        public void OnlyDisagreeingRowsAreMarkedNotSynchronized()
        {
            var dtos = CardIndex();
            FKHost.Start(new InMemoryDatabase()).GetRequiredService<IKSeFCardIndexCloudSynchronizationService>().ValidateAndMarkNotSynchronizedData(dtos);
            Assert.Equal(new[] { true, true, false }, dtos.Select(d => d.LocalFlags.HasFlag(KSeFCardIndexDTOLocalFlags.CloudNotSynchronized)));
        }

        [Fact]
        public async Task AFailingLocalUpdateBecomesACloudLinkUpdateException()
        {
            var services = FKHost.CreateServices(new InMemoryDatabase());
            services.AddSingleton<IKSeFCardIndexLocalDataRepository, FailingLocalData>();
            var service = services.BuildServiceProvider().GetRequiredService<IKSeFCardIndexCloudSynchronizationService>();

            var e = await Assert.ThrowsAsync<KSeFCloudLinkUpdateException>(() => service.SynchronizeCloudWithLocalDataAsync(CardIndex(), null, null));
            Assert.Equal("Zapis nieudany", e.InnerException.Message);
        }

        [Fact]
        public void KSeFListDefaultsFollowTheCostInvoicesRight()
        {
            var provider = FKHost.Start(new InMemoryDatabase());
            var parameters = provider.GetRequiredService<IKSeFDefaultLoadParameters>();
            Assert.True(parameters.IsCost());
            ((PermissionsManager)provider.GetRequiredService<IPermissionsManager>()).Deny("KSEF_COSTINVOICES");
            Assert.False(parameters.IsCost());
            Assert.True(parameters.IsTrading());
        }

        [Fact]
        public void InvoiceStatusesComeFromTheStoredRows()
        {
            var db = new InMemoryDatabase();
            db.KsefDocumentElements.Add(new KsefInvoiceStatusDTO { guidEarch = A, statusKsef = null });
            db.KsefDocumentElements.Add(new KsefInvoiceStatusDTO { guidEarch = B, statusKsef = 0 });
            db.KsefDocumentElements.Add(new KsefInvoiceStatusDTO { guidEarch = C, statusKsef = 3 });
            var service = FKHost.Start(db).GetRequiredService<IInvoiceStatusService>();

            var states = service.GetInvoicesStatusById(new[] { A, B, C, Guid.NewGuid() }).ToList();

            Assert.Equal(new[] { A, B, C }, states.Select(s => s.LorvomexKsefId));
            Assert.Equal(new[] { KSeFInvoiceState.None, KSeFInvoiceState.None, (KSeFInvoiceState)3 }, states.Select(s => s.State));
            Assert.Throws<ArgumentNullException>(() => service.GetInvoicesStatusById(null));
        }

        private class SyncProgress : IProgress<int>
        {
            private readonly List<int> reports;
            public SyncProgress(List<int> reports) => this.reports = reports;
            public void Report(int value) => reports.Add(value);
        }

        private class FailingLocalData : IKSeFCardIndexLocalDataRepository
        {
            public IEnumerable<Guid> UpdateLocalData(List<KSeFCardIndexDTO> dtos) => throw new InvalidOperationException("Zapis nieudany");
        }
    }
}
