/*
 * Serializes the listed documents of a year to an XML string, then writes such a string to a file
 * path.
 */
using System.Collections.Generic;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IAccountingDocumentSerializationRepository
    {
        string SerializeDocumentsToXML(short yearId, ICollection<int> documentList);
        void ExportDocumentsToXMLFile(string xmlDocString, string filePath);
    }
}
