/*
 * Reads the accounting records belonging to a document and creates new records, one DTO at a time.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IAccountingRecordsRepository
    {
        IList<AccountingRecordDTO> ReadDocumentAccountingRecords(DocumentDTO document);
        void CreateAccountingRecord(AccountingRecordDTO accountingRecord);
    }
}
