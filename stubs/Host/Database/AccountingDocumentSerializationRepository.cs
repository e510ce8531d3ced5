// Stand-in for the FK document serialization repository: writes the stored documents of a year with their ledger entries as XML.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class AccountingDocumentSerializationRepository : IAccountingDocumentSerializationRepository
    {
        private readonly InMemoryDatabase db;

        public AccountingDocumentSerializationRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public string SerializeDocumentsToXML(short yearId, ICollection<int> documentList)
        {
            var documents = db.Documents.Where(d => d.YearId == yearId && documentList.Contains(d.Id))
                .Select(d => new Document
                {
                    Header = d,
                    Records = db.AccountingRecords.Where(r => r.YearId == d.YearId && r.DocumentId == d.Id).ToList()
                }).ToList();
            var serializer = new XmlSerializer(typeof(List<Document>), null,
                new[] { typeof(InMemoryDatabase.JournalDocument), typeof(InMemoryDatabase.JournalRecord) }, new XmlRootAttribute("Documents"), null);
            using (var writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, documents);
                return writer.ToString();
            }
        }

        public void ExportDocumentsToXMLFile(string xmlDocString, string filePath)
        {
            File.WriteAllText(filePath, xmlDocString, Encoding.UTF8);
        }

        /// <summary>
        /// A document in the XML: its header and its ledger entries.
        /// </summary>
        public class Document
        {
            public DocumentDTO Header { get; set; }
            public List<AccountingRecordDTO> Records { get; set; }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding => Encoding.UTF8;
        }
    }
}
