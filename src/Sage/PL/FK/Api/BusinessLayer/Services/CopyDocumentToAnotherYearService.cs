/*
 * Copies an accounting document into the financial year chosen by a year iterator, together with
 * its accounting records, VAT register rows and VAT register service and exchange-rate rows.
 * CopyDocumentToAnotherYear checks a permission and reads the source document and its child rows.
 * It then rewrites those same DTO instances in place so they describe the copy: new year, source,
 * registration number and id, with each child repointed to the new document before it is inserted.
 * Every read and insert is called inside one transaction scope from _transactionFactory, and the
 * scope is committed only after the last insert. Telemetry is sent afterwards, outside the scope,
 * and its failures are only logged.
 */
using Microsoft.Extensions.Logging;
using Sage.PL.App.Interfaces.Transactions;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Models;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.Users.Interfaces.Services;
using System;
using System.Collections.Generic;

namespace Sage.PL.FK.Api.BusinessLayer.Services
{
    public class CopyDocumentToAnotherYearService : ICopyDocumentToAnotherYearService
    {
        private readonly IPermissionsManager _permissionsManager;
        private readonly IDocumentRepository _documentRepository;
        private readonly IDocumentDefinitionRepository _documentDefinitionRepository;
        private readonly IDocumentFeatureRepository _documentFeatureRepository;
        private readonly IAccountingRecordsRepository _accountingRecordsRepository;
        private readonly IVatRegisterRepository _vatRegisterRepository;
        private readonly IDbTransactionFactory _transactionFactory;
        private readonly ICopyDocumentToAnotherYearValidationService _copyDocumentToAnotherYearValidationService;
        private readonly IPeriodRepository _periodRepository;
        private readonly IVatRegisterServiceAndExchangeRateRepository _vatRegisterServiceAndExchangeRateRepository;
        private readonly IOneTimeContractorDataService _oneTimedocumentContractorDataService;
        private readonly RegistrationNumberService _registrationNumberService;
        private readonly ITelemetryLimitedService _telemetryService;
        private readonly ILogger _logger;

        /// <summary>
        /// Written to Errors on every copy whose source is not SchemaBook; see
        /// SetNewDocumentParameters.
        /// </summary>
        private const int _cardinalError = 524288;
        /// <summary>
        /// Contractor ids at or above this value are handled as one-time contractors, whose data
        /// rows are looked up or created again for the target year.
        /// </summary>
        private const int _minOneTimeContractorId = 1000000;

        public CopyDocumentToAnotherYearService(
          IPermissionsManager permissionsManager,
          IDocumentRepository documentRepository,
          IDocumentDefinitionRepository documentDefinitionRepository,
          IDocumentFeatureRepository documentFeatureRepository,
          IAccountingRecordsRepository accountingRecordsRepository,
          IVatRegisterRepository vatRegisterRepository,
          IDbTransactionFactory transactionFactory,
          ICopyDocumentToAnotherYearValidationService copyDocumentToAnotherYearValidationService,
          IPeriodRepository periodRepository,
          IVatRegisterServiceAndExchangeRateRepository vatRegisterServiceAndExchangeRateRepository,
          IOneTimeContractorDataService oneTimedocumentContractorDataService,
          RegistrationNumberService registrationNumberService,
          ITelemetryLimitedService telemetryService,
          ILogger<CopyDocumentToAnotherYearService> logger)
        {
            _permissionsManager = permissionsManager;
            _documentRepository = documentRepository;
            _documentDefinitionRepository = documentDefinitionRepository;
            _documentFeatureRepository = documentFeatureRepository;
            _accountingRecordsRepository = accountingRecordsRepository;
            _vatRegisterRepository = vatRegisterRepository;
            _transactionFactory = transactionFactory;
            _copyDocumentToAnotherYearValidationService = copyDocumentToAnotherYearValidationService;
            _periodRepository = periodRepository;
            _vatRegisterServiceAndExchangeRateRepository = vatRegisterServiceAndExchangeRateRepository;
            _oneTimedocumentContractorDataService = oneTimedocumentContractorDataService;
            _registrationNumberService = registrationNumberService;
            _telemetryService = telemetryService;
            _logger = logger;
        }

