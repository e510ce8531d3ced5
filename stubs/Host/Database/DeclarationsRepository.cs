// Stand-in for the FK declarations repository, over the in-memory declarations, their attachments,
// the e-document registry and the JPK report records.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.Bus;
using Sage.PL.CommonDocuments.Client;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Results;

namespace FK.Host.Database
{
    public class DeclarationsRepository : IDeclarationsRepository
    {
        private readonly InMemoryDatabase db;

        public DeclarationsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<DeclarationAttachmentDTO> ReadDeclarationAttachments(int declarationId)
        {
            return db.DeclarationAttachments.Where(a => a.ParentId == declarationId)
                .Select(a => new DeclarationAttachmentDTO { DeclarationId = a.DeclarationId, DeclarationType = a.DeclarationType }).ToList();
        }

        public IEnumerable<DeclarationDTO> ReadDeclarations(ICollection<int> declarationsIds)
        {
            return db.Declarations.Where(d => declarationsIds.Contains(d.Id)).Select(InMemoryDatabase.Copy).ToList();
        }

        public DeclarationDTO ReadDeclaration(int declarationId)
        {
            return db.Declarations.Where(d => d.Id == declarationId).Select(InMemoryDatabase.Copy).FirstOrDefault();
        }

        public EDocumentDeleteResult DeleteEDeclaration(CIdentifier identifier)
        {
            if (!ClientFacade.RemoveDeclaration(identifier.GuidId))
                return new EDocumentDeleteResult { Error = true };
            db.Declarations.Where(d => d.EDeclarationGuid == identifier.GuidId).ToList().ForEach(d => { d.EDeclarationGuid = null; d.EStatus = null; });
            return new EDocumentDeleteResult();
        }

        public EDocumentDeleteResult DeleteJPKRaport(Guid jpkGuid, bool withRecord)
        {
            if (db.JpkReportRecords.RemoveAll(r => r.JpkReportRecordGuid == jpkGuid) == 0)
                return new EDocumentDeleteResult { Error = true };
            db.Declarations.Where(d => d.JpkGuid == jpkGuid).ToList().ForEach(d => { d.JpkGuid = null; d.JpkStatus = null; });
            return new EDocumentDeleteResult();
        }

        public void DeleteDeclaration(int declarationId)
        {
            db.Declarations.RemoveAll(d => d.Id == declarationId);
            db.DeclarationFields.RemoveAll(f => f.DeclarationId == declarationId);
            db.DeclarationAttachments.RemoveAll(a => a.ParentId == declarationId);
        }

        /// <summary>
        /// The id of a confirmed declaration of the type for the month of the date, else 0.
        /// </summary>
        public int GetIdConfirmedDeclarationForTimePeriod(DeclarationType declarationType, DateTime periodDate)
        {
            return db.Declarations.FirstOrDefault(d => d.DeclarationType == declarationType && d.State == DeclarationStatus.Confirmed
                && d.PeriodDate.Year == periodDate.Year && d.PeriodDate.Month == periodDate.Month)?.Id ?? 0;
        }

        public void UpdateDeclarationJPKGuid(int declarationId, Guid jpkGuid)
        {
            db.Declarations.Where(d => d.Id == declarationId).ToList().ForEach(d => d.JpkGuid = jpkGuid);
        }

        public void SaveEDeclarationStatus(int declarationId, int declarationState)
        {
            db.Declarations.Where(d => d.Id == declarationId).ToList().ForEach(d => d.EStatus = (DeclarationEStatus)declarationState);
        }
    }
}
