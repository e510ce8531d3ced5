/*
 * Root user settings category holding two sections, contractor bank account verification and the
 * card index filter row, each given a title and a number by its Section attribute.
 */
using Sage.PL.Common.Interfaces.Attributes.UserSettings;
using Sage.PL.Common.Interfaces.UserSettings;
using Sage.PL.Common.Interfaces.UserSettingsDefinitions.Sections;
using Sage.PL.Subjects.Interfaces.UserSettingsDefinitions.Sections;

namespace Sage.PL.FK.Api.ApplicationLayer.Implementations
{
	public class FkApplicationRootUserSettings : Category, IApplicationRootUserSettings
	{
		[Section("Weryfikacja rachunków bankowych kontrahenta", 13)]
		public ContractorBankAccountsVerification ContractorBankAccountsVerification { get; set; }

		[Section("Wiersz filtrowania w CardIndeksie", 16)]
		public CardIndices CardIndices { get; set; }
	}
}
