// Stand-in for the metadata module's standard operation names.
namespace Sage.PL.Common.Metadata.API.Metadata
{
    public static class Operation
    {
        public const string New = "New";
        public const string Read = "Read";
        public const string Create = "Create";
        public const string Update = "Update";
        public const string Delete = "Delete";
    }
}
