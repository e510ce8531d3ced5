using Sage.PL.Common.Metadata.API.DTO;

namespace Sage.PL.FK.Api.Interfaces.Metadata.DTO
{
    /// <summary>
    /// JPK_KR_PD settings of one year. Arrangement ids of 0 mean none chosen; UnitType holds a
    /// JPK_KR_PD_UnitType name.
    /// </summary>
    public class JPK_KR_PD_Settings : MetadataDTO
    {
        public DataField<int> BalanceArrangement { get; set; } = new DataField<int>();
        public DataField<int> ProfitAndLossArrangement { get; set; } = new DataField<int>();
        public DataField<string> UnitType { get; set; } = new DataField<string>();
        public DataField<bool> FlatRateTaxPayer { get; set; } = new DataField<bool>();
        public DataField<bool> MedicalUnit { get; set; } = new DataField<bool>();
        public DataField<bool> OverrideKRMarkers { get; set; } = new DataField<bool>();
    }
}
