// Legend-box layout of one frame for the 3D, pie-3D, polar and Smith legend passes: the views work it out
// (anazk / DrawImgBuffers), the chart's legend passes read it. Only the members the chart passes read or the
// views write are here (an alternative name beside some members).
using System;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Views;

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Layout of a 3D or pie-3D legend box. The constructor takes the fonts and the item sizes from the
    /// legend box, scaled by the DPI coefficient.
    /// </summary>
    internal class LegendBoxRenderingSpecsBase
    {
        internal int amvmf, amzlc, amzld, amzle; // iX, iY, iW, iH
        /// <summary> Space between the legend box edge and its items: the border and one gap. </summary>
        internal int amzlf;
        internal int amzlg, amzlh, amzli, amzlj; // iRowCount, iRowH, iColumnCount, iColumnW
        /// <summary> Height of the tallest item text. </summary>
        internal int amzlk;
        internal int amzll; // iTitleRowMaxCount
        internal int amzln; // iTitleBoxMinHeight
        internal SharedFont amzlw, amzlx; // fontCategory, fontSeriesTitle
        internal PointInt amzma, amzmb, amzmc; // pointTitleStartOffset, pointScaleBoxStartOffset, pointUnitTextStartOffset
        internal int amzmd, amzme; // iLegendBoxIconWidth, iLegendBoxIconHeight
        /// <summary> Sizes the views measure while laying the box out (ViewBase, ViewPie3D, View3D.CameraAndLayout). </summary>
        internal float fSeriesLBWidth;
        internal int iSeriesLBHeight;
        internal int iCategoryWidthMax;
        internal int iTitleBoxMinWidth, iUnitBoxMinWidth, iUnitBoxMinHeight;
        internal SharedFont fontUnitsText, fontValueText;

        internal LegendBoxRenderingSpecsBase(LegendBoxBase legendBox, LightningChart.TextMeasureHandler measureString, float dpiCoeff, int itemTextHeight)
        {
            amzlx = legendBox.m_fontSeriesTitle;
            fontUnitsText = legendBox.m_fontUnitsText;
            fontValueText = legendBox.m_fontValueText;
            amzlw = legendBox.m_fontSeriesTitle;
            amzlk = itemTextHeight;
            amzmd = (int)Math.Round(legendBox.m_iIconSizeWidth * dpiCoeff);
            amzme = (int)Math.Round(legendBox.m_iIconSizeHeight * dpiCoeff);
            amzlf = legendBox.m_iBorderWidth + 5;
            amzlh = RowHeight(legendBox, amzme, itemTextHeight);
        }

        /// <summary>
        /// A row holds the text with a gap above and below, the checkbox and the icon (LegendBoxLayoutCalculator.ciSpace = 4).
        /// </summary>
        internal static int RowHeight(LegendBoxBase legendBox, int iconHeight, int itemTextHeight)
        {
            const int ciSpace = 4;
            int rowH = itemTextHeight + ciSpace * 2;
            if (legendBox.m_bShowCheckboxes)
                rowH = Math.Max(rowH, legendBox.m_iLegendBoxCheckBoxSize + ciSpace);
            if (legendBox.m_bShowIcons)
                rowH = Math.Max(rowH, iconHeight + ciSpace);
            return rowH;
        }

        /// <summary>
        /// Height of the text in the font, whole pixels rounded up; with no text, of a line of it.
        /// </summary>
        internal static int TextHeight(SharedFont font, LightningChart.TextMeasureHandler measureString, string text = "Ag")
        {
            if (string.IsNullOrEmpty(text))
                text = "Ag";
            return (int)Math.Ceiling(measureString(text, font).Height);
        }
    }
}

/// <summary>
/// Layout of a 3D legend box: which series-type headings and surface scales it shows.
/// </summary>
internal class tasqk : ElvaRo.WPF.ChartingMVVM.LegendBoxRenderingSpecsBase
{
    internal bool amzmn, amzmw, amzmy, amzmz; // bShowBarSeriesCategory, bHasOnlySurfaceSeries, bShowPointLineSeriesCategory, bShowWaterfallSeriesCategory
    internal bool amzna, amznb, amznc; // bShowSurfaceGridSeriesCategory, bShowSurfaceMeshSeriesCategory, bShowSurfaceScales

