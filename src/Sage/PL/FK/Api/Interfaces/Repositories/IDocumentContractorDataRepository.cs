/*
 * Reads contractor data of documents from several years by NIP and creates such rows, returning an
 * int.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IDocumentContractorDataRepository
    {
        IList<DocumentContractorDataDTO> ReadContractorDataFromMultipleYears(string nip);
        int CreateContractorData(DocumentContractorDataDTO contractorData);
    }
}
