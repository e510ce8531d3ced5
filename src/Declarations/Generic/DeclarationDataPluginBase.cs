/*
 * Fills a declaration model of type T from stored field values and leaves the type-specific
 * mapping to subclasses. A subclass calls FillModelBase, which checks the model, reads all field
 * values for the declaration id, and loads the special-field definitions for the declaration type
 * and version. It then passes both collections to FillDeclarationHeader and afterwards to
 * FillDeclarationDetails. A missing model or unreadable field values end in
 * PluginForEDeclarationException.
 */
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Generic
{
    public abstract class DeclarationDataPluginBase<T> where T : class, IDeclarationModel
    {
        protected readonly IDeclarationDataRepository declarationDetailsRepository;
        protected readonly IDeclarationsRepository declarationsRepository;
        protected readonly IDeclarationsFillOutService detailedItemsFillOutService;
        protected readonly ISpecialFieldsRepository specialFieldsRepository;

        public DeclarationDataPluginBase(IDeclarationDataRepository declarationDetailsRepository, IDeclarationsRepository declarationsRepository, IDeclarationsFillOutService detailedItemsFillOutService, ISpecialFieldsRepository specialFieldsRepository)
        {
            this.declarationDetailsRepository = declarationDetailsRepository;
            this.declarationsRepository = declarationsRepository;
            this.detailedItemsFillOutService = detailedItemsFillOutService;
            this.specialFieldsRepository = specialFieldsRepository;
        }

        protected void FillModelBase(T declarationModel, int declarationId, string declarationType, string declarationVersion)
        {
            if (declarationModel == null)
                throw new PluginForEDeclarationException("Brak modelu deklaracji", new ArgumentNullException(nameof(declarationModel)));

            // The null-conditional operator turns a null repository result into a null list, so
            // the check below catches it instead of a NullReferenceException; an empty result
            // passes on as an empty list.
            List<DeclarationFieldValueDTO> fields = this.declarationDetailsRepository.ReadDeclarationFieldsValues(declarationId)?.ToList();
            if (fields == null)
            {
                throw new PluginForEDeclarationException("Nie można pobrać danych dla podanej deklaracji");
            }

            // The definitions are not null-checked here; whatever the repository returns goes to
            // both abstract fill methods.
            var specialFieldsDefinitionList = this.specialFieldsRepository.ReadAllSpecialFields(declarationType, declarationVersion);
            // The header is filled before the details, so detail code runs on a model whose header
            // is already set.
            this.FillDeclarationHeader(declarationModel, specialFieldsDefinitionList, fields);
            this.FillDeclarationDetails(declarationModel, specialFieldsDefinitionList, fields);
        }

        protected abstract void FillDeclarationDetails(T declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields);

        protected abstract void FillDeclarationHeader(T declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields);

    }
}
