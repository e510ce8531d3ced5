// Stand-in for the FK currency rates repository: the stored rates of a currency between two days.
using System;
using System.Collections.Generic;
using System.Linq;
using Sage.PL.Common.Business.Interfaces.CurrencyRate.Enums;
using Sage.PL.FK.Api.BusinessLayer.Entities;
using Sage.PL.FK.Api.Interfaces.Repositories;

namespace FK.Host.Database
{
    public class CurrencyRateRepository : ICurrencyRateRepository
    {
        private readonly InMemoryDatabase db;

        public CurrencyRateRepository(InMemoryDatabase db)
        {
            this.db = db;
        }

        public List<CurrencyRate> ReadCurrencyRates(string currency, DateTime dateFrom, DateTime dateTo, ECurrencyTable table)
        {
            return db.CurrencyRates.Where(r => r.Currency == currency && r.Date.Date >= dateFrom.Date && r.Date.Date <= dateTo.Date).ToList();
        }
    }
}
