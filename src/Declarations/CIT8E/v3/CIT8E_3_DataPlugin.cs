/*
 * Builds and checks the version 3 CIT-8E declaration for one stored declaration. ValidateData
 * reads the saved fields, turns each storage number into a form position and collects Polish error
 * messages without building any model. FillDeclarationModel passes the typed model to the base
 * FillModelBase with the form code and variant. The header override fills Naglowek and Podmiot1,
 * and the details override fills PozycjeSzczegolowe. The details step reads CelZlozenia, which
 * only the header step sets, so the header must be filled first. Attached CIT/EZ and ORD-ZU
 * declarations are filled by other plugins resolved by key from the service factory.
 */
#nullable disable
using System;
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

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.CIT8E.v3
{
    public class CIT8E_3_DataPlugin : DeclarationDataPluginBase<CIT8E_3_Declaration>, IDeclarationDataPlugin
    {
        /// <summary>
        /// Used only by AddAttachments to resolve the plugins that fill attached declarations.
        /// </summary>
        private readonly IServiceFactory serviceFactory;
        /// <summary>
        /// Used only by SetCountry to turn a stored country name into an entity whose Shortcut is
        /// parsed as the country code.
        /// </summary>
        private readonly ICountryRepository countryRepository;

        public CIT8E_3_DataPlugin(
            IDeclarationDataRepository declarationDetailsRepository
            , IDeclarationsFillOutService detailedItemsFillOutService
            , IDeclarationsRepository declarationsRepository
            , IServiceFactory serviceFactory
            , ISpecialFieldsRepository specialFieldsRepository
            , ICountryRepository countryRepository)
            : base(declarationDetailsRepository, declarationsRepository, detailedItemsFillOutService, specialFieldsRepository)
        {
            // The other dependencies go to the base class and are reached through its protected
            // fields, such as declarationDetailsRepository and detailedItemsFillOutService.
            this.serviceFactory = serviceFactory;
            this.countryRepository = countryRepository;
        }

        /// <summary>
        /// Gathers every error into one result instead of stopping at the first one, so an empty
        /// Errors list means the data passed. declarationTypeNumber is not read here.
        /// </summary>
        public Common.Interfaces.Validation.ValidationResult ValidateData(int declarationId, int declarationType, int declarationTypeNumber)
        {
            var validationResult = new Common.Interfaces.Validation.ValidationResult();

            // Only numbers ending in 0 are kept, so a storage number maps to a form position as
            // (FieldNumber - 1000) / 10. For example, 1070 becomes 7. Every neighbour lookup below
            // searches this same filtered sequence.
            var declarationFields = declarationDetailsRepository.ReadDeclarationFields(declarationId)
                .Where(f => f.FieldNumber % 10 == 0);

            //a)	Podane w oryginale lub o ile wynika to z treści formularza, podane w kopii.
            List<int> requiredFields_a = new List<int> { 1, 6, 10, 11, 12, 13, 14, 15, 17, 18, 180, 181 };

            //b)	Daty w oryginale lub, o ile wynika to z treści formularza, w kopii. Dzień, miesiąc i rok – cyfry 
            List<int> requiredFields_b = new List<int> { 4, 5, 19, 20, 182 };

            //c)	„tak” jeżeli upłynęło i „nie” jeżeli nie upłynęło – pisownia obowiązkowa 
            List<int> requiredFields_c = new List<int> { 21, 23, 25 };

            //d)	„nie dotyczy” jeżeli nie wystąpiła okoliczność – Likwidacja oddziału  - pisownia obowiązkowa 
            List<int> requiredFields_d = new List<int> { 22, 24, 26 };

            //e)	„1” – zatwierdzono plan likwidacji – cyfra, „2” – nie zatwierdzono planu likwidacji – cyfra 
            List<int> requiredFields_e = new List<int> { 7, 34 };

            //f)	W polu 7 wpisano „2” – w polu „Uzasadnienie” 
            List<int> requiredFields_f = new List<int> { 9 };

            // Positions spaced four apart. Each one starts a row whose next three positions hold
            // amounts, which the seq branch checks.
            List<int> requiredFields_seq = new List<int> { 119, 123, 127, 131, 135, 139, 143, 147 };

            // The declaration type's description starts every error message.
            var declarationType_EN_Name = DeclarationsService.GetDeclarationType(declarationType).GetDescription();

            // Dla 7 i 8 sa warunki do spelnienia.
            int checkValue_f7 = 0;
            // Both values stay 0 when field 7 or 8 is absent. With field 7 absent, the final
            // cross-check can never fire.
            int checkValue_f8 = 0;

            // The branches are exclusive, so a number matches at most one list. Field 8 is in no
            // list and is handled after the chain.
            foreach (var field in declarationFields)
            {
                // Example: FieldNumber 2190 gives (2190 - 1000) / 10 = 119, the first seq
                // position.
                int number = (field.FieldNumber - 1000) / 10;

                if (requiredFields_a.Contains(number))
                {
                    // Group a needs a non-empty StringValue.
                    if (string.IsNullOrEmpty(field.StringValue))
                        validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");
                }
                else if (requiredFields_b.Contains(number))
                {
                    // The emptiness check runs on the string form of DateValue, so a value that
                    // prints as an empty string counts as not filled.
                    if (string.IsNullOrEmpty(field.DateValue.ToString()))
                        validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");
                }
                else if (requiredFields_c.Contains(number))
                {
                    // Group c is required only when the next position has a date. For example, 21
                    // (FieldNumber 1210) is checked against 22 (FieldNumber 1220).
                    if (string.IsNullOrEmpty(field.DateValue.ToString()))
                    {
                        // A step of 10 in FieldNumber is a step of 1 in position. A missing
                        // neighbour gives null, and the null-conditional keeps that from raising
                        // an error.
                        var nextFieldValue = declarationFields.FirstOrDefault(x => x.FieldNumber == field.FieldNumber + 10);

                        if (!string.IsNullOrEmpty(nextFieldValue?.DateValue.ToString()))
                            validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");
                    }
                }
                else if (requiredFields_d.Contains(number))
                {
                    // Mirror of group c: positions 22, 24 and 26 are required only when the
                    // position just before them (21, 23 or 25) has a date.
                    if (string.IsNullOrEmpty(field.DateValue.ToString()))
                    {
                        var prevFieldValue = declarationFields.FirstOrDefault(x => x.FieldNumber == field.FieldNumber - 10);

                        if (!string.IsNullOrEmpty(prevFieldValue?.DateValue.ToString()))
                            validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");

                    }
                }
                else if (requiredFields_e.Contains(number))
                {
                    // Any value other than 1 or 2 is reported, including 0.
                    if (field.CheckValue != 1 && field.CheckValue != 2)
                        validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");

                    // Field 7's value is kept for the cross-check with field 8 after the loop.
                    if (7 == number)
                        checkValue_f7 = field.CheckValue;
                }
                else if (requiredFields_f.Contains(number))
                {
                    if (string.IsNullOrEmpty(field.Description))
                        validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");
                }
                else if (requiredFields_seq.Contains(number))
                {
                    // A zero IntegerValue at the start of a row is an error only when one of the
                    // next three positions has a non-zero amount.
                    if (field.IntegerValue == 0)
                    {
                        var nextFieldNumber = field.FieldNumber;

                        // Example: for 119 (FieldNumber 2190) the loop looks at 2200, 2210 and
                        // 2220, which are positions 120 to 122.
                        for (int i = 0; i < 3; i++)
                        {
                            nextFieldNumber += 10;
                            var nextField = declarationFields.FirstOrDefault(x => x.FieldNumber == nextFieldNumber);
                            if ((nextField?.AmountValue ?? 0) != 0)
                            {
                                validationResult.Errors.Add($"{declarationType_EN_Name}: Nie wypełniono pola wymaganego {number}.");
                                // The break limits each row to one error, even when several
                                // amounts are non-zero.
                                break;
                            }
                        }

                    }
                }

                // This runs outside the else-if chain, so field 8 is recorded whatever branch
                // matched.
                if (8 == number)
                    checkValue_f8 = field.CheckValue;
            }

            // Fields 7 and 8 must agree. A 2 in field 7 needs a non-zero field 8, and a 1 needs
            // field 8 to be 0. For example, f7 = 1 and f8 = 5 is reported.
            if ((checkValue_f7 == 2 && checkValue_f8 == 0) || (checkValue_f7 == 1 && checkValue_f8 != 0))
            {
                validationResult.Errors.Add(string.Concat(declarationType_EN_Name, ": Nieprawidłowa wartość w polu nr 7 lub polu nr 8."));
            }

            return validationResult;
        }

        public void FillDeclarationModel(IDeclarationModel declarationModel, int declarationId, Guid dataGuid)
        {
            // The cast yields null if the model is not a CIT8E_3_Declaration, and the attachment
            // step below would then fail.
            FillModelBase(declarationModel as CIT8E_3_Declaration, declarationId, "CIT-8E", "3");

            var attachments = declarationsRepository.ReadDeclarationAttachments(declarationId);
            // A null attachment list leaves Zalaczniki unset. A non-null but empty list still
            // creates an empty Zalaczniki.
            if (attachments != null)
            {
                AddAttachments(attachments, declarationModel as CIT8E_3_Declaration);
            }
        }


        protected override void FillDeclarationDetails(CIT8E_3_Declaration declaration
            , IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList
            , IReadOnlyCollection<DeclarationFieldValueDTO> fields)
        {
            // A new PozycjeSzczegolowe replaces any earlier one, so every value comes from the
            // current fields.
            declaration.PozycjeSzczegolowe = new DeklaracjaPozycjeSzczegolowe();

            // A default choice is set before FillOut runs. FillChoiceItemElements sets it again
            // afterwards from the stored amounts.
            declaration.PozycjeSzczegolowe.Item1ElementName = Item1ChoiceType.P_117;

            detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, declaration.PozycjeSzczegolowe, fields);

            // Reads the header's CelZlozenia, so FillDeclarationHeader must already have run, or
            // Naglowek is null.
            if (declaration.Naglowek.CelZlozenia.Value == 2)
            {
                // P_8 is marked as present only when CelZlozenia is 2. For any other value it is
                // left out even if FillOut set it.
                declaration.PozycjeSzczegolowe.P_8Specified = true;
            }
            else
            {
                declaration.PozycjeSzczegolowe.P_8Specified = false;
            }

            FillChoiceItemElements(declaration.PozycjeSzczegolowe, fields);

            // A Pouczenia that is 0 or negative after FillOut becomes 1.
            declaration.Pouczenia = declaration.Pouczenia > 0 ? declaration.Pouczenia : 1;
        }

        /// <summary>
        /// Each choice element gets the amount from whichever of two paired fields is larger. The
        /// element name says which field won.
        /// </summary>
        private void FillChoiceItemElements(DeklaracjaPozycjeSzczegolowe pozycjeSzczegolowe, IEnumerable<DeclarationFieldValueDTO> fields)
        {
            // Storage numbers 1460 and 1470 are positions 46 and 47. For equal amounts the stable
            // sort keeps the first in source order. If neither field exists, First throws.
            var itemField = fields.Where(f => f.FieldNumber == 1460 || f.FieldNumber == 1470).OrderByDescending(o => o.AmountValue).First();
            // Invariant culture keeps a dot as the decimal separator, so 1234.5 becomes "1234.5"
            // whatever the server locale.
            pozycjeSzczegolowe.Item = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.ItemElementName = itemField.FieldNameToEnum(ItemChoiceType.P_46);

            // Positions 217 and 218. Every pair below follows the same rule: larger amount wins,
            // and the field name picks the enum member.
            itemField = fields.Where(f => f.FieldNumber == 2170 || f.FieldNumber == 2180).OrderByDescending(o => o.AmountValue).First();
            pozycjeSzczegolowe.Item1 = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.Item1ElementName = itemField.FieldNameToEnum(Item1ChoiceType.P_117);

            itemField = fields.Where(f => f.FieldNumber == 2510 || f.FieldNumber == 2520).OrderByDescending(o => o.AmountValue).First();
            pozycjeSzczegolowe.Item2 = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.Item2ElementName = itemField.FieldNameToEnum(Item2ChoiceType.P_151);

            itemField = fields.Where(f => f.FieldNumber == 2560 || f.FieldNumber == 2570).OrderByDescending(o => o.AmountValue).First();
            pozycjeSzczegolowe.Item3 = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.Item3ElementName = itemField.FieldNameToEnum(Item3ChoiceType.P_156);

            itemField = fields.Where(f => f.FieldNumber == 2720 || f.FieldNumber == 2730).OrderByDescending(o => o.AmountValue).First();
            pozycjeSzczegolowe.Item4 = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.Item4ElementName = itemField.FieldNameToEnum(Item4ChoiceType.P_172);

            itemField = fields.Where(f => f.FieldNumber == 2780 || f.FieldNumber == 2790).OrderByDescending(o => o.AmountValue).First();
            pozycjeSzczegolowe.Item5 = itemField.AmountValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
            pozycjeSzczegolowe.Item5ElementName = itemField.FieldNameToEnum(Item5ChoiceType.P_178);
        }

        /// <summary>
        /// Fields 1040, 1050, 1061 and 1070 must be present with values, because they are
        /// dereferenced without null checks.
        /// </summary>
        protected override void FillDeclarationHeader(CIT8E_3_Declaration declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
        {
            declaration.Naglowek = new TNaglowek();

            // Variant 3 and form code CIT8E are fixed for this plugin.
            declaration.Naglowek.WariantFormularza = 3;
            declaration.Naglowek.KodFormularza = new TNaglowekKodFormularza() { Value = TKodFormularza.CIT8E };
            declaration.Naglowek.OkresOd = new TNaglowekOkresOd() { Value = fields.FirstOrDefault(x => x.FieldNumber == 1040).DateValue.Value };
            declaration.Naglowek.OkresDo = new TNaglowekOkresDo() { Value = fields.FirstOrDefault(x => x.FieldNumber == 1050).DateValue.Value };
            SetTaxOfficeCode(declaration, fields);
            // Position 7's check value is narrowed to sbyte as the submission purpose.
            declaration.Naglowek.CelZlozenia = new TNaglowekCelZlozenia() { Value = (sbyte)fields.FirstOrDefault(x => x.FieldNumber == 1070).CheckValue.Value };

            // Taxpayer data is filled last, after the header it sits next to.
            FillTaxpayerData(declaration, specialFieldsDefinitionList, fields);
        }

        /// <summary>
        /// Builds the enum member name by prefixing "Item" to the stored office code, for example
        /// "1471" becomes "Item1471". If that fails to parse, KodUrzedu keeps its default.
        /// </summary>
        private static void SetTaxOfficeCode(CIT8E_3_Declaration declaration, IReadOnlyCollection<DeclarationFieldValueDTO> fields)
        {
            var taxOffice = fields.FirstOrDefault(x => x.FieldNumber == 1061).StringValue;
            TKodUS taxOfficeCode;

            if (!string.IsNullOrEmpty(taxOffice) && Enum.TryParse("Item" + taxOffice, out taxOfficeCode))
                declaration.Naglowek.KodUrzedu = taxOfficeCode;
        }

        /// <summary>
        /// Position 10 holds a country name. It is looked up in the repository, and the entity's
        /// Shortcut is parsed case-insensitively into TKodKraju.
        /// </summary>
        private void SetCountry(TAdresPolski adresPolski, IEnumerable<DeclarationFieldValueDTO> fields)
        {
            string country = fields.FirstOrDefault(x => x.FieldNumber == 1100).StringValue;
            if (!string.IsNullOrEmpty(country))
            {
                var countryEntity = this.countryRepository.ReadByName(country);
                // An unknown name or an unparsable shortcut leaves KodKraju unchanged, with no
                // error raised.
                if (countryEntity != null && Enum.TryParse(countryEntity.Shortcut, true, out TKodKraju countryCode))
                {
                    adresPolski.KodKraju = countryCode;
                }
            }
        }
        /// <summary>
        /// Fills the taxpayer's identification and registered address from the same field list
        /// through the shared FillOut service.
        /// </summary>
        private void FillTaxpayerData(CIT8E_3_Declaration declaration, IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, IEnumerable<DeclarationFieldValueDTO> fields)
        {
            declaration.Podmiot1 = new DeklaracjaPodmiot1();

            TIdentyfikatorOsobyNiefizycznej1 TaxpayerData = new TIdentyfikatorOsobyNiefizycznej1();
            detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, TaxpayerData, fields);

            TOsobaNiefizyczna2AdresSiedziby TaxpayerData2 = new TOsobaNiefizyczna2AdresSiedziby();
            TAdresPolski adresPolski = new TAdresPolski();
            // The country code is set before FillOut fills the rest of the address.
            SetCountry(adresPolski, fields);
            detailedItemsFillOutService.FillOut(specialFieldsDefinitionList, adresPolski, fields);
            TaxpayerData2.Item = adresPolski;

            declaration.Podmiot1 = new DeklaracjaPodmiot1()
            {
                OsobaNiefizyczna = TaxpayerData,
                AdresSiedziby = TaxpayerData2
            };
        }

        /// <summary>
        /// Each attachment is matched by its declaration type and filled by the plugin registered
        /// under that key, using the attachment's own declaration id.
        /// </summary>
        private void AddAttachments(IList<DeclarationAttachmentDTO> attachmens, CIT8E_3_Declaration declaration)
        {
            declaration.Zalaczniki = new DeklaracjaZalaczniki();
            foreach (var attachment in attachmens)
            {
                // Only CIT_EZ and ORD_ZU are handled, and other types are skipped. A second
                // attachment of the same type replaces the first.
                if (attachment.DeclarationType == DeclarationType.CIT_EZ)
                {
                    declaration.Zalaczniki.Zalacznik_CIT_EZ = new Zalacznik_CIT_EZ();

                    var documentPlugin = serviceFactory.Resolve<IDeclarationDataPlugin>("CIT/EZ_3_3");
                    documentPlugin.FillDeclarationModel(declaration.Zalaczniki.Zalacznik_CIT_EZ, attachment.DeclarationId, default);

                }
                if (attachment.DeclarationType == DeclarationType.ORD_ZU)
                {
                    declaration.Zalaczniki.Zalacznik_ORDZU = new Zalacznik_ORDZU();

                    var documentPlugin = serviceFactory.Resolve<IDeclarationDataPlugin>("ORD-ZU_3_3");
                    documentPlugin.FillDeclarationModel(declaration.Zalaczniki.Zalacznik_ORDZU, attachment.DeclarationId, default);
                }
            }
        }
    }
}
