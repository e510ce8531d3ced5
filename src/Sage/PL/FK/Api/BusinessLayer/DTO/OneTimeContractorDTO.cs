/*
 * Data holder for a one-time contractor kept per year, with its name, tax number and address.
 */
namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A one-time contractor of a year.
    /// </summary>
    public class OneTimeContractorDTO
    {
        public int Id { get; set; }
        public short YearId { get; set; }
        public string Name { get; set; }
        public string Nip { get; set; }
        public string Place { get; set; }
        public string Street { get; set; }
        public string HouseNo { get; set; }
        public string ApartmentNo { get; set; }
        /// <summary>
        /// The postal code and flat number here are named ZipCode and ApartmentNo, but PostCode and
        /// ApartamenNo in DocumentContractorDataDTO.
        /// </summary>
        public string ZipCode { get; set; }
    }
}
