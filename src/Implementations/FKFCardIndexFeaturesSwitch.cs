/*
 * Card index feature switch with every listed feature on by default; each flag has a setter, so a
 * caller can turn one off after construction.
 */
using Sage.PL.Common.Interfaces.CardIndex;
using Sage.PL.FK.Api.Interfaces.Providers;

namespace Sage.PL.FK.Api.ApplicationLayer.Implementations
{
	public class FKFCardIndexFeaturesSwitch : IFKFCardIndexFeaturesSwitch, ICardIndexFeaturesSwitch
	{
		public bool AdditionalFieldsAvailable { get; set; } = true;
		public bool ViewLayoutManagementAvailable { get; set; } = true;
		public bool NewFormsCardIndexAvailable { get; set; }  = true;
		public bool AllowNewFilterExcel { get; set; } = true;
		public bool NewDocumentFormsAvailable { get; set; } = true;
		public bool AdditionalDocumentsFieldsAvailable { get; set; } = true;
		public bool VisibilityPrintTemplates { get; set; } = true;
		public bool UseAlternativeView { get; set; } = true;
	}
}
