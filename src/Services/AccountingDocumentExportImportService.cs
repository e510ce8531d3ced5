using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// A thin application-layer wrapper. Both export steps delegate to the serialization repository
    /// without any extra logic.
    /// </summary>
    public class AccountingDocumentExportImportService : IAccountingDocumentExportImportService
    {
        private readonly IAccountingDocumentSerializationRepository _accountingDocumentSerializationRepository;

        public AccountingDocumentExportImportService(IAccountingDocumentSerializationRepository accountingDocumentSerializationRepository)
        {
            _accountingDocumentSerializationRepository = accountingDocumentSerializationRepository;
        }

        #region Eksport
        /// <summary>
        /// Metoda serializuje dokumenty do postaci XML
        /// </summary>
        /// <param name="yearId">Identyfikator roku</param>
        /// <param name="documentList">Lista zawierająca identyfikatory dokumentów</param>
        /// <returns>Zserializowany obiekt XML</returns>
        public string SerializeDocumentsToXML(short yearId, ICollection<int> documentList)
        {
            // Only the documents whose ids are listed are serialized, within the given year. The
            // XML is returned as a string so the caller can write it with
            // ExportDocumentsToXMLFile.
            return _accountingDocumentSerializationRepository.SerializeDocumentsToXML(yearId, documentList);
        }

        /// <summary>
        /// Metoda eksportująca dokumenty do pliku XML
        /// </summary>
        /// <param name="xmlDocString">zserializowane dokumenty</param>
        /// <param name="filePath">ścieżka pliku XML</param>
        public void ExportDocumentsToXMLFile(string xmlDocString, string filePath)
        {
            // Writes a string that was already serialized. Handling of an existing file or a bad
            // path is left to the repository.
            _accountingDocumentSerializationRepository.ExportDocumentsToXMLFile(xmlDocString, filePath);
        }
        #endregion
    }
}
