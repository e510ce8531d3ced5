/*
 * Builds and checks the CIT-8E variant 4 declaration from stored form fields. ValidateData reads
 * the stored fields and returns an error for each required field that is left empty. It also flags
 * a mismatch between fields 7 and 8. FillDeclarationModel fills the XML model through
 * FillModelBase and the header and details overrides. It then fills any CIT/EZ or ORD-ZU
 * attachments through plugins resolved from the service factory. The details step reads
 * Naglowek.CelZlozenia, so the header must be filled first.
 */
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Interfaces;
using Sage.PL.Common.Interfaces.Validation;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Generic;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Services;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.BusinessLayer.Enums;
using Sage.PL.FK.Api.Interfaces.Repositories;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;
using Sage.PL.FK.Api.Interfaces.Services;
using Lorvomex.Common.Defs;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v4
{
	public class CIT8E_4_DataPlugin: DeclarationDataPluginBase<CIT8E_4_Declaration>, IDeclarationDataPlugin
	{
		/// <summary>
		/// Resolves the attachment plugins by their string keys in AddAttachments.
		/// </summary>
		private readonly IServiceFactory serviceFactory;
		/// <summary>
		/// Maps the stored country name to a country record whose Shortcut gives the address
		/// country code.
		/// </summary>
		private readonly ICountryRepository countryRepository;

		public CIT8E_4_DataPlugin(
			IDeclarationDataRepository declarationDetailsRepository,
			IDeclarationsFillOutService detailedItemsFillOutService,
			IDeclarationsRepository declarationsRepository,
			IServiceFactory serviceFactory, ISpecialFieldsRepository specialFieldsRepository,
			ICountryRepository countryRepository)
			: base(
				declarationDetailsRepository: declarationDetailsRepository,
				declarationsRepository: declarationsRepository,
				detailedItemsFillOutService: detailedItemsFillOutService,
				specialFieldsRepository: specialFieldsRepository)
		{
			this.serviceFactory = serviceFactory;
			this.countryRepository = countryRepository;
		}

		/// <summary>
		/// Returns a ValidationResult holding one message per broken rule. The
		/// declarationTypeNumber argument is not read.
		/// </summary>
		public ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
		{
			ValidationResult result = new ValidationResult();
			// Only fields numbered in steps of ten are kept, so sub-fields such as 1061 are
			// skipped here.
			List<DeclarationDataFieldDTO> declarationDetails = declarationDetailsRepository
				.ReadDeclarationFields(declarationId)
				.Where(f => f.FieldNumber % 10 == 0)
				.ToList(); ;

			// These lists hold form field numbers, not stored numbers. A stored number maps to a
			// form number as (stored - 1000) / 10, so 1040 becomes 4 and 2630 becomes 163.
			var standardFieldList = new List<int> { 1, 6, 10, 11, 12, 13, 14, 15, 17, 18, 238, 239 };
			var standardDateFieldList = new List<int> { 4, 5, 19, 20, 240 };
			var tandemStartDateFieldList = new List<int> { 21, 23, 25 };
			var tandemEndDateFieldList = new List<int> { 22, 24, 26 };
			var standardCheckFieldList = new List<int> { 7, 34 };
			var descriptionFieldList = new List<int> { 9 };
			var amountFieldList = new List<int> { 163, 169, 175, 181, 187, 193, 199, 205 };

			// Prefixes every error message.
			var declarationType_description = DeclarationsService.GetDeclarationType((int)declarationType).GetDescription();
			// Both values stay 0 when fields 7 and 8 are absent. Absent fields are judged that way
			// by the final cross-check.
			var typeOfConclusionOfTaxYear = 0;
			var typeOfDecisionToTakeOverAssets = 0;

			foreach (var field in declarationDetails)
			{
				var fieldNumber = (field.FieldNumber - 1000) / 10;
				if (standardFieldList.Contains(fieldNumber))
				{
					if (string.IsNullOrEmpty(field.StringValue))
						result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.", 
							declarationType_description, fieldNumber));
					continue;
				}
				if (standardDateFieldList.Contains(fieldNumber))
				{
					if (field.DateValue == null)
						result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
							declarationType_description, fieldNumber));
					continue;
				}
				// A start date is required only when its paired end date, stored ten numbers
				// higher, is filled. For example, field 21 is stored as 1210 and is checked
				// against 1220, which is field 22.
				if (tandemStartDateFieldList.Contains(fieldNumber))
				{
					if (field.DateValue == null)
						if (declarationDetails.FirstOrDefault(x => x.FieldNumber == field.FieldNumber + 10)?.DateValue != null)
							result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
								declarationType_description, fieldNumber));
					continue;
				}
				// This is the mirror of the start-date rule: an empty end date is an error only
				// when the start date ten stored numbers lower is filled.
				if (tandemEndDateFieldList.Contains(fieldNumber))
				{
					if (field.DateValue == null)
						if (declarationDetails.FirstOrDefault(x => x.FieldNumber == field.FieldNumber - 10)?.DateValue != null)
							result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
								declarationType_description, fieldNumber));
					continue;
				}
				if (standardCheckFieldList.Contains(fieldNumber))
				{
					// Any value other than 1 or 2 counts as unfilled.
					if (field.CheckValue != 1 && field.CheckValue != 2)
						result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
							declarationType_description, fieldNumber));
					if (fieldNumber == 7)
						typeOfConclusionOfTaxYear = field.CheckValue;
					continue;
				}
				if (descriptionFieldList.Contains(fieldNumber))
				{
					if (string.IsNullOrEmpty(field.Description))
						result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
							declarationType_description, fieldNumber));
					continue;
				}
				// If an amount field's IntegerValue is 0, the next three stored fields are probed.
				// For field 163, stored as 2630, those are 2640, 2650 and 2660. The first nonzero
				// AmountValue among them raises a single error for field 163.
				if (amountFieldList.Contains(fieldNumber))
				{
					if (field.IntegerValue == 0)
					{
						int nextFieldNumber = field.FieldNumber;
						for (int i = 0; i < 3; i++)
						{
							nextFieldNumber += 10;
							var checkAmount = declarationDetails.FirstOrDefault(x => x.FieldNumber == nextFieldNumber)?.AmountValue;
							if ((checkAmount ?? 0) != 0)
							{
								result.Errors.Add(string.Format("{0}: Nie wypełniono pola wymaganego {1}.",
									declarationType_description, fieldNumber));
								break;
							}
						}
					}
				}
				// Field 8 is in none of the lists, so it reaches this line. Amount fields do too,
				// because their branch has no continue.
				if (8 == fieldNumber)
					typeOfDecisionToTakeOverAssets = field.CheckValue;
			}
			
			// This is an error when field 7 is 2 and field 8 is empty, or when field 7 is 1 and
			// field 8 has any value.
			if (typeOfConclusionOfTaxYear == 2 && typeOfDecisionToTakeOverAssets == 0 ||
			    typeOfConclusionOfTaxYear == 1 && typeOfDecisionToTakeOverAssets != 0)
			{
				result.Errors.Add(declarationType_description + ": Nieprawidłowa wartość w polu nr 7 lub polu nr 8.");
			}

			return result;
		}

		/// <summary>
		/// The model must be a CIT8E_4_Declaration. The cast to it uses as, so any other type
		/// reaches the fill methods as null.
		/// </summary>
		public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, System.Guid dataGuid)
		{
			this.FillModelBase(
				declarationModel: declarationModel as CIT8E_4_Declaration,
			    declarationId: declarationId, 
			    declarationType: "CIT-8E", 
			    declarationVersion: "4");

			// When the repository returns null, Zalaczniki is left unset.
			var attachments = declarationsRepository.ReadDeclarationAttachments(declarationId);
			if (attachments != null)
				AddAttachments(attachments, declarationModel as CIT8E_4_Declaration);				
		}

		/// <summary>
		/// Reads declaration.Naglowek, so FillDeclarationHeader must already have run.
		/// </summary>
		protected override void FillDeclarationDetails(CIT8E_4_Declaration declaration,
			IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList,
			IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			declaration.PozycjeSzczegolowe = new DeklaracjaPozycjeSzczegolowe();
			// This is a default set before FillOut. FillChoiceItemElements later overwrites
			// Item1ElementName.
			declaration.PozycjeSzczegolowe.Item1ElementName = Item1ChoiceType.P_214;
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, declaration.PozycjeSzczegolowe, fields);
			// P_8 is written to the XML only when the purpose of filing is 2.
			if (declaration.Naglowek.CelZlozenia.Value == 2)
				declaration.PozycjeSzczegolowe.P_8Specified = true;
			else
				declaration.PozycjeSzczegolowe.P_8Specified = false;

			FillChoiceItemElements(declaration.PozycjeSzczegolowe, fields);

			// A Pouczenia value that is zero or negative is replaced with 1.
			declaration.Pouczenia = declaration.Pouczenia > decimal.Zero ? declaration.Pouczenia : decimal.One;
		}

		/// <summary>
		/// For each pair of mutually exclusive XML choice elements, the field with the larger
		/// AmountValue is kept. Its amount is written as an invariant-culture string, and its field
		/// name selects the element. For example, 1460 = 0 and 1470 = 500 gives Item "500" named
		/// after field 1470. First throws if neither field of a pair exists. On equal amounts, the
		/// stable sort keeps the field that comes first in the input.
		/// </summary>
		private void FillChoiceItemElements(DeklaracjaPozycjeSzczegolowe pozycjeSzczegolowe, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			var field = fields.Where(f => f.FieldNumber == 1460 || f.FieldNumber == 1470).OrderByDescending(o => o.AmountValue).First();
			pozycjeSzczegolowe.Item = field.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pozycjeSzczegolowe.ItemElementName = field.FieldNameToEnum<ItemChoiceType>(ItemChoiceType.P_46);

			field = fields.Where(f => f.FieldNumber == 3140 || f.FieldNumber == 3150).OrderByDescending(o => o.AmountValue).First();
			pozycjeSzczegolowe.Item1 = field.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pozycjeSzczegolowe.Item1ElementName = field.FieldNameToEnum<Item1ChoiceType>(Item1ChoiceType.P_214);

			field = fields.Where(f => f.FieldNumber == 3300 || f.FieldNumber == 3310).OrderByDescending(o => o.AmountValue).First();
			pozycjeSzczegolowe.Item2 = field.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pozycjeSzczegolowe.Item2ElementName = field.FieldNameToEnum<Item2ChoiceType>(Item2ChoiceType.P_230);

			field = fields.Where(f => f.FieldNumber == 3360 || f.FieldNumber == 3370).OrderByDescending(o => o.AmountValue).First();
			pozycjeSzczegolowe.Item3 = field.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
			pozycjeSzczegolowe.Item3ElementName = field.FieldNameToEnum<Item3ChoiceType>(Item3ChoiceType.P_236);
		}

		/// <summary>
		/// Fields 1040 and 1050 must exist with dates, and 1070 must exist with a check value.
		/// Otherwise the .Value accesses throw.
		/// </summary>
		protected override void FillDeclarationHeader(CIT8E_4_Declaration declaration,
			IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList,
			IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			declaration.Naglowek = new TNaglowek();
			declaration.Naglowek.WariantFormularza = 4;
			declaration.Naglowek.KodFormularza = new TNaglowekKodFormularza() { Value = TKodFormularza.CIT8E };
			declaration.Naglowek.OkresOd = new TNaglowekOkresOd() { Value = fields.FirstOrDefault(x => x.FieldNumber == 1040).DateValue.Value };
			declaration.Naglowek.OkresDo = new TNaglowekOkresDo() { Value = fields.FirstOrDefault(x => x.FieldNumber == 1050).DateValue.Value };
			// Runs before CelZlozenia is set, and neither depends on the other.
			SetTaxOfficeCode(declaration, fields);
			declaration.Naglowek.CelZlozenia = new TNaglowekCelZlozenia() { Value = (sbyte)fields.FirstOrDefault(x => x.FieldNumber == 1070).CheckValue.Value };

			FillTaxpayerData(declaration, specialFieldsDefinitionList, fields);
		}

		/// <summary>
		/// Builds the enum name by prefixing "Item", so code "1234" is parsed as "Item1234". An
		/// empty or unmatched code leaves KodUrzedu at its default. Field 1061 must exist, or First
		/// throws.
		/// </summary>
		private static void SetTaxOfficeCode(CIT8E_4_Declaration declaration, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			var code = fields.First(x => x.FieldNumber == 1061).StringValue;
			if (!string.IsNullOrEmpty(code) && System.Enum.TryParse("Item" + code, out TKodUS taxOfficeCode))
				declaration.Naglowek.KodUrzedu = taxOfficeCode;
		}
		/// <summary>
		/// Matches the country by name through the repository. It then parses its Shortcut
		/// case-insensitively into the address enum. A missing, unknown or unparsable country
		/// leaves KodKraju unchanged. Field 1100 must exist.
		/// </summary>
		private void SetCountry(TAdresPolski adresPolski, IEnumerable<DeclarationFieldValueDTO> fields)
		{
			var country = fields.First(x => x.FieldNumber == 1100).StringValue;
			if (!string.IsNullOrEmpty(country))
			{
				var taxpayerCountry = countryRepository.ReadByName(country);
				if (taxpayerCountry != null
					&& System.Enum.TryParse(taxpayerCountry.Shortcut, true, out TAdresPolskiKodKraju kodKraju))
				{
					adresPolski.KodKraju = kodKraju;
				}
			}
		}

		/// <summary>
		/// Fills the non-natural-person identifier and a Polish seat address from the same field
		/// set, then attaches both to a new Podmiot1.
		/// </summary>
		private void FillTaxpayerData(CIT8E_4_Declaration declaration,
			IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList,
			IReadOnlyCollection<DeclarationFieldValueDTO> fields)
		{
			declaration.Podmiot1 = new DeklaracjaPodmiot1();
			var osobaNiefizyczna = new TIdentyfikatorOsobyNiefizycznej1();
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, osobaNiefizyczna, fields);

			var adresSiedziby = new TOsobaNiefizyczna2AdresSiedziby();
			var adresPolski = new TAdresPolski();
			SetCountry(adresPolski, fields);
			detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, adresPolski, fields);
			adresSiedziby.Item = adresPolski;

			declaration.Podmiot1 = new DeklaracjaPodmiot1()
			{
				OsobaNiefizyczna = osobaNiefizyczna,
				AdresSiedziby = adresSiedziby
			};
		}

		/// <summary>
		/// Replaces any earlier Zalaczniki and skips attachment types other than the two handled.
		/// When several attachments share a type, each one replaces the element filled by the one
		/// before it.
		/// </summary>
		private void AddAttachments(IList<DeclarationAttachmentDTO> attachmens, CIT8E_4_Declaration declaration)
		{
			declaration.Zalaczniki = new DeklaracjaZalaczniki();
			foreach (var attachment in attachmens)
			{
				if (attachment.DeclarationType == DeclarationType.CIT_EZ_3_4)
				{
					declaration.Zalaczniki.Zalacznik_CIT_EZ = new Zalacznik_CIT_EZ();
					// The resolved plugin fills the attachment element in place, reading that
					// attachment's own declaration id.
					serviceFactory.Resolve<IDeclarationDataPlugin>("CIT/EZ_3_4")
						.FillDeclarationModel(
							declaration.Zalaczniki.Zalacznik_CIT_EZ,
							attachment.DeclarationId,
							new System.Guid());
				}
				if (attachment.DeclarationType == DeclarationType.ORD_ZU_3_4)
				{
					declaration.Zalaczniki.Zalacznik_ORDZU = new Zalacznik_ORDZU();
					serviceFactory.Resolve<IDeclarationDataPlugin>("ORD-ZU_3_4")
						.FillDeclarationModel(
						declaration.Zalaczniki.Zalacznik_ORDZU,
						attachment.DeclarationId,
						new System.Guid());
				}
			}
		}
	}
}
