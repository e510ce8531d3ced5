namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// The kind of a VAT settlement setting.
    /// </summary>
    public enum RegisterSettingKind
    {
        VatRounding = 1
    }
}