    internal tasqk(ElvaRo.WPF.ChartingMVVM.Views.View3D.LegendBox3D legendBox, ElvaRo.WPF.ChartingMVVM.LightningChart.TextMeasureHandler measureString, float dpiCoeff, int itemTextHeight)
        : base(legendBox, measureString, dpiCoeff, itemTextHeight)
    {
        amzlw = legendBox.m_fontCategory;
    }
}

/// <summary>
/// Layout of a 3D pie legend box.
/// </summary>
internal class tasql : ElvaRo.WPF.ChartingMVVM.LegendBoxRenderingSpecsBase
{
    internal tasql(ElvaRo.WPF.ChartingMVVM.Views.LegendBoxBase legendBox, ElvaRo.WPF.ChartingMVVM.LightningChart.TextMeasureHandler measureString, float dpiCoeff, int maxHeightOfSliceTitle)
        : base(legendBox, measureString, dpiCoeff, maxHeightOfSliceTitle)
    {
    }
}

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Layout of a polar legend box, under the names the chart's polar pass (RenderLegendBoxPolar)
    /// reads. The pass keeps its own 5 px margin.
    /// </summary>
    internal class LegendBoxLayoutInfo
    {
        internal int LegendArea, ContentSize, TotalWidth, TotalHeight; // iX, iY, iW, iH
        internal int RowCount, RowHeight, ColumnCount, ColumnWidth; // iRowCount, iRowH, iColumnCount, iColumnW
        internal int ItemHeight; // iItemTextH
        internal int PaletteWidth; // iTitleRowMaxCount
        internal int PaletteHeight; // iTitleBoxMinWidth
        internal bool CheckBoxOffset, ColumnSpacing; // bDrawPaletteScale, bHasOnlyPaletteSeries
        internal bool HasAreaSeries, HasLineSeries, HasSectors, HasIntensitySeries; // bShowAreaSeriesCategory, bShowLineSeriesCategory, bShowSectorsCategory, bShowIntensitySeriesCategory
        internal SharedFont HeaderHeight, ItemTextStyle; // fontCategory, fontSeriesTitle
        internal PointInt CurrentOffset, PaletteOffsetX, PaletteOffsetY; // pointTitleStartOffset, pointScaleBoxStartOffset, pointUnitTextStartOffset

        internal LegendBoxLayoutInfo(Views.ViewPolar.LegendBoxPolar legendBox, LightningChart.TextMeasureHandler measureString, float dpiCoeff, int itemTextHeight)
        {
            ItemTextStyle = legendBox.m_fontSeriesTitle;
            HeaderHeight = legendBox.m_fontFamilyCategoryRef;
            ItemHeight = itemTextHeight;
            RowHeight = LegendBoxRenderingSpecsBase.RowHeight(legendBox, (int)Math.Round(legendBox.m_iIconSizeHeight * dpiCoeff), itemTextHeight);
        }
    }

    /// <summary>
    /// Layout of a Smith legend box, under the names the chart's Smith pass (renderSmithLegendBox) reads.
    /// </summary>
    internal class LegendBoxLayoutContext
    {
        internal int m_position, m_size, m_borderStyle, m_borderWidth; // iX, iY, iW, iH
        internal int m_dpiScale; // iBounds
        internal int m_nRowCount, m_nCellHeight, m_nColumnCount, m_nCellWidth; // iRowCount, iRowH, iColumnCount, iColumnW
        internal int m_nMarkSize; // iItemTextH
        internal SharedFont m_textStyle; // fontSeriesTitle

        internal LegendBoxLayoutContext(LegendBoxBase legendBox, LightningChart.TextMeasureHandler measureString, float dpiCoeff, int itemTextHeight)
        {
            m_textStyle = legendBox.m_fontSeriesTitle;
            m_nMarkSize = itemTextHeight;
            m_dpiScale = legendBox.m_iBorderWidth + 5;
            m_nCellHeight = LegendBoxRenderingSpecsBase.RowHeight(legendBox, (int)Math.Round(legendBox.m_iIconSizeHeight * dpiCoeff), itemTextHeight);
        }
    }
}
