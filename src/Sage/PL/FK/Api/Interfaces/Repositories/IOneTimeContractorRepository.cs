/*
 * Reads a one-time contractor either by its id or by NIP within one year.
 */
using Sage.PL.FK.Api.BusinessLayer.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
    public interface IOneTimeContractorRepository
    {
        OneTimeContractorDTO ReadOneTimeContractor(int id);
        OneTimeContractorDTO ReadOneTimeContractor(string nip, short yearId);
    }
}
