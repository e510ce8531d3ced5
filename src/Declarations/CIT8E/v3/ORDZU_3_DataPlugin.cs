/*
 * Validates and fills the ORD-ZU attachment of the CIT-8E declaration. ValidateData reads the
 * stored declaration fields, keeps those whose numbers are multiples of ten, and adds one error
 * for each required position left empty. FillDeclarationModel passes the model to the inherited
 * FillModelBase with a fixed form code and variant. The two overrides build the header from
 * constants and fill the detailed items through the fill-out service.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lorvomex.Common.Defs;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Generic;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
	public class ORDZU_3_DataPlugin : DeclarationDataPluginBase<Zalacznik_ORDZU>, IDeclarationDataPlugin
	{
		public ORDZU_3_DataPlugin(IDeclarationDataRepository declarationDetailsRepository, IDeclarationsFillOutService detailedItemsFillOutService,
			IDeclarationsRepository declarationsRepository, ISpecialFieldsRepository specialFieldsRepository)
			: base(declarationDetailsRepository, declarationsRepository, detailedItemsFillOutService, specialFieldsRepository)
		{ }

		public ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
		{
			var validationResult = new ValidationResult();

			// Only field numbers divisible by 10 are checked; any other numbers in the same range
			// are skipped.
			var detailedDeclarationFields = declarationDetailsRepository.ReadDeclarationFields(declarationId).Where(f => f.FieldNumber % 10 == 0);

			string declarationTypeName = DeclarationsService.GetDeclarationType(declarationType).GetDescription();

			var mandatoryDetailedDeclarationFields = new List<int> { 1 };
			var mandatoryImvDeclarationFields = new List<int> { 5, 13 };
			foreach (DeclarationDataFieldDTO field in detailedDeclarationFields)
			{
				// Turns the stored number into a form position: 1010 gives (1010 - 1000) / 10 = 1,
				// and 1130 gives 13.
				int fieldIndex = (field.FieldNumber - 1000) / 10;
				// Position 1 must have a string value, while positions 5 and 13 are checked on
				// Description instead; every other position is optional.
				if (mandatoryDetailedDeclarationFields.Contains(fieldIndex))
				{
					if (string.IsNullOrEmpty(field.StringValue))
					{
						validationResult.Errors.Add($"{declarationTypeName}: Nie wypełniono pola wymaganego {fieldIndex}.");
					}
				}
				else if (mandatoryImvDeclarationFields.Contains(fieldIndex))
				{
					if (string.IsNullOrEmpty(field.Description))
					{
						validationResult.Errors.Add($"{declarationTypeName}: Nie wypełniono pola wymaganego {fieldIndex}.");
					}
				}
			}

			return validationResult;
		}

		public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid)
		{
			// If the model is not a Zalacznik_ORDZU, the as cast hands FillModelBase a null
			// instead of throwing here.
			FillModelBase(declarationModel as Zalacznik_ORDZU, declarationId, "CIT-8E", "3");
		}

		protected override void FillDeclarationDetails(Zalacznik_ORDZU declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			// A new details object replaces any earlier one before the service writes the field
			// values into it.
			declaration.PozycjeSzczegolowe = new Zalacznik_ORDZUPozycjeSzczegolowe();
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, declaration.PozycjeSzczegolowe, fields);
		}

		protected override void FillDeclarationHeader(Zalacznik_ORDZU declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			// The header holds only constants, so the definitions and field values passed in are
			// not read here.
			declaration.Naglowek = new TNaglowek_ORDZU
			{
				KodFormularza = new TNaglowek_ORDZUKodFormularza() { Value = TKodFormularza_ZU.ORDZU },
				WariantFormularza = 3
			};
		}
	}
}
