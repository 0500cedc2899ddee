using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;

namespace ElvaRo.WPF.BindableCharting
{
	/// <summary>
	/// Layout of a legend box for one frame: the views' CalculateLegendBoxRenderingSpecs and
	/// LegendBoxLayoutCalculator fill it, the chart's legend drawing reads it. The constructor takes
	/// the fonts and the item sizes from the legend box, scaled by the DPI coefficient.
	/// </summary>
	internal class LegendBoxRenderingSpecsBase
	{
		internal int iX, iY, iW, iH;
		/// <summary> Space between the legend box edge and its items: the border and one gap. </summary>
		internal int iBounds;
		internal int iRowH, iRowCount, iColumnW, iColumnCount;
		/// <summary> Height of the tallest item text. </summary>
		internal int iItemTextH;
		internal int iLegendBoxIconWidth, iLegendBoxIconHeight;
		internal float fSeriesLBWidth;
		internal int iSeriesLBHeight;
		internal int iCategoryWidthMax;
		internal int iTitleRowMaxCount;
		internal int iTitleBoxMinWidth, iTitleBoxMinHeight, iUnitBoxMinWidth, iUnitBoxMinHeight;
		internal bool bDrawPaletteScale;
		internal bool bHasOnlyPaletteSeries;
		internal PointInt pointTitleStartOffset, pointUnitTextStartOffset, pointScaleBoxStartOffset;
		internal SharedFont fontSeriesTitle, fontCategory, fontUnitsText, fontValueText;

		internal bool bShowAreaSeriesCategory, bShowLineSeriesCategory, bShowSectorsCategory, bShowIntensitySeriesCategory;

		internal LegendBoxRenderingSpecsBase(LegendBoxBase legendBox, LightningChart.delegateMeasureString measureString, float dpiCoeff, int itemTextHeight)
		{
			fontSeriesTitle = legendBox.m_fontSeriesTitle;
			fontUnitsText = legendBox.m_fontUnitsText;
			fontValueText = legendBox.m_fontValueText;
			fontCategory = legendBox.m_fontSeriesTitle;
			iItemTextH = itemTextHeight;
			iLegendBoxIconWidth = (int)Math.Round(legendBox.m_iLegendBoxIconWidth * dpiCoeff);
			iLegendBoxIconHeight = (int)Math.Round(legendBox.m_iLegendBoxIconHeight * dpiCoeff);
			iBounds = legendBox.m_iBorderWidth + 5;
			// A row holds the text with a gap above and below, the checkbox and the icon.
			const int ciSpace = LegendBoxLayoutCalculator.ciSpace;
			iRowH = itemTextHeight + ciSpace * 2;
			if (legendBox.m_bShowCheckboxes)
				iRowH = Math.Max(iRowH, legendBox.m_iLegendBoxCheckBoxSize + ciSpace);
			if (legendBox.m_bShowIcons)
				iRowH = Math.Max(iRowH, iLegendBoxIconHeight + ciSpace);
		}

		/// <summary>
		/// Height of the text in the font, whole pixels rounded up; with no text, of a line of it.
		/// </summary>
		internal static int TextHeight(SharedFont font, LightningChart.delegateMeasureString measureString, string text = "Ag")
		{
			if (string.IsNullOrEmpty(text))
				text = "Ag";
			return (int)Math.Ceiling(measureString(text, font).Height);
		}
	}
}
