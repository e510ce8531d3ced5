namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A VAT service or exchange-rate row of a document.
    /// </summary>
    public class VatRegisterServiceAndExchangeRateDTO
    {
        public short YearId { get; set; }
        public int DocumentId { get; set; }
    }
}
