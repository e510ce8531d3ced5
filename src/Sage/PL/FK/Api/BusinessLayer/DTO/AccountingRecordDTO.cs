/*
 * Data holder for one ledger entry: the document is named both by YearId with DocumentId and by
 * its Guid, and Position orders entries within it.
 */
using System;
using Sage.PL.FK.Api.Interfaces.Constants;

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
        public int Position { get; set; }
        public AccountSide Side { get; set; }
        public string Account { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Nullable, so an entry may carry no currency amount at all.
        /// </summary>
        public decimal? CurrencyAmount { get; set; }
        public string Currency { get; set; }
    }
}
