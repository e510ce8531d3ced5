// Stand-in for the cloud module's metadata DTO of the KSeF import settings.
namespace Lorvomex.Business.Cloud.Interfaces.Metadata.DTO
{
    /// <summary>
    /// Each import setting is a SettingField whose GetValue returns the stored Value.
    /// </summary>
    public class KSeFImportSettings
    {
        public SettingField<int> OperationDateForPeriod { get; set; } = new SettingField<int>();
        public SettingField<int> OperationDateForItems { get; set; } = new SettingField<int>();
        public SettingField<int> OperationDateForIssueDate { get; set; } = new SettingField<int>();
        public SettingField<bool> CurrencyRateVatEqualsCitPit { get; set; } = new SettingField<bool>();
        public SettingField<string> VatCurrencyRateMethod { get; set; } = new SettingField<string>();
        public SettingField<string> CitPitCurrencyRateMethod { get; set; } = new SettingField<string>();
    }

    public class SettingField<T>
    {
        public T Value { get; set; }

        public T GetValue() => Value;
    }
}
