// Stand-in for the FK repository of the VAT service and exchange-rate rows of documents.
using System.Collections.Generic;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.DTO;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class VatRegisterServiceAndExchangeRateRepository : IVatRegisterServiceAndExchangeRateRepository
    {
        private readonly InMemoryDatabase db;

        public VatRegisterServiceAndExchangeRateRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public IList<VatRegisterServiceAndExchangeRateDTO> ReadVatRegisterServicesAndExchangeRates(DocumentDTO document)
        {
            return db.VatRegisterServicesAndExchangeRates.Where(r => r.YearId == document.YearId && r.DocumentId == document.Id).Select(InMemoryDatabase.Copy).ToList();
        }

        public void CreateVatRegisterServiceAndExchangeRate(VatRegisterServiceAndExchangeRateDTO vatRegisterServiceAndExchangeRate)
        {
            db.VatRegisterServicesAndExchangeRates.Add(InMemoryDatabase.Copy(vatRegisterServiceAndExchangeRate));
        }
    }
}
