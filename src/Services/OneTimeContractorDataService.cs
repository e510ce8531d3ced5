/*
 * Finds or creates contractor-data records for one-time contractors, matched by NIP and by a base
 * code equal to the year id plus ten. The check methods read the NIP's records from all years.
 * When any record carries the base code, they return the highest matching record Id and the
 * contractor id of the first match; otherwise they return false with zeroed outputs. The create
 * methods read the one-time contractor by NIP and year, map it to a contractor-data record with
 * that base code, and persist it. They return the new record's id and output the contractor's id.
 */
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using System.Linq;


namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    public class OneTimeContractorDataService : IOneTimeContractorDataService
    {
        readonly IOneTimeContractorRepository _oneTimeContractorRepository;
        readonly IDocumentContractorDataRepository _documentContractorDataRepository;

        /// <summary>
        /// Offset added to a year id to form the base code; for example, YearId 3 gives base code
        /// 13. The sum is stored as a short.
        /// </summary>
        const short _oneTimeContractorBaseCodeIterator = 10;

        /// <summary>
        /// Konstruktor klasy <see cref="OneTimeContractorDataService"/>.
        /// </summary>
        /// <param name="oneTimeContractorRepository"></param>
        /// <param name="documentContractorDataRepository"></param>
        public OneTimeContractorDataService(
            IOneTimeContractorRepository oneTimeContractorRepository,
            IDocumentContractorDataRepository documentContractorDataRepository)
        {
            _oneTimeContractorRepository = oneTimeContractorRepository;
            _documentContractorDataRepository = documentContractorDataRepository;
        }

        /// <inheritdoc cref="IOneTimeContractorDataService.CheckOneTimeContractorDataExists(DocumentDTO, out int, out int)"/>
        public bool CheckOneTimeContractorDataExists(DocumentDTO documentToCopy, out int documentContractorDataId, out int contractorId)
        {
            // Records for this NIP are read across all years and then narrowed to the target base
            // code in memory.
            var contractorDataList = _documentContractorDataRepository.ReadContractorDataFromMultipleYears(documentToCopy.Nip);

            // Outputs are zeroed before the search so a false result always comes with both ids at
            // 0.
            documentContractorDataId = default;
            contractorId = default;

            int baseCode = documentToCopy.YearId + _oneTimeContractorBaseCodeIterator;

            if(contractorDataList.Any(x => x.BaseCode == (short)baseCode))
            {
                // Several records can share the base code; the one with the largest Id is returned
                // as the contractor-data id.
                documentContractorDataId = contractorDataList.Where(x => x.BaseCode == baseCode).Select(x => x.Id).Max();
                // Takes ContractorId from the first matching record and reads its Value, so
                // matching records are expected to have a contractor id set.
                contractorId = contractorDataList.Where(x => x.BaseCode == baseCode).Select(x => x.ContractorId.Value).FirstOrDefault();
                return true;
            }

            return false;
        }

        /// <inheritdoc cref="IOneTimeContractorDataService.CheckOneTimeContractorSellerOrBuyerDataExists(DocumentDTO, out int, out int, out string)"/>
        public bool CheckOneTimeContractorSellerOrBuyerDataExists(
            DocumentDTO documentToCopy,
            out int documentContractorSellerOrBuyerDataId,
            out int contractorSellerOrBuyerId,
            out string contractorSellerOrBuyerNip)
        {
            // The NIP comes from the one-time contractor referenced by ContractorSellerOrBuyerId
            // rather than from the document, and it is returned even when no record is found.
            var oneTimeContractor = _oneTimeContractorRepository.ReadOneTimeContractor(documentToCopy.ContractorSellerOrBuyerId);
            contractorSellerOrBuyerNip = oneTimeContractor.Nip;

            var contractorDataList = _documentContractorDataRepository.ReadContractorDataFromMultipleYears(contractorSellerOrBuyerNip);

            documentContractorSellerOrBuyerDataId = default;
            contractorSellerOrBuyerId = default;

            int baseCode = documentToCopy.YearId + _oneTimeContractorBaseCodeIterator;

            // The same base-code match as in CheckOneTimeContractorDataExists, applied to the
            // seller or buyer's NIP.
            if (contractorDataList.Any(x => x.BaseCode == (short)baseCode))
            {
                documentContractorSellerOrBuyerDataId = contractorDataList.Where(x => x.BaseCode == baseCode).Select(x => x.Id).Max();
                contractorSellerOrBuyerId = contractorDataList.Where(x => x.BaseCode == baseCode).Select(x => x.ContractorId.Value).FirstOrDefault();
                return true;
            }

            return false;
        }

        /// <inheritdoc cref="IOneTimeContractorDataService.CreateOneTimeContractorData(DocumentDTO, out int)"/>
        public int CreateOneTimeContractorData(DocumentDTO documentToCopy, out int contractorId)
        {
            // The one-time contractor is read for the document's NIP and year, and its Id becomes
            // the contractorId output and the new record's ContractorId.
            var oneTimeContractor = _oneTimeContractorRepository.ReadOneTimeContractor(documentToCopy.Nip, documentToCopy.YearId);
            contractorId = oneTimeContractor.Id;

            var baseCode = documentToCopy.YearId + _oneTimeContractorBaseCodeIterator;

            // Uses the same base code as the check methods, so a later check for this document's
            // year finds the record created here.
            var contractorData = OneTimeContractorDataContractorMap(oneTimeContractor, (short)baseCode);

            // Returns whatever id the repository assigns to the newly created contractor-data
            // record.
            return _documentContractorDataRepository.CreateContractorData(contractorData);
        }

        /// <inheritdoc cref="IOneTimeContractorDataService.CreateOneTimeContractorData(string , short, out int)"/>
        public int CreateOneTimeContractorData(string nip, short yearId, out int contractorId)
        {
            // Behaves like the DocumentDTO overload but takes the NIP and year directly, so it
            // works without a document.
            var oneTimeContractor = _oneTimeContractorRepository.ReadOneTimeContractor(nip, yearId);
            contractorId = oneTimeContractor.Id;

            var baseCode = yearId + _oneTimeContractorBaseCodeIterator;

            var contractorData = OneTimeContractorDataContractorMap(oneTimeContractor, (short)baseCode);

            return _documentContractorDataRepository.CreateContractorData(contractorData);
        }


        #region Mapper
        /// <summary>
        /// Mapowanie klasy <see cref="OneTimeContractorDTO"/> na <see cref="DocumentContractorDataDTO"/>
        /// </summary>
        /// <param name="oneTimeContractor"><see cref="OneTimeContractorDTO"/></param>
        /// <param name="baseCode">The base code.</param>
        /// <returns>
        /// <see cref="DocumentContractorDataDTO"/>
        /// </returns>
        private DocumentContractorDataDTO OneTimeContractorDataContractorMap(OneTimeContractorDTO oneTimeContractor, short baseCode)
        {
            // Country code is always set to PL regardless of the contractor's data; every other
            // field is copied from the one-time contractor, with the passed base code.
            var contractorData = new DocumentContractorDataDTO
            {
                Name = oneTimeContractor.Name,
                Nip = oneTimeContractor.Nip,
                CoutryCode = "PL",
                Place = oneTimeContractor.Place,
                Street = oneTimeContractor.Street,
                HouseNo = oneTimeContractor.HouseNo,
                ApartamenNo = oneTimeContractor.ApartmentNo,
                PostCode = oneTimeContractor.ZipCode,
                BaseCode = baseCode,
                ContractorId = oneTimeContractor.Id
            };
            return contractorData;
        }
        #endregion
    }
}