        /// <summary>
        /// yearId and documentId identify the source document, and yearIterator is cast to
        /// YearIterator to pick the target year. Denied access and failed validation are reported
        /// through the returned messages, not by throwing. The DTO read here is mutated into the
        /// copy, so its source values are lost once SetNewDocumentParameters runs.
        /// </summary>
        public List<DataFieldMessage> CopyDocumentToAnotherYear(int documentId, short yearId, short yearIterator)
        {
            List<DataFieldMessage> messages = new List<DataFieldMessage>();
            // source and year are filled inside the transaction and reused for telemetry after it.
            // appraised becomes true only just before Commit, so a denied, invalid or failing copy
            // sends no telemetry.
            string source = string.Empty;
            string year = string.Empty;
            bool appraised = false;
            // Without this permission no transaction is opened, and the only message returned is
            // the access error added in the else branch.
            if (_permissionsManager.SafeVerifyAccess(new[] { "{'LorvomexERP':'DOK_WPR'}" }))
            {
                using (var scope = _transactionFactory.BeginTransaction())
                {
                    var oldDocument = _documentRepository.ReadDocumentByIdAndYearId(yearId, documentId);
                    var iterator = (YearIterator)yearIterator;

                    // A Polish word for the target year, used in both messages and telemetry. Any
                    // iterator other than NextYear or PreviousYear falls through to the last word.
                    year = iterator == YearIterator.NextYear ? "następnego"
                        : iterator == YearIterator.PreviousYear ? "poprzedniego"
                        : "bieżącego";

                    // Taken before SetNewDocumentParameters turns Book into Buffer, so telemetry
                    // names where the document came from.
                    source = GetSourceDescription((DocumentSource)oldDocument.Source);

                    // Validation replaces messages through the out parameter. On failure the error
                    // headline is inserted at index 0 and the method returns before Commit.
                    if (!_copyDocumentToAnotherYearValidationService.DocumentValidation(oldDocument, iterator, out messages))
                    {
                        messages.Insert(0, new DataFieldMessage($"1. Nie udało się skopiować dokumentu do {year} roku.", "", MessageSeverity.Error));
                        return messages;
                    }
                    else
                    {
                        // Child rows are read while oldDocument still has its original YearId and
                        // Id. After SetNewDocumentParameters the same object describes the copy.
                        var oldAccountingRecord = _accountingRecordsRepository.ReadDocumentAccountingRecords(oldDocument);
                        var oldVatRegister = _vatRegisterRepository.ReadVatRegisters(oldDocument);
                        var oldVatRegisterServiceAndVatRegister = _vatRegisterServiceAndExchangeRateRepository.ReadVatRegisterServicesAndExchangeRates(oldDocument);

                        SetNewDocumentParameters(oldDocument, iterator);

                        // Called after SetNewDocumentParameters, so Source, YearId and
                        // PeriodNumberingTemplateType are the target's values. The returned number
                        // becomes Number on the copy.
                        int newMaxNumber = _registrationNumberService.GetMaxRegistrationNumber(oldDocument.Source, oldDocument.YearId, oldDocument.Shortcut, oldDocument.PeriodNumberingTemplateType);
                        SetMaxRegistrationNumber(oldDocument, newMaxNumber);

                        // The new id must be on the DTO before the children are prepared, because
                        // every child takes its DocumentId from documentToCopy.Id.
                        var newDocumentId = _documentRepository.CreateDocument(oldDocument);
                        SetNewDocumentId(oldDocument, newDocumentId);

                        SetNewDocumentAccountingRecordsParameters(oldDocument, oldAccountingRecord);
                        SaveDocumentAccountingRecords(oldAccountingRecord);

                        // VAT rows also take ContractorId and ContractorDataId from the document,
                        // which SetNewDocumentParameters has already remapped for one-time
                        // contractors.
                        SetNewDocumentVatRegisterParameters(oldDocument, oldVatRegister);
                        SaveDocumentVatRegister(oldVatRegister);

                        SetVatRegisterServicesAndExchangeRatesParameters(oldDocument, oldVatRegisterServiceAndVatRegister);
                        SaveVatRegisterServicesAndExchangeRates(oldVatRegisterServiceAndVatRegister);

                        // Read after all inserts, using the copy's YearId and Id, to build the
                        // success message.
                        var newDocumentEvidenceNumber = _documentRepository.ReadFullEvidenceNumber(oldDocument.YearId, oldDocument.Id);
                        var financialYear = _periodRepository.ReadFinancialYear(oldDocument.YearId);

                        appraised = true;
                        scope.Commit();
                        // A Book source was already changed to Buffer, so SchemaBook gives the
                        // templates word and every other source gives the buffer word.
                        string kind = oldDocument.Source == (byte)DocumentSource.SchemaBook ? "wzorców" : "bufora";
                        messages.Insert(0, new DataFieldMessage($"1. Dokument został zapisany do {kind} roku {financialYear.Name} z numerem ewidencyjnym {newDocumentEvidenceNumber}. Dokument wymaga weryfikacji oraz uzupełnienia brakujących danych.", "", MessageSeverity.Information));
                    }
                }
            }
            else
            {
                messages.Add(new DataFieldMessage("Nie masz nadanych praw zezwalających na wprowadzanie do bufora. W celu zmiany praw zwróć się do administratora systemu.", "", MessageSeverity.Error));
            }

            if (appraised)
            {
                SaveTelemetry(source, year);
            }
            return messages;
        }

