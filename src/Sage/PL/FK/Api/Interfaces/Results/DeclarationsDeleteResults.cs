using System;
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.Enums;

namespace Sage.PL.FK.Api.Interfaces.Results
{
    /// <summary>
    /// The outcome of checking or deleting declarations, one entry per declaration.
    /// </summary>
    public class DeclarationsDeleteResults : List<DeclarationDeleteResult>
    {
        public bool Aborted { get; set; }
    }

    public class DeclarationDeleteResult
    {
        public int DeclarationId { get; set; }
        public Guid? EDeclarationGuid { get; set; }
        public Guid? JpkGuid { get; set; }
        public string DeclarationName { get; set; }
        public DeclarationDeleteStatus DeleteStatus { get; set; }
        /// <summary>
        /// The status of the linked e-declaration or JPK report.
        /// </summary>
        public DeclarationDeleteStatus EDeleteStatus { get; set; }
        public DeclarationDeleteObstacle DeleteObstacle { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The outcome of deleting an e-declaration or a JPK report.
    /// </summary>
    public class EDocumentDeleteResult
    {
        public bool Error { get; set; }
    }
}
