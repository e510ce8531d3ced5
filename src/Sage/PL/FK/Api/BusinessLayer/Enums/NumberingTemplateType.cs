namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// How the documents of a type are numbered: per month, per quarter or per year.
    /// </summary>
    public enum NumberingTemplateType
    {
        Monthly,
        Quarterly,
        AnnualCalendar
    }
}
