/*
 * Plain settable properties describing one special field, as returned in lists by
 * ReadAllSpecialFields; it has no behaviour.
 */
namespace Sage.PL.FK.Api.ApplicationLayer.Declarations.DTO
{
    public class SpecialFieldDefinition
    {
        public string FieldName { get; set; }
        public string Trim { get; set; }
        public string RepoFieldName { get; set; }
        public string EDeclarationFieldName { get; set; }
        public bool LeaveBlank { get; set; }
    }
}
