// Stand-in for the subjects module's contractor bank-account verification settings section.
using Sage.PL.Common.Interfaces.UserSettings;

namespace Sage.PL.Subjects.Interfaces.UserSettingsDefinitions.Sections
{
	public class ContractorBankAccountsVerification : Category
	{
	}
}
