// Stand-in for the subjects module's contractor (short form).
namespace Sage.PL.Subjects.Interfaces.Contractors.DTO
{
    public class ContractorShortDTO
    {
        public int Position { get; set; }
        public string Name { get; set; }
        public string Nip { get; set; }
    }
}
