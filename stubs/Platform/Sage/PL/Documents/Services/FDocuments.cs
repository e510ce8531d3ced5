// Stand-in for the documents module's static facade: raises the documents change notice.
using System;

namespace Sage.PL.Documents.Services
{
    public static class FDocuments
    {
        public static event EventHandler<ElementsChangedEventArgs<IDocument>> DocumentsChanged;

        public static void RaiseDocumentsChanged(object sender, ElementsChangedEventArgs<IDocument> e)
        {
            DocumentsChanged?.Invoke(sender, e);
        }
    }
}
