using Sage.PL.FK.Api.BusinessLayer.Enums;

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
        public RegisterBreakdownType? VatRegisterBreakdownType { get; set; }
        public int RegistryDefinitionId { get; set; }
        public string Rate { get; set; }
        public decimal Net { get; set; }
        public decimal Vat { get; set; }
        public decimal Gross { get; set; }
    }
}
