using System.Drawing;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;

namespace Sage.PL.FK.Api.Interfaces.Services
{
	/// <summary>
	/// The common layout of the module's PDF reports: sizes, fonts and the page header and footer bands.
	/// </summary>
	public interface IPdfReportLayout
	{
		float WidthFPortrait { get; set; }
		float WidthFLandscape { get; set; }
		float RowHeightF { get; set; }
		PointF TableLocationF { get; set; }
		PointF TableHeaderLocationF { get; set; }
		PaddingInfo Padding { get; set; }
		PaddingInfo TitlePadding { get; set; }
		Font FontBold { get; set; }
		Font FontRegular { get; set; }
		Font FontTitle { get; set; }

		TopMarginBand GetTopMarginBandPortrait(int yearId);
		TopMarginBand GetTopMarginBandLandscape(int yearId);
		BottomMarginBand GetBottomMarginBandPortrait();
		BottomMarginBand GetBottomMarginBandLandscape();
	}
}
