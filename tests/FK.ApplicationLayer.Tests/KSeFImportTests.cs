/*
 * Covers the FK side of KSeF import: matching the card index's module flags with the cloud,
 * invoice status lookup, importing invoices into the buffer through one booking template or
 * through per-contractor template assignments, importing from AMS files, and the checks on
 * template assignment. Data seeds one year with an FZ document type, monthly numbering, contractor
 * 15, import profile 3, two VAT register definitions and template 5. Purchase builds an FA(3) PLN
 * invoice of 100 net and 23 VAT for a given seller NIP. Tests read the effects straight from the
 * in-memory database and the host's event dispatcher, and several add or change rows after the
 * host has started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FK.Host;
using FK.Host.Database;
using Lorvomex.Business.Cloud.Interfaces.Events;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO.FA3;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Business.Interfaces.Dictionaries.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Args;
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
        /// <summary>
        /// Fixed ids shared by the card-index rows and the status test. They are static, so every
        /// test in a run sees the same three values.
        /// </summary>
        private static readonly Guid A = Guid.NewGuid(), B = Guid.NewGuid(), C = Guid.NewGuid();

        /// <summary>
        /// A has a registration number but no FK download bit, B has the bit but no number, and C
        /// has both. Only C agrees, which drives the expected flags in the synchronization tests.
        /// </summary>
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
            // In the cloud, B starts with FK plus another bit 4, and that other bit has to survive
            // when FK is cleared.
            cloud.DownloadedByModulesBits[B] = (int)KSeFModules.FK | 4;
            var reports = new List<int>();

            var result = await provider.GetRequiredService<IKSeFCardIndexCloudSynchronizationService>()
                .SynchronizeCloudWithLocalDataAsync(CardIndex(), new SyncProgress(reports), null);

            // A gains the FK bit and B keeps only 4. C is never written, because its local row
            // already agrees.
            Assert.Equal((int)KSeFModules.FK, cloud.DownloadedByModulesBits[A]);
            Assert.Equal(4, cloud.DownloadedByModulesBits[B]);
            Assert.False(cloud.DownloadedByModulesBits.ContainsKey(C));
            var local = (KSeFCardIndexLocalDataRepository)provider.GetRequiredService<IKSeFCardIndexLocalDataRepository>();
            // After synchronization A is still flagged as not synchronized, while C has no flags.
            Assert.Equal(KSeFCardIndexDTOLocalFlags.CloudNotSynchronized, local.Rows[A].LocalFlags);
            Assert.Equal(KSeFCardIndexDTOLocalFlags.None, local.Rows[C].LocalFlags);
            // All three rows count as synchronized, and the last progress report is 100.
            Assert.Equal(3, result.SynchronizedCount);
            Assert.Equal(100, reports.Last());
        }

        [Fact]
        public void OnlyDisagreeingRowsAreMarkedNotSynchronized()
        {
            var dtos = CardIndex();
            // Marks rows in place: A and B disagree between their registration number and FK bit,
            // while C does not.
            FKHost.Start(new InMemoryDatabase()).GetRequiredService<IKSeFCardIndexCloudSynchronizationService>().ValidateAndMarkNotSynchronizedData(dtos);
            Assert.Equal(new[] { true, true, false }, dtos.Select(d => d.LocalFlags.HasFlag(KSeFCardIndexDTOLocalFlags.CloudNotSynchronized)));
        }

        [Fact]
        public async Task AFailingLocalUpdateBecomesACloudLinkUpdateException()
        {
            // The failing repository is added after the host's own registrations.
            // GetRequiredService resolves the last registration of a service type, so this one
            // replaces the normal repository.
            var services = FKHost.CreateServices(new InMemoryDatabase());
            services.AddSingleton<IKSeFCardIndexLocalDataRepository, FailingLocalData>();
            var service = services.BuildServiceProvider().GetRequiredService<IKSeFCardIndexCloudSynchronizationService>();

            // The repository's exception is wrapped in the cloud-link exception, not passed
            // through unchanged.
            var e = await Assert.ThrowsAsync<KSeFCloudLinkUpdateException>(() => service.SynchronizeCloudWithLocalDataAsync(CardIndex(), null, null));
            Assert.Equal("Zapis nieudany", e.InnerException.Message);
        }

        [Fact]
        public void KSeFListDefaultsFollowTheCostInvoicesRight()
        {
            var provider = FKHost.Start(new InMemoryDatabase());
            var parameters = provider.GetRequiredService<IKSeFDefaultLoadParameters>();
            // The cost list is the default while the KSEF_COSTINVOICES right is granted; once it
            // is denied, the trading list becomes the default.
            Assert.True(parameters.IsCost());
            ((PermissionsManager)provider.GetRequiredService<IPermissionsManager>()).Deny("KSEF_COSTINVOICES");
            Assert.False(parameters.IsCost());
            Assert.True(parameters.IsTrading());
        }

        [Fact]
        public void InvoiceStatusesComeFromTheStoredRows()
        {
            var db = new InMemoryDatabase();
            // Document 1 has no KsefStatus set, document 2 has no external guid, and the fourth
            // requested guid matches nothing.
            db.Documents.Add(new DocumentDTO { Id = 1, ExternalGuid = A });
            db.Documents.Add(new DocumentDTO { Id = 2 });
            db.Documents.Add(new DocumentDTO { Id = 3, ExternalGuid = B, KsefStatus = 0 });
            db.Documents.Add(new DocumentDTO { Id = 4, ExternalGuid = C, KsefStatus = 3 });
            var service = FKHost.Start(db).GetRequiredService<IInvoiceStatusService>();

            var states = service.GetInvoicesStatusById(new[] { A, B, C, Guid.NewGuid() }).ToList();

            // Unknown guids are left out and the rest keep the requested order. Unset and zero
            // statuses both read as None, and 3 passes through unchanged.
            Assert.Equal(new[] { A, B, C }, states.Select(s => s.LorvomexKsefId));
            Assert.Equal(new[] { KSeFInvoiceState.None, KSeFInvoiceState.None, (KSeFInvoiceState)3 }, states.Select(s => s.State));
            Assert.Throws<ArgumentNullException>(() => service.GetInvoicesStatusById(null));
        }

        /// <summary>
        /// Same six-level account layout as in the export tests, without a position.
        /// </summary>
        private static TemplateRecord Rec(int order, AccountSide side, int account, int level1 = 0)
            => new TemplateRecord { Order = order, Side = side, Account = new[] { account, level1, 0, 0, 0, 0 } };

        private static InMemoryDatabase Data()
        {
            var db = new InMemoryDatabase { CurrentYearId = 1 };
            db.FinancialYears.Add(new FinancialYear { Id = 1, Name = "2026", BeginDate = new DateTime(2026, 1, 1), EndDate = new DateTime(2026, 12, 31) });
            db.Dictionaries.Add(new DictionaryDTO { Id = 7, Shortcut = "Kontrahenci" });
            db.AccountsPlan.Add(new AccountsPlanDTO { YearId = 1, syntet = 201, typ1 = 7 });
            // The FZ definition is active (ActiveMarker 1) and has the template's pattern; tests
            // change either value to get the document-type errors.
            db.DocumentDefinitions.Add(new DocumentDefinitionDTO { YearId = 1, DocumentShortcut = "FZ", DocumentPattern = DocumentPattern.ExpenseVatRegisterIncludedInBalance, ActiveMarker = 1 });
            db.DocumentNumberings.Add(new InMemoryDatabase.DocumentNumbering { YearId = 1, Shortcut = "FZ", Type = NumberingTemplateType.Monthly });
            // The contractor's NIP has dashes while invoices carry digits only, yet the import is
            // expected to match contractor 15.
            db.Contractors.Add(new InMemoryDatabase.Contractor { Position = 15, Name = "Dostawca", Nip = "111-111-11-11" });
            db.ImportProfiles.Add(new ImportProfileDTO { Id = 3, ProfileName = "Import z Lorvomex KSeF V2" });
            db.VatRegisterDefinitions.Add(new VatRegisterDefinitionDTO { Id = 10, Name = "Zakup", RegisterKind = RegisterKind.VAT });
            db.VatRegisterDefinitions.Add(new VatRegisterDefinitionDTO { Id = 11, Name = "Zakup pojazdy", RegisterKind = RegisterKind.VAT });
            // Template 5 books FZ documents with one VAT register on definition 10 and the
            // purchase layout 402, 201, 221.
            db.BookingTemplates.Add(new BookingTemplateDTO
            {
                Id = 5, YearId = 1, DocumentType = "FZ", Pattern = DocumentPattern.ExpenseVatRegisterIncludedInBalance,
                VatRegisters = new List<BookingTemplateVatRegisterDTO> { new BookingTemplateVatRegisterDTO { Id = 1, RegistryDefinitionId = 10, Rate = "23", PurchaseRegisterType = "A" } },
                AccountingRecords = new List<TemplateRecord> { Rec(1, AccountSide.Wn, 402), Rec(2, AccountSide.Ma, 201, 1), Rec(3, AccountSide.Wn, 221) }
            });
            return db;
        }

        /// <summary>
        /// The KSeF number starts with the seller NIP; the seller also has an address.
        /// </summary>
        private static KsefInvoice Purchase(string sellerNip) => new KsefInvoice
        {
            eArchiveId = Guid.NewGuid(),
            KsefNumber = sellerNip + "-20260310-ABC",
            invoiceBound = InvoiceBoundEnumType.Purchase,
            InvoiceType = "VAT",
            invoiceV3 = new FakturaV3
            {
                Naglowek = new NaglowekV3 { RodzajFaktury = "VAT", KodWaluty = "PLN", Numer = "FZ/77", DataWystawienia = new DateTime(2026, 3, 10) },
                PodsumowanieVat = new List<PodsumowanieVatV3> { new PodsumowanieVatV3 { StawkaPodatku = "VAT_23", WartoscNetto = 100m, KwotaVat = 23m, KwotaVatKurs = 23m } },
                Wiersze = new List<WierszV3> { new WierszV3 { Nazwa = "Towar", StawkaPodatku = "VAT_23", WartoscNetto = 100m, WartoscVat = 23m } },
                Sprzedawca = new PodmiotV3Base
                {
                    DaneIdentyfikacyjne = new PodmiotV3Base.TDaneIdentyfikacyjneV3 { NIP = sellerNip, PelnaNazwa = "Dostawca" },
                    Adres = new Adres { KodKraju = "PL", AdresL1 = "ul. Prosta 1", AdresL2 = "00-001 Warszawa" }
                },
                Nabywca = new PodmiotV3Base { DaneIdentyfikacyjne = new PodmiotV3Base.TDaneIdentyfikacyjneV3 { NIP = "9999999999", PelnaNazwa = "Nasza firma" } }
            }
        };

        /// <summary>
        /// Runs the buffer import with a token that is never cancelled.
        /// </summary>
        private static KSeFInvoicesImportResult Import(IServiceProvider provider, KSeFInvoicesImportArgs args, params KsefInvoice[] invoices)
            => provider.GetRequiredService<IKSeFInvoicesImportToBufferService>().ImportKSeFInvoicesToBuffer(new KsefInvoices { ksefInvoices = invoices }, args, CancellationToken.None);

        /// <summary>
        /// Import args that book every invoice through a single template; id 0 is rejected, as the
        /// arguments test shows.
        /// </summary>
        private static KSeFInvoicesFkImportArgs OneTemplate(int id = 5) => new KSeFInvoicesFkImportArgs { BookingTemplateId = id };

        [Fact]
        public void KSeFInvoicesLandInTheBufferWithOneTemplate()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            var invoice = Purchase("1111111111");

            var result = Import(provider, OneTemplate(), invoice);

            var single = Assert.Single(result.Results);
            Assert.Equal((invoice.eArchiveId, (string)null), (single.EArchiveId, single.Error));
            var document = Assert.Single(db.Documents);
            // The document lands in the buffer for year 1, with the invoice number as its
            // reference, linked back by eArchiveId and KSeF number.
            Assert.Equal(((byte)DocumentSource.Buffer, (short)1, "FZ", "FZ/77", invoice.eArchiveId, invoice.KsefNumber),
                (document.Source, document.YearId, document.Shortcut, document.ReferenceNumber, document.ExternalGuid.Value, document.KsefNumber));
            // As the first FZ document of the period it gets number 1, and the contractor is the
            // regular contractor at position 15.
            Assert.Equal((new DateTime(2026, 3, 10), 1, (short?)13, 15), (document.DocumentDate, document.Number, document.PeriodNumberingTemplateType, document.ContractorId));
            // Template layout at 100 net and 23 VAT: 402 gets 100, the contractor account 201-15
            // gets the 123 gross, and 221 gets 23.
            Assert.Equal(new[] { ("402", AccountSide.Wn, 100m), ("201-15", AccountSide.Ma, 123m), ("221", AccountSide.Wn, 23m) },
                db.AccountingRecords.Where(r => r.DocumentId == document.Id).Select(r => (r.Account, r.Side, r.Amount)));
            var vat = Assert.Single(db.VatRegisters);
            Assert.Equal((document.Id, 10, 100m, 23m, 123m, 15), (vat.DocumentId, vat.RegistryDefinitionId, vat.Net, vat.Vat, vat.Gross, vat.ContractorId));
            var contractor = Assert.Single(db.DocumentContractorData);
            // The document's contractor data holds the invoice's NIP and name and links to
            // contractor 15.
            Assert.Equal(("1111111111", "Dostawca", contractor.Id, 15, (short)0), (contractor.Nip, contractor.Name, document.ContractorDataId, contractor.ContractorId.Value, contractor.BaseCode));

            // Two reconciliation rows are written: one for the document type and one for the VAT
            // register named after definition 10.
            Assert.Equal(new[] { (12, "KSeF: FZ", "FZ"), (11, "[KSeF: FZ]KSeF: Zakup", "10 Zakup") },
                db.ImportReconciliations.Select(r => (r.Type, r.Sender, r.Receiver)));
            // One import log per import call, under profile 3 and user ADMIN; both reconciliation
            // rows point to it.
            var log = Assert.Single(db.ImportLogs);
            Assert.Equal((3, "ADMIN", "Import z Lorvomex KSeF V2"), (log.ProfileId, log.User, log.Sender));
            Assert.All(db.ImportReconciliations, r => Assert.Equal((log.Id, 3), (r.LogId, r.ProfileId)));
            var published = ((EventsDispatcher)provider.GetRequiredService<IEventsDispatcher>()).Published.OfType<KSeFInvoicesImportErrorsEvent>();
            // The errors event carries the same result object, even when the import succeeds.
            Assert.Same(single, Assert.Single(Assert.Single(published).Results));
            // The status service finds the new document by its eArchiveId.
            Assert.Single(provider.GetRequiredService<IInvoiceStatusService>().GetInvoicesStatusById(new[] { invoice.eArchiveId }));

            // A second invoice of March through a template with a 50 % breakdown register.
            db.BookingTemplates.Add(new BookingTemplateDTO
            {
                Id = 6, YearId = 1, DocumentType = "FZ", Pattern = DocumentPattern.ExpenseVatRegisterIncludedInBalance,
                VatRegisters = new List<BookingTemplateVatRegisterDTO> { db.BookingTemplates[0].VatRegisters[0],
                    new BookingTemplateVatRegisterDTO { Id = 2, RegistryDefinitionId = 11, Rate = "23", PurchaseRegisterType = "A", VatRegisterBreakdownParentId = 1, VatRegisterBreakdownType = RegisterBreakdownType.FixedAssets50 } },
                AccountingRecords = new List<TemplateRecord> { Rec(1, AccountSide.Wn, 402), Rec(2, AccountSide.Ma, 201, 1), Rec(3, AccountSide.Wn, 403), Rec(4, AccountSide.Wn, 221) }
            });
            // Same month, so the second document gets number 2.
            Import(provider, OneTemplate(6), Purchase("1111111111"));
            Assert.Equal(2, db.Documents[1].Number);
            var lines = db.VatRegisters.Where(v => v.DocumentId == db.Documents[1].Id).ToList();
            // The breakdown line takes the main line's id as its parent, and the main line has no
            // parent.
            Assert.Equal(((int?)null, (int?)lines[0].Id, RegisterBreakdownType.FixedAssets50), (lines[0].VatRegisterBreakdownParentId, lines[1].VatRegisterBreakdownParentId, lines[1].VatRegisterBreakdownType.Value));
            // This import adds one reconciliation row and one log.
            Assert.Equal((3, 2), (db.ImportReconciliations.Count, db.ImportLogs.Count));

            // An incidental contractor is the one-time contractor of the NIP, not the regular one's data.
            db.OneTimeContractors.Add(new OneTimeContractorDTO { Id = 1000001, YearId = 1, Nip = "1111111111" });
            // One-time contractor 1000001 is in year 1 and matches the seller NIP.
            Import(provider, new KSeFInvoicesFkImportArgs { BookingTemplateId = 5, IsIncidentalContractor = true }, Purchase("1111111111"));
            Assert.Equal(1000001, db.Documents[2].ContractorId);
            // The contractor account takes the one-time contractor's id as its first level.
            Assert.Contains(db.AccountingRecords, r => r.DocumentId == db.Documents[2].Id && r.Account == "201-1000001");
        }

        [Fact]
        public void WithTemplatesEachInvoiceTakesItsAssignedTemplate()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            // Template 5 is assigned to the first seller's NIP only.
            provider.GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>().AssignBookingTemplate(new[] { Row("1111111111") }, 5);
            var assigned = Purchase("1111111111");
            var args = new KSeFInvoicesFkImportArgs { ImportInvoicesUsingTemplates = true };

            // The second seller has no assignment and is expected to produce neither a result nor
            // a document.
            var result = Import(provider, args, assigned, Purchase("2222222222"));

            Assert.Equal(assigned.eArchiveId, Assert.Single(result.Results).EArchiveId);
            Assert.Equal(assigned.eArchiveId, Assert.Single(db.Documents).ExternalGuid);

            // With the templates cleared, the assignment points to nothing, and the import throws
            // instead of giving per-invoice errors.
            db.BookingTemplates.Clear();
            var e = Assert.Throws<ArgumentException>(() => Import(provider, args, assigned));
            Assert.StartsWith("Nie można wprowadzić faktur do bufora, ponieważ przypisany wzorzec nie istnieje.", e.Message);
        }

        [Fact]
        public void TheTemplatesDocumentTypeMustBeFoundAndActiveInTheYear()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            db.DocumentDefinitions[0].ActiveMarker = 0;
            var invoices = new[] { Purchase("1111111111"), Purchase("2222222222") };

            // Every invoice gets the same per-invoice error and nothing throws.
            var result = Import(provider, OneTemplate(), invoices);

            Assert.All(result.Results, r => Assert.StartsWith("Nie można wprowadzić faktury do bufora, ponieważ typ dokumentu wybranego wzorca jest nieaktywny", r.Error));
            Assert.Equal(2, result.Results.Count);
            // A definition with a different pattern counts as not found.
            db.DocumentDefinitions[0].DocumentPattern = DocumentPattern.Other;
            Assert.All(Import(provider, OneTemplate(), invoices).Results, r => Assert.StartsWith("Nie można wprowadzić faktury do bufora, ponieważ typ dokumentu wybranego wzorca nie został znaleziony", r.Error));
            Assert.Empty(db.Documents);
            Assert.Empty(db.ImportReconciliations);
            // Each of the two Import calls publishes one errors event.
            Assert.Equal(2, ((EventsDispatcher)provider.GetRequiredService<IEventsDispatcher>()).Published.OfType<KSeFInvoicesImportErrorsEvent>().Count());
        }

        [Fact]
        public void AThirdPartyPayerNeedsAVatRegisterTemplate()
        {
            var db = Data();
            // The template and the definition are both switched to the Other pattern, so they
            // still match each other.
            db.BookingTemplates[0].Pattern = db.DocumentDefinitions[0].DocumentPattern = DocumentPattern.Other;
            var payer = Purchase("1111111111");
            // A third party with the payer role.
            payer.invoiceV3.TrzeciPodmiot = new List<Podmiot3V3> { new Podmiot3V3 { Rola = RolaPodmiotu3V3.Platnik } };

            var result = Import(FKHost.Start(db), OneTemplate(), payer);

            Assert.StartsWith("Wskazano wzorzec, który zawiera typ dokumentu nieobsługujący Podmiotu 3.", Assert.Single(result.Results).Error);
            Assert.Empty(db.Documents);
        }

        [Fact]
        public void ImportArgumentsAndTheProfileAreRequired()
        {
            var db = Data();
            var provider = FKHost.Start(db);
            // The base args type is rejected, and so is template id 0. Without an import profile
            // the failure becomes an InvalidOperationException.
            Assert.Throws<ArgumentException>(() => Import(provider, new KSeFInvoicesImportArgs(), Purchase("1")));
            Assert.Throws<ArgumentException>(() => Import(provider, OneTemplate(0), Purchase("1")));
            db.ImportProfiles.Clear();
            Assert.Throws<InvalidOperationException>(() => Import(provider, OneTemplate(), Purchase("1")));
        }

        [Fact]
        public void AnAmsFileWithABrokenSectionOrAnUnknownMappingLeavesTheBufferUnchanged()
        {
            var db = Data();
            var service = FKHost.Start(db).GetRequiredService<IKSeFInvoicesImportToBufferFromAmsFileService>();
            var path = Path.GetTempFileName();
            // No reconciliation row for document type FZ exists yet.
            File.WriteAllText(path, "INFO{\n\tNazwa programu = X\n}\nDokument{\n\tsymbol FK = FZ\n\twzorzec = 2\n\tDataWystawienia = 2026-03-10\n}\n");
            Assert.False(service.ImportInvoicesFromAmsFile(path));
            // INFO is never closed before Dokument opens.
            File.WriteAllText(path, "INFO{\n\tNazwa programu = X\n\nDokument{\n\tsymbol FK = FZ\n}\n");
            Assert.False(service.ImportInvoicesFromAmsFile(path));
            // From here on, type FZ maps to FZ under profile 3.
            db.ImportReconciliations.Add(new ImportReconciliationDTO { ProfileId = 3, Type = 12, Sender = "KSeF: FZ", Receiver = "FZ" });
            // Register Zakup has no mapping.
            File.WriteAllText(path, "INFO{\n\tNazwa programu = X\n}\nDokument{\n\tsymbol FK = FZ\n\twzorzec = 2\n\tRejestr{\n\t\tNazwa = Zakup\n\t}\n}\n");
            Assert.False(service.ImportInvoicesFromAmsFile(path));
            // A contractor NIP that no contractor has.
            File.WriteAllText(path, "INFO{\n\tNazwa programu = X\n}\nDokument{\n\tsymbol FK = FZ\n\twzorzec = 2\n\tKontrahent{\n\t\tNIP = 2222222222\n\t}\n}\n");
            Assert.False(service.ImportInvoicesFromAmsFile(path));
            // An incidental NIP with no one-time contractor in the year, after a good document.
            File.WriteAllText(path, "INFO{\n\tNazwa programu = X\n}\nDokument{\n\tsymbol FK = FZ\n\twzorzec = 2\n\tDataWystawienia = 2026-03-10\n}\nDokument{\n\tsymbol FK = FZ\n\twzorzec = 2\n\tIncydentalny{\n\t\tNIP = 6340001122\n\t}\n}\n");
            // The first document in this file would import on its own, but the failing second one
            // means neither is kept: Documents stays empty.
            Assert.False(service.ImportInvoicesFromAmsFile(path));
            Assert.Empty(db.Documents);
            File.Delete(path);
        }

        /// <summary>
        /// A card-index row for a purchase VAT invoice by default, with only the NIP, direction and
        /// kind set.
        /// </summary>
        private static KSeFCardIndexDTO Row(string nip, InvoiceBoundEnumType bound = InvoiceBoundEnumType.Purchase, string type = "VAT")
            => new KSeFCardIndexDTO { Guid = Guid.NewGuid(), ContractorNip = nip, InvoiceBound = bound, InvoiceType = type };

        [Fact]
        public void ATemplateIsAssignedPerContractorDirectionAndKindAndRemovedWithZero()
        {
            var db = Data();
            var service = FKHost.Start(db).GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>();
            // Two VAT rows and one KOR row with the same NIP and direction. An existing VAT
            // assignment to template 9 is expected to be replaced.
            var invoices = new List<KSeFCardIndexDTO> { Row("5260001246"), Row("5260001246"), Row("5260001246", type: "KOR") };
            db.KsefReconciliationTemplates.Add(new KsefReconciliationTemplateDTO { Nip = "5260001246", Kind = InvoiceBoundEnumType.Purchase, Type = RodzajFaktury.VAT, TemplateId = 9, YearId = 1 });

            service.AssignBookingTemplate(invoices, 5);

            // Duplicates collapse to one row per invoice kind, and both rows now point to template
            // 5.
            Assert.Equal(new[] { (RodzajFaktury.VAT, 5), (RodzajFaktury.KOR, 5) }, db.KsefReconciliationTemplates.Select(r => (r.Type, r.TemplateId)));
            Assert.All(db.KsefReconciliationTemplates, r => Assert.Equal((1, InvoiceBoundEnumType.Purchase), (r.YearId, r.Kind)));
            // Template 0 removes the assignment only for the given row's kind, leaving KOR in
            // place.
            service.AssignBookingTemplate(invoices.Take(1).ToList(), 0);
            Assert.Equal(RodzajFaktury.KOR, Assert.Single(db.KsefReconciliationTemplates).Type);
        }

        [Fact]
        public void InvoicesOfOneDirectionWithANipAreAccepted()
        {
            var service = FKHost.Start(Data()).GetRequiredService<IKSeFInvoiceBookingTemplateAssignmentService>();
            // Purchase rows of different kinds that all have NIPs pass, and so does an empty list.
            Assert.Empty(service.ValidateInvoices(new[] { Row("1"), Row("2", type: "ZAL") }));
            Assert.Empty(service.ValidateInvoices(new List<KSeFCardIndexDTO>()));
            // Mixed directions and a blank NIP give one message each, with the direction message
            // first.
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
            // null and 0 mean no template and are accepted without checks.
            Assert.Empty(service.ValidateTemplate(null, invoices));
            Assert.Empty(service.ValidateTemplate(0, invoices));
            Assert.Equal("Nie znaleziono wzorca księgowania o identyfikatorze 7 dla roku obrotowego 1.", Assert.Single(service.ValidateTemplate(7, invoices)));

            // A second register on definition 11 that is not a breakdown of the first.
            db.BookingTemplates[0].VatRegisters.Add(new BookingTemplateVatRegisterDTO { Id = 2, RegistryDefinitionId = 11, Rate = "23" });
            Assert.StartsWith("Nie można przypisać wzorca.\nFaktury można wprowadzić do bufora tylko na podstawie wzorca z jednym rejestrem VAT", Assert.Single(service.ValidateTemplate(5, invoices)));
            // A definition id with no matching definition row makes validation throw instead of
            // returning a message.
            db.BookingTemplates[0].VatRegisters[1].RegistryDefinitionId = 12;
            Assert.Throws<InvalidOperationException>(() => service.ValidateTemplate(5, invoices));
        }

        /// <summary>
        /// Records every reported value in order, so the test can read the final one.
        /// </summary>
        private class SyncProgress : IProgress<int>
        {
            private readonly List<int> reports;
            public SyncProgress(List<int> reports) => this.reports = reports;
            public void Report(int value) => reports.Add(value);
        }

        /// <summary>
        /// Every update fails with the same message, which the test expects to find as the inner
        /// exception.
        /// </summary>
        private class FailingLocalData : IKSeFCardIndexLocalDataRepository
        {
            public IEnumerable<Guid> UpdateLocalData(List<KSeFCardIndexDTO> dtos) => throw new InvalidOperationException("Zapis nieudany");
        }
    }
}
