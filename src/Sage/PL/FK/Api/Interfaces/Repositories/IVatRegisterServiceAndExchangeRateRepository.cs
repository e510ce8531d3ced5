/*
 * Reads the VAT register service and exchange-rate rows of a document and creates such rows one
 * DTO at a time.
 */
using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IVatRegisterServiceAndExchangeRateRepository
    {
        IList<VatRegisterServiceAndExchangeRateDTO> ReadVatRegisterServicesAndExchangeRates(DocumentDTO document);
        void CreateVatRegisterServiceAndExchangeRate(VatRegisterServiceAndExchangeRateDTO vatRegisterServiceAndExchangeRate);
    }
}
