using System.ComponentModel.DataAnnotations;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A profile of the import of documents from other programs.
    /// </summary>
    public class ImportProfileDTO
    {
        [Key]
        public int Id { get; set; }
        public string ProfileName { get; set; }
    }
}
