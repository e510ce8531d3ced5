/*
 * Checks whether a document can be copied into another financial year by running three kinds of
 * validation in a fixed order: the target year exists, the document definition exists and is
 * active, and the one-time contractor exists. The target year is the document's YearId shifted by
 * the numeric value of the iterator. Messages collect in one output list. Error-severity messages
 * stop the process before the definition-match check, while warnings let it continue and still
 * return true.
 */
using Sage.PL.Common.Metadata.API.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Resources;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Services;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.Interfaces.Repositories;
using System.Collections.Generic;
using System.Linq;
using FluentValidation;
using Sage.PL.FK.Api.Interfaces.Args;
using Sage.PL.Database.Interfaces;
using Sage.PL.Common.Business.Interfaces;
using Lorvomex.PL.Common.eArchive.API.DTO;
using System.Xml.Serialization;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Models;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
    /// <summary>
    /// Serwis walidacji kopiowania dokumentów pomiędzy latami
    /// </summary>
    public class CopyDocumentToAnotherYearValidationService : ICopyDocumentToAnotherYearValidationService
    {
        /// <summary>
        /// Used only to read the target financial year, whose Name is passed to every later check
        /// so messages can refer to it.
        /// </summary>
        private readonly IPeriodRepository periodRepository;
        private readonly IYearDefinitionValidationService yearDefinitionValidationService;
        private readonly IDocumentDefinitionValidationService documentDefinitionValidationService;
        private readonly IOneTimeContractorValidationService oneTimeContractorValidationService;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public CopyDocumentToAnotherYearValidationService(IPeriodRepository periodRepository,
            IYearDefinitionValidationService yearDefinitionValidationService,
            IDocumentDefinitionValidationService documentDefinitionValidationService,
            IOneTimeContractorValidationService oneTimeContractorValidationService)
        {
            this.periodRepository = periodRepository;
            this.documentDefinitionValidationService = documentDefinitionValidationService;
            this.oneTimeContractorValidationService = oneTimeContractorValidationService;
            this.yearDefinitionValidationService = yearDefinitionValidationService;
        }

        /// <inheritdoc cref="ICopyDocumentToAnotherYearValidationService.DocumentValidation(DocumentDTO, YearIterator, out List{DataFieldMessage})"/>
        public bool DocumentValidation(DocumentDTO documentyCopy, YearIterator yearIterator, out List<DataFieldMessage> validationMessages)
        {
            // If the target year is missing, the method returns false at once and the caller
            // receives only this check's messages.
            if (yearDefinitionValidationService.YearDefinitionExistsValidation(yearIterator, out validationMessages))
            {
                // Target year id is the source YearId plus the iterator's integer value; for
                // example, YearId 5 with an iterator value of 1 reads year 6.
                var year = periodRepository.ReadFinancialYear(documentyCopy.YearId + (int)yearIterator);

                // Because this is an out argument, validationMessages is reassigned here, so
                // messages produced by the year check are not carried forward once this check
                // runs.
                if (documentDefinitionValidationService.CheckDocumentDefinitionExists(documentyCopy, yearIterator, year.Name, out validationMessages))
                {
                    // Activity and contractor checks both run before any error test, so all of
                    // their problems are reported together rather than stopping at the first one.
                    validationMessages.AddRange(documentDefinitionValidationService.CheckDocumentDefinitionIsActive(documentyCopy, yearIterator, year.Name));

                    validationMessages.AddRange(oneTimeContractorValidationService.OneTimeContractorExsistingValidation(documentyCopy, yearIterator, year.Name));

                    // Only Error severity blocks the copy; warnings or informational messages
                    // alone still let it pass.
                    if (validationMessages.Any(x => x.Severity == MessageSeverity.Error))
                    {
                        return false;
                    }
                    
                    // The definition-match check runs only after the blocking checks pass, and its
                    // messages are returned without changing the true result.
                    validationMessages.AddRange(documentDefinitionValidationService.CheckDocumentsDefinitionsMatch(documentyCopy, yearIterator, year.Name));

                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
    }
}
