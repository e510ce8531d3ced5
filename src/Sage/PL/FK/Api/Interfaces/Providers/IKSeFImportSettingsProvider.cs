/*
 * Supplies the KSeF import settings as one DTO from a single call.
 */
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Providers
{
	public interface IKSeFImportSettingsProvider
	{
		KSeFImportSettingsDTO GetKSeFImportSettings();
	}
}
