using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// A VAT settlement setting of a year.
    /// </summary>
    public class VatSettlementSettingDTO
    {
        public short YearId { get; set; }
        public RegisterSettingKind Kind { get; set; }
        public int SettingValue { get; set; }
    }
}
