// Stand-in for the FK VAT register repository, over the in-memory VAT register lines of documents.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class VatRegisterRepository : IVatRegisterRepository
    {
        private readonly InMemoryDatabase db;

        public VatRegisterRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        /// <summary>
        /// In id order: a breakdown line is written after its parent line.
        /// </summary>
        public IList<VatRegisterDTO> ReadVatRegisters(DocumentDTO document)
        {
            return db.VatRegisters.Where(v => v.DocumentYearId == document.YearId && v.DocumentId == document.Id)
                .OrderBy(v => v.Id).Select(InMemoryDatabase.Copy).ToList();
        }

        public int CreateVatRegister(VatRegisterDTO vatRegister)
        {
            var row = InMemoryDatabase.Copy(vatRegister);
            row.Id = db.VatRegisters.Select(v => v.Id).DefaultIfEmpty().Max() + 1;
            db.VatRegisters.Add(row);
            return row.Id;
        }
    }
}
