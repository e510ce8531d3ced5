using System;
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.Documents;

namespace Sage.PL.FK.Api.Interfaces.Results
{
    /// <summary>
    /// The ids of changed declaration documents; IsLocal when the change was made here.
    /// </summary>
    public class DeclarationChangedEventArgs : EventArgs
    {
        public DeclarationChangedEventArgs(List<Identifier> identifiers, ElementsChangeType changeType, bool isLocal)
        {
            Identifiers = identifiers;
            ChangeType = changeType;
            IsLocal = isLocal;
        }

        public List<Identifier> Identifiers { get; }
        public ElementsChangeType ChangeType { get; }
        public bool IsLocal { get; }
    }
}
