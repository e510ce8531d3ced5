/*
 * Imports KSeF invoices into a buffer by pairing each invoice with booking arguments built from a
 * booking template. These are written to a temporary AMS text file, which is then loaded by a
 * separate service. Templates come either per invoice from reconciliation lookups or from one
 * template chosen by the caller. Invoices whose document definition or Podmiot3 support fails
 * validation become per-invoice error results and are not exported. Import-profile reconciliation
 * rows and log entries are created for each template used. All results are published as an event
 * before the file import runs, and cancellation is checked between the main stages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sage.PL.App.Interfaces.Services;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Helpers;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.FK.Api.Interfaces.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Common.Metadata.API.Services;
using Lorvomex.Business.Cloud.Interfaces.Events;
using Lorvomex.PL.Common.eArchive.API.DTO;
using Lorvomex.PL.Common.eArchive.API.Interfaces;
using Lorvomex.PL.Common.eArchive.DTO;
using Lorvomex.PL.Common.eArchive.DTO.FA3;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Stateless apart from injected services and the temp folder path, so one instance can serve
    /// repeated calls; every call re-reads year-dependent settings and definitions.
    /// </summary>
    public class KSeFInvoicesImportToBufferService : IKSeFInvoicesImportToBufferService
    {
        private readonly IKSeFInvoicesExportToAmsFileService _kSeFInvoiceExportToAmsFileService;
        private readonly IKSeFInvoicesImportToBufferFromAmsFileService _kSeFInvoiceImportToBufferFromAmsFileService;
        private readonly IBookingTemplateRepository _bookingTemplateRepository;
        private readonly IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly IVatRegisterDefinitionRepository _vatRegisterDefinitionRepository;
        private readonly IDateProvider _dateProvider;
        private readonly ILoginService _loginService;
        private readonly IVatSettlementSettingRepository _vatSettlementSettingRepository;
        private readonly IEventsDispatcher _eventsDispatcher;
        private readonly IGenericRepository<ImportLogDTO> _importLogRepository;
        private readonly IGenericRepository<ImportProfileDTO> _importProfileFKRepository;
        private readonly IGenericRepository<ImportReconciliationDTO> _importReconcilationRepository;
        /// <summary>
        /// Name of the import profile that SaveReconciliation looks up; if no profile with exactly
        /// this name exists, SaveReconciliation throws.
        /// </summary>
        private const string ProfileLorvomexLorvomexKSeFV2Name = "Import z Lorvomex KSeF V2";
        /// <summary>
        /// Evaluated once when the instance is created; every AMS file for this instance is placed
        /// in that folder.
        /// </summary>
        private readonly string _tempFilesFolder = Path.GetTempPath();

        /// <summary>
        /// These four messages are user-facing: the first three become the Error of an
        /// InvoiceImportResult, while DeletedBookingTemplateMessage is thrown as an
        /// ArgumentException.
        /// </summary>
        private const string ImportKsefInvoicesErrorSubjectMessage = "Wskazano wzorzec, który zawiera typ dokumentu nieobsługujący Podmiotu 3.\nWybierz inny wzorzec, aby kontynuować.";
        private const string DocumentDefinitionNotFoundMessage = "Nie można wprowadzić faktury do bufora, ponieważ typ dokumentu wybranego wzorca nie został znaleziony w bieżącym roku.\nWybierz inny wzorzec, aby kontynuować.";
        private const string InactiveDocumentDefinitionMessage = "Nie można wprowadzić faktury do bufora, ponieważ typ dokumentu wybranego wzorca jest nieaktywny w bieżącym roku.\nWybierz inny wzorzec, aby kontynuować.";
        private const string DeletedBookingTemplateMessage = "Nie można wprowadzić faktur do bufora, ponieważ przypisany wzorzec nie istnieje.\nOdśwież okno Faktury KSeF i przypisz ponownie wzorzec.";

        /// <summary>
        /// Used by PrepareBookingArgs when the current year has no VAT-rounding register setting.
        /// </summary>
        private const int VatRoundingRegisterAssignmentDefaultValue = 1;

        public KSeFInvoicesImportToBufferService(
            IKSeFInvoicesExportToAmsFileService kSeFInvoiceExportToAmsFileService,
            IKSeFInvoicesImportToBufferFromAmsFileService kSeFInvoiceImportToBufferFromAmsFileService,
            IBookingTemplateRepository bookingTemplateRepository,
            IDocumentDefinitionRepository documentDefinitionRepository,
            IVatRegisterDefinitionRepository vatRegisterDefinitionRepository,
            IDateProvider dateProvider,
            IGenericRepository<ImportLogDTO> importLogRepository,
            IGenericRepository<ImportProfileDTO> importProfileFKRepository,
            IGenericRepository<ImportReconciliationDTO> importReconcilationRepository,
            ILoginService loginService,
            IVatSettlementSettingRepository vatSettlementSettingRepository,
            IEventsDispatcher eventsDispatcher)
        {
            _kSeFInvoiceExportToAmsFileService = kSeFInvoiceExportToAmsFileService;
            _kSeFInvoiceImportToBufferFromAmsFileService = kSeFInvoiceImportToBufferFromAmsFileService;
            _bookingTemplateRepository = bookingTemplateRepository;
            _documentDefinitionRepository = documentDefinitionRepository;
            _vatRegisterDefinitionRepository = vatRegisterDefinitionRepository;
            _dateProvider = dateProvider;
            _importLogRepository = importLogRepository;
            _importProfileFKRepository = importProfileFKRepository;
            _importReconcilationRepository = importReconcilationRepository;
            _loginService = loginService;
            _vatSettlementSettingRepository = vatSettlementSettingRepository;
            _eventsDispatcher = eventsDispatcher;
        }

        /// <summary>
        /// Returns one InvoiceImportResult per rejected invoice plus whatever the AMS export
        /// returns; cancellation returns the results gathered so far and does not throw. It throws
        /// when importArgs is not the FK subtype, when the template id is not positive, when every
        /// invoice lacks a template, or when the buffer import fails.
        /// </summary>
        public KSeFInvoicesImportResult ImportKSeFInvoicesToBuffer(KsefInvoices ksefInvoices, KSeFInvoicesImportArgs importArgs, CancellationToken cancellationToken)
        {
            // Sprawdzamy poprawność typu importArgs.
            var fkImportArgs = importArgs as KSeFInvoicesFkImportArgs;
            // The method accepts only the FK-specific args subtype; any other subtype, or null,
            // fails here before any repository is read.
            if (fkImportArgs == null)
            {
                throw new ArgumentException($"Niepoprawny parametr metody '{nameof(ImportKSeFInvoicesToBuffer)}'. " +
                                            $"Spodziewany parametr typu '{nameof(KSeFInvoicesFkImportArgs)}'.", nameof(importArgs));
            }

            // The year id is narrowed to short for the VAT-setting and document-definition reads,
            // but passed unchanged to ReadTemplate.
            var currentYearId = _dateProvider.GetCurrentYearId();

            // FirstOrDefault may give null when no setting exists; PrepareBookingArgs then falls
            // back to VatRoundingRegisterAssignmentDefaultValue.
            var vatRoundingRegisterAssignment = _vatSettlementSettingRepository.ReadVatSettlementSettingForRegisterSettingKind((short)currentYearId, RegisterSettingKind.VatRounding).FirstOrDefault();
            var vatRegisterDefinitions = _vatRegisterDefinitionRepository.ReadAllVatRegisterDefinitions();
            var documentDefinitions = _documentDefinitionRepository.ReadDocumentDefinitions((short)currentYearId);

            var importResult = new List<InvoiceImportResult>();
            var ksefInvoicesWithBookingArgs = new List<(KsefInvoice KsefInvoice, AmsFileBookingArgs BookingArgs)>();

            // Counts invoices with no reconciled template so the check after the loop can detect
            // the case where every invoice lacks one.
            var countTemplateIsNull = 0;

            // An early cancellation returns an empty result, so no template lookup, reconciliation
            // write or file is produced.
            if (cancellationToken.IsCancellationRequested)
            {
                return new KSeFInvoicesImportResult(importResult);
            }

            if (fkImportArgs.ImportInvoicesUsingTemplates)
            {
                // The same flag is passed both when building the query keys and when matching them
                // below; if the two differ, the NIP values no longer compare equal and every
                // invoice would count as having no template.
                var getForeignIDWithoutCountryCode = true;

                // All templates are fetched in one query keyed by (NIP, invoiceBound,
                // RodzajFaktury). Enum.Parse throws if any InvoiceType string is not a
                // RodzajFaktury member name.
                var bookingTemplates = _bookingTemplateRepository.ReadReconciliatedTemplates(
                    ksefInvoices.ksefInvoices.Select(invoice => (
                        invoice.GetNip(getForeignIDWithoutCountryCode),
                        invoice.invoiceBound,
                        (RodzajFaktury)Enum.Parse(typeof(RodzajFaktury), invoice.InvoiceType)
                    )));

                // Caches booking args by template Id, so PrepareBookingArgs and SaveReconciliation
                // run once per distinct template even when many invoices share it.
                var bookingArgsForTemplate = new Dictionary<int, AmsFileBookingArgs>();
                foreach (var ksefInvoice in ksefInvoices.ksefInvoices)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        return new KSeFInvoicesImportResult(importResult);
                    }

                    // When no key matches, FirstOrDefault yields a default KeyValuePair whose
                    // Value is null, which the branch below treats as a missing template.
                    var bookingTemplate = bookingTemplates.FirstOrDefault(t =>
                        t.Key.Item1 == ksefInvoice.GetNip(getForeignIDWithoutCountryCode)
                        && t.Key.Item2 == ksefInvoice.invoiceBound
                        && t.Key.Item3 == (RodzajFaktury)Enum.Parse(typeof(RodzajFaktury), ksefInvoice.InvoiceType)).Value;

                    //Jeżeli nie ma skojarzonego wzorca to jest to nowa faktura w KSeF -> Nie podlega importowi
                    if (bookingTemplate == null)
                    {
                        countTemplateIsNull++;
                    }
                    else if (bookingTemplate.VatRegisters != null)
                    {
                        var documentDefinition = GetDocumentDefinition(documentDefinitions, bookingTemplate.DocumentType, bookingTemplate.Pattern);
                        var documentDefinitionValidationError = ValidateDocumentDefinition(documentDefinition);
                        if (!string.IsNullOrEmpty(documentDefinitionValidationError))
                        {
                            importResult.Add(new InvoiceImportResult(ksefInvoice.eArchiveId, documentDefinitionValidationError));
                            continue;
                        }

                        // Only purchase invoices carrying a Podmiot3 with role Platnik are
                        // rejected, and only when the template's pattern is not one of the four
                        // supported ones.
                        if (!DoesBookingTemplateSupportPodmiot3(bookingTemplate) && IsInternalInvoiceWithPodmiot3Platnik(ksefInvoice))
                        {
                            importResult.Add(new InvoiceImportResult(ksefInvoice.eArchiveId, ImportKsefInvoicesErrorSubjectMessage));
                            continue;
                        }

                        // On a cache miss, reconciliation is saved at once, before any file is
                        // written. A later failure therefore still leaves those rows in place.
                        if (!bookingArgsForTemplate.TryGetValue(bookingTemplate.Id, out var bookingArgs))
                        {
                            bookingArgs = PrepareBookingArgs(fkImportArgs, bookingTemplate, vatRegisterDefinitions, vatRoundingRegisterAssignment, documentDefinition);
                            SaveReconciliation(bookingArgs);
                            bookingArgsForTemplate[bookingTemplate.Id] = bookingArgs;
                        }

                        ksefInvoicesWithBookingArgs.Add((ksefInvoice, bookingArgs));
                    }
                }

                //Jeżeli wszystkie faktury nie wprowadzane do bufora są nowymi fakturami w KSeF to zgłaszamy błąd usuniętego wzorca
                if (countTemplateIsNull == ksefInvoices.ksefInvoices.Count())
                {
                    throw new ArgumentException(DeletedBookingTemplateMessage);
                }
            }
            else
            {
                // Single-template mode requires a positive id; zero or negative ids throw before
                // any template read.
                if (fkImportArgs.BookingTemplateId <= 0)
                {
                    throw new ArgumentException($"Niepoprawny parametr metody '{nameof(ImportKSeFInvoicesToBuffer)}'. " +
                                                $"Właściwość '{nameof(KSeFInvoicesFkImportArgs.BookingTemplateId)}' musi być większa od 0.", nameof(importArgs));
                }

                var bookingTemplate = _bookingTemplateRepository.ReadTemplate(currentYearId, fkImportArgs.BookingTemplateId);

                // Here a template without VAT registers makes the method return null rather than a
                // KSeFInvoicesImportResult, so callers must handle a null return.
                if (bookingTemplate.VatRegisters == null)
                {
                    return null;
                }

                var documentDefinition = GetDocumentDefinition(documentDefinitions, bookingTemplate.DocumentType, bookingTemplate.Pattern);
                var documentDefinitionValidationError = ValidateDocumentDefinition(documentDefinition);
                if (!string.IsNullOrEmpty(documentDefinitionValidationError))
                {
                    // A failing document definition applies to the whole batch, so every invoice
                    // gets the same error and nothing is exported.
                    importResult.AddRange(ksefInvoices.ksefInvoices.Select(ksefInvoice => new InvoiceImportResult(ksefInvoice.eArchiveId, documentDefinitionValidationError)));
                }
                else
                {
                    // Computed once because all invoices in this mode share the same template.
                    var hasPodmiot3 = DoesBookingTemplateSupportPodmiot3(bookingTemplate);

                    var bookingArgs = PrepareBookingArgs(fkImportArgs, bookingTemplate, vatRegisterDefinitions, vatRoundingRegisterAssignment, documentDefinition);

                    foreach (var ksefInvoice in ksefInvoices.ksefInvoices)
                    {
                        if (cancellationToken.IsCancellationRequested)
                        {
                            return new KSeFInvoicesImportResult(importResult);
                        }

                        // Each invoice is checked individually; rejected ones get an error result,
                        // and the rest share the single bookingArgs instance.
                        if (!hasPodmiot3 && IsInternalInvoiceWithPodmiot3Platnik(ksefInvoice))
                        {
                            importResult.Add(new InvoiceImportResult(ksefInvoice.eArchiveId, ImportKsefInvoicesErrorSubjectMessage));
                            continue;
                        }

                        ksefInvoicesWithBookingArgs.Add((ksefInvoice, bookingArgs));
                    }

                    // Reconciliation is saved after the loop even if every invoice was rejected
                    // for Podmiot3. It is skipped if cancellation interrupted the loop first.
                    SaveReconciliation(bookingArgs);
                }
            }

            // The timestamp format includes four fractional-second digits, which keeps file names
            // distinct for calls made close together. The name is built even when nothing will be
            // exported.
            var amsFileName = Path.Combine(_tempFilesFolder, $"KSeF_AMS_{DateTime.Now.ToString("yyyyMMddHHmmssffff")}.txt");

            if (cancellationToken.IsCancellationRequested)
            {
                return new KSeFInvoicesImportResult(importResult);
            }

            // The export runs only when at least one invoice passed validation; its results are
            // appended after the validation errors.
            if (ksefInvoicesWithBookingArgs.Any())
            {
                var exportResult = _kSeFInvoiceExportToAmsFileService.ExportInvoicesToAmsFile(ksefInvoicesWithBookingArgs, amsFileName);
                importResult.AddRange(exportResult);
            }

            // Published before the buffer import, so subscribers see validation and export results
            // even if the file import later throws.
            _eventsDispatcher.Publish(new KSeFInvoicesImportErrorsEvent(importResult));

            if (cancellationToken.IsCancellationRequested)
            {
                return new KSeFInvoicesImportResult(importResult);
            }

            // The file is imported only if at least one result has an empty Error, treated as
            // success. With no exported invoices there are no such entries, so the file is not
            // read. A false return from the import becomes an exception.
            if (importResult.Any(e => string.IsNullOrEmpty(e.Error)) && (!_kSeFInvoiceImportToBufferFromAmsFileService.ImportInvoicesFromAmsFile(amsFileName)))
            {
                throw new InvalidOperationException("Wystąpił błąd podczas importu faktur z pliku AMS do bufora.");
            }

            return new KSeFInvoicesImportResult(importResult);
        }

        /// <summary>
        /// Makes sure the named import profile has one type-12 reconciliation row for the
        /// template's document type and one type-11 row per VAT register. It creates only rows that
        /// do not exist yet, and at most one shared log entry per call.
        /// </summary>
        private void SaveReconciliation(AmsFileBookingArgs amsFileBookingArgs)
        {
            var profile = _importProfileFKRepository
                .Read()
                .FirstOrDefault(x => x.ProfileName == ProfileLorvomexLorvomexKSeFV2Name);

            if (profile == null)
            {
                throw new InvalidOperationException($"Nie znaleziono profilu '{ProfileLorvomexLorvomexKSeFV2Name}'.");
            }

            // This placeholder stands for "no log yet"; it is replaced by a stored entry only when
            // a first missing row has to be created.
            var log = new ImportLogDTO();
            // For example, DocumentType "ABC" gives sender "KSeF: ABC" and receiver "ABC".
            var senderDocumentType = "KSeF: " +  amsFileBookingArgs.BookingTemplate.DocumentType;
            var receiverDocumentType  = amsFileBookingArgs.BookingTemplate.DocumentType;

            // The existence check covers profile, sender, receiver and type; YearId is not part of
            // it, and new rows always get YearId 0.
            if (!_importReconcilationRepository.Read(x =>
                x.ProfileId == profile.Id &&
                x.Sender == senderDocumentType &&
                x.Receiver == receiverDocumentType &&
                x.Type == 12).Any())
            {
                // The new row needs a stored log id, so the log entry is created before the
                // reconciliation row.
                log = CreateLogEntry(profile);

                var reconciliation = new ImportReconciliationDTO
                {
                    LogId = log.Id,
                    ProfileId = profile.Id,
                    Type = 12,
                    Sender = senderDocumentType,
                    Receiver = receiverDocumentType,
                    YearId = 0
                };

                _importReconcilationRepository.Create(reconciliation);
            }

            foreach (var register in amsFileBookingArgs.VatRegisters)
            {
                // For example, register id 7 named "Reg" under document type "ABC" gives receiver
                // "7 Reg" and sender "[KSeF: ABC]KSeF: Reg".
                var receiverRegister = $"{register.RegistryDefinitionId} {register.Name}";
                var senderRegister = "[" + senderDocumentType + "]KSeF: " + register.Name;

                if (_importReconcilationRepository.Read(x =>
                    x.ProfileId == profile.Id &&
                    x.Sender == senderRegister &&
                    x.Receiver == receiverRegister &&
                    x.Type == 11).Any())
                {
                    continue;
                }

                // Reuses a log created earlier in this call, either for the document-type row or
                // an earlier register, so all rows written together share one LogId.
                if (log.Id == 0)
                {
                    log = CreateLogEntry(profile);
                }

                var regReconciliation = new ImportReconciliationDTO
                {
                    LogId = log.Id,
                    ProfileId = profile.Id,
                    Type = 11,
                    Sender = senderRegister,
                    Receiver = receiverRegister,
                    YearId = 0
                };

                _importReconcilationRepository.Create(regReconciliation);
            }
        }

        /// <summary>
        /// Creates and stores a log entry for the profile, stamped with the current user login and
        /// local time. The stored DTO is returned because its Id is the one written into
        /// reconciliation rows.
        /// </summary>
        private ImportLogDTO CreateLogEntry(ImportProfileDTO profile)
        {
            var log = new ImportLogDTO
                {
                    ProfileId      = profile.Id,
                    Operation      = 1,
                    User           = _loginService.CurrentUser.Login,
                    OperationDateTime = DateTime.Now,
                    Sender         = profile.ProfileName,
                    Remarks        = null
                };

            var createdLog = _importLogRepository.Create(log);
            // A null result from the repository is treated as failure, which prevents
            // reconciliation rows from being written with an unset LogId.
            if (createdLog == null)
            {
                throw new InvalidOperationException("Nie udało się utworzyć wpisu logowania.");
            }
            return createdLog;
        }

        /// <summary>
        /// Merges each template VAT register with its global definition, taking Name, RegisterType
        /// and RegisterKind from the definition and the rest from the template. It also derives
        /// zero-amount permissions and the VAT rounding setting. The template's accounting records
        /// are passed through unchanged.
        /// </summary>
        private AmsFileBookingArgs PrepareBookingArgs(KSeFInvoicesFkImportArgs fkImportArgs, BookingTemplateDTO bookingTemplate, IList<VatRegisterDefinitionDTO> vatRegisterDefinitions, VatSettlementSettingDTO vatRoundingRegisterAssignment, DocumentDefinitionDTO documentDefinition)
        {
            var amsFileVatRegisters = new List<AmsFileVatRegister>();
            foreach (var vatRegister in bookingTemplate.VatRegisters)
            {
                var vatRegisterDefinition = vatRegisterDefinitions.FirstOrDefault(v => v.Id == vatRegister.RegistryDefinitionId);
                // A single unknown register definition id aborts the whole import, including
                // reconciliation rows already saved for earlier templates.
                if (vatRegisterDefinition == null)
                {
                    throw new InvalidOperationException($"Nie znaleziono definicji rejestru VAT o identyfikatorze {vatRegister.RegistryDefinitionId}.");
                }

                var amsFileVatRegister = new AmsFileVatRegister
                {
                    Id = vatRegister.Id,
                    RegistryDefinitionId = vatRegister.RegistryDefinitionId,
                    Name = vatRegisterDefinition.Name,
                    Rate = vatRegister.Rate,
                    RegisterType = vatRegisterDefinition.RegisterType,
                    RegisterKind = vatRegisterDefinition.RegisterKind,
                    PurchaseRegisterType = vatRegister.PurchaseRegisterType,
                    Marker = vatRegister.Marker,
                    UeMarker = vatRegister.UeMarker,
                    ServiceMarker = vatRegister.ServiceMarker,
                    VatRegisterBreakdownParentId = vatRegister.VatRegisterBreakdownParentId,
                    VatRegisterBreakdownType = vatRegister.VatRegisterBreakdownType,
                };
                amsFileVatRegisters.Add(amsFileVatRegister);
            }

            var amsFileBookingArgs = new AmsFileBookingArgs
            {
                BookingTemplate = bookingTemplate,
                Records = bookingTemplate.AccountingRecords,
                VatRegisters = amsFileVatRegisters,
                AllowZeroAmountsInRecords = (documentDefinition.Flags & 4) != 0,
                AllowZeroAmountsInVATRegisters = documentDefinition.AllowZeroMarker == 1,
                IsIncidentalContractor = fkImportArgs.IsIncidentalContractor,
                VatRoundingRegisterAssignment = vatRoundingRegisterAssignment != null ? vatRoundingRegisterAssignment.SettingValue : VatRoundingRegisterAssignmentDefaultValue
            };

            return amsFileBookingArgs;
        }

        /// <summary>
        /// True only for the four expense and income VAT-register patterns listed; any other
        /// pattern cannot accept invoices that have a Podmiot3 Platnik.
        /// </summary>
        private bool DoesBookingTemplateSupportPodmiot3(BookingTemplateDTO bookingTemplate)
        {
            return bookingTemplate.Pattern == DocumentPattern.ExpenseVatRegisterNotIncludedInBalance
                   || bookingTemplate.Pattern == DocumentPattern.ExpenseVatRegisterIncludedInBalance
                   || bookingTemplate.Pattern == DocumentPattern.IncomeVatRegisterNotIncludedInBalance
                   || bookingTemplate.Pattern == DocumentPattern.IncomeVatRegisterIncludedInBalance;
        }

        private bool IsInternalInvoiceWithPodmiot3Platnik(KsefInvoice invoice)
        {
            // Null-conditional access makes a missing invoiceV3 or TrzeciPodmiot evaluate to null,
            // and "== true" turns that into false, so such invoices pass.
            return invoice.invoiceBound == InvoiceBoundEnumType.Purchase
                   && invoice.invoiceV3?.TrzeciPodmiot?.Any(x => x.Rola == RolaPodmiotu3V3.Platnik) == true;
        }

        /// <summary>
        /// Matches on both shortcut and pattern; returns null when none matches, which
        /// ValidateDocumentDefinition reports as not found.
        /// </summary>
        private DocumentDefinitionDTO GetDocumentDefinition(IList<DocumentDefinitionDTO> documentDefinitions, string documentShortcut, DocumentPattern documentPattern)
        {
            return documentDefinitions.FirstOrDefault(d => d.DocumentShortcut == documentShortcut && d.DocumentPattern == documentPattern);
        }

        /// <summary>
        /// Returns null for a usable definition, otherwise one of two user messages; a missing
        /// definition is checked before the ActiveMarker test, so the message order matters.
        /// </summary>
        private string ValidateDocumentDefinition(DocumentDefinitionDTO documentDefinition)
        {
            if (documentDefinition == null)
            {
                return DocumentDefinitionNotFoundMessage;
            }

            if (documentDefinition.ActiveMarker != 1)
            {
                return InactiveDocumentDefinitionMessage;
            }

            return null;
        }
    }
}
