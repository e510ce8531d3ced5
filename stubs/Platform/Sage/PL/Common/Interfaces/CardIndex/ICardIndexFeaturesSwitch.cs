// Stand-in for the platform's card-index features switch, which the host reads from the module.
namespace Sage.PL.Common.Interfaces.CardIndex
{
	public interface ICardIndexFeaturesSwitch
	{
		bool AdditionalFieldsAvailable { get; }
		bool ViewLayoutManagementAvailable { get; }
		bool NewFormsCardIndexAvailable { get; }
		bool AllowNewFilterExcel { get; }
		bool NewDocumentFormsAvailable { get; }
		bool AdditionalDocumentsFieldsAvailable { get; }
		bool VisibilityPrintTemplates { get; }
		bool UseAlternativeView { get; }
	}
}
