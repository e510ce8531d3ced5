// Stand-in for the FK ledger entries repository, over the in-memory ledger entries of documents.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class AccountingRecordsRepository : IAccountingRecordsRepository
    {
        private readonly InMemoryDatabase db;

        public AccountingRecordsRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<AccountingRecordDTO> ReadDocumentAccountingRecords(DocumentDTO document)
        {
            return db.AccountingRecords.Where(r => r.YearId == document.YearId && r.DocumentId == document.Id).Select(InMemoryDatabase.Copy).ToList();
        }

        public void CreateAccountingRecord(AccountingRecordDTO accountingRecord)
        {
            db.AccountingRecords.Add(InMemoryDatabase.Copy(accountingRecord));
        }
    }
}
