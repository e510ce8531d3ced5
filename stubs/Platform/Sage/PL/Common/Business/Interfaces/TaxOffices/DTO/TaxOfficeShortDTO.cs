// Stand-in for the platform's tax office (short form).
namespace Sage.PL.Common.Business.Interfaces.TaxOffices.DTO
{
    public class TaxOfficeShortDTO
    {
        public int Position { get; set; }
        public string Name { get; set; }
    }
}