        /// <summary>
        /// Sends a limited page-view event named from the source and year words. A buffer source
        /// counts as 10 units and any other source as 1. Exceptions are logged and swallowed, so a
        /// committed copy still returns its messages.
        /// </summary>
        private void SaveTelemetry(string source, string year)
        {
            try
            {
                var amount = source == "bufora" ? 10 : 1;
                var propertyDictionary = new Dictionary<string, string>
                {
                    { "Source", $"Do {source}" }
                };
                _telemetryService.TrackLimitedQuantityPageView($"Kopiowanie dokumentu z {source} do {year} roku", amount, propertyDictionary, null);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, ex.Message);
            }
        }

        /// <summary>
        /// Maps the source to the Polish noun used in messages and telemetry. An unlisted source
        /// gives an empty string, which SaveTelemetry counts as 1 unit.
        /// </summary>
        private string GetSourceDescription(DocumentSource source)
        {
            return source switch
            {
                DocumentSource.Book => "ksiąg",
                DocumentSource.Buffer => "bufora",
                DocumentSource.SchemaBook => "wzorców",
                _ => "",
            };
        }

        /// <summary>
        /// Turns the DTO into the copy. YearId is shifted first by the iterator's numeric value,
        /// because GetPeriodDate, the contractor remapping and SetFlagField all read the new
        /// YearId. A Book source becomes Buffer, a fresh UniqueDocumentId is generated, and the
        /// posting, Ksef, payment and external reference fields are cleared.
        /// </summary>
        private void SetNewDocumentParameters(DocumentDTO documentToCopy, YearIterator yearIterator)
        {
            documentToCopy.YearId = (short)(documentToCopy.YearId + (int)yearIterator);
            documentToCopy.Source = documentToCopy.Source == (byte)DocumentSource.Book ? (byte)DocumentSource.Buffer : documentToCopy.Source;
            documentToCopy.UniqueDocumentId = Guid.NewGuid();
            // Gets the already shifted YearId, so the range check uses the target year.
            documentToCopy.PeriodDate = GetPeriodDate(documentToCopy.PeriodDate, documentToCopy.YearId, yearIterator, documentToCopy.DocumentDate);
            documentToCopy.PostingJournalNumber = 0;
            documentToCopy.PostingJournalPeriod = 0;
            documentToCopy.Automatical = 0;
            documentToCopy.KsefNumber = null;
            documentToCopy.KsefDate = null;
            documentToCopy.KsefStatus = 0;
            documentToCopy.KsefCorrectionNumber = null;
            documentToCopy.PaymentTerm = null;
            documentToCopy.PayDate = null;
            // SchemaBook copies keep their Errors value and every other copy gets _cardinalError.
            // The Book-to-Buffer change above does not affect this test.
            documentToCopy.Errors = documentToCopy.Source == (byte)DocumentSource.SchemaBook ? documentToCopy.Errors : _cardinalError;
            documentToCopy.DocumentRepositoryStatus = 0;
            documentToCopy.ReferenceNumber = null;
            documentToCopy.ExternalGuid = null;
            // Runs after Source and YearId are updated and before the registration number is
            // computed from this DTO.
            _registrationNumberService.SetPeriodNumberingTemplateType(documentToCopy);
            // Both contractor remappings may insert data rows; they are called while the caller's
            // transaction scope is open.
            SetOneTimeContractorIdAndContractorDataId(documentToCopy);
            SetOneTimeContractorSellerOrBuyerIdAndContractorSellerOrBuyerDataId(documentToCopy);
            SetFlagField(documentToCopy);
        }

