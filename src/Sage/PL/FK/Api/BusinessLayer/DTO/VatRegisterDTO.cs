namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A VAT register line of a document; a breakdown line points to its parent line.
    /// </summary>
    public class VatRegisterDTO
    {
        public int Id { get; set; }
        public short DocumentYearId { get; set; }
        public int DocumentId { get; set; }
        public int ContractorId { get; set; }
        public int ContractorDataId { get; set; }
        public int? VatRegisterBreakdownParentId { get; set; }
    }
}
