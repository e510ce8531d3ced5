/*
 * Supplies the current financial year's id and name by forwarding each request to the injected
 * date provider, without caching or converting the values.
 */
using Sage.PL.FK.Api.Interfaces;
using Symfonia.Business.Cloud.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	public class FKCurrentFinancialYearProvider : ICurrentFinancialYearProvider
	{
		private readonly IDateProvider dateProvider;

		public FKCurrentFinancialYearProvider(IDateProvider dateProvider)
		{
			this.dateProvider = dateProvider;
		}

		public short GetCurrentYearId()
		{
			return dateProvider.GetCurrentYearId();
		}

		public string GetCurrentYearName()
		{
			return dateProvider.GetCurrentYear();
		}
	}
}