        /// <summary>
        /// For a one-time contractor id, reuses matching data for the target year when the check
        /// finds it, and otherwise creates a new data row. In both cases the data id and the
        /// contractor id are replaced. Ids below the threshold are left unchanged.
        /// </summary>
        private void SetOneTimeContractorIdAndContractorDataId(DocumentDTO documentToCopy)
        {
            if (documentToCopy.ContractorId >= _minOneTimeContractorId)
            {
                if (_oneTimedocumentContractorDataService.CheckOneTimeContractorDataExists(documentToCopy, out int newContractorDataId, out int newContractorId))
                {
                    documentToCopy.ContractorDataId = newContractorDataId;
                    documentToCopy.ContractorId = newContractorId;
                }
                else
                {
                    documentToCopy.ContractorDataId = _oneTimedocumentContractorDataService.CreateOneTimeContractorData(documentToCopy, out newContractorId);
                    documentToCopy.ContractorId = newContractorId;
                }
            }
        }

        /// <summary>
        /// Same pattern for the seller or buyer. When no match exists, the bankNip returned by the
        /// check is used to create data for the new YearId.
        /// </summary>
        private void SetOneTimeContractorSellerOrBuyerIdAndContractorSellerOrBuyerDataId(DocumentDTO documentToCopy)
        {
            if (documentToCopy.ContractorSellerOrBuyerId >= _minOneTimeContractorId)
            {
                if (_oneTimedocumentContractorDataService.CheckOneTimeContractorSellerOrBuyerDataExists(documentToCopy, out int newContractorSellerOrBuyerDataId, out int newContractorSellerOrBuyerId, out string bankNip))
                {
                    documentToCopy.ContractorSellerOrBuyerDataId = newContractorSellerOrBuyerDataId;
                    documentToCopy.ContractorSellerOrBuyerId = newContractorSellerOrBuyerId;
                }
                else
                {
                    documentToCopy.ContractorSellerOrBuyerDataId = _oneTimedocumentContractorDataService.CreateOneTimeContractorData(bankNip, documentToCopy.YearId, out newContractorSellerOrBuyerId);
                    documentToCopy.ContractorSellerOrBuyerId = newContractorSellerOrBuyerId;
                }
            }
        }

