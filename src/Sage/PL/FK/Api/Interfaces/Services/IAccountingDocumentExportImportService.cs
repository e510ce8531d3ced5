/*
 * Has the same two calls as IAccountingDocumentSerializationRepository: a year's documents to an
 * XML string, then that string to a file.
 */
using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    public interface IAccountingDocumentExportImportService
    {
        string SerializeDocumentsToXML(short yearId, ICollection<int> documentList);
        void ExportDocumentsToXMLFile(string xmlDocString, string filePath);
    }
}
