/*
 * Version 4 data plugins for the two attachments of the CIT-8E return, built on the same base
 * class as the version 3 CIT/EZ plugin. Each one hands its model to FillModelBase with the parent
 * code "CIT-8E" and version "4". Each recreates the positions object before the fill-out service
 * writes the stored field values into it, and sets a header that ignores the fields. The ORD-ZU
 * plugin takes its header and positions types from version 3.
 */
using System;
using System.Collections.Generic;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Generic;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4
{
	/// <summary>
	/// Fills the CIT/EZ attachment of the CIT-8E version 4 return from the attachment's own fields.
	/// </summary>
	public class CITEZ_4_DataPlugin : DeclarationDataPluginBase<Zalacznik_CIT_EZ>, IDeclarationDataPlugin
	{
		/// <summary>
		/// The parameters reach the base constructor reordered: declarationsRepository goes second
		/// and the fill-out service third.
		/// </summary>
		public CITEZ_4_DataPlugin(IDeclarationDataRepository declarationDetailsRepository, IDeclarationsFillOutService detailedItemsFillOutService,
			IDeclarationsRepository declarationsRepository, ISpecialFieldsRepository specialFieldsRepository)
			: base(declarationDetailsRepository, declarationsRepository, detailedItemsFillOutService, specialFieldsRepository)
		{ }

		/// <summary>
		/// The attachment's fields are not checked: the result is always empty, and the return checks only its own fields.
		/// </summary>
		public ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
		{
			return new ValidationResult();
		}

		public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid)
		{
			// The as cast yields null for any other model type. "4" is the version passed to the
			// base, where the version 3 plugin passes "3".
			FillModelBase(declarationModel as Zalacznik_CIT_EZ, declarationId, "CIT-8E", "4");
		}

		protected override void FillDeclarationDetails(Zalacznik_CIT_EZ declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			declaration.PozycjeSzczegolowe = new Zalacznik_CIT_EZPozycjeSzczegolowe();
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, declaration.PozycjeSzczegolowe, fields);
		}

		protected override void FillDeclarationHeader(Zalacznik_CIT_EZ declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			// A fixed header: the CIT/EZ code with variant 4. The definitions and fields are not
			// used.
			declaration.Naglowek = new TNaglowek_CIT_EZ
			{
				KodFormularza = new TNaglowek_CIT_EZKodFormularza() { Value = TKodFormularza_CIT_EZ.CITEZ },
				WariantFormularza = 4
			};
		}
	}

	/// <summary>
	/// Fills the ORD-ZU attachment of the CIT-8E version 4 return from the attachment's own fields.
	/// </summary>
	public class ORDZU_4_DataPlugin : DeclarationDataPluginBase<Zalacznik_ORDZU>, IDeclarationDataPlugin
	{
		public ORDZU_4_DataPlugin(IDeclarationDataRepository declarationDetailsRepository, IDeclarationsFillOutService detailedItemsFillOutService,
			IDeclarationsRepository declarationsRepository, ISpecialFieldsRepository specialFieldsRepository)
			: base(declarationDetailsRepository, declarationsRepository, detailedItemsFillOutService, specialFieldsRepository)
		{ }

		/// <summary>
		/// The attachment's fields are not checked: the result is always empty, and the return checks only its own fields.
		/// </summary>
		public ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
		{
			return new ValidationResult();
		}

		public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid)
		{
			// The same parent code and version as the CIT/EZ plugin above, so both attachments
			// pass "CIT-8E" and "4" to the base.
			FillModelBase(declarationModel as Zalacznik_ORDZU, declarationId, "CIT-8E", "4");
		}

		protected override void FillDeclarationDetails(Zalacznik_ORDZU declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			// The version 3 positions type is assigned to the version 4 attachment's property, so
			// both versions fill the same ORD-ZU positions.
			declaration.PozycjeSzczegolowe = new v3.Zalacznik_ORDZUPozycjeSzczegolowe();
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, declaration.PozycjeSzczegolowe, fields);
		}

		protected override void FillDeclarationHeader(Zalacznik_ORDZU declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			// Built from the version 3 types, so the header carries kodSystemowy "ORD-ZU (3)",
			// schema "8-0E" and variant 3, identical to a version 3 ORD-ZU header.
			declaration.Naglowek = new v3.TNaglowek_ORDZU
			{
				KodFormularza = new v3.TNaglowek_ORDZUKodFormularza() { Value = v3.TKodFormularza_ZU.ORDZU },
				WariantFormularza = 3
			};
		}
	}
}
