/*
 * Reads one Country entity, looked up by its name string.
 */
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories.Contractors
{
    public interface ICountryRepository
    {
        Country ReadByName(string name);
    }
}
