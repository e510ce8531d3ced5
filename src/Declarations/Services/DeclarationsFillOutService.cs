/*
 * Fills a declaration model object by reflection from a flat list of numbered field values. Each
 * writable public property is mapped to a field number, either from its own name or through a
 * special-field definition that renames it, and the value with that number is converted and
 * assigned. Array properties are handled after the other properties of the same object: one new
 * element is created, filled recursively in the same way, and stored in the array. Properties that
 * exist only for the serializer are skipped, and a property with no number or no value stops the
 * whole fill with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Sage.PL.Common.Tools;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Interfaces;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.Exceptions;
using Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.Services
{
    public class DeclarationsFillOutService : IDeclarationsFillOutService
    {
        private IDeclarationDataRepository declarationDataRepository;
        public DeclarationsFillOutService(IDeclarationDataRepository declarationDataRepository)
        {
            this.declarationDataRepository = declarationDataRepository;
        }

        public void FillOut(IReadOnlyCollection<SpecialFieldDefinition> specialFieldsDefinitionList, object positions, IEnumerable<DeclarationFieldValueDTO> fields)
        {
            TransferFieldsValuesToModel(specialFieldsDefinitionList, fields, positions);
        }

        private void TransferFieldsValuesToModel(IEnumerable<SpecialFieldDefinition> specialFieldsDefinitionList,
            IEnumerable<DeclarationFieldValueDTO> fields, object positions)
        {
            // Arrays are collected here and processed only after every non-array property of this
            // object has been assigned.
            List<object> arrayMembersToProcess = new List<object>();

            // Only properties are reflected, not fields, so public fields of the model are never
            // touched by this service.
            var properties = GetPropertyInfoFromDetailedItemsObject(positions);
            
            foreach (PropertyInfo item in properties)
            {
                if (item.PropertyType.IsArray)
                {
                    arrayMembersToProcess.Add(item.GetValue(positions));
                }
                else
                {
                    var elementAttributes = this.GetAllCorespondingElementAttribute(item);

                    SpecialFieldDefinition specialField = null;

                    // specialField is set when a definition renames this property; it later
                    // decides LeaveBlank and Trim handling.
                    int fieldNumberr = DecodeFieldNumberFromPropertyname(specialFieldsDefinitionList, item.Name, out specialField);

                    // jak w tytule - do sprawdzenia czy pole jest dodatkowym polem wynikającym np z istnienia pola xyzItem w modelu
                    if (!CheckFieldForSerializerOnly(item))
                    {
                        // Zero means no usable digits were found in the name, so the property
                        // cannot be mapped and the fill fails.
                        if (fieldNumberr > 0)
                        {
                            TryAssignValueSetWarningIfNot(fields, positions, item, fieldNumberr, specialField);
                        }
                        else
                        {
                            throw new FillingInDeclarationFieldsException("Nie można przetłumaczyć nazwy pola " + item.Name +
                                                                          " na numer pola w programie.");
                        }
                    }
                }
            }

            foreach (var arrayMember in arrayMembersToProcess)
            {
                this.ProcessArrayMember(specialFieldsDefinitionList, fields, arrayMember);
            }
        }

        private IEnumerable<CustomAttributeData> GetAllCorespondingElementAttribute(PropertyInfo item)
        {
            return (item.CustomAttributes.Where(a =>
                        (a.AttributeType == typeof(XmlElementAttribute)) &&
                        (a.NamedArguments.Any(n => n.MemberName == "ElementName"))
                ));
        }

        /// <summary>
        /// Returns true for properties that feed the XML serializer instead of holding a field.
        /// That is any name containing "Item" (case-sensitive), or a name which, with "_Value"
        /// removed, equals a value of one of its XmlElement named arguments. For example,
        /// Period_Value with ElementName "Period" gives "Period" and is skipped.
        /// </summary>
        private bool CheckFieldForSerializerOnly(PropertyInfo item)
        {
            bool result = false;
            if (item.Name.Contains("Item"))
            {
                result = true;
            }
            else
            {
                var xmlElementNamedParam = item.CustomAttributes.Where(a =>
                        (a.AttributeType == typeof(XmlElementAttribute)) &&
                        (a.NamedArguments.Any(n => n.MemberName == "ElementName"))
                );

                if (xmlElementNamedParam != null)
                {
                    string baseItemName = item.Name.Replace("_Value", "");
                    result = xmlElementNamedParam.Any(x => x.NamedArguments.Any(d => d.TypedValue.Value.ToString() == baseItemName));
                }
            }
            return result;
        }


        /// <summary>
        /// Does nothing when the property held null. Otherwise it creates one element of the
        /// array's element type, which needs a parameterless constructor, and fills it through
        /// TransferFieldsValuesToModel, which also reaches that element's own arrays. The element
        /// is written to index 0 only.
        /// </summary>
        private void ProcessArrayMember(IEnumerable<SpecialFieldDefinition> specialFieldsDefinitionList, IEnumerable<DeclarationFieldValueDTO> fields, object arrayMember)
        {
            Type memberType = arrayMember?.GetType().GetElementType();
            if (memberType != null)
            {
                object newObject = Activator.CreateInstance(memberType);

                if (newObject != null)
                {
                    this.TransferFieldsValuesToModel(specialFieldsDefinitionList, fields, newObject);
                    (arrayMember as Array).SetValue(newObject, 0);
                }
            }
        }

        private bool IsTypeNullable(Type propertyType)
        {
            bool result = false;
            if (Nullable.GetUnderlyingType(propertyType) != null)
            {
                result = true;
            }

            return result;
        }

        private void TryAssignValueSetWarningIfNot(IEnumerable<DeclarationFieldValueDTO> fields, object positions,
            PropertyInfo item, int fieldNumberr, SpecialFieldDefinition specialField)
        {
            // LeaveBlank leaves the property untouched and skips the value lookup, so no error is
            // raised even when fields has no entry for this number.
            if (specialField != null && specialField.LeaveBlank)
            {
                return;
            }

            // Only the first value with a matching number is used; any later duplicates are
            // ignored.
            DeclarationFieldValueDTO fieldValue =
                fields.Where(f => f.FieldNumber == fieldNumberr).FirstOrDefault();

            if (fieldValue != null)
            {
                object value = fieldValue.GetValue();
                try
                {
                    // A null value leaves the property at its current value without error.
                    if (value != null)
                    {
                        // Nullable properties receive a value converted to their underlying type;
                        // for example, an int? property gets Convert.ChangeType(value,
                        // typeof(int)). Trim is not applied on this path.
                        if (IsTypeNullable(item.PropertyType))
                        {
                            Type propertyType = Nullable.GetUnderlyingType(item.PropertyType) ?? item.PropertyType;
                            item.SetValue(positions, Convert.ChangeType(value, propertyType));
                        }
                        else
                        {
                            // All occurrences of the Trim text are removed from the value's string
                            // form before conversion; for example, Trim "-" turns "12-34" into
                            // "1234".
                            if (specialField != null && !string.IsNullOrEmpty(specialField.Trim))
                            {
                                value = value.ToString().Replace(specialField.Trim, "");
                            }

                            // Convert.ChangeType throws for values that cannot become the property
                            // type. Such errors are rewrapped below with the property name and
                            // value.
                            item.SetValue(positions, Convert.ChangeType(value, item.PropertyType));
                        }
                    }
                }
                catch (Exception e)
                {
                    throw new FillingInDeclarationFieldsException("Wystąpił problem w konwersji danych. Nie można przypisać wartości dla pola " +
                                                                  item.Name + " wartość: " + value?.ToString() + ". Zobacz błąd wewnętrzny", e);
                }
            }
            else
            {
                // A property that maps to a number but has no matching value in fields stops the
                // fill.
                throw new FillingInDeclarationFieldsException("Nie można odnaleźć wartości dla pola " +
                                                              item.Name + " w danych deklaracyjnych.");
            }
        }

        private IEnumerable<PropertyInfo> GetPropertyInfoFromDetailedItemsObject(object positions)
        {
            return positions.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite);
        }

        /// <summary>
        /// Joins every digit in the text and parses them as one number; for example, "P_1_2" gives
        /// 12. No digits, or more than an int can hold, give 0.
        /// </summary>
        private int GetIntFromString(string stringWithInt)
        {
            string numberString = new string(stringWithInt.Where(c => char.IsDigit(c)).ToArray());
            int result = 0;
            int.TryParse(numberString, out result);
            return result;
        }

        /// <summary>
        /// Finds the definition whose EDeclarationFieldName equals the property name; if found, its
        /// FieldName supplies the digits instead. SingleOrDefault throws when two definitions share
        /// that name.
        /// </summary>
        private int DecodeFieldNumberFromPropertyname(IEnumerable<SpecialFieldDefinition> specialFieldsDefinitionList, string name, out SpecialFieldDefinition specialField)
        {    
            var specialFieldDefinition = specialFieldsDefinitionList.Where(x => x.EDeclarationFieldName != null && x.EDeclarationFieldName.Equals(name)).SingleOrDefault();
            if (specialFieldDefinition != null)
            {
                name = specialFieldDefinition.FieldName;
                specialField = specialFieldDefinition;
            }
            else
            {
                specialField = null;
            }

            int result = GetIntFromString(name);
            if (result > 0)
            {
                // Digits 12 become 12 * 10 + 1000 = 1120. A result of 0 stays 0, so the caller can
                // reject the property.
                result = (result * 10) + 1000;
            }

            return result;
        }
    }
}
