/*
 * Exposes one flag: whether the auto-posting service is available.
 */
namespace Sage.PL.FK.Api.Interfaces.Services
{
	public interface IAutoPostingService
	{
		bool IsServiceAvailable { get; }
	}
}