        /// <summary>
        /// yearId is already the target year. For a previous- or next-year copy the document date
        /// is kept when it lies in the open part of that year, from BeginDate plus ClosedPeriod
        /// months through EndDate. Otherwise a previous-year copy gets EndDate, and a next-year
        /// copy gets the first open date. Example: with ClosedPeriod 3, an out-of-range next-year
        /// copy is dated BeginDate plus three months.
        /// </summary>
        private DateTime GetPeriodDate(DateTime? periodDate, short yearId, YearIterator yearIterator, DateTime? documentDate)
        {
            var year = _periodRepository.ReadFinancialYear(yearId);
            if (yearIterator == YearIterator.PreviousYear)
            {
                if (CheckIfDateIsInYearRange(year, documentDate))
                {
                    return documentDate.Value;
                }
                return year.EndDate;
            }
            else if (yearIterator == YearIterator.NextYear)
            {
                if (CheckIfDateIsInYearRange(year, documentDate))
                {
                    return documentDate.Value;
                }
                return year.BeginDate.AddMonths(year.ClosedPeriod);
            }
            else
            {
                // Any other iterator keeps the existing PeriodDate, which must have a value here.
                return periodDate.Value;
            }
        }
        /// <summary>
        /// Both ends are inclusive, and a null documentDate is never in range.
        /// </summary>
        private bool CheckIfDateIsInYearRange(FinancialYear year, DateTime? documentDate)
        {
            var yearStartDate = year.BeginDate.AddMonths(year.ClosedPeriod);
            var yearEndDate = year.EndDate;
            if (documentDate.HasValue)
            {
                if (documentDate.Value >= yearStartDate && documentDate.Value <= yearEndDate)
                {
                    return true;
                }
            }
            return false;
        }

        private void SetMaxRegistrationNumber(DocumentDTO documentToCopy, int maxNumber)
        {
            documentToCopy.Number = maxNumber;
        }

        private void SetNewDocumentId(DocumentDTO documentToCopy, int id)
        {
            documentToCopy.Id = id;
        }

        /// <summary>
        /// Bit 128 of Flag is cleared when the target year's definition exists and lacks bit 4 in
        /// its Flags; bit 256 depends on bit 8 in the same way. When no definition is found, both
        /// bits stay. Example: Flag 384 with definition Flags 4 becomes 128.
        /// </summary>
        private void SetFlagField(DocumentDTO documentToCopy)
        {
            if ((documentToCopy.Flag & 128) > 0)
            {
                var definition = _documentDefinitionRepository.ReadDocumentDefinition(documentToCopy.YearId, documentToCopy.Shortcut, documentToCopy.Pattern);
                if (definition != null && (definition.Flags & 4) == 0)
                {
                    documentToCopy.Flag &= ~128;
                }
            }

            if ((documentToCopy.Flag & 256) > 0)
            {
                var definition = _documentDefinitionRepository.ReadDocumentDefinition(documentToCopy.YearId, documentToCopy.Shortcut, documentToCopy.Pattern);
                if (definition != null && (definition.Flags & 8) == 0)
                {
                    documentToCopy.Flag &= ~256;
                }
            }
        }

        private void SetNewDocumentFeaturesParameters(DocumentDTO documentToCopy, IList<DocumentFeaturesDTO> documentFeaturesDTO)
        {
            foreach (DocumentFeaturesDTO documentFeaturesDTOItem in documentFeaturesDTO)
            {
                documentFeaturesDTOItem.YearId = documentToCopy.YearId;
                documentFeaturesDTOItem.Parent = documentToCopy.Id;
            }
        }

        private void SaveDocumentFeatures(IList<DocumentFeaturesDTO> documentFeaturesDTO)
        {
            foreach (DocumentFeaturesDTO documentFeaturesDTOItem in documentFeaturesDTO)
            {
                _documentFeatureRepository.CreateDocumentFeature(documentFeaturesDTOItem);
            }
        }

        /// <summary>
        /// Points each accounting record at the copy's year and id and gives it its own new
        /// UniqueDocumentId.
        /// </summary>
        private void SetNewDocumentAccountingRecordsParameters(DocumentDTO documentToCopy, IList<AccountingRecordDTO> accountingRecordDTO)
        {
            foreach (AccountingRecordDTO accountingRecordDTOItem in accountingRecordDTO)
            {
                accountingRecordDTOItem.YearId = documentToCopy.YearId;
                accountingRecordDTOItem.DocumentId = documentToCopy.Id;
                accountingRecordDTOItem.UniqueDocumentId = Guid.NewGuid();
            }
        }

