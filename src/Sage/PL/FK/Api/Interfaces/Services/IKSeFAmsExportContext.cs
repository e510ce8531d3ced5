/*
 * Read-only context passed to each IKSeFInvoiceAmsDataProvider call that takes one: the accounts
 * plan, the contractor dictionary identifier and the import settings.
 */
using System.Collections.Generic;
using Sage.PL.Common.Business.Interfaces.Common;
using Sage.PL.FK.Api.Interfaces.DTO;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	public interface IKSeFAmsExportContext
	{
		List<AccountsPlanDTO> AccountsPlan { get; }
		Identifier ContractorDictionaryIdentifier { get; }
		KSeFImportSettingsDTO ImportSettings { get; }
	}
}
