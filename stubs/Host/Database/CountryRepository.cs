// Stand-in for the FK countries repository, over the in-memory countries.
using System;
using System.Linq;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories.Contractors;

namespace FK.Host.Database
{
    public class CountryRepository : ICountryRepository
    {
        private readonly InMemoryDatabase db;

        public CountryRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public Country ReadByName(string name)
        {
            return db.Countries.FirstOrDefault(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
