namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// The contractor data stored with documents; a BaseCode of the year id plus 10
    /// marks the data of a one-time contractor of that year.
    /// </summary>
    public class DocumentContractorDataDTO
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Nip { get; set; }
        public string CoutryCode { get; set; }
        public string Place { get; set; }
        public string Street { get; set; }
        public string HouseNo { get; set; }
        public string ApartamenNo { get; set; }
        public string PostCode { get; set; }
        public short BaseCode { get; set; }
        public int? ContractorId { get; set; }
    }
}
