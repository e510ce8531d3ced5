// Stand-in for the company module's address.
namespace Sage.PL.Company.Interfaces.DTO
{
    public class AddressDTO
    {
        public string CountryCode { get; set; }
        public string Province { get; set; }
        public string District { get; set; }
        public string Commune { get; set; }
        public string Street { get; set; }
        public string HouseNo { get; set; }
        public string ApartmentNo { get; set; }
        public string City { get; set; }
        public string PostCode { get; set; }
    }
}
