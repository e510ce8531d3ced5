/*
 * Checks and performs the deletion of declarations with progress and optional cancellation, checks
 * whether a confirmed declaration exists for a period or one may be confirmed, reads and stores
 * JPK and e-declaration status, answers permission and licence questions for JPK, e-declarations
 * and the RDF module, and validates declaration data. EDeclarationChanged reports changed
 * declaration documents.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Sage.PL.Common.Business.Interfaces.Bus;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Results;
using Sage.PL.JPK.ApplicationLayer.Domain;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IDeclarationsService
    {
        event EventHandler<DeclarationChangedEventArgs> EDeclarationChanged;

        /// <summary>
        /// Checking and deleting take the same ids, progress sink and nullable token, and return
        /// one result per declaration plus an Aborted flag.
        /// </summary>
        DeclarationsDeleteResults CanDeleteDeclarations(ICollection<int> declarationsIds, IProgress<int> progress, CancellationToken? cancellationToken);
        DeclarationsDeleteResults DeleteDeclarations(ICollection<int> declarationsIds, IProgress<int> progress, CancellationToken? cancellationToken);
        /// <summary>
        /// Takes the same type and period date as
        /// IDeclarationsRepository.GetIdConfirmedDeclarationForTimePeriod but answers only yes or
        /// no.
        /// </summary>
        bool CheckConfirmedDeclarationExistsOnTheTimePeriod(DeclarationType declarationType, DateTime periodDate);
        CanConfirmDeclarationResult CanConfirmDeclaration(int declarationId);
        bool CheckUserHasJPKReportsAccess();
        bool CheckUserHasEDeclarationsAccess();
        void UpdateDeclarationJPKGuid(int declarationId, Guid uid);
        /// <summary>
        /// The return type is nullable, so callers must handle a missing status.
        /// </summary>
        DeclarationEStatus? GetDeclarationJPKStatus(int declarationId);
        DeclarationEStatus? GetEDeclarationStatus(int declarationId);
        DeclarationDTO GetDeclaration(int declarationId);
        DeclarationType GetDeclarationTypeForJPKReportType(ReportType reportType);
        bool CheckPermissionToRDFModuleAccess();
        bool CheckPermissionToJPKAccess();
        bool CheckPermissionToJPKDelete();
        bool RDFDeclarationsEnabled();
        bool RDFDeclarationsLicenced();
        /// <summary>
        /// Looks the e-declaration up by document name and also hands back an identifier through
        /// the out parameter.
        /// </summary>
        bool CheckEDeclarationExists(string declarationDocumentName, out IIdentifier identifier);
        bool CheckEDeclarationExistsByGuid(Guid identifier);
        bool DeleteDeclaration(IIdentifier identifier);
        void SaveStatusEDeclaration(int declarationId, int declarationState);
        /// <summary>
        /// mainDeclarationVersionForAttachmentValidation is nullable and may be left out.
        /// </summary>
        ValidationResult ValidateData(int declarationId, int declarationTypeId, int declarationTypeVersion, int? mainDeclarationVersionForAttachmentValidation);
    }
}
