/*
 * Reads the rates of one currency between two dates from the given currency table, as a list of
 * CurrencyRate entities.
 */
using System;
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.CurrencyRate.Enums;
using Sage.PL.FK.Api.BusinessLayer.Entities;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface ICurrencyRateRepository
	{
		List<CurrencyRate> ReadCurrencyRates(string currency, DateTime dateFrom, DateTime dateTo, ECurrencyTable table);
	}
}
