using System.Collections.Generic;
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IVatRegisterRepository
    {
        /// <summary>
        /// The VAT register lines of the document, a parent line before its breakdown lines.
        /// </summary>
        IList<VatRegisterDTO> ReadVatRegisters(DocumentDTO document);
        int CreateVatRegister(VatRegisterDTO vatRegister);
    }
}
