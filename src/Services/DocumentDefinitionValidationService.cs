/*
 * Validates a document's type definition in the target year, found by adding the YearIterator's
 * integer value to the document's year id. Three checks are made: the definition exists with the
 * same shortcut and pattern, it is active, and its Flags and AllowZeroMarker match those of the
 * source year. All three read the target through ReadTargetDefinition, so they agree on the year
 * and key. Messages are Polish DataFieldMessages with an empty field name; a differing definition
 * yields Information, every other finding yields Error.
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
    /// Checks the definition of the document's type in the year the document is copied to.
    /// </summary>
    public class DocumentDefinitionValidationService : IDocumentDefinitionValidationService
    {
        private readonly IDocumentDefinitionRepository documentDefinitionRepository;

        public DocumentDefinitionValidationService(IDocumentDefinitionRepository documentDefinitionRepository)
        {
            this.documentDefinitionRepository = documentDefinitionRepository;
        }

        /// <summary>
        /// The type must exist in the target year with the document's pattern.
        /// </summary>
        public bool CheckDocumentDefinitionExists(DocumentDTO document, YearIterator yearIterator, string yearName, out List<DataFieldMessage> validationMessages)
        {
            // The list is created before any check, so a caller gets an empty list rather than
            // null when the definition is found.
            validationMessages = new List<DataFieldMessage>();
            if (ReadTargetDefinition(document, yearIterator) != null)
            {
                return true;
            }

            // Same arithmetic as ReadTargetDefinition: the year id plus the iterator's integer
            // value, cast back to short.
            var targetYearId = (short)(document.YearId + (int)yearIterator);
            // Looks up the target year by shortcut only, which separates a type that exists under
            // another pattern from a type that is absent altogether.
            if (documentDefinitionRepository.ReadDocumentDefinitions(targetYearId).Any(x => x.DocumentShortcut == document.Shortcut))
            {
                validationMessages.Add(new DataFieldMessage($"Typ dokumentu {document.Shortcut} w roku {yearName} ma inny wzorzec niż kopiowany dokument.", string.Empty, MessageSeverity.Error));
            }
            else
            {
                validationMessages.Add(new DataFieldMessage($"Typ dokumentu {document.Shortcut} nie istnieje w roku {yearName}.", string.Empty, MessageSeverity.Error));
            }
            return false;
        }

        public IEnumerable<DataFieldMessage> CheckDocumentDefinitionIsActive(DocumentDTO document, YearIterator yearIterator, string yearName)
        {
            var messages = new List<DataFieldMessage>();
            var definition = ReadTargetDefinition(document, yearIterator);
            // A missing definition adds no message here, because CheckDocumentDefinitionExists
            // reports that case. Any ActiveMarker other than 1 counts as inactive.
            if (definition != null && definition.ActiveMarker != 1)
            {
                messages.Add(new DataFieldMessage($"Typ dokumentu {document.Shortcut} jest nieaktywny w roku {yearName}.", string.Empty, MessageSeverity.Error));
            }
            return messages;
        }

        /// <summary>
        /// A definition whose settings differ from those of the document's own year only gives
        /// information: the copy may lose the markers the target type does not allow.
        /// </summary>
        public IEnumerable<DataFieldMessage> CheckDocumentsDefinitionsMatch(DocumentDTO document, YearIterator yearIterator, string yearName)
        {
            var messages = new List<DataFieldMessage>();
            // Reads the source definition from the document's own year. If either the source or
            // the target definition is missing, no message is produced.
            var sourceDefinition = documentDefinitionRepository.ReadDocumentDefinition(document.YearId, document.Shortcut, document.Pattern);
            var targetDefinition = ReadTargetDefinition(document, yearIterator);
            if (sourceDefinition != null && targetDefinition != null
                && (sourceDefinition.Flags != targetDefinition.Flags || sourceDefinition.AllowZeroMarker != targetDefinition.AllowZeroMarker))
            {
                messages.Add(new DataFieldMessage($"Definicja typu dokumentu {document.Shortcut} w roku {yearName} różni się od definicji w roku kopiowanego dokumentu.", string.Empty, MessageSeverity.Information));
            }
            return messages;
        }

        private DocumentDefinitionDTO ReadTargetDefinition(DocumentDTO document, YearIterator yearIterator)
        {
            // Shortcut and pattern must both match. For example, a document of year id 5 with an
            // iterator value of 1 is looked up in year 6.
            return documentDefinitionRepository.ReadDocumentDefinition((short)(document.YearId + (int)yearIterator), document.Shortcut, document.Pattern);
        }
    }
}
