using System.Collections.Generic;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Repositories
{
	public interface IAccountsPlanRepository
	{
		List<AccountsPlanDTO> GetAccountsByYear(int yearId);
	}
}
