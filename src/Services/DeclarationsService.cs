/*
 * Decides whether tax declarations may be deleted or confirmed, performs the deletions, and
 * answers permission, licence and existence questions for declarations, their linked
 * e-declarations and JPK reports. Most reads and writes go through the injected declarations
 * repository. Permission checks go to the permissions manager, and e-declaration lookups go to a
 * static client facade. DeleteDeclarations first runs the same eligibility pass as
 * CanDeleteDeclarations, then deletes only the items that passed, publishing each removal through
 * the BAS update subscription. Creating the service also hooks a static document-change event,
 * which it re-raises as its own EDeclarationChanged, and validation is handed to plugins found by
 * a key built from declaration type and version.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    using Sage.PL.App.Interfaces.BasUpdate;
    using Sage.PL.Common.Business.Interfaces.Bus;
    using Sage.PL.Common.Interfaces.Validation;
    using Sage.PL.Documents.Services;
    using Sage.PL.DocumentsSystem.DocumentsHierarchy.Types;
    using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
    using Sage.PL.FK.Api.BusinessLayer.DTO;
    using Sage.PL.FK.Api.BusinessLayer.Entities;
    using Sage.PL.FK.Api.BusinessLayer.Enums;
    using Sage.PL.FK.Api.BusinessLayer.Helpers;
    using Sage.PL.FK.Api.Interfaces.Enums;
    using Sage.PL.FK.Api.Interfaces.Repositories;
    using Sage.PL.FK.Api.Interfaces.Results;
    using Sage.PL.FK.Api.Interfaces.Services;
    using Sage.PL.JPK.ApplicationLayer.Domain;
    using Sage.PL.Users.Interfaces.DTO;
    using Sage.PL.Users.Interfaces.Services;

    using Lorvomex.Common.Defs;

    public class DeclarationsService : IDeclarationsService
    {
        private readonly IDeclarationsRepository declarationsRepository;
        private readonly IPermissionsManager permissionsManager;
        private readonly IBasUpdateSubscription basUpdateSubscription;
        private readonly IDeclarationDataPluginFactory declarationDataPluginFactory;
        /// <summary>
        /// Document-type ids whose changes count as e-declaration changes in
        /// FDocuments_DocumentsChanged; a changed document of any other type does not trigger the
        /// event.
        /// </summary>
        private readonly Guid[] EDeclarationsDocumentTypes = new Guid[]
        {
            Sage.PL.DocumentsSystem.DocumentsHierarchy.Types.Own.Declarations.Tax.Guid,
            Sage.PL.DocumentsSystem.DocumentsHierarchy.Types.Jpk.Guid,
            Sage.PL.DocumentsSystem.DocumentsHierarchy.Types.Jpk.JpkVat7.Guid
        };

        public DeclarationsService(
            IDeclarationsRepository declarationsRepository,
            IPermissionsManager permissionsManager,
            IBasUpdateSubscription basUpdateSubscription,
            IDeclarationDataPluginFactory declarationDataPluginFactory)
        {
            this.declarationsRepository = declarationsRepository;
            this.permissionsManager = permissionsManager;
            this.basUpdateSubscription = basUpdateSubscription;
            this.declarationDataPluginFactory = declarationDataPluginFactory;

            // DocumentsChanged is reached through the type, so it is a static event: every
            // constructed service adds its own handler and raises its own EDeclarationChanged for
            // the same document change.
            Sage.PL.Documents.Services.FDocuments.DocumentsChanged += FDocuments_DocumentsChanged;
        }

        /// <summary>
        /// Eligibility pass only: nothing is deleted, and progress runs over the full 0 to 100
        /// range.
        /// </summary>
        public DeclarationsDeleteResults CanDeleteDeclarations(ICollection<int> declarationsIds, IProgress<int> progress, CancellationToken? cancellationToken)
        {
            return this.CanDeleteDeclarationsInt(declarationsIds, progress, cancellationToken);
        }

        /// <summary>
        /// Builds one result per declaration the repository returns for the ids, in the
        /// repository's order; ids it does not return get no result. progressPart is the share of
        /// the progress range this pass owns, so DeleteDeclarations passes 50 and keeps 50 to 100
        /// for the deletions.
        /// </summary>
        protected DeclarationsDeleteResults CanDeleteDeclarationsInt(ICollection<int> declarationsIds, IProgress<int> progress, CancellationToken? cancellationToken, double progressPart = 100)
        {
            var deleteResults = new DeclarationsDeleteResults();
            var declarations = this.declarationsRepository.ReadDeclarations(declarationsIds);
            var declarationsCount = declarations.Count();
            int processedDeclarationCount = 0;
            foreach (var declaration in declarations)
            {
                // Cancellation is checked before each declaration; declarations after the stop get
                // no result at all, and Aborted tells the caller the list is partial.
                if (cancellationToken?.IsCancellationRequested ?? false)
                {
                    deleteResults.Aborted = true;
                    break;
                }

                // Unknown is the marker for no obstacle found; DeleteDeclarations deletes only
                // results that are still Unknown after this pass.
                var declarationDeleteResult = new DeclarationDeleteResult
                {
                    DeclarationId = declaration.Id,
                    EDeclarationGuid = declaration.EDeclarationGuid,
                    JpkGuid = declaration.JpkGuid,
                    DeclarationName = declaration.UniqueDeclarationName,
                    DeleteStatus = DeclarationDeleteStatus.Unknown
                };

                // A downloaded UPO blocks deletion outright and skips every other check, so this
                // obstacle is never overwritten.
                if (declaration.IsUPODownloaded)
                {
                    declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.TaxDeclarationUPO;
                    declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                }

                // The remaining checks are not exclusive: each match overwrites DeleteObstacle, so
                // the last matching check wins. A declaration that was sent to the cloud and is
                // also waiting for its UPO ends with WaitingForDownloadUPO, not
                // SentTaxDeclaration.
                if (declarationDeleteResult.DeleteStatus == DeclarationDeleteStatus.Unknown)
                {
                    // A confirmed declaration is blocked only for users lacking this access right;
                    // with it, this check passes.
                    if ((declaration.State == DeclarationStatus.Confirmed) && (!this.permissionsManager.SafeVerifyAccess("{'SymfoniaERP':'DEK_ZTW'}")))
                    {
                        declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.ConsolidatedTaxDeclaration;
                        declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                    }

                    if ((declaration.SentToCloud))
                    {
                        declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.SentTaxDeclaration;
                        declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                    }

                    if (declaration.EStatus == DeclarationEStatus.WaitingForDownloadUPO)
                    {
                        declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.WaitingForDownloadUPO;
                        declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                    }

                    // HasEDeclaration is numeric here; any non-zero value counts as linked, and
                    // deleting such a declaration then needs the extra operation permission.
                    if (declaration.HasEDeclaration != 0
                        && !this.permissionsManager.SafeVerifyAccess(new OperationId("c88c76bf-b0dc-4ee5-ab53-d45276c665b6")))
                    {
                        declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.NoStronglyAuthentication;
                        declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                    }

                    // This operation id is the same one CheckPermissionToJPKDelete checks.
                    if (declaration.HasJpk
                        && !this.permissionsManager.SafeVerifyAccess(new OperationId("C26BD83C-2E03-4E2C-BA3D-17DC40EB141F")))
                    {
                        declarationDeleteResult.DeleteObstacle = DeclarationDeleteObstacle.NoJPKDelete;
                        declarationDeleteResult.DeleteStatus = declarationDeleteResult.EDeleteStatus = DeclarationDeleteStatus.CannotDelete;
                    }
                }

                deleteResults.Add(declarationDeleteResult);
                processedDeclarationCount++;
                // Progress uses double arithmetic and then truncates: with progressPart 50 and 4
                // declarations the reports are 12, 25, 37 and 50. The division runs only inside
                // the loop, so an empty set never divides by zero.
                if (progress != null)
                    progress.Report((int)(progressPart * processedDeclarationCount / declarationsCount));
            }

            // The final report lands exactly on progressPart, also when the loop was aborted or
            // had nothing to process.
            if (progress != null)
                progress.Report((int)progressPart);

            return deleteResults;
        }

        /// <summary>
        /// Runs in two phases: eligibility on the 0 to 50 progress range, then deletion on 50 to
        /// 100. The same result list is returned, with its statuses updated in place.
        /// </summary>
        public DeclarationsDeleteResults DeleteDeclarations(ICollection<int> declarationsIds, IProgress<int> progress, CancellationToken? cancellationToken)
        {
            var deleteResults = this.CanDeleteDeclarationsInt(declarationsIds, progress, cancellationToken, 50);
            var countDeclarations = deleteResults.Count;
            var processedDeclarationCount = 0;

            // Any failure stops the whole loop, whether a linked e-declaration or JPK report could
            // not be removed or an exception was thrown. Later results stay Unknown, and their
            // declarations are left in place.
            foreach (var deleteResult in deleteResults)
            {
                try
                {
                    // Cancellation breaks out inside try, so the finally block still counts this
                    // item toward progress.
                    if (cancellationToken?.IsCancellationRequested ?? false)
                    {
                        deleteResults.Aborted = true;
                        break;
                    }

                    // Items given an obstacle in the first phase are skipped here but still
                    // advance progress through finally.
                    if (deleteResult.DeleteStatus != DeclarationDeleteStatus.Unknown)
                        continue;

                    // spróbuj usunąć e-deklarację
                    if (deleteResult.EDeclarationGuid.HasValue)
                    {
                        // The linked e-declaration is removed before the declaration record, so a
                        // failure here leaves the declaration itself untouched.
                        var eDeclaraionResult = this.declarationsRepository.DeleteEDeclaration(new CIdentifier(deleteResult.EDeclarationGuid.Value));
                        // On failure only EDeleteStatus becomes Error; DeleteStatus stays Unknown
                        // because the declaration is not deleted.
                        if (eDeclaraionResult.Error)
                        {
                            deleteResult.EDeleteStatus = DeclarationDeleteStatus.Error;
                            deleteResult.Message = $"Nie udało się usunąć e-Deklaracji '{deleteResult.EDeclarationGuid}' powiązanej z deklaracją '{deleteResult.DeclarationName}'";
                            break;
                        }
                        else
                            deleteResult.EDeleteStatus = DeclarationDeleteStatus.Deleted;
                    }
                    // spróbuj usunąć raport JPK związany z deklaracją
                    else if (deleteResult.JpkGuid.HasValue)
                    {
                        // Reached only when there is no e-declaration guid, so a declaration
                        // carrying both guids never has its JPK report removed here.
                        var jpkDeleteResult = this.declarationsRepository.DeleteJPKRaport(deleteResult.JpkGuid.Value, true);
                        if (jpkDeleteResult.Error)
                        {
                            deleteResult.EDeleteStatus = DeclarationDeleteStatus.Error;
                            deleteResult.Message = $"Nie udało się usunąć raportu JPK powiązanego z deklaracją '{deleteResult.DeclarationName}'";
                            break;
                        }
                        else
                            deleteResult.EDeleteStatus = DeclarationDeleteStatus.Deleted;
                    }

                    // usuń deklarację
                    this.declarationsRepository.DeleteDeclaration(deleteResult.DeclarationId);
                    // Deleted is set only after the repository call returns. The DEKLZES Delete
                    // notification for this id follows.
                    deleteResult.DeleteStatus = DeclarationDeleteStatus.Deleted;

                    // powiadom o zmianie
                    basUpdateSubscription.Publish("DEKLZES", deleteResult.DeclarationId, Sage.PL.App.Interfaces.BasUpdate.OperationType.Delete);
                }
                catch (Exception e)
                {
                    // Any exception inside the try marks the result Error, copies the exception
                    // message into Message and ends the loop.
                    deleteResult.DeleteStatus = DeclarationDeleteStatus.Error;
                    deleteResult.Message = $"Błąd usuwania deklaracji '{deleteResult.DeclarationName}': {e.Message}";
                    break;
                }
                finally
                {
                    // Second-phase progress: with 4 results, after the second one the report is 50
                    // + (int)(50.0 * 2 / 4) = 75. countDeclarations is the number of results, so
                    // an empty list never reaches this division.
                    processedDeclarationCount++;
                    if (progress != null)
                        progress.Report(50 + (int)(50.0 * processedDeclarationCount / countDeclarations));
                }
            }

            // Ends at 100 whether the loop finished, broke on an error or was cancelled.
            if (progress != null)
                progress.Report(100);

            return deleteResults;
        }

        /// <summary>
        /// Any id greater than zero means a confirmed declaration exists; zero or a negative id
        /// from the repository means none.
        /// </summary>
        public bool CheckConfirmedDeclarationExistsOnTheTimePeriod(DeclarationType declarationType, DateTime periodDate)
        {
            bool confirmedDeclarationExists = false;

            if (this.declarationsRepository.GetIdConfirmedDeclarationForTimePeriod(declarationType, periodDate) > 0)
                confirmedDeclarationExists = true;

            return confirmedDeclarationExists;
        }

        /// <summary>
        /// Works in three steps. A per-type rule is chosen by whether a confirmed declaration
        /// already exists for the same type and period, a default applies when no rule fired, and
        /// then the question text is assembled. An unknown id throws ArgumentException.
        /// </summary>
        public CanConfirmDeclarationResult CanConfirmDeclaration(int declarationId)
        {
            var declaration = this.declarationsRepository.ReadDeclaration(declarationId);

            if (declaration == null)
            {
                throw new ArgumentException("Nie istnieje deklaracja o podanym id", nameof(declarationId));
            }

            CanConfirmDeclarationResult confirmResult = null;

            // When a confirmed declaration already exists, PIT allows only corrections, PIT-4R and
            // a non-correction ZEUS are blocked, CIT is allowed but asks the user, and VAT is
            // allowed. Allowed results built here set SetAsCorrection false.
            if (this.CheckConfirmedDeclarationExistsOnTheTimePeriod(declaration.DeclarationType, declaration.PeriodDate))
            {
                var message = $"Istnieje już zatwierdzona deklaracja {declaration.DeclarationType.GetDescription()} za dany okres.";
                switch (declaration.DeclarationType)
                {
                    // 1. PIT
                    #region PIT
                    case DeclarationType.PIT:
                        {
                            // jeżeli istnieje już zatwierdzona deklaracja to można zatwierdzić biężącą jako korektę
                            if (declaration.IsCorrection)
                                confirmResult = new CanConfirmDeclarationResult(true) { SetAsCorrection = false };
                            else
                                confirmResult = new CanConfirmDeclarationResult(false) { Message = message };
                            break;
                        }
                    #endregion
                    // 2. PIT-4R
                    #region PIT-4R
                    case DeclarationType.PIT4R:
                        confirmResult = new CanConfirmDeclarationResult(false) { Message = message };
                        break;
                    #endregion
                    // 3. CIT
                    #region CIT
                    case DeclarationType.CIT:
                        // The existing-declaration message becomes a question rather than a block,
                        // so a CIT declaration can still be confirmed.
                        confirmResult = new CanConfirmDeclarationResult(true) { Question = message, SetAsCorrection = false };
                        break;
                    #endregion
                    // 4. VAT
                    #region VAT
                    case DeclarationType.VAT:
                        confirmResult = new CanConfirmDeclarationResult(true) { SetAsCorrection = false };
                        break;
                    #endregion
                    // 5. ZEUS
                    #region ZEUS
                    case DeclarationType.ZEUS:
                        // A ZEUS correction leaves confirmResult null, so it gets the default
                        // below with SetAsCorrection true.
                        if (!declaration.IsCorrection)
                            confirmResult = new CanConfirmDeclarationResult(false) { Message = message };
                        break;
                        #endregion
                }
            }
            else
            {
                // With no confirmed declaration yet, the listed types are allowed outright with
                // SetAsCorrection false. A VAT correction is refused with a message saying no
                // confirmed declaration was found for the period, and every other case falls to
                // the default.
                switch (declaration.DeclarationType)
                {
                        // 1. PIT-4R
                        // 2. PIT-8AR
                        // 3. CIT
                        // 4. JPK-VAT
                    #region PIT-4R, PIT-8AR, CIT, JPK-VAT
                    case DeclarationType.PIT4R:
                    case DeclarationType.PIT8AR:
                    case DeclarationType.CIT:
                    case DeclarationType.JPK_VAT:
                        confirmResult = new CanConfirmDeclarationResult(true) { SetAsCorrection = false };
                        break;
                    #endregion
                    // 5. VAT
                    #region VAT
                    case DeclarationType.VAT:
                        if (declaration.IsCorrection)
                        {
                            confirmResult = new CanConfirmDeclarationResult(false)
                            {
                                Message = StringHelper.JoinLines(new[]
                                                {
                                                    $"Nie znaleziono zatwierdzonej deklaracji {declaration.DeclarationType.GetDescription()} za dany okres.",
                                                    "Deklaracja nie zostanie zatwierdzona."
                                                })
                            };
                        }

                        break;
                    #endregion
                }
            }

            // Default for cases no rule handled, such as PIT with nothing confirmed or a VAT that
            // is not a correction: the declaration is allowed and treated as a correction exactly
            // when it is one.
            if (confirmResult == null)
            {
                confirmResult = new CanConfirmDeclarationResult(true) { SetAsCorrection = declaration.IsCorrection };
            }

            // The buffer warning is added only to confirmable results and is placed before any
            // existing question, such as the CIT notice.
            if (confirmResult.CanConfirm && declaration.Buffer)
            {
                var bufferMsg = $"UWAGA! {(declaration.IsAdvancePayment ? "Zaliczka" : "Deklaracja")} zawiera dane z bufora.";
                confirmResult.Question = StringHelper.JoinLines(new[]
                {
                    bufferMsg,
                    confirmResult.Question
                });
            }

            // The closing are-you-sure line goes last, so a buffered CIT declaration reads as:
            // buffer warning, existing-declaration notice, confirmation prompt.
            if (confirmResult.Question != null)
            {
                var confirmingDeclarationMsg = $"Czy na pewno chcesz zatwierdzić tę {(declaration.IsAdvancePayment ? "zaliczkę?" : "deklarację?")}";
                confirmResult.Question = StringHelper.JoinLines(new[]
                {
                    confirmResult.Question,
                    confirmingDeclarationMsg
                });
            }

            return confirmResult;
        }

        /// <summary>
        /// Both rights are needed: the first id is the one CheckPermissionToJPKAccess checks, and
        /// the second is the one CheckPermissionToRDFModuleAccess checks.
        /// </summary>
        public bool CheckUserHasJPKReportsAccess()
        {
            return permissionsManager.SafeVerifyAccess(new OperationId("066983DC-1E55-4545-872A-83A4EF7C9F6A"))
                && permissionsManager.SafeVerifyAccess(new OperationId("ec44dc5a-8962-4e0a-9e31-225a06269573"));
        }

        /// <summary>
        /// All three rights are required, and evaluation stops at the first refusal; the last id is
        /// the same one CheckPermissionToRDFModuleAccess checks.
        /// </summary>
        public bool CheckUserHasEDeclarationsAccess()
        {
            return permissionsManager.SafeVerifyAccess(new OperationId("081FB652-332B-4C3E-94E1-4ABA65F34DA9"))
                    && permissionsManager.SafeVerifyAccess(new OperationId("9497e506-31a3-41ff-aad3-b29716391b78"))
                    && permissionsManager.SafeVerifyAccess(new OperationId("ec44dc5a-8962-4e0a-9e31-225a06269573"));
        }

        /// <summary>
        /// Raised only from FDocuments_DocumentsChanged, the handler hooked to the static document
        /// event in the constructor.
        /// </summary>
        public event EventHandler<DeclarationChangedEventArgs> EDeclarationChanged;

        /// <summary>
        /// Fires when at least one changed document has one of the EDeclarationsDocumentTypes ids;
        /// documents with no type are skipped in that test. The event then carries every id in
        /// e.IdsList, not only the matching ones. Its last argument is true when the change arrived
        /// without a remote notification.
        /// </summary>
        private void FDocuments_DocumentsChanged(object sender, Sage.PL.Documents.ElementsChangedEventArgs<Sage.PL.Documents.IDocument> e)
        {
            if (e.Elements.Any(d => d.DocumentsType != null && EDeclarationsDocumentTypes.Contains(d.DocumentsType.Id.GuidId)))
            {
                EDeclarationChanged?.Invoke(this, new DeclarationChangedEventArgs(
                    e.IdsList.Select(iid => new Sage.PL.Common.Business.Interfaces.Common.Identifier(iid.IntId, iid.GuidId)).ToList(),
                    e.ChangeType, e.RemoteNotification == null));
            }
        }

        public void UpdateDeclarationJPKGuid(int declarationId, Guid uid)
        {
            // The guid is stored before the notification below is published, so listeners see the
            // saved value.
            this.declarationsRepository.UpdateDeclarationJPKGuid(declarationId, uid);

            // Publishes the change as Insert, not Update, after the guid is stored.
            basUpdateSubscription.Publish("DEKLZES", declarationId, Sage.PL.App.Interfaces.BasUpdate.OperationType.Insert);
        }

        /// <summary>
        /// Reads the full declaration through GetDeclaration and derives the JPK status from it,
        /// while the e-declaration status in the next method is taken straight from EStatus.
        /// </summary>
        public DeclarationEStatus? GetDeclarationJPKStatus(int declarationId)
        {
            return this.GetDeclaration(declarationId).GetJPKStatus();
        }

        public DeclarationEStatus? GetEDeclarationStatus(int declarationId)
        {
            return this.GetDeclaration(declarationId).EStatus;
        }

        public DeclarationDTO GetDeclaration(int declarationId)
        {
            return this.declarationsRepository.ReadDeclaration(declarationId);
        }

        /// <summary>
        /// Maps only invoice and fixed-asset JPK reports; every other report type gives
        /// UnknownType.
        /// </summary>
        public DeclarationType GetDeclarationTypeForJPKReportType(ReportType reportType)
        {
            var decType = DeclarationType.UnknownType;
            switch (reportType)
            {
                case ReportType.Invoices:
                    decType = DeclarationType.VAT_INVOICES;
                    break;
                case ReportType.FixedAssets:
                    decType = DeclarationType.VAT_FA;
                    break;
            }
            return decType;
        }

        public bool CheckPermissionToRDFModuleAccess()
        {
            return permissionsManager.SafeVerifyAccess(new OperationId("ec44dc5a-8962-4e0a-9e31-225a06269573"));
        }

        public bool CheckPermissionToJPKAccess()
        {
            return permissionsManager.SafeVerifyAccess(new OperationId("066983DC-1E55-4545-872A-83A4EF7C9F6A"));
        }

        public bool CheckPermissionToJPKDelete()
        {
            return permissionsManager.SafeVerifyAccess(new OperationId("C26BD83C-2E03-4E2C-BA3D-17DC40EB141F"));
        }

        /// <summary>
        /// Reads a static facade flag on each call; nothing is cached in the service.
        /// </summary>
        public bool RDFDeclarationsEnabled()
        {
            return Sage.PL.CommonDocuments.Client.ClientFacade.IsElectronicTaxDeclarationEnabled;
        }

        public bool RDFDeclarationsLicenced()
        {
            return Sage.PL.CommonDocuments.Client.ClientFacade.IsElectronicTaxDeclarationExisting;
        }

        /// <summary>
        /// The facade fills both ref values. identifier is reset to null first, so it stays null if
        /// the facade leaves it untouched.
        /// </summary>
        public bool CheckEDeclarationExists(string declarationDocumentName, out IIdentifier identifier)
        {
            var exists = false;
            identifier = null;
            Sage.PL.CommonDocuments.Client.ClientFacade.CheckDeclarationExists(declarationDocumentName, ref exists, ref identifier);
            return exists;
        }

        /// <summary>
        /// Only the existence flag comes back; unlike CheckEDeclarationExists, no identifier is
        /// returned.
        /// </summary>
        public bool CheckEDeclarationExistsByGuid(Guid identifier)
        {
            var exists = false;
            Sage.PL.CommonDocuments.Client.ClientFacade.CheckDeclarationExists(new CIdentifier(identifier), ref exists);
            return exists;
        }

        /// <summary>
        /// Removes only the e-declaration for the identifier, not a declaration record, and
        /// publishes no change notification, unlike DeleteDeclarations. True means the repository
        /// reported no error.
        /// </summary>
        public bool DeleteDeclaration(IIdentifier identifier)
        {
            var result = this.declarationsRepository.DeleteEDeclaration(new CIdentifier(identifier));
            return !result.Error;
        }

        /// <summary>
        /// The state goes to the repository as a raw int, with no mapping to DeclarationEStatus
        /// here.
        /// </summary>
        public void SaveStatusEDeclaration(int declarationId, int declarationState)
        {
            this.declarationsRepository.SaveEDeclarationStatus(declarationId, declarationState);
        }

        /// <summary>
        /// Looks up a validation plugin by a key built from the type's description and version,
        /// then lets that plugin validate. An unknown type id or a missing plugin returns a result
        /// carrying one error instead of throwing.
        /// </summary>
        public ValidationResult ValidateData(int declarationId, int declarationTypeId, int declarationTypeVersion, int? mainDeclarationVersionForAttachmentValidation)
        {
            var result = new ValidationResult();
            var declarationType = GetDeclarationType(declarationTypeId);
            if (declarationType == DeclarationType.UnknownType)
            {
                result.Errors.Add($"Nieznany typ deklaracji o identyfikatorze {declarationTypeId}");
                return result;
            }
            // Key example: a type with description D and version 3 gives D_3, and for PIT_5KR or
            // PIT_5KRF with main version 2 it becomes D_3_2. Other types ignore the main version,
            // and the plugin call never receives it.
            var guidDecType = declarationType.GetDescription();
            guidDecType += $"_{declarationTypeVersion}";
            if (mainDeclarationVersionForAttachmentValidation.HasValue)
            {
                if (declarationType == DeclarationType.PIT_5KR || declarationType == DeclarationType.PIT_5KRF)
                {
                    guidDecType += $"_{mainDeclarationVersionForAttachmentValidation}";
                }
            }
            IDeclarationDataPlugin declarationDataPlugin = null;
            declarationDataPlugin = this.declarationDataPluginFactory.TryResolve<IDeclarationDataPlugin>(guidDecType);
            if (declarationDataPlugin != null)
                return declarationDataPlugin.ValidateData(declarationId, declarationTypeId, declarationTypeVersion);

            result.Errors.Add($"W module brak wtyczki do kontroli poprawności deklaracji typu {declarationType.GetDescription()}");
            return result;
        }

        /// <summary>
        /// Scans every enum value without stopping, so if two members share a number, the last one
        /// in GetValues order wins. A number matching no member gives UnknownType, which
        /// ValidateData reports as an error.
        /// </summary>
        public static DeclarationType GetDeclarationType(int declarationType)
        {
            var result = DeclarationType.UnknownType;
            foreach (var dt in Enum.GetValues(typeof(DeclarationType)))
            {
                if ((int)dt == declarationType)
                    result = (DeclarationType)dt;
            }

            return result;
        }
    }
}
