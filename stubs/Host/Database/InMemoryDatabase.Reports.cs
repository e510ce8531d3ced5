// The in-memory database's table of the tax exchange-rate differences.
using System;
using System.Collections.Generic;

namespace FK.Host.Database
{
    public partial class InMemoryDatabase
    {
        public List<ExchangeRateDifferenceRow> ExchangeRateDifferences { get; } = new List<ExchangeRateDifferenceRow>();

        /// <summary>
        /// A tax exchange-rate difference (EDP) entry of a document, posted in the book or in the buffer.
        /// </summary>
        public class ExchangeRateDifferenceRow
        {
            public string Period { get; set; }
            public bool InBuffer { get; set; }
            public DateTime DocumentDate { get; set; }
            public DateTime OperationDate { get; set; }
            public string EvidenceNumber { get; set; }
            public string Description { get; set; }
            public string TransactionAccount { get; set; }
            public decimal ExchangeRateDifferenceAmount { get; set; }
            public decimal TaxExchangeRateDifferenceAmount { get; set; }
            public decimal TaxExceptionCredit { get; set; }
            public decimal TaxExceptionDebit { get; set; }
        }
    }
}
