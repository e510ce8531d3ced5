// Stand-in for the FK document repository, over the in-memory documents.
using System.Globalization;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class DocumentRepository : IDocumentRepository
    {
        private readonly InMemoryDatabase db;

        public DocumentRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public DocumentDTO ReadDocumentByIdAndYearId(short yearId, int documentId)
        {
            var document = db.Documents.FirstOrDefault(d => d.YearId == yearId && d.Id == documentId);
            return document == null ? null : InMemoryDatabase.Copy(document);
        }

        public int CreateDocument(DocumentDTO document)
        {
            var row = InMemoryDatabase.Copy(document);
            row.Id = db.Documents.Select(d => d.Id).DefaultIfEmpty().Max() + 1;
            db.Documents.Add(row);
            return row.Id;
        }

        /// <summary>
        /// Numbered documents (book and buffer) of the type in the year and numbering period.
        /// </summary>
        public int GetMaxRegistrationNumber(short yearId, string shortcut, short period, int kind)
        {
            return db.Documents
                .Where(d => d.YearId == yearId && d.Shortcut == shortcut && d.PeriodNumberingTemplateType == period && d.Source != (byte)DocumentSource.SchemaBook)
                .Select(d => d.Number).DefaultIfEmpty().Max();
        }

        /// <summary>
        /// The type's shortcut, the number and the month and year of the period, e.g. "FZ 5/03/2026";
        /// a pattern has only its shortcut.
        /// </summary>
        public string ReadFullEvidenceNumber(short yearId, int documentId)
        {
            var document = db.Documents.FirstOrDefault(d => d.YearId == yearId && d.Id == documentId);
            if (document == null)
            {
                return null;
            }
            return document.Source == (byte)DocumentSource.SchemaBook
                ? document.Shortcut
                : $"{document.Shortcut} {document.Number}/{document.PeriodDate?.ToString("MM/yyyy", CultureInfo.InvariantCulture)}";
        }
    }
}
