/*
 * Lists the kinds a document type can have, stored as a short whose values follow declaration
 * order from 0; each member's Description attribute holds its Polish display text.
 */
using System.ComponentModel;

namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// The pattern (kind) of a document type.
    /// </summary>
    public enum DocumentPattern : short
    {
        /// <summary>
        /// Other is 0, so it is the default of an unset field; inserting or reordering members
        /// shifts every later stored value.
        /// </summary>
        [Description("Inny")]
        Other,
        /// <summary>
        /// These four kinds pair purchase and sales VAT registers with whether they enter the
        /// balance.
        /// </summary>
        [Description("Rejestr zakupu VAT nieujęty w bilansie")]
        ExpenseVatRegisterNotIncludedInBalance,
        [Description("Rejestr zakupu VAT ujęty w bilansie")]
        ExpenseVatRegisterIncludedInBalance,
        [Description("Rejestr sprzedaży VAT nieujęty w bilansie")]
        IncomeVatRegisterNotIncludedInBalance,
        [Description("Rejestr sprzedaży VAT ujęty w bilansie")]
        IncomeVatRegisterIncludedInBalance,
        [Description("Różnice kursowe")]
        MM,
        [Description("Bilans otwarcia")]
        BO,
        [Description("Korekta otwarcia")]
        KO,
        [Description("Kontrola płatności - dłużnik")]
        KontrPD,
        [Description("Kontrola płatności - płatnik")]
        KontrPP,
        [Description("Zamknięcie obrotów")]
        ZO,
        [Description("Rozliczenie odsetek")]
        RO,
        [Description("Rozliczenie odsetek podatkowych")]
        ROP,
        [Description("Rozliczenie upustów")]
        RUP,
        [Description("Rozliczenie zaliczek")]
        RZS
    }
}
