// Stand-in for the platform's card-index settings section.
using Sage.PL.Common.Interfaces.UserSettings;

namespace Sage.PL.Common.Interfaces.UserSettingsDefinitions.Sections
{
	public class CardIndices : Category
	{
	}
}
