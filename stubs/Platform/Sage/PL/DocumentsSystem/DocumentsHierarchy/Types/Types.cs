// Stand-in for the documents system's hierarchy of document types (the guids of the types).
namespace Sage.PL.DocumentsSystem.DocumentsHierarchy.Types
{
    public static class Own
    {
        public static class Declarations
        {
            public static class Tax
            {
                public static readonly System.Guid Guid = new System.Guid("5d1c8a8e-3c41-4b57-9a52-7b0e6f1d2a01");
            }
        }
    }

    public static class Jpk
    {
        public static readonly System.Guid Guid = new System.Guid("5d1c8a8e-3c41-4b57-9a52-7b0e6f1d2a02");

        public static class JpkVat7
        {
            public static readonly System.Guid Guid = new System.Guid("5d1c8a8e-3c41-4b57-9a52-7b0e6f1d2a03");
        }
    }
}