        private void SaveDocumentAccountingRecords(IList<AccountingRecordDTO> accountingRecordDTO)
        {
            foreach (AccountingRecordDTO accountingRecordDTOItem in accountingRecordDTO)
            {
                _accountingRecordsRepository.CreateAccountingRecord(accountingRecordDTOItem);
            }
        }

        /// <summary>
        /// Mutates the rows read from the source, so it must run after SetNewDocumentId and after
        /// the contractor remapping.
        /// </summary>
        private void SetNewDocumentVatRegisterParameters(DocumentDTO documentsCopiedToAnothersDTO, IList<VatRegisterDTO> documentVatRegisterDTO)
        {
            foreach (VatRegisterDTO documentVatRegisterDTOItem in documentVatRegisterDTO)
            {
                documentVatRegisterDTOItem.DocumentYearId = documentsCopiedToAnothersDTO.YearId;
                documentVatRegisterDTOItem.DocumentId = documentsCopiedToAnothersDTO.Id;
                documentVatRegisterDTOItem.ContractorId = documentsCopiedToAnothersDTO.ContractorId;
                documentVatRegisterDTOItem.ContractorDataId = documentsCopiedToAnothersDTO.ContractorDataId;
            }
        }

        /// <summary>
        /// Rows are inserted in list order. After each insert, every row whose
        /// VatRegisterBreakdownParentId equals the saved row's Id gets the id that
        /// CreateVatRegister returned. A parent must therefore come before its breakdown rows for
        /// their link to be rewritten before they are inserted.
        /// </summary>
        private void SaveDocumentVatRegister(IList<VatRegisterDTO> vatRegisterDTO)
        {
            foreach (VatRegisterDTO vatRegisterDTOItem in vatRegisterDTO)
            {
                var breakdownId = _vatRegisterRepository.CreateVatRegister(vatRegisterDTOItem);
                UpdateVatRegisterBreakdownParentIdProperty(vatRegisterDTOItem.Id, breakdownId, vatRegisterDTO);
            }
        }

        /// <summary>
        /// Rewrites every item in the list whose parent id equals sourceId, including items that
        /// were already saved.
        /// </summary>
        private void UpdateVatRegisterBreakdownParentIdProperty(int sourceId, int destinationId, IList<VatRegisterDTO> vatRegisterDTO)
        {
            foreach (VatRegisterDTO item in vatRegisterDTO)
            {
                if (item.VatRegisterBreakdownParentId == sourceId)
                {
                    item.VatRegisterBreakdownParentId = destinationId;
                }
            }
        }

        private void SaveVatRegisterServicesAndExchangeRates(IList<VatRegisterServiceAndExchangeRateDTO> vatRegisterServicesAndExchangeRates)
        {
            foreach (VatRegisterServiceAndExchangeRateDTO vatRegisterServicesAndExchangeRatesItem in vatRegisterServicesAndExchangeRates)
            {
                _vatRegisterServiceAndExchangeRateRepository.CreateVatRegisterServiceAndExchangeRate(vatRegisterServicesAndExchangeRatesItem);
            }
        }

        /// <summary>
        /// Repoints each row to the copy's id and year, so SaveVatRegisterServicesAndExchangeRates
        /// can insert them one by one afterwards.
        /// </summary>
        private void SetVatRegisterServicesAndExchangeRatesParameters(DocumentDTO documentToCopy, IList<VatRegisterServiceAndExchangeRateDTO> vatRegisterServicesAndExchangeRates)
        {
            foreach (VatRegisterServiceAndExchangeRateDTO vatRegisterServicesAndExchangeRateDTOItem in vatRegisterServicesAndExchangeRates)
            {
                vatRegisterServicesAndExchangeRateDTOItem.DocumentId = documentToCopy.Id;
                vatRegisterServicesAndExchangeRateDTOItem.YearId = documentToCopy.YearId;
            }
        }
    }
}
