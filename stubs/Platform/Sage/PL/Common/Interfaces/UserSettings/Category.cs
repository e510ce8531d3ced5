// Stand-in for the platform's user-settings category, the base of every settings group.
namespace Sage.PL.Common.Interfaces.UserSettings
{
	public abstract class Category
	{
	}
}
