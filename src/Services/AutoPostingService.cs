using Sage.PL.FK.Api.Interfaces.Services;

namespace Sage.PL.FK.Api.ApplicationLayer.Services
{
	/// <summary>
	/// Implementuje IAutoPostingService od FK 
	/// </summary>
	public class AutoPostingService : IAutoPostingService
	{
		public AutoPostingService() { }

		/// <summary>
		/// Informuje czy serwis jest dostępny czy nie. 
		/// </summary>
		public bool IsServiceAvailable => false;
	}
}
