namespace Sage.PL.FK.Api.BusinessLayer.Enums
{
    /// <summary>
    /// The year to copy to, as an offset added to a year id.
    /// </summary>
    public enum YearIterator
    {
        PreviousYear = -1,
        NextYear = 1
    }
}
