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
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Constants;
using Sage.PL.FK.Api.Interfaces.Services;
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

        private static InMemoryDatabase Data()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            db.VatRegisterDefinitions.Add(new VatRegisterDefinitionDTO { Id = 10, Name = "Zakup", RegisterKind = RegisterKind.VAT });
            db.VatRegisterDefinitions.Add(new VatRegisterDefinitionDTO { Id = 11, Name = "Zakup pojazdy", RegisterKind = RegisterKind.VAT });
            db.BookingTemplates.Add(new BookingTemplateDTO
            {
                Id = 5, YearId = 1, DocumentType = "FZ", Pattern = DocumentPattern.ExpenseVatRegisterIncludedInBalance,
                VatRegisters = new List<BookingTemplateVatRegisterDTO> { new BookingTemplateVatRegisterDTO { Id = 1, RegistryDefinitionId = 10, Rate = "23" } },
                AccountingRecords = new List<TemplateRecord>
                {
                    new TemplateRecord { Order = 1, Side = AccountSide.Wn, Account = new[] { 401, 0, 0, 0, 0, 0 } },
                    new TemplateRecord { Order = 2, Side = AccountSide.Wn, Account = new[] { 221, 0, 0, 0, 0, 0 } },
                    new TemplateRecord { Order = 3, Side = AccountSide.Ma, Account = new[] { 202, 0, 0, 0, 0, 0 } },
                }
            });
            return db;
        }

        private static KSeFCardIndexDTO Row(string nip, InvoiceBoundEnumType bound = InvoiceBoundEnumType.Purchase, string type = "VAT")
            => new KSeFCardIndexDTO { Guid = Guid.NewGuid(), ContractorNip = nip, InvoiceBound = bound, InvoiceType = type };

        [Fact]
        public void ATemplateIsAssignedPerContractorDirectionAndKindAndRemovedWithZero()
        {
            var db = Data();
            var service = FKHost.Start(db).GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>();
            var invoices = new List<KSeFCardIndexDTO> { Row("5260001246"), Row("5260001246"), Row("5260001246", type: "KOR") };
            db.KsefReconciliationTemplates.Add(new KsefReconciliationTemplateDTO { Nip = "5260001246", Kind = InvoiceBoundEnumType.Purchase, Type = RodzajFaktury.VAT, TemplateId = 9, YearId = 1 });

            service.AssignBookingTemplate(invoices, 5);

            Assert.Equal(new[] { (RodzajFaktury.VAT, 5), (RodzajFaktury.KOR, 5) }, db.KsefReconciliationTemplates.Select(r => (r.Type, r.TemplateId)));
            Assert.All(db.KsefReconciliationTemplates, r => Assert.Equal((1, InvoiceBoundEnumType.Purchase), (r.YearId, r.Kind)));
            service.AssignBookingTemplate(invoices.Take(1).ToList(), 0);
            Assert.Equal(RodzajFaktury.KOR, Assert.Single(db.KsefReconciliationTemplates).Type);
        }

        [Fact]
        public void InvoicesOfOneDirectionWithANipAreAccepted()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>();
            Assert.Empty(service.ValidateInvoices(new[] { Row("1"), Row("2", type: "ZAL") }));
            Assert.Empty(service.ValidateInvoices(new List<KSeFCardIndexDTO>()));
            var messages = service.ValidateInvoices(new[] { Row("1"), Row(""), Row("2", InvoiceBoundEnumType.P), Row("3", InvoiceBoundEnumType.P) });
            Assert.Equal(2, messages.Count);
            Assert.StartsWith("Nie można przypisać wzorca jednocześnie do faktur zakupowych i sprzedażowych.", messages[0]);
            Assert.StartsWith("Nie można przypisać wzorca do kontrahentów bez uzupełnionego numeru", messages[1]);
        }

        [Fact]
        public void TheTemplateMustExistInTheYearAndSuitKSeF()
        {
            var db = Data();
            var service = FKHost.Start(db).GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>();
            var invoices = new[] { Row("1") };
            Assert.Empty(service.ValidateTemplate(5, invoices));
            Assert.Empty(service.ValidateTemplate(null, invoices));
            Assert.Empty(service.ValidateTemplate(0, invoices));
            Assert.Equal("Nie znaleziono wzorca księgowania o identyfikatorze 7 dla roku obrotowego 1.", Assert.Single(service.ValidateTemplate(7, invoices)));

            db.BookingTemplates[0].VatRegisters.Add(new BookingTemplateVatRegisterDTO { Id = 2, RegistryDefinitionId = 11, Rate = "23" });
            Assert.StartsWith("Nie można przypisać wzorca.\nFaktury można wprowadzić do bufora tylko na podstawie wzorca z jednym rejestrem VAT", Assert.Single(service.ValidateTemplate(5, invoices)));
            db.BookingTemplates[0].VatRegisters[1].RegistryDefinitionId = 12;
            Assert.Throws<InvalidOperationException>(() => service.ValidateTemplate(5, invoices));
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
