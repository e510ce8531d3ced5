// Stand-in for the company module's address.
namespace Sage.PL.Company.Interfaces.DTO
{
    public class AddressDTO
    {
        public string PostCode { get; set; }
        public string City { get; set; }
        public string Street { get; set; }
        public string HouseNo { get; set; }
        public string ApartmentNo { get; set; }
    }
}
