using System;

namespace Sage.PL.FK.Api.BusinessLayer.DTO
{
    /// <summary>
    /// A ledger entry of a document.
    /// </summary>
    public class AccountingRecordDTO
    {
        public short YearId { get; set; }
        public int DocumentId { get; set; }
        public Guid UniqueDocumentId { get; set; }
    }
}
