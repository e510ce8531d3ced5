using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
    /// <summary>
    /// The contractor data of one-time contractors in the year a document is copied to.
    /// </summary>
    public interface IOneTimeContractorDataService
    {
        bool CheckOneTimeContractorDataExists(DocumentDTO documentToCopy, out int documentContractorDataId, out int contractorId);
        bool CheckOneTimeContractorSellerOrBuyerDataExists(DocumentDTO documentToCopy, out int documentContractorSellerOrBuyerDataId, out int contractorSellerOrBuyerId, out string contractorSellerOrBuyerNip);
        int CreateOneTimeContractorData(DocumentDTO documentToCopy, out int contractorId);
        int CreateOneTimeContractorData(string nip, short yearId, out int contractorId);
    }
}
