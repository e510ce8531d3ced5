// Stand-in for the platform's root of a module's user settings.
namespace Sage.PL.Common.Interfaces.UserSettings
{
	public interface IApplicationRootUserSettings
	{
	}
}
