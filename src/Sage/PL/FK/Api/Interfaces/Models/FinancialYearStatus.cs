namespace Sage.PL.FK.Api.Interfaces.Models
{
    /// <summary>
    /// The state of a financial year.
    /// </summary>
    public enum FinancialYearStatus
    {
        Open,
        Confirmed,
        Closed
    }
}
