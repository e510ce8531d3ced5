// Stand-in for the documents module's change notice: the changed elements and their ids.
using System;
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Bus;

namespace Sage.PL.Documents
{
    public enum ElementsChangeType
    {
        Added,
        Deleted
    }

    public class ElementsChangedEventArgs<T> : EventArgs
    {
        public IList<T> Elements { get; set; } = new List<T>();
        public IList<IIdentifier> IdsList { get; set; } = new List<IIdentifier>();
        public ElementsChangeType ChangeType { get; set; }
        public object RemoteNotification { get; set; }
    }
}
