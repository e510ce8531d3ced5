/*
 * Reports an error when a document's contractor, or its seller or buyer, is a one-time contractor
 * (id at or above 1 000 000) that is absent from the target year. The target year id is the
 * document's year id plus the YearIterator's integer value. A contractor counts as present when
 * contractor data for its NIP carries a BaseCode equal to the target year id plus 10, or when the
 * repository returns a one-time contractor with that NIP for that year. Messages are Polish, with
 * an empty field name.
 */
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// A one-time contractor of the document (ids from 1 000 000 up) must have its data in the
    /// target year or be there to create the data from.
    /// </summary>
    public class OneTimeContractorValidationService : IOneTimeContractorValidationService
    {
        private const int _minOneTimeContractorId = 1000000;
        /// <summary>
        /// Added to the year id to form the BaseCode of one-time contractor data: year id 6 is
        /// matched by BaseCode 16.
        /// </summary>
        private const short _oneTimeContractorBaseCodeIterator = 10;

        private readonly IOneTimeContractorRepository oneTimeContractorRepository;
        private readonly IDocumentContractorDataRepository documentContractorDataRepository;

        public OneTimeContractorValidationService(
            IOneTimeContractorRepository oneTimeContractorRepository,
            IDocumentContractorDataRepository documentContractorDataRepository)
        {
            this.oneTimeContractorRepository = oneTimeContractorRepository;
            this.documentContractorDataRepository = documentContractorDataRepository;
        }

        public IEnumerable<DataFieldMessage> OneTimeContractorExsistingValidation(DocumentDTO document, YearIterator yearIterator, string yearName)
        {
            var messages = new List<DataFieldMessage>();
            var targetYearId = (short)(document.YearId + (int)yearIterator);
            // The main contractor is checked by the document's own Nip. Ids below the threshold
            // are not checked.
            if (document.ContractorId >= _minOneTimeContractorId && !OneTimeContractorExists(document.Nip, targetYearId))
            {
                messages.Add(new DataFieldMessage($"Kontrahent jednorazowy o numerze NIP {document.Nip} nie istnieje w roku {yearName}.", string.Empty, MessageSeverity.Error));
            }

            if (document.ContractorSellerOrBuyerId >= _minOneTimeContractorId)
            {
                // The seller or buyer is checked by the NIP of its one-time contractor record. If
                // that record cannot be read, the error is reported with an empty NIP in its text.
                var sellerOrBuyer = oneTimeContractorRepository.ReadOneTimeContractor(document.ContractorSellerOrBuyerId);
                if (sellerOrBuyer == null || !OneTimeContractorExists(sellerOrBuyer.Nip, targetYearId))
                {
                    messages.Add(new DataFieldMessage($"Kontrahent jednorazowy (sprzedawca lub nabywca) o numerze NIP {sellerOrBuyer?.Nip} nie istnieje w roku {yearName}.", string.Empty, MessageSeverity.Error));
                }
            }
            return messages;
        }

        private bool OneTimeContractorExists(string nip, short yearId)
        {
            // Contractor data from all years is read for the NIP and filtered in memory. The
            // lookup by year is reached only when no row matches.
            return documentContractorDataRepository.ReadContractorDataFromMultipleYears(nip).Any(x => x.BaseCode == yearId + _oneTimeContractorBaseCodeIterator)
                || oneTimeContractorRepository.ReadOneTimeContractor(nip, yearId) != null;
        }
    }
}
