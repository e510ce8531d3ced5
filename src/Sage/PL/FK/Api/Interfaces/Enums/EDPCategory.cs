namespace Sage.PL.FK.Api.Interfaces.Enums
{
    /// <summary>
    /// The sections of part 2.1 of the tax-register (EDP) entries.
    /// </summary>
    public enum EDPCategory
    {
        EDPCategory2_1_B,
        EDPCategory2_1_C,
        EDPCategory2_1_D,
        EDPCategory2_1_E
    }
}
