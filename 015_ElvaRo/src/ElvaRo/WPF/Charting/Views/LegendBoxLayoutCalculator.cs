/*
 * Sizes and places chart legend boxes. For an XY view it measures each box's rows and columns from
 * the series, intensity series and persistence layers assigned to it, positions the box, and then
 * collects the space the boxes take at the chart edges and in Y-axis slots.
 * CalculateLegendBoxesLayouts runs this in a fixed order: size every box, compute margins and
 * gaps, place every box, then compute margins and gaps again, because placement reads the sizes
 * written into each box's m_renderingSpecs. The instance keeps the current view and the last
 * client size it placed boxes for, so a resized chart and an unchanged one take different
 * placement branches. The static helpers measure palette scales, unit texts and value labels,
 * compute inner offsets, format palette values, map a LegendBoxPosition to client coordinates, and
 * size and place boxes of non-XY views.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using ElvaRo.WPF.Charting.SeriesPolar;
using ElvaRo.WPF.Charting.SeriesXY;
using ElvaRo.WPF.Charting.Titles;
using ElvaRo.WPF.Charting.Views.ViewXY;
using LanneRen = ElvaRo.WPF.Charting.LightningChart;

namespace ElvaRo.WPF.Charting.Views
{
    /// <summary>
    /// One instance works on one view at a time. CalculateMarginsAndGaps dereferences m_viewXY.
    /// That field stays null until the first CalculateLegendBoxesLayouts call and is set back to
    /// null by Dispose, so the public margins method only works between those two calls.
    /// </summary>
    internal class LegendBoxLayoutCalculator
    {
        #region Non-public constants

        /// <summary>
        /// Category header texts measured for SeriesType categorization. Each one is measured at
        /// most once per box per pass, because every series-type loop stops at the first shown
        /// series of that type assigned to the box.
        /// </summary>
        internal const string FreeformPointLineSeriesCategoryTitle = "Freeform lines";
        internal const string PointLineSeriesCategoryTitle = "Point lines";
        internal const string SampleDataSeriesCategoryTitle = "Sample data";
        internal const string SampleDataBlockSeriesCategoryTitle = "Sample data block";
        internal const string ConstantLineSeriesCategoryTitle = "Constant lines";
        internal const string BarSeriesCategoryTitle = "Bars";
        internal const string BandsCategoryTitle = "Bands";
        internal const string AreasCategoryTitle = "Areas";
        internal const string HighLowsCategoryTitle = "High/Low's";
        internal const string IntesityGridSeriesCategoryTitle = "Intensity grids";
        internal const string IntesityMeshSeriesCategoryTitle = "Intensity meshes";
        internal const string PolygonCategoryTitle = "Polygons";
        internal const string PersistenceIntensityCategoryTitle = "Persistence layers";
        internal const string StockCategoryTitle = "Stock";
        internal const string LineCollectionCategoryTitle = "Line Collection";
        internal const string ImageLayerCategoryTitle = "ImageLayer";

        /// <summary>
        /// Base spacing unit. CalculateSizeOfXYLegendBox scales it by dpiCoeff for the row height:
        /// 4 at a coefficient of 1.5 gives 6. The width, offset and palette helpers receive the
        /// unscaled value of 4.
        /// </summary>
        internal const int ciSpace = 4;

        #endregion


        /// <summary>
        /// Set at the start of each CalculateLegendBoxesLayouts call. Every instance method reads
        /// it, so none of them may run before that call.
        /// </summary>
        private ElvaRo.WPF.Charting.Views.ViewXY.ViewXY m_viewXY = null;
        /// <summary>
        /// Client width and height, truncated to int by both the sizing and the placement step.
        /// CalculateLayout passes them to CalculateLegendBoxPosition and uses them for the drag
        /// ratios.
        /// </summary>
        private int m_iClientSizeW = 0;
        private int m_iClientSizeH = 0;

        /// <summary>
        /// Starts at double.MinValue, so for any real client size the first CalculateLayout call
        /// sees a size change and places boxes from their LegendBoxPosition rather than from drag
        /// state.
        /// </summary>
        private double m_dChartPreviousHeight = double.MinValue;
        private double m_dChartPreviousWidth = double.MinValue;

        /// <summary>
        /// Largest extent of any box at each chart edge, written by CalculateMarginsAndGaps. They
        /// are reset to zero only when auto spacing is on, so with it off they keep whatever values
        /// they last had.
        /// </summary>
        internal float m_fMarginTop = 0;
        internal float m_fMarginRight = 0;
        internal float m_fMarginBottom = 0;
        internal float m_fMarginLeft = 0;
        /// <summary>
        /// Gap heights above and below the graph area. There is one slot per Y segment, one per
        /// stacked Y axis, or a single slot for layered axes, and GetSegmentIndex chooses the slot
        /// for a box.
        /// </summary>
        internal float[] m_aGapsTop = null;
        internal float[] m_aGapsBottom = null;
        internal float m_fTotalXAxisHeight = 0;


        #region Public methods

        public LegendBoxLayoutCalculator()
        {}

        /// <summary>
        /// Entry point for an XY view. width and height are the client size. bounds sets a minimum
        /// row height and is stored in the specs. dpiCoeff scales the checkbox size and the row
        /// spacing. Every box is sized before any box is placed, because placement centres and
        /// aligns boxes by the iW and iH that sizing writes into their specs.
        /// </summary>
        public void CalculateLegendBoxesLayouts(ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY, LightningChart.delegateMeasureString measureString, double width, double height, int bounds, float dpiCoeff)
        {
            // The view is stored first because every private helper reads m_viewXY. A null or
            // empty box list returns before the margins are touched, so the margin and gap fields
            // keep their previous values.
            m_viewXY = viewXY;
            if (m_viewXY.m_listLegendBoxes == null || m_viewXY.m_listLegendBoxes.Count < 1)
                return;
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
            {
                // Each box is linked to this view before it is sized. Null entries are skipped
                // here, and CalculateSizeOfXYLegendBox also returns early for them.
                if (m_viewXY.m_listLegendBoxes[i] != null)
                    m_viewXY.m_listLegendBoxes[i].SetNewParent(m_viewXY);

                // The checkbox size is rebuilt from its base on every pass, so repeated passes do
                // not compound the scaling: a base of 12 at a coefficient of 1.25 gives (int)15.0
                // = 15 each time.
                if (m_viewXY.m_listLegendBoxes[i] != null)
                    m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSize = (int)(m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * dpiCoeff);
                // Called for every index, including null and hidden boxes; the success flag it
                // returns is ignored.
                CalculateSizeOfXYLegendBox(i, measureString, width, height, bounds, dpiCoeff);
            }

            // First margins pass. It reads the widths and heights just written into each box's
            // m_renderingSpecs.
            CalculateMarginsAndGaps();

            // Placement uses renderingSpecs.iW and iH from the sizing loop above, so this loop
            // must run after it.
            for (int i = 0; i < m_viewXY.m_listLegendBoxes.Count; i++)
                CalculateLayout(i, measureString, width, height, bounds);

            // Margins and gaps are computed again after every box has been placed, from the same
            // specs sizes and positions the boxes now hold.
            CalculateMarginsAndGaps();
        } // End: CalculateLegendBoxesLayouts()

        /// <summary>
        /// Only drops the view reference. The margin, gap and previous-size fields are left as they
        /// were.
        /// </summary>
        public void Dispose()
        {
            m_viewXY = null;
        }

        /// <summary>
        /// Computes how much space legend boxes need at each chart edge and in each Y slot. Nothing
        /// changes unless the view's m_bAutoSpaceLegendBoxes is set. When it is set, all four
        /// margins restart at zero and each ends as the largest extent among the boxes at that
        /// edge.
        /// </summary>
        public void CalculateMarginsAndGaps()
        {
            if (m_viewXY.m_bAutoSpaceLegendBoxes)
            {
                m_fMarginTop = 0;
                m_fMarginRight = 0;
                m_fMarginBottom = 0;
                m_fMarginLeft = 0;

                // Gap slots and the graph-side margins are filled only when a gap array was
                // allocated for the current Y layout.
                bool bDoYAxesMarginsAndGaps = false;
                // Defaults to Layered when the view has no axis layout. In that case the flag
                // stays false and the gap arrays are set to null below.
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                    // Segmented layouts get one slot per segment, but only when the segment list
                    // is non-empty. An empty segmented list leaves the arrays from the previous
                    // call in place and the flag false.
                    if (yAxesLayout == YAxesLayout.Segmented && m_viewXY.m_axisLayout.m_listYAxisSegments != null && 0 < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                    {
                        // New arrays start at zero, so each slot ends as the tallest box assigned
                        // to it.
                        m_aGapsTop = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        m_aGapsBottom = new float[m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        bDoYAxesMarginsAndGaps = true;
                    }
                    else if (yAxesLayout == YAxesLayout.Layered)
                    {
                        // Layered axes share a single plot area, so a single slot holds the top
                        // gap and a single slot holds the bottom gap.
                        m_aGapsTop = new float[1];
                        m_aGapsBottom = new float[1];
                        bDoYAxesMarginsAndGaps = true;
                    }
                    else if (yAxesLayout == YAxesLayout.Stacked)
                    {
                        // Stacked layouts get one slot per Y axis. With no Y axes the arrays keep
                        // their old contents and no gaps are recorded.
                        if (m_viewXY.m_listYAxes != null && 0 < m_viewXY.m_listYAxes.Count)
                        {
                            m_aGapsTop = new float[m_viewXY.m_listYAxes.Count];
                            m_aGapsBottom = new float[m_viewXY.m_listYAxes.Count];
                            bDoYAxesMarginsAndGaps = true;
                        }
                    }
                }
                else
                {
                    // Without an axis layout the gap arrays become null, so code that reads
                    // m_aGapsTop or m_aGapsBottom must handle null.
                    m_aGapsTop = null;
                    m_aGapsBottom = null;
                }

                if (m_viewXY.m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY legendBox in m_viewXY.m_listLegendBoxes)
                    {
                        if (legendBox == null)
                            continue;
                        // The top and bottom extents include the border on both sides: a specs
                        // height of 40 with a border of 2 gives 44.
                        int iH = legendBox.m_renderingSpecs.iH + legendBox.m_iBorderWidth * 2;
                        int iW = legendBox.m_renderingSpecs.iW + legendBox.m_iBorderWidth * 2;
                        // Positions are grouped by the edge they occupy, and each case keeps the
                        // running maximum for that edge.
                        switch (legendBox.m_position)
                        {
                            case LegendBoxPosition.TopLeft:
                            case LegendBoxPosition.TopCenter:
                            case LegendBoxPosition.TopRight:
                                if (m_fMarginTop < iH)
                                    m_fMarginTop = iH;
                                break;

                            case LegendBoxPosition.BottomLeft:
                            case LegendBoxPosition.BottomCenter:
                            case LegendBoxPosition.BottomRight:
                                if (m_fMarginBottom < iH)
                                    m_fMarginBottom = iH;
                                break;

                            case LegendBoxPosition.LeftCenter:
                                // Side margins use the specs width without the border, unlike the
                                // top and bottom heights above.
                                if (m_fMarginLeft < legendBox.m_renderingSpecs.iW)
                                    m_fMarginLeft = legendBox.m_renderingSpecs.iW;
                                break;

                            case LegendBoxPosition.GraphLeftMarginCenter:
                                // Boxes centred in a graph side margin widen that margin only when
                                // gap arrays exist for the layout.
                                if (bDoYAxesMarginsAndGaps && m_fMarginLeft < legendBox.m_renderingSpecs.iW)
                                    m_fMarginLeft = legendBox.m_renderingSpecs.iW;
                                break;

                            case LegendBoxPosition.RightCenter:
                                if (m_fMarginRight < legendBox.m_renderingSpecs.iW)
                                    m_fMarginRight = legendBox.m_renderingSpecs.iW;
                                break;

                            case LegendBoxPosition.GraphRightMarginCenter:
                                if (bDoYAxesMarginsAndGaps && m_fMarginRight < legendBox.m_renderingSpecs.iW)
                                    m_fMarginRight = legendBox.m_renderingSpecs.iW;
                                break;

                            case LegendBoxPosition.GraphTopLeft:
                            case LegendBoxPosition.GraphTopCenter:
                            case LegendBoxPosition.GraphTopRight:
                                if (bDoYAxesMarginsAndGaps)
                                {
                                    // Boxes along the graph's top grow the gap of their Y slot
                                    // rather than the chart's top margin. For example, boxes 30
                                    // and 44 high in segment 1 leave m_aGapsTop[1] at 44.
                                    int segIndex = GetSegmentIndex(yAxesLayout, legendBox);
                                    if (m_aGapsTop[segIndex] < iH)
                                        m_aGapsTop[segIndex] = iH;
                                }
                                break;

                            case LegendBoxPosition.GraphBottomLeft:
                            case LegendBoxPosition.GraphBottomCenter:
                            case LegendBoxPosition.GraphBottomRight:
                                if (bDoYAxesMarginsAndGaps)
                                {
                                    // Same rule for boxes along the graph's bottom, using
                                    // m_aGapsBottom with the same slot index.
                                    int segIndex = GetSegmentIndex(yAxesLayout, legendBox);
                                    if (m_aGapsBottom[segIndex] < iH)
                                        m_aGapsBottom[segIndex] = iH;
                                }
                                break;

                            // Manual boxes float wherever they are placed and reserve no margin or
                            // gap.
                            case LegendBoxPosition.Manual:
                                break;
                        }
                    }
                }
            }
        } // End: CalculateMarginsAndGaps()

        #endregion


        #region Non-public methods

        /// <summary>
        /// Maps a box to its gap slot. Layered always uses slot 0. Stacked uses the box's index
        /// when it is within the Y-axis count, and 0 otherwise. Segmented does the same within the
        /// segment count.
        /// </summary>
        private int GetSegmentIndex(YAxesLayout yAxesLayout, LegendBoxXY legendBox)
        {
            if (yAxesLayout == YAxesLayout.Layered)
            {
                return 0;
            }
            else if (yAxesLayout == YAxesLayout.Stacked)
            {
                // The index is checked against the Y-axis count, which is the same length used to
                // allocate the gap arrays for Stacked, so the returned index stays inside them.
                if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_viewXY.m_listYAxes.Count)
                    return legendBox.m_iSegmentIndex;
            }
            else if (yAxesLayout == YAxesLayout.Segmented)
            {
                // The segment count is the length of the gap arrays for Segmented, so the same
                // bound keeps the index in range.
                if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                    return legendBox.m_iSegmentIndex;
            }
            // Also reached for any layout value other than the three handled above.
            return 0;
        }

        /// <summary>
        /// Measures one box and writes its size, grid and inner offsets into a new specs object.
        /// The row height comes from the item text, category font, checkbox and bounds. Column
        /// width and the row and column counts come from CalculateXYLegendBoxSize. The outer size
        /// is derived from the grid when the box auto-sizes; otherwise the box keeps its own size
        /// and the scroll bar ranges are updated. Returns false for null or hidden boxes and true
        /// otherwise.
        /// </summary>
        private bool CalculateSizeOfXYLegendBox(int index, LightningChart.delegateMeasureString measureString, double width, double height, int bounds, float dpiCoeff)
        {
            // The client size is stored on the instance, truncated to int, because
            // CalculateXYLegendBoxSize compares the grid against it when deciding whether to wrap
            // rows or columns.
            m_iClientSizeW = (int)width;
            m_iClientSizeH = (int)height;

            LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
            if (legendBox == null)
                return false;

            SharedFont itemTextFont = legendBox.m_fontSeriesTitle;

            int iItemTextH = LegendBoxRenderingSpecsBase.TextHeight(itemTextFont, measureString); 
            // The specs object is replaced before the visibility check. A hidden box therefore
            // gets a fresh specs object, but none of the size fields that are set later in this
            // method.
            legendBox.m_renderingSpecs = new LegendBoxXYRenderingSpecs(legendBox, measureString, dpiCoeff, iItemTextH);

            if (!legendBox.m_bVisible)
                return false;

            int iTB_MinH = 0;   // iTitleBoxMinHeight
            int unitBoxMinHeight = 0;
            int valueTextMinHeight = 0;
            // Running maxima over the intensity and persistence items: the widest item and the
            // item row height. Both feed the column width and the row height after the loop.
            float seriesRowMaxWidth = 0;
            int seriesRowHeight = 0;
            // Greatest number of lines in any intensity or persistence title, counted by splitting
            // on '\n'.
            int titleRowMaxCount = 0;

            PointInt pointTitleStartOffset = new PointInt();
            PointInt pointScaleBoxStartOffset = new PointInt();
            PointInt pointUnitTextStartOffset = new PointInt();

            SharedFont fontCategory = legendBox.m_fontCategory;
            SharedFont fontUnitsText = legendBox.m_fontUnitsText;
            SharedFont fontValueText = legendBox.m_fontValueText;

            // DPI-scaled spacing: ciSpace 4 at a coefficient of 1.5 gives 6, so a text height of
            // 14 makes a row 20 high.
            int space = (int)(ciSpace * dpiCoeff);
            int iRowH = iItemTextH + space;
            // With categorization, the row height is the taller of the item text and the category
            // text, with no added spacing: 14 and 16 give 16.
            if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
            {
                iRowH = Math.Max(iItemTextH, LegendBoxRenderingSpecsBase.TextHeight(fontCategory, measureString));
            }
            // Checkboxes or icons raise the row height to the checkbox size plus spacing, for
            // example 18 + 6 = 24.
            if (legendBox.m_bShowCheckboxes || legendBox.m_bShowIcons)
                iRowH = Math.Max(iRowH, legendBox.m_iLegendBoxCheckBoxSize + space);

            // Creates the layer list on the view when it is missing, so the concatenation below
            // never sees null. This changes the view itself.
            if (m_viewXY.m_listPersistentRenderingLayers == null)
                m_viewXY.m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            // The intensity series for this box come first, followed by every persistent layer of
            // the view regardless of box index. CalculateLayout rebuilds the list in the same
            // order for drawing.
            List<IntensitySeriesBase> listIntensity = new List<IntensitySeriesBase>(m_viewXY.GetAllIntensitySeries(index));
            List<object> listIntensityAndPersistentSeries = new List<object>(listIntensity.Count + m_viewXY.m_listPersistentRenderingLayers.Count);
            listIntensityAndPersistentSeries.AddRange(listIntensity);
            listIntensityAndPersistentSeries.AddRange(m_viewXY.m_listPersistentRenderingLayers.ToArray());
            // Counts persistence intensity layers, including those whose text is hidden, because
            // the increment happens before the visibility check. The vertical SeriesType layout
            // adds one header row when this count is above zero.
            int iPersistenceIntensityCount = 0;

            // The palette scale is measured only when the box has a visible intensity scale and
            // there is at least one intensity series or persistence layer.
            bool bIsPaletteScaleVisible = legendBox.m_legendBoxIntensityScale != null && legendBox.m_legendBoxIntensityScale.m_bVisible && 0 < listIntensityAndPersistentSeries.Count;
            // Cleared as soon as any shown series is not an intensity series. The width helper
            // then adds icon room for vertical items.
            bool bHasOnlyIntensitySeries = true;
            IList<SeriesBaseXY> listAllSeries = m_viewXY.GetAll2DSeries(index);
            foreach (SeriesBaseXY series in listAllSeries)
            {
                if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
                {
                    bHasOnlyIntensitySeries = false;
                    break;
                }
            }

            // Palette items are measured only when intensity series or layers exist; otherwise the
            // offsets stay at zero.
            if (0 < listIntensityAndPersistentSeries.Count)
            {
                int titleBoxMinWidth = 0;
                int unitBoxMinWidth = 0;
                int valueTextMinWidth = 0;

                int valueTextLeftWidth = 0;
                int valueTextRightWidth = 0;
                int valueMinTextHeight = 0;
                int valueMaxTextHeight = 0;

                // Scale border counted on both sides.
                int nScaleBorderWidth_2 = legendBox.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
                bool visibleLabelsOnPalette = false;

                foreach (object series in listIntensityAndPersistentSeries)
                {
                    ValueRangePalette palette = null;
                    BorderedFilledTitle seriesTitle = null;
                    string strUnitText = "";
                    if (series is IntensitySeriesBase)
                    {
                        IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                        // Intensity series hidden from the legend are skipped and add nothing to
                        // the maxima.
                        if (!intSeries.m_bShowInLegendBox)
                            continue;

                        palette = intSeries.m_palette;
                        seriesTitle = intSeries.m_title;
                        strUnitText = intSeries.m_strUnitsText;
                    }
                    else if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        // Counted before the text check below, so hidden layers are included.
                        iPersistenceIntensityCount++;

                        PersistentSeriesRenderingIntensityLayer layer = series as PersistentSeriesRenderingIntensityLayer;
                        if (!layer.m_bShowTextInLegendBox)
                            continue;

                        palette = layer.m_palette;
                        seriesTitle = layer.m_titleItem.m_borderedFilledTitle;
                        strUnitText = layer.m_strUnitsText;
                    }
                    else
                    {
                        continue;
                    }

                    // With the scale visible, each item raises the title, unit, value and row
                    // maxima passed by reference, so after the loop they hold the maxima over all
                    // items. The row height is assigned rather than raised, so it reflects the
                    // last item measured.
                    if (bIsPaletteScaleVisible)
                    {
                        CalculateLegendBoxItemSizesForIntensityAndPersistence(
                            legendBox, legendBox.m_legendBoxIntensityScale, bHasOnlyIntensitySeries, legendBox.m_layout, ciSpace,
                            itemTextFont, fontUnitsText, fontValueText, nScaleBorderWidth_2, series,
                            palette, seriesTitle, strUnitText, measureString,
                            ref titleBoxMinWidth, ref iTB_MinH,
                            ref unitBoxMinWidth, ref unitBoxMinHeight,
                            ref valueTextMinWidth, ref valueTextMinHeight,
                            ref valueTextLeftWidth, ref valueTextRightWidth,
                            ref valueMinTextHeight, ref valueMaxTextHeight,
                            ref seriesRowMaxWidth, ref seriesRowHeight,
                            ref titleRowMaxCount);

                        // Becomes true once any measured palette has a visible label. It selects
                        // how the unit text offset is computed.
                        visibleLabelsOnPalette |= VisibleLabelsOnPalette(palette);
                    }
                    else
                    {
                        // Just calculate title width and height
                        string[] titleRows = seriesTitle.m_strTitleText.Split(new char[] {'\n'});
                        // Without a scale only the title line count is tracked; the width comes
                        // later from CalculateXYLegendBoxSize.
                        if (titleRowMaxCount < titleRows.Length)
                            titleRowMaxCount = titleRows.Length;
                    }
                }

                // Calculate offsets
                if (bIsPaletteScaleVisible)
                {
                    // Offsets are computed once from the maxima, so every intensity item in the
                    // box shares the same title, scale and unit positions.
                    CalculateLegendBoxOffsetForTitleScaleAndLabels(legendBox, legendBox.m_legendBoxIntensityScale,
                        titleBoxMinWidth, iTB_MinH,
                        unitBoxMinWidth, unitBoxMinHeight,
                        valueTextMinWidth, valueTextMinHeight,
                        valueTextLeftWidth, valueTextRightWidth,
                        valueMinTextHeight, valueMaxTextHeight,
                        (int)seriesRowMaxWidth, seriesRowHeight,
                        visibleLabelsOnPalette, fontUnitsText, nScaleBorderWidth_2, measureString,
                        ref pointTitleStartOffset, ref pointScaleBoxStartOffset, ref pointUnitTextStartOffset);
                }
                else
                {
                    // Item height is calculated from title and checkboxes
                    if (legendBox.m_bShowCheckboxes)
                    {
                        // Title after the checkbox plus 8, centred vertically in the row using
                        // integer halves: row 24 and text 14 give 12 - 7 = 5.
                        pointTitleStartOffset.X = legendBox.m_iLegendBoxCheckBoxSize + 8;
                        pointTitleStartOffset.Y = (int)(iRowH / 2 - iItemTextH / 2);
                    }
                }
            }

            // The row height has a floor of 5 + 2 * bounds (bounds 3 gives 11) and is then raised
            // to the tallest intensity item.
            iRowH = Math.Max(iRowH, 5 + bounds * 2);
            iRowH = Math.Max(iRowH, seriesRowHeight);

            int iColumnCount, iRowCount, iColumnW;
            // Defaults of one. CalculateXYLegendBoxSize overwrites them through ref, and the
            // column width only grows from there.
            iColumnCount = iRowCount = iColumnW = 1;
            CalculateXYLegendBoxSize(legendBox, m_viewXY, m_iClientSizeW, m_iClientSizeH,
                listAllSeries, measureString, (int)seriesRowMaxWidth, itemTextFont, fontCategory, 
                iRowH, listIntensityAndPersistentSeries, iPersistenceIntensityCount, index, ref iColumnCount, ref iRowCount, ref iColumnW);

            int iW, iH;

            // Five extra pixels inside each border: a border of 1 gives 6 per side.
            int localBounds = legendBox.m_iBorderWidth + 5;   // Border + safety

            // Dragging switches the box to Manual position, and it stays Manual afterwards.
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                legendBox.SetPosition(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize)
            {
                // The first mouse resize of an auto-sized box turns auto size off, creates the
                // scroll bars and turns span layouts into their fixed forms. Later passes then
                // keep the size the user chose.
                if (legendBox.m_bAutoSize)
                {
                    legendBox.m_bAutoSize = false;
                    legendBox.CreateScrollBars();

                    if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Horizontal;
                    }
                    else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Vertical;
                    }
                }
                else
                {
                    // Do nothing
                }
            }

            if (legendBox.m_bAutoSize)
            {
                // Auto size derives the box from the grid: 3 rows of 24 with a border of 1 give 72
                // + 12 = 84.
                iH = (iRowCount) * iRowH + 2 * localBounds;
                iW = (iColumnCount) * iColumnW + 2 * localBounds;

                // Marking the initial size as set means that if auto size is switched off later,
                // the current size is kept rather than recomputed.
                legendBox.m_bInitialHeightSet = true;
                legendBox.m_bInitialWidthSet = true;
            }
            else
            {
                int legendHeight;
                // A box that does not auto-size computes its height from the grid once; after that
                // m_iHeight is kept. The width below follows the same rule.
                if (!legendBox.m_bInitialHeightSet)
                {
                    iH = (iRowCount) * iRowH + 2 * localBounds;
                    legendHeight = iH;
                    legendBox.m_bInitialHeightSet = true;
                }
                else
                {
                    legendHeight = legendBox.m_iHeight;
                }

                int legendWidth;
                if (!legendBox.m_bInitialWidthSet)
                {
                    iW = (iColumnCount) * iColumnW + 2 * localBounds;
                    legendWidth = iW;
                    legendBox.m_bInitialWidthSet = true;
                }
                else
                {
                    legendWidth = legendBox.m_iWidth;
                }

                // Content size as if the box were auto-sized. It is compared with the kept size to
                // set the scroll bar ranges.
                int internalHeight = (iRowCount) * iRowH + 2 * localBounds;
                int internalWidth = (iColumnCount) * iColumnW + 2 * localBounds;

                int spaceForHScrollbar;
                int spaceForVScrollbar;
                // Each visible scroll bar takes its thickness plus its border on both sides away
                // from the viewport in the other direction.
                switch (legendBox.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        spaceForHScrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        spaceForVScrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        spaceForHScrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        spaceForVScrollbar = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        spaceForHScrollbar = 0;
                        spaceForVScrollbar = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        spaceForHScrollbar = 0;
                        spaceForVScrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                }

                // Example: content 84 with border 1 gives 82; a box 60 high with no horizontal bar
                // shows 58. Since 82 > 58, Maximum is 81 and LargeChange is 58.
                int vMax = internalHeight - 2 * legendBox.m_iBorderWidth;
                int vLarge = legendHeight - (2 * legendBox.m_iBorderWidth + spaceForHScrollbar);
                if (vMax > vLarge)
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(vMax - 1);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)vLarge;
                }
                else
                {
                    // When the content fits, the bar is scrolled back to the top and LargeChange
                    // covers the whole range, so there is nothing left to scroll.
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }

                // The horizontal range uses the same calculation, with the vertical bar's
                // thickness taken from the width.
                int hMax = internalWidth - 2 * legendBox.m_iBorderWidth;
                int hLarge = legendWidth - (2 * legendBox.m_iBorderWidth + spaceForVScrollbar);
                if (hMax > hLarge)
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(hMax - 1);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)hLarge;
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }
                // The kept size takes precedence over the content size.
                iH = legendHeight;
                iW = legendWidth;
            }

            // Both sizing modes are clamped to the LegendBoxBase minimum width and height.
            if (iW < LegendBoxBase.MinWidth)
                iW = LegendBoxBase.MinWidth;

            if (iH < LegendBoxBase.MinHeight)
                iH = LegendBoxBase.MinHeight;

            // Written to the box and to its specs. CalculateMarginsAndGaps and CalculateLayout
            // read the specs values.
            legendBox.m_iHeight = iH;
            legendBox.m_iWidth = iW;

            legendBox.m_renderingSpecs.iW = iW;
            legendBox.m_renderingSpecs.iH = iH;

            // Grid shape and row metrics used when the items are drawn.
            legendBox.m_renderingSpecs.iColumnCount = iColumnCount;
            legendBox.m_renderingSpecs.iRowCount = iRowCount;

            legendBox.m_renderingSpecs.iRowH = iRowH;
            legendBox.m_renderingSpecs.iColumnW = iColumnW;
            legendBox.m_renderingSpecs.iItemTextH = iItemTextH;
            legendBox.m_renderingSpecs.iTitleRowMaxCount = titleRowMaxCount;
            legendBox.m_renderingSpecs.iTitleBoxMinHeight = iTB_MinH;

            // Offsets stay at zero when the box has no intensity items and the checkbox path did
            // not set them.
            legendBox.m_renderingSpecs.pointScaleBoxStartOffset = pointScaleBoxStartOffset;
            legendBox.m_renderingSpecs.pointTitleStartOffset = pointTitleStartOffset;
            legendBox.m_renderingSpecs.pointUnitTextStartOffset = pointUnitTextStartOffset;

            // success
            return true;
        } // End: CalculateSizeOfXYLegendBox()


        /// <summary>
        /// Places one box and fills the remaining render fields. When the client size differs from
        /// the last stored size, a dragged box keeps its stored position and any other box is
        /// placed from its LegendBoxPosition. When the size is unchanged, a dragged box follows the
        /// mouse and any other box is placed the same way again. Null and hidden boxes return
        /// before anything is stored.
        /// </summary>
        private void CalculateLayout(int index, LightningChart.delegateMeasureString measureString, double width, double height, int bounds)
        {
            m_iClientSizeW = (int)width;
            m_iClientSizeH = (int)height;

            LegendBoxXY legendBox = m_viewXY.m_listLegendBoxes[index];
            if (legendBox == null)
                return;

            if (!legendBox.m_bVisible)
                return;

            // The series lists are rebuilt here in the same order used during sizing and stored in
            // the specs for drawing.
            IList<SeriesBaseXY> listAll2Dseries = m_viewXY.GetAll2DSeries(index);

            SharedFont fontSeriesTitle = legendBox.m_fontSeriesTitle;

            SharedFont fontCategory = legendBox.m_fontCategory;
            SharedFont fontUnitsText = legendBox.m_fontUnitsText;
            SharedFont fontValueText = legendBox.m_fontValueText;

            if (m_viewXY.m_listPersistentRenderingLayers == null)
                m_viewXY.m_listPersistentRenderingLayers = new List<PersistentSeriesRenderingLayerBase>();
            List<IntensitySeriesBase> listIntensity = new List<IntensitySeriesBase>(m_viewXY.GetAllIntensitySeries(index));

            List<object> listIntensityAndPersistentSeries = new List<object>(listIntensity.Count + m_viewXY.m_listPersistentRenderingLayers.Count);
            listIntensityAndPersistentSeries.AddRange(listIntensity);
            listIntensityAndPersistentSeries.AddRange(m_viewXY.m_listPersistentRenderingLayers.ToArray());

            PointInt pointLegendBoxLocation;

            // The previous size is stored after the first visible box that sees a change. Later
            // boxes in the same pass, given the same width and height, therefore take the
            // no-change branch.
            int iLeft = 0;
            int iTop = 0;

            // Calculate legend box location

            // Get initial position
            if (m_dChartPreviousHeight != height ||
                !(m_dChartPreviousWidth == width))
            {
                // User is changing width and/or height
                if (legendBox.m_bDraggedByUser)
                {
                    // Get user defined position
                    iLeft = legendBox.m_iLeft;
                    iTop = legendBox.m_iTop;
                }
                else
                {
                    // Position from the enum with zero offset and zero border. For a ViewXY the
                    // graph-relative cases return 0,0, so only edge positions move the box.
                    pointLegendBoxLocation = CalculateLegendBoxPosition(legendBox.m_position, m_viewXY, 0, 0, 0, legendBox.m_shadow,
                        legendBox.m_renderingSpecs.iW, legendBox.m_renderingSpecs.iH, m_iClientSizeW, m_iClientSizeH);
                    iLeft = pointLegendBoxLocation.X;
                    iTop = pointLegendBoxLocation.Y;

                    // A visible chart title pushes edge boxes away: a title aligned along the top
                    // moves top-edge boxes down by its rotated height, and a title aligned along
                    // the bottom moves bottom-edge boxes up.
                    LightningChart lanneRen = m_viewXY.m_owner as LightningChart;

                    if (lanneRen != null && lanneRen.m_title != null && lanneRen.m_title.m_bVisible)
                    {
                        // The alignment is compared as integers: 0 up to TopRight counts as top,
                        // and BottomLeft up to BottomRight counts as bottom. This depends on the
                        // order of the enum members.
                        if ((legendBox.m_position == LegendBoxPosition.TopLeft || 
                            legendBox.m_position == LegendBoxPosition.TopCenter || 
                            legendBox.m_position == LegendBoxPosition.TopRight) &&
                            0 <= (int)lanneRen.m_title.m_enumAlign && (int)lanneRen.m_title.m_enumAlign <= (int)TitleAlignTypes.TopRight)
                        {
                            // For example, a title 30 high moves a box from Y 4 to Y 34.
                            iTop += (int)lanneRen.m_title.m_sizeWithRotation.Height;
                        }
                        else if ((legendBox.m_position == LegendBoxPosition.BottomLeft || 
                                legendBox.m_position == LegendBoxPosition.BottomCenter || 
                                legendBox.m_position == LegendBoxPosition.BottomRight) &&
                                (int)TitleAlignTypes.BottomLeft <= (int)lanneRen.m_title.m_enumAlign && (int)lanneRen.m_title.m_enumAlign <= (int)TitleAlignTypes.BottomRight)
                        {
                            iTop -= (int)lanneRen.m_title.m_sizeWithRotation.Height;
                        }
                    }
                }
                // Remembers the size so later calls can detect a resize.
                m_dChartPreviousHeight = height;
                m_dChartPreviousWidth = width;
            }
            else
            {
                // No size change
                if (legendBox.m_bDraggedByUser)
                {
                    // While dragging, the position is the drag start position plus the mouse
                    // movement since the button went down.
                    if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        // Mouse moving
                        pointLegendBoxLocation = new PointInt(
                            legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX,
                            legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);

                        // Ratios of the box's border rectangle to the client size minus the right
                        // or bottom margin: X 200 with a client width of 800 and a right margin of
                        // 40 gives 200 / 760, about 0.26.
                        legendBox.m_fMouseXRatioOutsideGraph = (float)legendBox.m_borderRect.X / (m_iClientSizeW - m_viewXY.m_iMarginRight);
                        legendBox.m_fMouseYRatioOutsideGraph = (float)legendBox.m_borderRect.Y / (m_iClientSizeH - m_viewXY.m_iMarginBottom);

                        // Flags recording whether the box's border rectangle lies in the left
                        // margin, in the right margin, or vertically within the graph area.
                        legendBox.m_bMouseXAtLeftOfGraph = legendBox.m_borderRect.X <= m_viewXY.m_iMarginLeft;
                        legendBox.m_bMouseXAtRightOfGraph = m_iClientSizeW - m_viewXY.m_iMarginRight <= legendBox.m_borderRect.X;
                        legendBox.m_bMouseYInsideGraph = m_viewXY.m_iMarginTop <= legendBox.m_borderRect.Y && legendBox.m_borderRect.Y <= m_iClientSizeH - m_viewXY.m_iMarginBottom;
                    }
                    else
                    {
                        // A dragged box that is not currently moving stays at its stored position.
                        pointLegendBoxLocation = new PointInt(legendBox.m_iLeft, legendBox.m_iTop);
                    }

                    iLeft = pointLegendBoxLocation.X;
                    iTop = pointLegendBoxLocation.Y;
                    // For a dragged box, the offset holds its absolute position.
                    legendBox.m_offset.m_iX = iLeft;
                    legendBox.m_offset.m_iY = iTop;
                }
                else
                {
                    // Same placement as in the resize branch, but using the box's owner cast to
                    // ViewBase instead of m_viewXY.
                    pointLegendBoxLocation = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, 0, 0, 0, legendBox.m_shadow,
                        legendBox.m_renderingSpecs.iW, legendBox.m_renderingSpecs.iH, m_iClientSizeW, m_iClientSizeH);
                    iLeft = pointLegendBoxLocation.X;
                    iTop = pointLegendBoxLocation.Y;

                    // Same title adjustment as in the resize branch.
                    LightningChart lanneRen = m_viewXY.m_owner as LightningChart;
                    
                    if (lanneRen != null && lanneRen.m_title != null && lanneRen.m_title.m_bVisible)
                    {
                        if ((legendBox.m_position == LegendBoxPosition.TopLeft      || 
                            legendBox.m_position == LegendBoxPosition.TopCenter     || 
                            legendBox.m_position == LegendBoxPosition.TopRight) &&
                            0 <= (int)lanneRen.m_title.m_enumAlign && (int)lanneRen.m_title.m_enumAlign <= (int)TitleAlignTypes.TopRight)
                        {
                            iTop += (int)lanneRen.m_title.m_sizeWithRotation.Height;
                        }
                        else if ((legendBox.m_position == LegendBoxPosition.BottomLeft   || 
                                  legendBox.m_position == LegendBoxPosition.BottomCenter || 
                                  legendBox.m_position == LegendBoxPosition.BottomRight) &&
                                (int)TitleAlignTypes.BottomLeft <= (int)lanneRen.m_title.m_enumAlign && (int)lanneRen.m_title.m_enumAlign <= (int)TitleAlignTypes.BottomRight)
                        {
                            iTop -= (int)lanneRen.m_title.m_sizeWithRotation.Height;
                        }
                    }
                }
            }

            // The final position is stored on the box; it is copied into the specs below.
            legendBox.m_iLeft = iLeft;
            legendBox.m_iTop = iTop;

            // Clear possible previous rendered legend box icon data
            if (legendBox.m_renderingSpecs.iW != legendBox.m_iPreviousLegendBoxWidth ||
                !(legendBox.m_renderingSpecs.iH == legendBox.m_iPreviousLegendBoxHeight))
            {
                // A size change frees the cached icon data of all the view's legend boxes, then
                // records the new size so that later passes at the same size keep the cache.
                m_viewXY.FreeAllLegendBoxIconData();
                legendBox.m_iPreviousLegendBoxWidth = legendBox.m_renderingSpecs.iW;
                legendBox.m_iPreviousLegendBoxHeight = legendBox.m_renderingSpecs.iH;
            }

            // Uses the box's own axes, falling back to the first X and Y axes of the view.
            AxisX axisX = legendBox.m_axisX;
            AxisY axisY = legendBox.m_axisY;

            if (axisX == null)
                axisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            if (axisY == null)
                axisY = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;

            // The box's top-left pixel is converted to axis values and kept as a value position.
            axisX.CoordToValueNonDPI(legendBox.m_iLeft, out double x, false);
            axisY.CoordToValueNonDPI(legendBox.m_iTop, out double y);
            legendBox.m_pointMouseMoveValuePosition = new PointDouble2D(x, y);


            // Set layout values
            legendBox.m_renderingSpecs.iX = legendBox.m_iLeft;
            legendBox.m_renderingSpecs.iY = legendBox.m_iTop;

            // The bounds passed to CalculateLegendBoxesLayouts, stored for drawing.
            legendBox.m_renderingSpecs.iBounds = bounds;

            legendBox.m_renderingSpecs.listAllSeries = listAll2Dseries;
            legendBox.m_renderingSpecs.listIntensityAndPersistentSeries = listIntensityAndPersistentSeries;

            legendBox.m_renderingSpecs.fontCategory = fontCategory;
            legendBox.m_renderingSpecs.fontSeriesTitle = fontSeriesTitle;
        } // End: CalculateLayout()

        /// <summary>
        /// Counts the items of one box and derives the column width and grid shape. Horizontal
        /// layouts give each item its own column and wrap into rows only for HorizontalRowSpan.
        /// Vertical layouts add up the pixel heights of the rows and spread into columns only for
        /// VerticalColumnSpan. seriesLBWidth is the widest intensity item measured by the caller.
        /// </summary>
        private static void CalculateXYLegendBoxSize(
            LegendBoxXY legendBox, ElvaRo.WPF.Charting.Views.ViewXY.ViewXY viewXY, int clientSizeWidth, int clientSizeHeight, IList<SeriesBaseXY> listAllSeries,
            LightningChart.delegateMeasureString measureString, int seriesLBWidth, SharedFont fontSeriesTitle, SharedFont fontCategory,
            int rowH, List<object> listIntensityAndPersistentSeries, int iPersistenceIntensityCount, int lbIndex,
            ref int columnCount, ref int rowCount, ref int columnWidth)
        {
            // Both start at int.MinValue, so any measured width replaces them. The final Math.Max
            // calls against columnWidth, which is at least 1, keep a negative start value out of
            // the result.
            int iCategoryWidthMax = int.MinValue;
            float iItemWidthMax = int.MinValue;
            string str;

            SharedFont fontValueText = legendBox.m_fontValueText;

            // Repeats the caller's test: stays true while no non-intensity series is shown.
            bool bHasOnlyIntensitySeries = true;
            foreach (SeriesBaseXY series in listAllSeries)
            {
                if (!(series is IntensitySeriesBase) && series.m_bShowInLegendBox)
                {
                    bHasOnlyIntensitySeries = false;
                    break;
                }
            }

            // Count number of series for this legend box. If needed, update category labels.
            int iItemCount = 0;
            // SeriesType categorization adds one header for each series type that has a shown
            // series in this box. iItemCount and the type's show flag are passed by reference to
            // ViewBase.UpdateCategoryWidthMax along with the specs.
            if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
            {
                // Freeform point line series
                if (viewXY.m_listFreeformPointLineSeries != null)
                {
                    foreach (FreeformPointLineSeries series in viewXY.m_listFreeformPointLineSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, FreeformPointLineSeriesCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowFreeformPointLineSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Point line series
                foreach (PointLineSeriesBase series in viewXY.m_listPointLineSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                    {
                        ViewBase.UpdateCategoryWidthMax(measureString, PointLineSeriesCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPointLineSeriesCategory, ref iItemCount);
                        break;
                    }
                }

                //Sample data series
                if (viewXY.m_listSampleDataSeries != null)
                {
                    foreach (SampleDataSeries series in viewXY.m_listSampleDataSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, SampleDataSeriesCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowSampleDataSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                //Sample data block series
                if (viewXY.m_listSampleDataBlockSeries != null)
                {
                    foreach (SampleDataBlockSeries series in viewXY.m_listSampleDataBlockSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, SampleDataBlockSeriesCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowSampleDataBlockSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                //Constant line series
                foreach (ConstantLine series in viewXY.m_listConstantLineSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                    {
                        ViewBase.UpdateCategoryWidthMax(measureString, ConstantLineSeriesCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowConstantLinesCategory, ref iItemCount);
                        break;
                    }
                }

                //Bar series
                if (viewXY.m_listBarSeries != null)
                {
                    foreach (BarSeries series in viewXY.m_listBarSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, BarSeriesCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowBarSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Bands
                if (viewXY.m_listBands != null)
                {
                    foreach (Band series in viewXY.m_listBands)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, BandsCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowBandsCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Areas
                foreach (AreaSeries series in viewXY.m_listAreaSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                    {
                        ViewBase.UpdateCategoryWidthMax(measureString, AreasCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowAreasCategory, ref iItemCount);
                        break;
                    }
                }

                // High lows
                foreach (HighLowSeries series in viewXY.m_listHighLowSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                    {
                        ViewBase.UpdateCategoryWidthMax(measureString, HighLowsCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowHighLowsCategory, ref iItemCount);
                        break;
                    }
                }

                // Intensity grids
                if (viewXY.m_listIntensityGridSeries != null)
                {
                    foreach (IntensityGridSeries series in viewXY.m_listIntensityGridSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, IntesityGridSeriesCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowIntensityGridSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Intensity Meshes
                foreach (IntensityMeshSeries series in viewXY.m_listIntensityMeshSeries)
                {
                    if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                    {
                        ViewBase.UpdateCategoryWidthMax(measureString, IntesityMeshSeriesCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowIntensityMeshSeriesCategory, ref iItemCount);
                        break;
                    }
                }

                // Polygons
                if (viewXY.m_listPolygonSeries != null)
                {
                    foreach (PolygonSeries series in viewXY.m_listPolygonSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, PolygonCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPolygonSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Stock series
                if (viewXY.m_listStockStickSeries != null)
                {
                    foreach (StockSeries series in viewXY.m_listStockStickSeries)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, StockCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowStockSeriesCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Line collection series
                if (viewXY.m_listLineCollections != null)
                {
                    foreach (LineCollection series in viewXY.m_listLineCollections)
                    {
                        if (series.m_bShowInLegendBox && series.m_iLegendBoxIndex == lbIndex)
                        {
                            ViewBase.UpdateCategoryWidthMax(measureString, LineCollectionCategoryTitle,
                                legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowLineCollectionCategory, ref iItemCount);
                            break;
                        }
                    }
                }

                // Persistence rendering layers
                foreach (PersistentSeriesRenderingLayerBase series in viewXY.m_listPersistentRenderingLayers)
                {
                    // Persistence headers do not check lbIndex: any persistence intensity layer
                    // with visible text adds this header to every SeriesType box.
                    if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        if (!(series as PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
                            continue;

                        ViewBase.UpdateCategoryWidthMax(measureString, PersistenceIntensityCategoryTitle,
                            legendBox.m_renderingSpecs, ref legendBox.m_renderingSpecs.bShowPersistenceLayerCategory, ref iItemCount);
                        break;
                    }
                }

            }

            // Horizontal layouts: each shown series is one item in the row, and the widest item
            // sets the column width.
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                foreach (SeriesBaseXY series in listAllSeries)
                {
                    // IsTitleShownInLegendBox also supplies the title text that is measured. Only
                    // series assigned to this box count.
                    if (series.IsTitleShownInLegendBox(out str) && series.m_iLegendBoxIndex == lbIndex)
                    {
                        iItemCount++;
                        RectangleRD rectTitle = measureString.Invoke(str, fontSeriesTitle);

                        if (series is IntensitySeriesBase)
                        {
                            IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                            // Intensity series are measured with the palette helper, which raises
                            // iItemWidthMax itself.
                            CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBox.m_legendBoxIntensityScale, bHasOnlyIntensitySeries, ciSpace, measureString, ref iItemWidthMax, 
                                intSeries, intSeries.m_palette, intSeries.m_strUnitsText, ref rectTitle);
                        }
                        else
                        {
                            // Plain item width: a space, then the checkbox and icon each followed
                            // by a space, then the title and a space. A checkbox of 12, no icon
                            // and a title of 50 give 4 + 16 + 54 = 74.
                            int iItemWidthCur = ciSpace;

                            if (legendBox.m_bShowCheckboxes)
                                iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                            if (legendBox.m_bShowIcons)
                                iItemWidthCur += legendBox.m_iLegendBoxIconWidth + ciSpace;

                            iItemWidthCur += (int)(rectTitle.Width + ciSpace);
                            if (iItemWidthMax < iItemWidthCur)
                                iItemWidthMax = iItemWidthCur;
                        }
                    }
                }
                // Persistence layers
                foreach (PersistentSeriesRenderingLayerBase series in viewXY.m_listPersistentRenderingLayers)
                {
                    // Persistence layers are counted as items in every horizontal box, with no
                    // box-index check.
                    if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer intSeries = series as PersistentSeriesRenderingIntensityLayer;
                        if (!intSeries.m_bShowTextInLegendBox)
                            continue;

                        iItemCount++;
                        RectangleRD rectTitle = measureString.Invoke(intSeries.m_titleItem.m_strTitleText, fontSeriesTitle);

                        int iPaletteTotalWidth = 0;
                        int iItemWidthCur = ciSpace;

                        int nMaxWidth = 0;
                        int iLeftWidth = 0;
                        int iRightWidth = 0;
                        // Fills the left, right and widest label widths; nMaxWidth becomes the
                        // widest label.
                        CalculatePaletteStepLabelWidths(measureString, series, intSeries.m_palette, fontValueText, ref iLeftWidth, ref iRightWidth, ref nMaxWidth);

                        // Horizontal scales run along dimension 1.
                        iPaletteTotalWidth = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim1;

                        // Title above the scale: the item is as wide as the wider of the title and
                        // the scale plus its widest label. With checkboxes the start restarts from
                        // the checkbox instead of the initial space.
                        if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                        {
                            if (legendBox.m_bShowCheckboxes)
                                iItemWidthCur = legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                            if (rectTitle.Width < iPaletteTotalWidth + nMaxWidth)
                                iItemWidthCur += iPaletteTotalWidth + nMaxWidth + ciSpace;
                            else
                                iItemWidthCur += (int)rectTitle.Width + ciSpace;
                        }
                        else
                        {
                            // Title beside the scale, laid sideways so its height counts as width.
                            // Half of each end label is added, then the scale and a space.
                            if (legendBox.m_bShowCheckboxes)
                                iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize;

                            iItemWidthCur += (int)rectTitle.Height + iLeftWidth / 2 + iPaletteTotalWidth + iRightWidth / 2 + ciSpace;
                        }

                        if (iItemWidthMax < iItemWidthCur)
                            iItemWidthMax = iItemWidthCur;
                    }
                }

                // YAxes categorization in a horizontal layout: each Y axis that has a shown series
                // of this box adds one item and raises the category width to its title's width.
                if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    if (viewXY.m_listYAxes != null && 0 != viewXY.m_listYAxes.Count)
                    {
                        // The index starts at -1 and is incremented first, so it follows each
                        // axis's position in the list, which is compared with AssignYAxisIndex.
                        int yaxisIndex = -1;
                        if (viewXY.m_listYAxes != null)
                        {
                            foreach (Axes.AxisY yAxis in viewXY.m_listYAxes)
                            {
                                yaxisIndex++;
                                bool bFound = false;

                                //Point line serie
                                if (viewXY.m_listPointLineSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
                                    {
                                        if (viewXY.m_listPointLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listPointLineSeries[i].ShowInLegendBox && viewXY.m_listPointLineSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            // The category text is the Y axis title measured with
                                            // the category font; only its width is used.
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                // A match skips the remaining series types, so an axis counts once
                                // even when several types use it.
                                if (bFound)
                                    continue;

                                //Freeform Point line serie
                                if (viewXY.m_listFreeformPointLineSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
                                    {
                                        if (viewXY.m_listFreeformPointLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listFreeformPointLineSeries[i].ShowInLegendBox && viewXY.m_listFreeformPointLineSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Sample data serie
                                if (viewXY.m_listSampleDataSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
                                    {
                                        if (viewXY.m_listSampleDataSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listSampleDataSeries[i].ShowInLegendBox && viewXY.m_listSampleDataSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                // Sample data block serie
                                if (viewXY.m_listSampleDataBlockSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
                                    {
                                        if (viewXY.m_listSampleDataBlockSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listSampleDataBlockSeries[i].ShowInLegendBox && viewXY.m_listSampleDataBlockSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Constant line serie
                                if (viewXY.m_listConstantLineSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                                    {
                                        if (viewXY.m_listConstantLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listConstantLineSeries[i].ShowInLegendBox && viewXY.m_listConstantLineSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Band serie
                                if (viewXY.m_listBands != null)
                                {
                                    for (int i = 0; i < viewXY.m_listBands.Count; i++)
                                    {
                                        if (viewXY.m_listBands[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listBands[i].ShowInLegendBox && viewXY.m_listBands[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Bar serie
                                if (viewXY.m_listBarSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
                                    {
                                        if (viewXY.m_listBarSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listBarSeries[i].ShowInLegendBox && viewXY.m_listBarSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Area serie
                                if (viewXY.m_listAreaSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
                                    {
                                        if (viewXY.m_listAreaSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listAreaSeries[i].ShowInLegendBox && viewXY.m_listAreaSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //High low serie
                                if (viewXY.m_listHighLowSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
                                    {
                                        if (viewXY.m_listHighLowSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listHighLowSeries[i].ShowInLegendBox && viewXY.m_listHighLowSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Intensitygrid serie
                                if (viewXY.m_listIntensityGridSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
                                    {
                                        if (viewXY.m_listIntensityGridSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listIntensityGridSeries[i].ShowInLegendBox && viewXY.m_listIntensityGridSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //IntensityMesh serie
                                if (viewXY.m_listIntensityMeshSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
                                    {
                                        if (viewXY.m_listIntensityMeshSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listIntensityMeshSeries[i].ShowInLegendBox && viewXY.m_listIntensityMeshSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Polygon serie
                                if (viewXY.m_listPolygonSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
                                    {
                                        if (viewXY.m_listPolygonSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listPolygonSeries[i].ShowInLegendBox && viewXY.m_listPolygonSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Line collections
                                if (viewXY.m_listLineCollections != null)
                                {
                                    for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
                                    {
                                        if (viewXY.m_listLineCollections[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listLineCollections[i].ShowInLegendBox && viewXY.m_listLineCollections[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;

                                //Stock serie
                                if (viewXY.m_listStockStickSeries != null)
                                {
                                    for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
                                    {
                                        if (viewXY.m_listStockStickSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listStockStickSeries[i].ShowInLegendBox && viewXY.m_listStockStickSeries[i].LegendBoxIndex == lbIndex)
                                        {
                                            iItemCount++;
                                            RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                            if (rect.Width > iCategoryWidthMax)
                                                iCategoryWidthMax = (int)rect.Width;
                                            bFound = true;
                                            break;
                                        }
                                    }
                                }
                                if (bFound)
                                    continue;
                            }
                        }
                    }
                }

                // The category maximum also takes any width already recorded in the specs by the
                // SeriesType headers.
                if (iCategoryWidthMax < legendBox.m_renderingSpecs.iCategoryWidthMax)
                    iCategoryWidthMax = legendBox.m_renderingSpecs.iCategoryWidthMax;

                // Column width is the largest of item width, category width and the widest
                // intensity item.
                columnWidth = Math.Max(columnWidth, (int)iItemWidthMax);
                columnWidth = Math.Max(columnWidth, iCategoryWidthMax);
                columnWidth = Math.Max(columnWidth, seriesLBWidth);

                // Default is a single row with one column per item.
                columnCount = iItemCount;
                rowCount = 1;
                // Rows wrap only for HorizontalRowSpan when one row would be wider than the
                // client. Example: width 100, 7 items, client 300 gives rows = ceil(700 / 300) = 3
                // and columns = floor(7 / 3) = 2; then 2 * 3 < 7 raises the rows to 4, giving 2
                // columns by 4 rows.
                if (columnWidth * iItemCount > clientSizeWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    rowCount = (int)Math.Ceiling((double)((float)columnWidth * (float)iItemCount / clientSizeWidth));
                    // At most one item per row.
                    if (rowCount > iItemCount)
                        rowCount = iItemCount;
                    columnCount = (int)Math.Floor((float)iItemCount / (float)rowCount);

                    // Adds rows until columns times rows holds every item.
                    while (0 < columnCount)
                    {
                        if (columnCount * rowCount < iItemCount)
                            rowCount++;
                        else
                            break;
                    }
                }
            }
            else
            {
                // Vertical layouts: pixel height of a single column that holds every item, with
                // one rowH per shown series.
                int iColumnHeight = 0;

                foreach (SeriesBaseXY series in listAllSeries)
                {
                    if (series.IsTitleShownInLegendBox(out str) && series.m_iLegendBoxIndex == lbIndex)
                    {
                        RectangleRD rectTitle = measureString.Invoke(str, fontSeriesTitle);
                        // Every shown series adds a row, including intensity series.
                        iColumnHeight += rowH;

                        if (series is IntensitySeriesBase)
                        {
                            IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                            CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBox.m_legendBoxIntensityScale, bHasOnlyIntensitySeries, ciSpace, measureString, ref iItemWidthMax, 
                                intSeries, intSeries.m_palette, intSeries.m_strUnitsText, ref rectTitle);
                        }
                        else
                        {
                            // Plain item width: a space and the title, an extra space when
                            // categorized, then the checkbox and icon, each followed by a space.
                            int iItemWidthCur = ciSpace;

                            iItemWidthCur += (int)rectTitle.Width;

                            if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
                                iItemWidthCur += ciSpace;

                            if (legendBox.m_bShowCheckboxes)
                                iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                            if (legendBox.m_bShowIcons)
                                iItemWidthCur += legendBox.m_iLegendBoxIconWidth + ciSpace;

                            if (iItemWidthMax < iItemWidthCur)
                                iItemWidthMax = iItemWidthCur;
                        }
                    }
                }

                // Persistence layers
                foreach (PersistentSeriesRenderingLayerBase series in viewXY.m_listPersistentRenderingLayers)
                {
                    if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer intSeries = series as PersistentSeriesRenderingIntensityLayer;
                        if (!intSeries.m_bShowTextInLegendBox)
                            continue;

                        // Persistence layers add a row here regardless of lbIndex.
                        iColumnHeight += rowH;
                        RectangleRD rect = measureString.Invoke(intSeries.m_titleItem.m_strTitleText, fontSeriesTitle);

                        int iPaletteTotalWidth = 0;
                        int iItemWidthCur = ciSpace;

                        int iLeftWidth = 0;
                        int iRightWidth = 0;
                        int nMaxWidth = 0;
                        // Vertical persistence items measure their labels inline, using the
                        // layer's value format: the minimum on the left, each inner step's maximum
                        // for the widest label, and the last step on the right.
                        string strMinValue = intSeries.m_palette.m_dMinValue.ToString(intSeries.m_strLegendBoxValuesFormat);

                        RectangleRD rectValue = measureString.Invoke(strMinValue, fontValueText);
                        iLeftWidth = (int)rectValue.Width;

                        int nCount = intSeries.m_palette.m_listSortedPaletteStepsForLegendBox.Count;
                        for (int i = 0; i < nCount - 1; i++)
                        {
                            rectValue = measureString.Invoke(intSeries.m_palette.m_listSortedPaletteStepsForLegendBox[i].m_dMaxValue.ToString(intSeries.m_strLegendBoxValuesFormat), fontValueText);
                            if (nMaxWidth < rectValue.Width)
                                nMaxWidth = (int)rectValue.Width;
                        }
                        // The last step is measured only when the palette has at least one
                        // sorted step.
                        if (0 < nCount)
                        {
                            rectValue = measureString.Invoke(intSeries.m_palette.m_listSortedPaletteStepsForLegendBox[nCount - 1].m_dMaxValue.ToString(intSeries.m_strLegendBoxValuesFormat), fontValueText);
                            iRightWidth = (int)rectValue.Width;
                        }

                        // The widest label also covers both end labels.
                        if (nMaxWidth < iLeftWidth)
                            nMaxWidth = iLeftWidth;
                        if (nMaxWidth < iRightWidth)
                            nMaxWidth = iRightWidth;

                        // Vertical scales take dimension 2 across the column.
                        iPaletteTotalWidth = legendBox.m_legendBoxIntensityScale.m_iScaleSizeDim2;
                        if (legendBox.m_legendBoxIntensityScale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                        {
                            // Title above the scale: the checkbox column is at least half the left
                            // label wide.
                            if (legendBox.m_bShowCheckboxes)
                            {
                                iItemWidthCur = Math.Max(legendBox.m_iLegendBoxCheckBoxSize, iLeftWidth / 2) + ciSpace;
                            }

                            // A title narrower than the scale gives scale, space, widest label and
                            // space. Otherwise the item takes the wider of the title and the scale
                            // plus its widest label.
                            if (rect.Width < iPaletteTotalWidth)
                            {
                                iItemWidthCur += iPaletteTotalWidth + ciSpace + nMaxWidth + ciSpace;
                            }
                            else
                            {
                                if (rect.Width < iPaletteTotalWidth + nMaxWidth)
                                    iItemWidthCur += iPaletteTotalWidth + nMaxWidth + ciSpace;
                                else
                                    iItemWidthCur += (int)rect.Width + ciSpace;
                            }

                        }
                        else
                        {
                            // Title beside the scale, laid sideways: its height, raised to at
                            // least half the left label and the checkbox size, sets the width of
                            // the title column.
                            int iTitleHeight = (int)rect.Height;
                            iTitleHeight = Math.Max(iTitleHeight, iLeftWidth / 2);
                            if (legendBox.m_bShowCheckboxes)
                                iTitleHeight = Math.Max(iTitleHeight, legendBox.m_iLegendBoxCheckBoxSize);

                            iItemWidthCur += iTitleHeight + iPaletteTotalWidth + ciSpace + nMaxWidth + ciSpace;
                        }

                        if (iItemWidthMax < iItemWidthCur)
                            iItemWidthMax = iItemWidthCur;
                    }
                }

                // SeriesType in a vertical layout: one header row for each series type with a
                // shown series in this box, plus one for persistence layers when any exist.
                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    // Calculate the total height (if split in columns)
                    int iNeededHeight = 0;

                    if (viewXY.m_listPointLineSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
                        {
                            if (viewXY.m_listPointLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listPointLineSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listFreeformPointLineSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
                        {
                            if (viewXY.m_listFreeformPointLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listFreeformPointLineSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listSampleDataSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
                        {
                            if (viewXY.m_listSampleDataSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listSampleDataSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listSampleDataBlockSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
                        {
                            if (viewXY.m_listSampleDataBlockSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listSampleDataBlockSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listConstantLineSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                        {
                            if (viewXY.m_listConstantLineSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listConstantLineSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listBands != null)
                    {
                        for (int i = 0; i < viewXY.m_listBands.Count; i++)
                        {
                            if (viewXY.m_listBands[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listBands[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listBarSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
                        {
                            if (viewXY.m_listBarSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listBarSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listAreaSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
                        {
                            if (viewXY.m_listAreaSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listAreaSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listHighLowSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
                        {
                            if (viewXY.m_listHighLowSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listHighLowSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listIntensityGridSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
                        {
                            if (viewXY.m_listIntensityGridSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listIntensityGridSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listIntensityMeshSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
                        {
                            if (viewXY.m_listIntensityMeshSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listIntensityMeshSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listPolygonSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
                        {
                            if (viewXY.m_listPolygonSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listPolygonSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listStockStickSeries != null)
                    {
                        for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
                        {
                            if (viewXY.m_listStockStickSeries[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listStockStickSeries[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    if (viewXY.m_listLineCollections != null)
                    {
                        for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
                        {
                            if (viewXY.m_listLineCollections[i].m_iLegendBoxIndex == lbIndex && viewXY.m_listLineCollections[i].m_bShowInLegendBox)
                            {
                                iNeededHeight += rowH;
                                break;
                            }
                        }
                    }

                    // iPersistenceIntensityCount counts every persistence intensity layer, whether
                    // its text is shown or not.
                    if (0 < iPersistenceIntensityCount)
                        iNeededHeight += rowH;

                    iColumnHeight += iNeededHeight;
                }
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // YAxes in a vertical layout: one header row for each Y axis with a shown
                    // series in this box, with the axis title measured in the category font.
                    int columnCountByYAxis = 0;

                    int yaxisIndex = -1;
                    if (viewXY.m_listYAxes != null)
                    {
                        foreach (Axes.AxisY yAxis in viewXY.m_listYAxes)
                        {
                            yaxisIndex++;
                            bool bFound = false;

                            //Point line serie
                            if (viewXY.m_listPointLineSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listPointLineSeries.Count; i++)
                                {
                                    if (viewXY.m_listPointLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listPointLineSeries[i].ShowInLegendBox && viewXY.m_listPointLineSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Freefom Point line serie
                            if (viewXY.m_listFreeformPointLineSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listFreeformPointLineSeries.Count; i++)
                                {
                                    if (viewXY.m_listFreeformPointLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listFreeformPointLineSeries[i].ShowInLegendBox && viewXY.m_listFreeformPointLineSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Sample data serie
                            if (viewXY.m_listSampleDataSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listSampleDataSeries.Count; i++)
                                {
                                    if (viewXY.m_listSampleDataSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listSampleDataSeries[i].ShowInLegendBox && viewXY.m_listSampleDataSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        // The sample data types index m_listYAxes by yaxisIndex
                                        // instead of using yAxis; both refer to the same axis.
                                        RectangleRD rect = measureString.Invoke(viewXY.m_listYAxes[yaxisIndex].m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Sample data block serie
                            if (viewXY.m_listSampleDataBlockSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listSampleDataBlockSeries.Count; i++)
                                {
                                    if (viewXY.m_listSampleDataBlockSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listSampleDataBlockSeries[i].ShowInLegendBox && viewXY.m_listSampleDataBlockSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(viewXY.m_listYAxes[yaxisIndex].m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Constant line serie
                            if (viewXY.m_listConstantLineSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listConstantLineSeries.Count; i++)
                                {
                                    if (viewXY.m_listConstantLineSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listConstantLineSeries[i].ShowInLegendBox && viewXY.m_listConstantLineSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Band serie
                            if (viewXY.m_listBands != null)
                            {
                                for (int i = 0; i < viewXY.m_listBands.Count; i++)
                                {
                                    if (viewXY.m_listBands[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listBands[i].ShowInLegendBox && viewXY.m_listBands[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Bar serie
                            if (viewXY.m_listBarSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listBarSeries.Count; i++)
                                {
                                    if (viewXY.m_listBarSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listBarSeries[i].ShowInLegendBox && viewXY.m_listBarSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Area serie
                            if (viewXY.m_listAreaSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listAreaSeries.Count; i++)
                                {
                                    if (viewXY.m_listAreaSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listAreaSeries[i].ShowInLegendBox && viewXY.m_listAreaSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //High low serie
                            if (viewXY.m_listHighLowSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listHighLowSeries.Count; i++)
                                {
                                    if (viewXY.m_listHighLowSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listHighLowSeries[i].ShowInLegendBox && viewXY.m_listHighLowSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Intensity grid serie
                            if (viewXY.m_listIntensityGridSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listIntensityGridSeries.Count; i++)
                                {
                                    if (viewXY.m_listIntensityGridSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listIntensityGridSeries[i].ShowInLegendBox && viewXY.m_listIntensityGridSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //IntensityMesh serie
                            if (viewXY.m_listIntensityMeshSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listIntensityMeshSeries.Count; i++)
                                {
                                    if (viewXY.m_listIntensityMeshSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listIntensityMeshSeries[i].ShowInLegendBox && viewXY.m_listIntensityMeshSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Polygon serie
                            if (viewXY.m_listPolygonSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listPolygonSeries.Count; i++)
                                {
                                    if (viewXY.m_listPolygonSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listPolygonSeries[i].ShowInLegendBox && viewXY.m_listPolygonSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Line collection serie
                            if (viewXY.m_listLineCollections != null)
                            {
                                for (int i = 0; i < viewXY.m_listLineCollections.Count; i++)
                                {
                                    if (viewXY.m_listLineCollections[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listLineCollections[i].ShowInLegendBox && viewXY.m_listLineCollections[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;

                            //Stock serie
                            if (viewXY.m_listStockStickSeries != null)
                            {
                                for (int i = 0; i < viewXY.m_listStockStickSeries.Count; i++)
                                {
                                    if (viewXY.m_listStockStickSeries[i].AssignYAxisIndex == yaxisIndex && viewXY.m_listStockStickSeries[i].ShowInLegendBox && viewXY.m_listStockStickSeries[i].LegendBoxIndex == lbIndex)
                                    {
                                        columnCountByYAxis++;
                                        RectangleRD rect = measureString.Invoke(yAxis.m_title.m_strTitleText, fontCategory);
                                        if (rect.Width > iCategoryWidthMax)
                                            iCategoryWidthMax = (int)rect.Width;
                                        bFound = true;
                                        break;
                                    }
                                }
                            }
                            if (bFound)
                                continue;
                        }
                    }
                    // Each Y-axis header adds one row height.
                    iColumnHeight += columnCountByYAxis * rowH;
                }

                // Holds the total column height in pixels.
                int iColumnCount = iColumnHeight;

                int allSeriesWidth = 0;
                // When checkboxes show and there are intensity items, the category text width gets
                // room for one checkbox plus a space.
                if (legendBox.m_bShowCheckboxes && 0 < listIntensityAndPersistentSeries.Count)
                    allSeriesWidth = legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                if (iCategoryWidthMax < legendBox.m_renderingSpecs.iCategoryWidthMax)
                    iCategoryWidthMax = legendBox.m_renderingSpecs.iCategoryWidthMax;

                // Column width is the largest of item width, widest intensity item and category
                // width.
                columnWidth = (int)Math.Max(columnWidth, iItemWidthMax);
                columnWidth = Math.Max(columnWidth, seriesLBWidth);
                columnWidth = Math.Max(columnWidth, iCategoryWidthMax + allSeriesWidth);

                // Rows in a single column: 200 pixels at a rowH of 20 give 10. columnCount stays
                // at the value the caller passed unless the branch below runs.
                rowCount = (int)(iColumnCount / (float)rowH);

                // Columns spread only for VerticalColumnSpan when the column is taller than the
                // client. Example: height 200, rowH 20, client 90 gives columns = ceil(200 / 90) =
                // 3 and rows = (200 / 3) / 20 = 66 / 20 = 3; then 3 * 3 < 10 raises the columns to
                // 4, giving 4 columns by 3 rows.
                if (iColumnCount > clientSizeHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    columnCount = (int)Math.Ceiling((double)iColumnCount / clientSizeHeight);
                    rowCount = (int)((iColumnCount / columnCount) / rowH);
                    while (0 < rowCount)
                    {
                        if (columnCount * rowCount < iColumnCount / rowH)
                            columnCount++;
                        else
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Measures one palette item. It raises the running maxima for the title, unit and value
        /// text boxes and the item width, and assigns the item height to seriesLBHeight. Callers
        /// pass the same ref variables for every item, so after their loop the maxima cover all
        /// items while the height belongs to the last item measured.
        /// </summary>
        internal static void CalculateLegendBoxItemSizesForIntensityAndPersistence(
            LegendBoxBase legendBox, LegendBoxSurfaces legendBoxSurfaces, bool hasOnlyIntensitySeries, LegendBoxLayout lbLayout, int space,
            SharedFont fontSeriesTitle, SharedFont fontUnitsText, SharedFont fontValueText, int iSurfaceScaleBorderWidth_2, 
            object series, ValueRangePalette palette, BorderedFilledTitle seriesTitle, string strUnitText, LightningChart.delegateMeasureString measureString,
            ref int titleBoxMinWidth, ref int titleBoxMinHeight, ref int unitBoxMinWidth, ref int unitBoxMinHeight,
            ref int valueTextMinWidth, ref int valueTextMinHeight, ref int valueTextLeftWidth, ref int valueTextRightWidth,
            ref int valueMinTextHeight, ref int valueMaxTextHeight, ref float seriesLBWidth, ref int seriesLBHeight, ref int titleRowMaxCount)
        {
            int txtSize = 0;
            // Multi-line titles are split on '\n', and the line count keeps the maximum seen.
            string[] titleRows = seriesTitle.m_strTitleText.Split(new char[] {'\n'});
            if (titleRowMaxCount < titleRows.Length)
                titleRowMaxCount = titleRows.Length;

            // Compute Title size
            if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                txtSize = (int)measureString.Invoke(titleRows[0], fontSeriesTitle).Height;
                if (titleBoxMinHeight < txtSize * titleRows.Length)
                    titleBoxMinHeight = txtSize * titleRows.Length;
                foreach (string row in titleRows)
                {
                    int w = (int)measureString.Invoke(row, fontSeriesTitle).Width;
                    if (titleBoxMinWidth < w)
                        titleBoxMinWidth = w;
                }
            }
            else
            {
                // Title beside the scale, laid sideways: line count times line height becomes the
                // width, and the widest line becomes the height.
                txtSize = (int)measureString.Invoke(titleRows[0], fontSeriesTitle).Height;
                if (titleBoxMinWidth < txtSize * titleRows.Length)
                    titleBoxMinWidth = txtSize * titleRows.Length;
                foreach (string row in titleRows)
                {
                    txtSize = (int)measureString.Invoke(row, fontSeriesTitle).Width;
                    if (titleBoxMinHeight < txtSize)
                        titleBoxMinHeight = txtSize;
                }
            }

            // Units and values
            bool bShowSurfaceScaleText = legendBoxSurfaces.m_bVisible;
            // Unit text is measured only when the scale is visible and the unit text is non-empty,
            // using the same line-count-times-height rule.
            if (bShowSurfaceScaleText && !string.IsNullOrEmpty(strUnitText))
            {
                // Compute values size
                string[] valueRows = strUnitText.Split(new char[] {'\n'});
                txtSize = (int)measureString.Invoke(valueRows[0], fontUnitsText).Height;
                if (unitBoxMinHeight < txtSize * valueRows.Length)
                    unitBoxMinHeight = txtSize * valueRows.Length;
                foreach (string row in valueRows)
                {
                    int w = (int)measureString.Invoke(row, fontUnitsText).Width;
                    if (unitBoxMinWidth < w)
                        unitBoxMinWidth = w;
                }
            }

            bool showLabels = true;
            // Polar point-line series show palette labels only when their colour style is not
            // Constant; every other type shows them.
            if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar intSeries = series as PointLineSeriesPolar;
                showLabels = intSeries.m_ColorStyle != PointLineSeriesColorStyle.Constant;
            }
            else if (series is IntensityGridSeriesPolar)
            {
                showLabels = true;
            }
            else if (series is SurfaceSeries3DBase)
            {
                showLabels = true;
            }
            else if (series is IntensitySeriesBase)
            {
                showLabels = true;
            }
            else if (series is PersistentSeriesRenderingIntensityLayer)
            {
                showLabels = true;
            }

            if (palette != null && showLabels)
            {
                int nCount = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
                // The sorted step lists are rebuilt when either is missing or when its length
                // differs from the step count.
                if (!(palette.m_listSortedScaledPaletteSteps != null && palette.m_listSortedScaledPaletteSteps.Count == nCount &&
                    palette.m_listSortedPaletteStepsForLegendBox != null && palette.m_listSortedPaletteStepsForLegendBox.Count == nCount))
                {
                    palette.UpdateSortedScaledPalette();
                }

                if (bShowSurfaceScaleText && VisibleLabelsOnPalette(palette))
                {
                    string strMinValue = "";
                    RectangleRD minValueSize = RectangleRD.Empty;

                    // Step -1 formats the palette minimum. An empty or null result leaves the size
                    // empty.
                    strMinValue = FormatLegendBoxScaleValue(series, palette, -1);
                    if (!string.IsNullOrEmpty(strMinValue))
                        minValueSize = measureString.Invoke(strMinValue, fontValueText);

                    // When the minimum label is shown, its size sets the left label width and the
                    // minimum-text height, and it raises the value text maxima.
                    if (palette.m_bShowMinValueLegendLabel)
                    {
                        if (valueTextLeftWidth < minValueSize.Width)
                            valueTextLeftWidth = (int)minValueSize.Width;
                        valueTextLeftWidth = (int)minValueSize.Width;
                        if (valueTextMinWidth < minValueSize.Width)
                            valueTextMinWidth = (int)minValueSize.Width;
                        if (valueTextMinHeight < minValueSize.Height)
                            valueTextMinHeight = (int)minValueSize.Height;
                        valueMinTextHeight = (int)minValueSize.Height;
                    }

                    // Each labelled step raises the value text height. The last step also sets the
                    // right label width.
                    for (int i = 0; i < palette.m_listSortedPaletteStepsForLegendBox.Count; i++)
                    {
                        if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
                        {
                            strMinValue = FormatLegendBoxScaleValue(series, palette, i);
                            minValueSize = measureString.Invoke(strMinValue, fontValueText);

                            if (valueTextMinHeight < minValueSize.Height)
                                valueTextMinHeight = (int)minValueSize.Height;

                            if (i == palette.m_listSortedPaletteStepsForLegendBox.Count - 1)
                            {
                                if (valueTextRightWidth < minValueSize.Width)
                                    valueTextRightWidth = (int)minValueSize.Width;
                                valueMaxTextHeight = (int)minValueSize.Width;
                            }
                        }
                    }
                }
            }

            string strTitle = "";
            bool visibleTitle = true;
            ValueRangePalette buildOnPalette = null;

            // The title and palette are read again from the series itself. An unlisted type leaves
            // the title empty and the palette null, which makes visibleTitle false.
            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                strTitle = intSeries.m_title.m_strTitleText;
                buildOnPalette = intSeries.m_palette;
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfSeries = series as SurfaceSeries3DBase;
                strTitle = surfSeries.m_title.m_strTitleText;
                buildOnPalette = surfSeries.m_palette;
            }
            else if (series is PersistentSeriesRenderingIntensityLayer)
            {
                PersistentSeriesRenderingIntensityLayer intSeries = series as PersistentSeriesRenderingIntensityLayer;
                strTitle = intSeries.m_titleItem.m_strTitleText;
                buildOnPalette = intSeries.m_palette;
            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar intSeries = series as PointLineSeriesPolar;
                strTitle = intSeries.m_title.m_strTitleText;
                buildOnPalette = intSeries.m_palette;
            }
            else if (series is IntensityGridSeriesPolar)
            {
                IntensityGridSeriesPolar intSeries = series as IntensityGridSeriesPolar;
                strTitle = intSeries.m_title.m_strTitleText;
                buildOnPalette = intSeries.m_palette;
            }

            // The title counts as visible only when there is a palette with visible labels; this
            // chooses the height formula below.
            bool visibleLabelsOnPalette = bShowSurfaceScaleText && VisibleLabelsOnPalette(buildOnPalette);
            visibleTitle = buildOnPalette != null && visibleLabelsOnPalette;
            RectangleRD titleSize = measureString.Invoke(strTitle, fontSeriesTitle);

            // Raises seriesLBWidth to this item's width if it is wider.
            CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(legendBox, legendBoxSurfaces, hasOnlyIntensitySeries, space, measureString, ref seriesLBWidth, 
                series, palette, strUnitText, ref titleSize);

            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                // Horizontal, title above. Example: space 4, title 15, scale dimension 2 of 10,
                // border 2, value text 14, unit text 12 gives 8 + 15 + 12 + 14 + 4 = 53.
                if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    seriesLBHeight = space * 2;
                    seriesLBHeight += titleBoxMinHeight;
                    if (visibleTitle)
                    {
                        seriesLBHeight += legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2;
                        if (valueTextMinHeight < unitBoxMinHeight)
                            seriesLBHeight += unitBoxMinHeight;
                        else
                            seriesLBHeight += valueTextMinHeight;
                    }
                    else
                    {
                        // Without visible labels, the unit height is used when it exceeds the
                        // scale; otherwise the scale height is added only when the scale text is
                        // shown.
                        if ((legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2) < unitBoxMinHeight)
                            seriesLBHeight += unitBoxMinHeight;
                        else if (bShowSurfaceScaleText)
                            seriesLBHeight += (legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2);
                    }
                    seriesLBHeight += space;
                }
                else
                {
                    // Title beside the scale: the height is the larger of the title and the scale
                    // plus the taller of the unit and value text.
                    seriesLBHeight = space;
                    int scaleBorders = legendBoxSurfaces.m_iScaleSizeDim2 + iSurfaceScaleBorderWidth_2;
                    if (visibleTitle)
                    {
                        if (valueTextMinHeight < unitBoxMinHeight)
                        {
                            if (titleBoxMinHeight < scaleBorders + unitBoxMinHeight)
                                seriesLBHeight += scaleBorders + unitBoxMinHeight;
                            else
                                seriesLBHeight += titleBoxMinHeight;
                        }
                        else
                        {
                            if (titleBoxMinHeight < scaleBorders + valueTextMinHeight)
                                seriesLBHeight += scaleBorders + valueTextMinHeight;
                            else
                                seriesLBHeight += titleBoxMinHeight;
                        }
                    }
                    else
                    {
                        // Without a visible title, scale, spacing and value text form the minimum,
                        // which is then compared with the title and unit heights.
                        int half = scaleBorders + space + valueTextMinHeight; 
                        if (titleBoxMinHeight < half)
                        {
                            if (half < unitBoxMinHeight)
                            {
                                seriesLBHeight += unitBoxMinHeight;
                            }
                            else
                            {
                                seriesLBHeight += half;
                            }
                        }
                        else
                        {
                            if (titleBoxMinHeight < unitBoxMinHeight)
                                seriesLBHeight += unitBoxMinHeight;
                            else
                                seriesLBHeight += titleBoxMinHeight;
                        }
                    }
                    seriesLBHeight += space;
                }
            }
            else
            {
                // Vertical layouts: the scale runs down the item along dimension 1, with half of
                // each end label above and below it.
                if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Example: title 15, min and max text 14, space 4 gives max(15, 16) + 7 + 7 +
                    // 16 = 46, plus unit, dimension 1 and borders when the scale text shows.
                    seriesLBHeight = Math.Max(titleBoxMinHeight, space * 4) + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space * 4;
                    if (bShowSurfaceScaleText)
                        seriesLBHeight += (unitBoxMinHeight + legendBoxSurfaces.m_iScaleSizeDim1 + iSurfaceScaleBorderWidth_2);
                }
                else
                {
                    seriesLBHeight = space + space + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space + space;
                    if (bShowSurfaceScaleText)
                        seriesLBHeight += (legendBoxSurfaces.m_iScaleSizeDim1 + iSurfaceScaleBorderWidth_2 + unitBoxMinHeight);
                    // The height is also at least space, title, space, half of each end label,
                    // space, unit and space.
                    if (seriesLBHeight < space + titleBoxMinHeight + space + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space + unitBoxMinHeight + space)
                        seriesLBHeight = space + titleBoxMinHeight + space + valueMinTextHeight / 2 + valueMaxTextHeight / 2 + space + unitBoxMinHeight + space;
                }
            }

            // The checkbox plus two spaces sets the floor: 12 + 8 = 20.
            if (legendBox.m_bShowCheckboxes)
            {
                if (seriesLBHeight < legendBox.m_iLegendBoxCheckBoxSize + space * 2)
                    seriesLBHeight = legendBox.m_iLegendBoxCheckBoxSize + space * 2;
            }
        } // End: CalculateLegendBoxItemSizesForIntensityAndPersistence()

        /// <summary>
        /// Computes three inner offsets for a palette item, relative to the box's top-left: where
        /// the title starts, where the scale box starts and where the unit text starts. The border
        /// width is added to all three at the end. Horizontal layouts put the checkbox and
        /// left-label room before the scale. Vertical layouts put the checkbox and, for side
        /// titles, the title column before the scale.
        /// </summary>
        internal static void CalculateLegendBoxOffsetForTitleScaleAndLabels(LegendBoxBase legendBox, LegendBoxSurfaces legendBoxSurfaces,
            int titleBoxMinWidth, int titleBoxMinHeight, int unitBoxMinWidth, int unitBoxMinHeight,
            int scaleTextMinWidth, int scaleTextMinHeight, int scaleTextLeftWidth, int scaleTextRightWidth,
            int scaleMinTextHeight, int scaleMaxTextHeight, float seriesLBWidth, int seriesLBHeight, bool showLabels,
            SharedFont fontUnitsText, int surfaceScaleBorderWidth_2, LightningChart.delegateMeasureString measureString,
            ref PointInt pointTitleStartOffset, ref PointInt pointScaleBoxStartOffset, ref PointInt pointUnitTextStartOffset)
        {
            LegendBoxLayout layout = legendBox.m_layout;

            // Half of the minimum label height, used to place the vertical unit text.
            int scaleMinTextHalfMinHeight = scaleMinTextHeight / 2;

            int scaleSizeDim1 = 0;
            int scaleSizeDim2 = 0;

            // The scale dimensions stay zero when the surface scale is hidden, so the unit text
            // sits right after the start of the scale box.
            if (layout == LegendBoxLayout.Horizontal || layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (legendBoxSurfaces.m_bVisible)
                {
                    scaleSizeDim2 = legendBoxSurfaces.m_iScaleSizeDim2;
                    scaleSizeDim1 = legendBoxSurfaces.m_iScaleSizeDim1;
                }

                // resolved1 marks that room for half the left label is already in the scale
                // offset, and resolved2 that the checkbox width was added. Later branches check
                // them so the same room is not added twice.
                bool resolved1 = false;
                bool resolved2 = false;

                if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Title above: starts at (8, 8), one pixel higher when the scale is hidden,
                    // and 8 further right when categorized. The scale box starts 12 down plus the
                    // title height.
                    pointTitleStartOffset = new PointInt(
                        8, 
                        8 - (legendBoxSurfaces.m_bVisible ? 0 : 1));
                    if (legendBox.IsCategorized())
                        pointTitleStartOffset.X += 8;

                    pointScaleBoxStartOffset = new PointInt(8, 12);
                    pointScaleBoxStartOffset.Y += titleBoxMinHeight;
                }
                else
                {
                    // Side title: starts near the bottom of the item because it runs sideways, so
                    // an item 53 high gives Y 49. Scale box X is 4 + title width + 4 + half the
                    // left label, so 30 and 20 give 48.
                    pointTitleStartOffset = new PointInt(4, seriesLBHeight - 4);
                    pointScaleBoxStartOffset = new PointInt(4 + titleBoxMinWidth + 4 + scaleTextLeftWidth / 2, 8);

                    resolved1 = true;
                }

                if (showLabels)
                {
                    // The larger of the checkbox and half the left label moves both title and
                    // scale right. A checkbox of 12 against a half label of 10 adds 16 to both.
                    if (legendBox.m_bShowCheckboxes)
                    {
                        if (scaleTextLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                        {
                            pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            resolved2 = true;
                        }
                        else
                        {
                            pointTitleStartOffset.X += scaleTextLeftWidth / 2 + 4;
                            pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2 + 4;
                            resolved1 = true;
                        }
                    }

                    // With icons, half the left label plus 4 is added to the scale when it is at
                    // least the checkbox size and not added yet. Without icons or checkboxes, half
                    // the left label is added without spacing.
                    if (legendBox.m_bShowIcons)
                    {
                        if (scaleTextLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                        {
                            if (!resolved2 && legendBox.m_bShowCheckboxes)
                                pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxIconWidth + 4;
                        }
                        else if (!resolved1)
                            pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2 + 4;
                    }
                    else if (!legendBox.m_bShowCheckboxes && !resolved1)
                        pointScaleBoxStartOffset.X += scaleTextLeftWidth / 2;

                    // Unit text: to the right of the scale by its length, border and half the
                    // right label plus 4, and below it by its thickness, 4 and the border.
                    pointUnitTextStartOffset = new PointInt(
                        pointScaleBoxStartOffset.X + scaleSizeDim1 + surfaceScaleBorderWidth_2 + scaleTextRightWidth / 2 + 4,
                        pointScaleBoxStartOffset.Y + scaleSizeDim2 + 4 + surfaceScaleBorderWidth_2);
                }
                else
                {
                    // Without labels only the checkbox shifts the title and the scale.
                    if (legendBox.m_bShowCheckboxes)
                    {
                        if (!resolved2)
                        {
                            pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                        }
                    }

                    // Unit text sits level with the top of the scale box, just to its right.
                    pointUnitTextStartOffset = new PointInt(
                        pointScaleBoxStartOffset.X + scaleSizeDim1 + surfaceScaleBorderWidth_2 + 4,
                        pointScaleBoxStartOffset.Y);
                }
            }
            else
            {
                if (legendBoxSurfaces.m_bVisible)
                {
                    scaleSizeDim1 = legendBoxSurfaces.m_iScaleSizeDim1;
                    scaleSizeDim2 = legendBoxSurfaces.m_iScaleSizeDim2;
                }

                if (legendBoxSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Vertical, title above: the scale box starts below the title, or below half
                    // the max label when labels show and that is taller.
                    pointTitleStartOffset = new PointInt(4, 9);
                    pointScaleBoxStartOffset = new PointInt(4, 12);
                    if (titleBoxMinHeight < scaleMaxTextHeight / 2 & showLabels)
                        pointScaleBoxStartOffset.Y += scaleMaxTextHeight / 2;
                    else
                        pointScaleBoxStartOffset.Y += titleBoxMinHeight;

                    // Four more pixels of padding. The checkbox plus 4 and categorization's 12
                    // then move both title and scale.
                    pointTitleStartOffset.X += 4;
                    pointScaleBoxStartOffset.X += 4;

                    if (legendBox.m_bShowCheckboxes)
                    {
                        pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                        pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                    }
                    if (legendBox.IsCategorized())
                    {
                        pointTitleStartOffset.X += 12;
                        pointScaleBoxStartOffset.X += 12;
                    }
                }
                else
                {
                    // Vertical, side title: the title column starts at X 16. The scale box follows
                    // the checkbox, 8 pixels and the title width, or the title width plus 4
                    // without checkboxes.
                    pointTitleStartOffset = new PointInt(16, 0);
                    pointScaleBoxStartOffset = new PointInt(4, 8);

                    if (legendBox.m_bShowCheckboxes)
                    {
                        pointScaleBoxStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 8 + titleBoxMinWidth;
                        pointTitleStartOffset.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                    }
                    else
                    {
                        pointScaleBoxStartOffset.X += titleBoxMinWidth + 4;
                    }

                    /* Add box for categorized title column */
                    if (legendBox.IsCategorized())
                    {
                        pointTitleStartOffset.X += 8;
                        pointScaleBoxStartOffset.X += 8;
                    }

                    // The scale box moves down so a sideways title longer than the scale fits: a
                    // title 60 long and a scale 40 long push it down by 20.
                    if (scaleSizeDim1 < titleBoxMinHeight)
                    {
                        pointScaleBoxStartOffset.Y += titleBoxMinHeight - scaleSizeDim1;
                    }
                    // Keeps at least half the value text height above the scale box.
                    if (pointScaleBoxStartOffset.Y < (scaleTextMinHeight / 2))
                        pointScaleBoxStartOffset.Y = scaleTextMinHeight / 2;

                    // The title's Y is level with the bottom of the scale box.
                    pointTitleStartOffset.Y = pointScaleBoxStartOffset.Y + scaleSizeDim1;
                }

                // Unit text goes below and to the right of the scale, lowered by half the minimum
                // label height when labels show.
                if (showLabels)
                    pointUnitTextStartOffset = new PointInt(
                        pointScaleBoxStartOffset.X + scaleSizeDim2 + surfaceScaleBorderWidth_2 + 4,
                        pointScaleBoxStartOffset.Y + scaleSizeDim1 + surfaceScaleBorderWidth_2 + 4 + scaleMinTextHalfMinHeight);
                else
                    pointUnitTextStartOffset = new PointInt(
                        pointScaleBoxStartOffset.X + surfaceScaleBorderWidth_2 + 4,
                        pointScaleBoxStartOffset.Y + scaleSizeDim1 + 4 + surfaceScaleBorderWidth_2);

                // The extra 8 is added after the title and unit offsets were taken from the scale,
                // so it moves only the scale box.
                pointScaleBoxStartOffset.Y += 8;
            }

            // All three offsets then shift by the border width.
            int localBounds = legendBox.m_iBorderWidth;

            pointTitleStartOffset.X += localBounds;
            pointTitleStartOffset.Y += localBounds;
            pointScaleBoxStartOffset.X += localBounds;
            pointScaleBoxStartOffset.Y += localBounds;
            pointUnitTextStartOffset.X += localBounds;
            pointUnitTextStartOffset.Y += localBounds;
        }

        /// <summary>
        /// Maps a LegendBoxPosition to the top-left of a box iW by iH inside a client area, then
        /// adds offsetX and offsetY. Edge positions keep borderWidth from the edge and move away
        /// from a visible shadow on the side it falls. Graph positions use the view's margins,
        /// except for a ViewXY, where they stay at 0,0. Unlisted values also give 0,0 plus the
        /// offset.
        /// </summary>
        internal static PointInt CalculateLegendBoxPosition(LegendBoxPosition legendBoxPosition, ViewBase view, int offsetX, int offsetY, int borderWidth, Shadow shadow, int iW, int iH, int clientWidth, int clientHeight)
        {
            bool isShadow = shadow.m_bVisible;

            int iLeft = 0;
            int iTop = 0;

            switch (legendBoxPosition)
            {
                // Manual is placed the same way as TopLeft here.
                case LegendBoxPosition.Manual:
                    // User defined location
                    iLeft = borderWidth;
                    iTop = borderWidth;
                    if (isShadow)
                    {
                        // A shadow offset toward the left or top is subtracted, which moves the
                        // box right or down by its size: an offset of -5 moves iLeft from 0 to 5.
                        if (shadow.m_offset.m_iX < 0)
                            iLeft -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.TopLeft:
                    iLeft = borderWidth;
                    iTop = borderWidth;
                    if (isShadow)
                    {
                        if (shadow.m_offset.m_iX < 0)
                            iLeft -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.TopCenter:
                    // Centred using integer halves: a client width of 801 and a box width of 120
                    // give 400 - 60 = 340. A shadow to the right moves the box left.
                    iLeft = clientWidth / 2 - iW / 2;
                    iTop = borderWidth;
                    if (isShadow)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            iLeft -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.TopRight:
                    // Right edge: client 800, width 120 and border 0 give 680; a shadow X of 5
                    // gives 675.
                    iLeft = clientWidth - iW - borderWidth;
                    iTop = borderWidth;
                    if (isShadow)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            iLeft -= shadow.m_offset.m_iX;
                        if (shadow.m_offset.m_iY < 0)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;

                case LegendBoxPosition.BottomLeft:
                    iLeft = borderWidth;
                    // Bottom edge: client height minus box height minus border. A shadow falling
                    // downward raises the box by its Y offset.
                    iTop = clientHeight - iH - borderWidth;
                    if (isShadow)
                    {
                        if (shadow.m_offset.m_iX < 0)
                            iLeft -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.BottomCenter:
                    iLeft = clientWidth / 2 - iW / 2;
                    iTop = clientHeight - iH - borderWidth;
                    if (isShadow)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            iLeft -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.BottomRight:
                    iLeft = clientWidth - iW - borderWidth;
                    iTop = clientHeight - iH - borderWidth;
                    if (isShadow)
                    {
                        if (0 < shadow.m_offset.m_iX)
                            iLeft -= shadow.m_offset.m_iX;
                        if (0 < shadow.m_offset.m_iY)
                            iTop -= shadow.m_offset.m_iY;
                    }
                    break;
                case LegendBoxPosition.LeftCenter:
                    iLeft = borderWidth;
                    // Only the horizontal shadow offset affects the side-centred positions.
                    iTop = clientHeight / 2 - iH / 2;

                    if (isShadow && shadow.m_offset.m_iX < 0)
                        iLeft -= shadow.m_offset.m_iX;
                    break;
                case LegendBoxPosition.RightCenter:
                    iLeft = clientWidth - iW - borderWidth;
                    iTop = clientHeight / 2 - iH / 2;
                    if (isShadow && 0 < shadow.m_offset.m_iX)
                        iLeft -= shadow.m_offset.m_iX;
                    break;

                // --- Graph outside margin 
                case LegendBoxPosition.GraphTopLeft:
                    // For a ViewXY these graph-relative cases leave iLeft and iTop at zero.
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        // Inside the graph's top-left with 4 pixels of padding. With auto-sized
                        // margins the box moves into the top margin: X becomes the left margin and
                        // Y becomes margin top - iH - 4, so the box ends 4 pixels above the graph.
                        iLeft = view.m_iMarginLeft + 4;
                        iTop = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft -= ciSpace;
                            iTop -= (iH + ciSpace * 2);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphTopCenter:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        // Centred over the graph area between the left and right margins, not over
                        // the whole client.
                        iLeft = view.m_iMarginLeft + (clientWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iW / 2;
                        iTop = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iTop -= (iH + ciSpace * 2);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphTopRight:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        // With auto-sized margins the right edge lines up with the graph's right
                        // edge: clientWidth - marginRight - iW.
                        iLeft = clientWidth - view.m_iMarginRight - iW - ciSpace * 1;
                        iTop = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft += ciSpace;
                            iTop -= (iH + ciSpace * 2);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphLeftMarginCenter:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        // With auto-sized margins the box moves into the left margin at X 4.
                        iLeft = view.m_iMarginLeft + ciSpace;
                        iTop = view.m_iMarginTop + (clientHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iH / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft = ciSpace;
                        }
                    }
                    break;
                case LegendBoxPosition.GraphRightMarginCenter:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        // With auto-sized margins iW + 4 is added, so the box starts at the
                        // graph's right edge: clientWidth - marginRight.
                        iLeft = clientWidth - view.m_iMarginRight - iW - ciSpace;
                        iTop = view.m_iMarginTop + (clientHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iH / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft += (iW + ciSpace);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomLeft:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        iLeft = view.m_iMarginLeft + ciSpace;
                        // With auto-sized margins Y becomes clientHeight - marginBottom + 4, so
                        // the box starts 4 pixels below the graph.
                        iTop = clientHeight - view.m_iMarginBottom - iH - ciSpace;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft -= ciSpace;
                            iTop += (iH + ciSpace * 2);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomCenter:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        iLeft = view.m_iMarginLeft + (clientWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iW / 2;
                        iTop = clientHeight - view.m_iMarginBottom - iH - ciSpace;
                        if (view.m_bAutoSizeMargins)
                        {
                            iTop += (iH + ciSpace * 2);
                        }
                    }
                    break;
                case LegendBoxPosition.GraphBottomRight:
                    if (view is ViewXY.ViewXY)
                    { }
                    else
                    {
                        iLeft = clientWidth - view.m_iMarginRight - iW - ciSpace;
                        iTop = clientHeight - view.m_iMarginBottom - iH - ciSpace;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLeft += ciSpace;
                            iTop += (iH + ciSpace * 2);
                        }
                    }
                    break;
            }

            // Offsets apply to every case. CalculateLayout passes zero, and the non-XY path passes
            // the box's m_offset.
            iLeft += offsetX;
            iTop += offsetY;

            return new PointInt(iLeft, iTop);
        } // End: CalculateLegendBoxPosition()

        /// <summary>
        /// Computes one palette item's width and raises iItemWidthMax to it if it is wider. Side
        /// titles add the checkbox, the sideways title height, the scale, optional half end labels
        /// and the unit. Titles above take the wider of the title and the scale plus its labels.
        /// Horizontal layouts measure the scale along dimension 1, vertical ones along dimension 2.
        /// </summary>
        internal static void CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries(
            LegendBoxBase legendBox, LegendBoxSurfaces lbSurfaces, bool hasOnlyIntensitySeries, int ciSpace, LightningChart.delegateMeasureString measureString, ref float iItemWidthMax,
            object series, ValueRangePalette palette, string unitText, ref RectangleRD rectTitle)
        {
            int iItemWidthCur = ciSpace;

            SharedFont fontValueText = legendBox.m_fontValueText;
            SharedFont fontUnitsText = legendBox.m_fontUnitsText;

            int iPaletteLabelWidth = 0;
            bool bHorizontal = ((legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan));
            // The scale length stays zero when the surface scale is hidden.
            if (lbSurfaces != null && lbSurfaces.m_bVisible)
            {
                if (bHorizontal)
                    iPaletteLabelWidth = lbSurfaces.m_iScaleSizeDim1;
                else
                    iPaletteLabelWidth = lbSurfaces.m_iScaleSizeDim2;
            }
            int iMinWidth = 0;
            int iLeftWidth = 0;
            int iRightWidth = 0;

            bool bVisibleLabels = false;
            // Label widths are measured only when the scale is visible; otherwise bVisibleLabels
            // stays false.
            if (lbSurfaces.m_bVisible)
                bVisibleLabels = CalculatePaletteStepLabelWidths(measureString, series, palette, fontValueText, ref iLeftWidth, ref iRightWidth, ref iMinWidth);

            string strUnitText = unitText;
            int unitH = 0;
            int unitW = 0;

            // The unit text width counts only when the scale is visible.
            if (lbSurfaces != null && lbSurfaces.m_bVisible && !string.IsNullOrEmpty(strUnitText))
            {
                RectangleRD rectUnit = measureString.Invoke(strUnitText, fontUnitsText);
                unitW = (int)rectUnit.Width;
                unitH = (int)rectUnit.Height;
            }

            // Side title, horizontal. Example: space 4, no checkbox, title height 15, scale 100,
            // labels 20 and 30, unit 10 gives 4 + 15 + 108 + 29 + 10 + 4 = 170.
            if (lbSurfaces != null && lbSurfaces.m_bVisible && lbSurfaces.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Left)
            {
                if (bHorizontal)
                {
                    if (legendBox.m_bShowCheckboxes)
                        iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                    iItemWidthCur += (int)rectTitle.Height;
                    iItemWidthCur += ciSpace + iPaletteLabelWidth + ciSpace;
                    if (bVisibleLabels)
                        iItemWidthCur += iLeftWidth / 2 + iRightWidth / 2 + ciSpace;
                    iItemWidthCur += unitW;
                }
                else
                {
                    // Vertical side title: the label column is the wider of the widest label and
                    // the unit.
                    if (legendBox.m_bShowCheckboxes)
                        iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;

                    iItemWidthCur += (int)rectTitle.Height + ciSpace;
                    iItemWidthCur += iPaletteLabelWidth + ciSpace;
                    if (bVisibleLabels)
                    {
                        if (unitW < iMinWidth)
                            iItemWidthCur += iMinWidth;
                        else
                            iItemWidthCur += unitW;
                        iItemWidthCur += ciSpace;
                    }

                    /* Add box for categorized title column */
                    if (legendBox.IsCategorized())
                        iItemWidthCur += ciSpace * 2;
                }

                iItemWidthCur += ciSpace;
            }
            else
            {
                // Title above: horizontal rows reserve the larger of the checkbox and half the
                // left label at the start, while vertical items reserve only the checkbox.
                if (bHorizontal)
                {
                    if (legendBox.m_bShowCheckboxes)
                    {
                        if (iLeftWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                            iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
                        else
                            iItemWidthCur += iLeftWidth / 2 + ciSpace;
                    }
                    else
                    {
                        iItemWidthCur += iLeftWidth / 2 + ciSpace;
                    }
                }
                else
                {
                    if (legendBox.m_bShowCheckboxes)
                        iItemWidthCur += legendBox.m_iLegendBoxCheckBoxSize + ciSpace;
                }

                // A title narrower than the scale gives the scale length plus, when horizontal,
                // half the right label, a space and the unit, or, when vertical, the wider of the
                // widest label and the unit.
                if (rectTitle.Width < iPaletteLabelWidth)
                {
                    if (bVisibleLabels)
                    {
                        iItemWidthCur += iPaletteLabelWidth;
                        if (bHorizontal)
                        {
                            iItemWidthCur += iRightWidth / 2 + ciSpace + unitW;
                        }
                        else
                        {
                            if (unitW < iMinWidth)
                                iItemWidthCur += iMinWidth;
                            else
                                iItemWidthCur += unitW;
                        }
                    }
                    else
                    {
                        if (bHorizontal)
                        {
                            iItemWidthCur += iPaletteLabelWidth + ciSpace + unitW;
                        }
                        else
                        {
                            if (iPaletteLabelWidth < unitW)
                                iItemWidthCur += unitW;
                            else
                                iItemWidthCur += iPaletteLabelWidth;
                        }
                    }
                }
                else
                {
                    // A title at least as wide as the scale gives the wider of the title and the
                    // scale with its labels. With no scale, the title alone.
                    if (0 < iPaletteLabelWidth)
                    {
                        if (bVisibleLabels)
                        {
                            int itmp = iPaletteLabelWidth + ciSpace;
                            if (bHorizontal)
                                itmp += iRightWidth / 2 + unitW;
                            else
                            {
                                if (unitW < iMinWidth)
                                    itmp += iMinWidth;
                                else
                                    itmp += unitW;
                            }
                            if (itmp < rectTitle.Width)
                                iItemWidthCur += (int)rectTitle.Width;
                            else
                                iItemWidthCur += itmp;
                        }
                        else
                            iItemWidthCur += (int)rectTitle.Width;
                    }
                    else
                        iItemWidthCur += (int)rectTitle.Width;
                }
                // Vertical items in a box that also shows non-intensity series add icon width and
                // a space.
                if ((!bHorizontal && legendBox.m_bShowIcons && !hasOnlyIntensitySeries))
                    iItemWidthCur += legendBox.m_iLegendBoxIconWidth + ciSpace;
                iItemWidthCur += ciSpace;
            }
            // Only raises the running maximum and never lowers it.
            if (iItemWidthMax < iItemWidthCur)
                iItemWidthMax = iItemWidthCur;
        } // End: CalculateLegendBoxItemWidthForIntensityOrSurfaceSeries()

        /// <summary>
        /// Measures palette value labels. leftLabelWidth comes from the minimum label and
        /// rightLabelWidth from the last step's label, each only when that label is shown.
        /// maxLabelWidth is raised over both ends and every labelled inner step. Nothing changes
        /// when no label is visible or the palette has no sorted steps. Returns
        /// VisibleLabelsOnPalette.
        /// </summary>
        internal static bool CalculatePaletteStepLabelWidths(LightningChart.delegateMeasureString measureString,
            object series, ValueRangePalette palette, SharedFont fontValueText, ref int leftLabelWidth, ref int rightLabelWidth, ref int maxLabelWidth)
        {
            bool visibleLabelsOnPalette = VisibleLabelsOnPalette(palette);

            if (visibleLabelsOnPalette && palette != null && 0 < palette.m_listSortedPaletteStepsForLegendBox.Count)
            {
                int cnt = palette.m_listSortedPaletteStepsForLegendBox.Count;
                // Step -1 formats the palette minimum.
                if (palette.m_bShowMinValueLegendLabel)
                    leftLabelWidth = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, -1), fontValueText).Width;
                if (palette.m_listSortedPaletteStepsForLegendBox[cnt - 1].m_bShowLegendLabel)
                    rightLabelWidth = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, cnt - 1), fontValueText).Width;

                if (maxLabelWidth < leftLabelWidth)
                    maxLabelWidth = leftLabelWidth;
                if (maxLabelWidth < rightLabelWidth)
                    maxLabelWidth = rightLabelWidth;

                // Inner steps are every step except the last.
                for (int i = 0; i < cnt - 1; i++)
                {
                    if (palette.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
                    {
                        int w = (int)measureString.Invoke(FormatLegendBoxScaleValue(series, palette, i), fontValueText).Width;
                        if (maxLabelWidth < w)
                            maxLabelWidth = w;
                    }
                }
            }

            return visibleLabelsOnPalette;
        } // End: CalculatePaletteStepLabelWidths()

        /// <summary>
        /// True when the palette exists and shows either the minimum label or any step label.
        /// Because of the final OR, the minimum flag alone is enough even with no steps. Example:
        /// minimum hidden and step flags false, true gives true.
        /// </summary>
        internal static bool VisibleLabelsOnPalette(ValueRangePalette vrp)
        {
            bool ret = false;
            if (vrp != null)
            {
                int cnt = vrp.m_listSortedPaletteStepsForLegendBox.Count;
                ret = vrp.m_bShowMinValueLegendLabel && 0 < cnt;
                for (int i = 0; i < cnt; i++)
                {
                    if (vrp.m_listSortedPaletteStepsForLegendBox[i].m_bShowLegendLabel)
                    {
                        ret = true;
                        break;
                    }
                }
                ret |= vrp.m_bShowMinValueLegendLabel;
            }
            return ret;
        } // End: VisibleLabelsOnPalette()

        /// <summary>
        /// Text for a palette label. Step -1 is the palette minimum, and any other step is that
        /// sorted step's max value. A non-empty result from FormatStepTextByEvent is used;
        /// otherwise the series type chooses the format.
        /// </summary>
        internal static string FormatLegendBoxScaleValue(object series, ValueRangePalette palette, int step)
        {
            string strValue = palette.FormatStepTextByEvent(step < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[step].m_dMaxValue);
            if (!string.IsNullOrEmpty(strValue))
                return strValue;
            try
            {
                // Returns null for a hidden minimum label; the sizing code checks for empty text
                // before measuring it.
                if (!palette.m_bShowMinValueLegendLabel && step < 0)
                    return null;
                double value = step < 0 ? palette.m_dMinValue : palette.m_listSortedPaletteStepsForLegendBox[step].m_dMaxValue;
                // Surface series format the value the same way as their Y axis labels.
                if (series is SurfaceSeries3DBase)
                {
                    AxisBase axis = (series as SurfaceSeries3DBase).m_yAxis;
                    strValue = axis.FormatAxisValueWithOptionalUserEvent(value, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, out bool _);
                }
                else
                {
                    AxisValueType valueType = AxisValueType.Number;
                    // The default number format "0" rounds to a whole number, so 12.7 gives "13".
                    string strFormat = "0";
                    if (series is IntensitySeriesBase)
                    {
                        IntensitySeriesBase intSeries = series as IntensitySeriesBase;
                        valueType = intSeries.m_valueType;
                        strFormat = intSeries.m_strLegendBoxValuesFormat;
                    }
                    else if (series is PersistentSeriesRenderingIntensityLayer)
                    {
                        PersistentSeriesRenderingIntensityLayer intSeries = series as PersistentSeriesRenderingIntensityLayer;
                        valueType = intSeries.m_valueType;
                        strFormat = intSeries.m_strLegendBoxValuesFormat;
                    }
                    else if (series is ViewRound.RoundItemBase)
                    {
                        ViewRound.RoundItemBase intSeries = series as ViewRound.RoundItemBase;
                        strFormat = intSeries.m_strLegendBoxValuesFormat;
                    }
                    switch (valueType)
                    {
                        case AxisValueType.Number:
                            strValue = value.ToString(strFormat);
                            break;
                        case AxisValueType.Time:
                        case AxisValueType.DateTime:
                            // Time values: a negative value gets a leading '-' and is then
                            // formatted by its magnitude.
                            if (value < 0)
                            {
                                strValue = "-";
                                value = -value;
                            }
                            // Seconds become a DateTime with the same tick count, so 90 seconds
                            // with the format "mm:ss" gives "01:30". A format of one character or
                            // less uses the default DateTime.ToString.
                            TimeSpan ts = TimeSpan.FromSeconds(value);
                            DateTime dt = new DateTime(ts.Ticks);
                            if (1 < strFormat.Length)
                                strValue += dt.ToString(strFormat);
                            else
                                strValue += dt.ToString();
                            break;
                        case AxisValueType.MapCoordsDegrees:
                        case AxisValueType.MapCoordsDegNESW:
                        case AxisValueType.MapCoordsDegMinSecNESW:
                        case AxisValueType.MapCoordsDegPadMinSecNESW:
                            // Map coordinate types use the axis map formatter for the Y dimension.
                            strValue = AxisBase.FormatValueToMapCoordinate(value, strFormat, AxisDimension.Y, 1e-300, valueType);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception while formatting, such as one from a format string DateTime
                // rejects, yields this placeholder text instead of propagating.
                strValue = "<invalid format>";
            }

            return strValue;
        } // End: FormatLegendBoxScaleValue()

        /// <summary>
        /// Calculates legend box location and size when legend box belongs to non-XY view
        /// </summary>
        internal static void CalculateNonViewXYLegendBoxLocationAndSize(LightningChart chart, LegendBoxBase legendBox,
            int iColumnCount, int iColumnW, int iRowCount, int iRowH, out int iX, out int iY, out int iW, out int iH, int iBounds)
        {
            // A drag makes the box Manual, and the first resize ends auto size exactly as in the
            // XY sizing step.
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                legendBox.SetPosition(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize)
            {
                if (legendBox.m_bAutoSize)
                {
                    legendBox.m_bAutoSize = false;
                    legendBox.CreateScrollBars();

                    if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Horizontal;
                    }
                    else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                    {
                        legendBox.m_layout = LegendBoxLayout.Vertical;
                    }
                }
                else
                {
                    // Do nothing
                }
            }

            if (legendBox.m_bAutoSize)
            {
                // Auto size subtracts one ciSpace from the height: 3 rows of 20 with bounds 5 give
                // 60 + 10 - 4 = 66. The width has no such reduction, and the caller's iBounds is
                // used directly.
                iH = (iRowCount) * iRowH + 2 * iBounds - ciSpace;
                iW = (iColumnCount) * iColumnW + 2 * iBounds;

                legendBox.m_bInitialHeightSet = true;
                legendBox.m_bInitialWidthSet = true;
            }
            else
            {
                int legendHeight;
                if (!legendBox.m_bInitialHeightSet)
                {
                    iH = (iRowCount) * iRowH + 2 * iBounds - ciSpace;
                    legendHeight = iH;
                    legendBox.m_bInitialHeightSet = true;
                }
                else
                {
                    legendHeight = legendBox.m_iHeight;
                }

                int legendWidth;
                if (!legendBox.m_bInitialWidthSet)
                {
                    iW = (iColumnCount) * iColumnW + 2 * iBounds;
                    legendWidth = iW;
                    legendBox.m_bInitialWidthSet = true;
                }
                else
                {
                    legendWidth = legendBox.m_iWidth;
                }

                // Content size for the scroll ranges, without the ciSpace reduction.
                int internalHeight = (iRowCount) * iRowH + 2 * iBounds;
                int internalWidth = (iColumnCount) * iColumnW + 2 * iBounds;

                int spaceForHScrollbar;
                int spaceForVScrollbar;
                // Each visible scroll bar takes its thickness plus its border on both sides from
                // the other direction's viewport.
                switch (legendBox.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        spaceForHScrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        spaceForVScrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        spaceForHScrollbar = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        spaceForVScrollbar = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                        spaceForHScrollbar = 0;
                        spaceForVScrollbar = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        spaceForHScrollbar = 0;
                        spaceForVScrollbar = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    default:
                        spaceForHScrollbar = 0;
                        spaceForVScrollbar = 0;
                        break;
                }

                // Same scroll range rule as the XY path: ranges apply when the content exceeds the
                // viewport, and otherwise the bar is reset to the top with LargeChange covering
                // its range.
                int vMax = internalHeight - 2 * legendBox.m_iBorderWidth;
                int vLarge = legendHeight - (2 * legendBox.m_iBorderWidth + spaceForHScrollbar);
                if (vMax > vLarge)
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(vMax - 1);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)vLarge;
                }
                else
                {
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }

                int hMax = internalWidth - 2 * legendBox.m_iBorderWidth;
                int hLarge = legendWidth - (2 * legendBox.m_iBorderWidth + spaceForVScrollbar);
                if (hMax > hLarge)
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(hMax - 1);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)hLarge;
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }
                iH = legendHeight;
                iW = legendWidth;
            }

            // The size is written before placement, which uses it.
            legendBox.m_iHeight = iH;
            legendBox.m_iWidth = iW;

            // Resize detection here uses the chart's own stored size and its ActualHeight and
            // ActualWidth, separate from the XY calculator's fields.
            if (chart.m_dChartPreviousHeight != chart.ActualHeight ||
                !(chart.m_dChartPreviousWidth == chart.ActualWidth))
            {
                if (legendBox.m_bDraggedByUser)
                {
                    iX = legendBox.m_iLeft;
                    iY = legendBox.m_iTop;
                }
                else
                {
                    // With auto-sized margins the view adjusts its margins for the box size plus
                    // ciSpace on each side (120 by 40 gives 128 by 48) before the position is
                    // computed from those margins.
                    ViewBase view = legendBox.m_owner as ViewBase;
                    if (view.m_bAutoSizeMargins)
                    {
                        int bW = iW + ciSpace * 2;
                        int bH = iH + ciSpace * 2;
                        view.AdjustMarginsByLegendBoxPosition(bW, bH, legendBox);
                    }

                    // chart.rbixd and chart.rbixc fill the client width and height parameters, and
                    // the box's m_offset is added to the result.
                    PointInt pointLegendBoxLocation = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow,
                                                                                 iW, iH, chart.rbixd, chart.rbixc);
                    iX = pointLegendBoxLocation.X;
                    iY = pointLegendBoxLocation.Y;
                }

                // Remembers the chart size so the next call can detect a resize.
                chart.m_dChartPreviousHeight = chart.ActualHeight;
                chart.m_dChartPreviousWidth = chart.ActualWidth;
            }
            else
            {
                // Size not changed
                if (legendBox.m_bDraggedByUser)
                {
                    PointInt pointLegendBoxLocation;
                    if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        // Mouse moves
                        pointLegendBoxLocation = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX,
                                                              legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);

                        if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                        {
                            // Increments chart.m_iActiveEffectCount on every pass while the box is
                            // being dragged.
                            chart.m_iActiveEffectCount++;
                        }
                        iX = pointLegendBoxLocation.X;
                        iY = pointLegendBoxLocation.Y;
                    }
                    else
                    {
                        iX = legendBox.m_iLeft;
                        iY = legendBox.m_iTop;
                    }
                    // For a dragged box, m_offset is set to its absolute position.
                    legendBox.m_offset.X = iX;
                    legendBox.m_offset.Y = iY;
                }
                else
                {
                    // Same margin adjustment and placement as in the resize branch.
                    ViewBase view = legendBox.m_owner as ViewBase;
                    if (view.m_bAutoSizeMargins)
                    {
                        int bW = iW + ciSpace * 2;
                        int bH = iH + ciSpace * 2;
                        view.AdjustMarginsByLegendBoxPosition(bW, bH, legendBox);
                    }

                    PointInt pointLegendBoxLocation = CalculateLegendBoxPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow,
                                                                                 iW, iH, chart.rbixd, chart.rbixc);
                    iX = pointLegendBoxLocation.X;
                    iY = pointLegendBoxLocation.Y;
                }
            }

            // The final position is stored on the box.
            legendBox.m_iLeft = iX;
            legendBox.m_iTop = iY;

            // Clear possible previous rendered legend box icon data
            if (iW != legendBox.m_iPreviousLegendBoxWidth ||
                !(iH == legendBox.m_iPreviousLegendBoxHeight))
            {
                // Frees only this box's series icon data, then records the size so later passes at
                // the same size keep the cache.
                legendBox.FreeSeriesIconData();
                legendBox.m_iPreviousLegendBoxWidth = iW;
                legendBox.m_iPreviousLegendBoxHeight = iH;
            }
        }

        #endregion
    }
}
