using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// An attachment of a declaration, itself a declaration of its own type.
    /// </summary>
    public class DeclarationAttachmentDTO
    {
        public int DeclarationId { get; set; }
        public DeclarationType DeclarationType { get; set; }
    }
}
