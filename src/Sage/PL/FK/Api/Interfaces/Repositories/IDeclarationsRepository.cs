/*
 * Reads declarations and their attachments by id, deletes a declaration, its e-declaration (by
 * identifier) or its JPK report (by Guid, with a withRecord flag), finds the id of the confirmed
 * declaration of a type for a period, and stores a declaration's JPK Guid and e-declaration state.
 */
using System;
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Bus;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Results;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IDeclarationsRepository
    {
        IList<DeclarationAttachmentDTO> ReadDeclarationAttachments(int declarationId);
        IEnumerable<DeclarationDTO> ReadDeclarations(ICollection<int> declarationsIds);
        DeclarationDTO ReadDeclaration(int declarationId);
        EDocumentDeleteResult DeleteEDeclaration(CIdentifier identifier);
        EDocumentDeleteResult DeleteJPKRaport(Guid jpkGuid, bool withRecord);
        void DeleteDeclaration(int declarationId);
        int GetIdConfirmedDeclarationForTimePeriod(DeclarationType declarationType, DateTime periodDate);
        void UpdateDeclarationJPKGuid(int declarationId, Guid jpkGuid);
        void SaveEDeclarationStatus(int declarationId, int declarationState);
    }
}
