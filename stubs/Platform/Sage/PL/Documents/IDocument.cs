// Stand-in for the documents module's document and its type.
using Sage.PL.Common.Business.Interfaces.Bus;

namespace Sage.PL.Documents
{
    public interface IDocument
    {
        IDocumentsType DocumentsType { get; }
    }

    public interface IDocumentsType
    {
        IIdentifier Id { get; }
    }
}
