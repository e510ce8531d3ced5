using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.Interfaces.DTO
{
    /// <summary>
    /// A row of the income and tax reconciliation (RPD) of one year.
    /// </summary>
    public class AccountMarkersRPDDTO
    {
        [Key]
        public int Id { get; set; }
        public int YearId { get; set; }
        public string Symbol { get; set; }
        public decimal CalculatedAmount { get; set; }
        public decimal CorrectionAmount { get; set; }
        public decimal FinalAmount { get; set; }
    }

    public class RPDCalculatedAmountDTO
    {
        public string Symbol { get; set; }
        public decimal CalculatedAmount { get; set; }
    }

    /// <summary>
    /// Debit and credit turnover of the accounts carrying one PD marker.
    /// </summary>
    public class MarkerBalanceDTO
    {
        public string ZnacznikPd { get; set; }
        public decimal Wn { get; set; }
        public decimal Ma { get; set; }
    }
}
