using System;

namespace Sage.PL.FK.Api.BusinessLayer.Entities
{
    /// <summary>
    /// A declaration field as the validation and the VIU-DO header read it.
    /// </summary>
    public class DeclarationDataFieldDTO
    {
        public int FieldNumber { get; set; }
        public string StringValue { get; set; }
        public double AmountValue { get; set; }
        public DateTime? DateValue { get; set; }
        public int CheckValue { get; set; }
        public int IntegerValue { get; set; }
        public string Description { get; set; }
    }
}
