using System;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A stored value of a declaration field; the field number is 1000 + 10 × the form position.
    /// </summary>
    public class DeclarationFieldValueDTO
    {
        public int FieldNumber { get; set; }
        public string StringValue { get; set; }
        public decimal AmountValue { get; set; }
        public DateTime? DateValue { get; set; }
        public int? CheckValue { get; set; }
        public int? IntegerValue { get; set; }
        public bool IsAmount { get; set; }

        /// <summary>
        /// The value the field holds: a date, an option, a number, an amount or a text.
        /// </summary>
        public object GetValue()
        {
            if (DateValue.HasValue)
                return DateValue.Value;
            if (CheckValue.HasValue)
                return CheckValue.Value;
            if (IntegerValue.HasValue)
                return IntegerValue.Value;
            if (IsAmount)
                return AmountValue;
            return StringValue;
        }

        /// <summary>
        /// The member named after the field's form position ("P_" + position), else the default.
        /// </summary>
        public TEnum FieldNameToEnum<TEnum>(TEnum defaultValue) where TEnum : struct
        {
            return Enum.TryParse("P_" + (FieldNumber - 1000) / 10, out TEnum result) ? result : defaultValue;
        }
    }
}
