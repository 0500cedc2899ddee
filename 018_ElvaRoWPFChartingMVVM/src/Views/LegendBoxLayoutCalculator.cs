/*
 * Sizes and places every legend box of an XY view, writing sizes, grid metrics, anchor points and
 * positions into each box's m_layoutResult and size fields. CalculateLayout stores the view in
 * m_viewXY, which every other instance method reads. It then runs PrepareLegendBoxXY for each box,
 * gathers the largest edge-docked box sizes, runs AssignFinalPos for each box and gathers those
 * sizes again. PrepareLegendBoxXY measures row height and intensity scale bars, hands grid sizing
 * to CalculateRowsAndColumns and text measurement to LegendBoxLayoutUtils, and sets scroll ranges
 * for fixed-size boxes. AssignFinalPos uses the sizes stored by PrepareLegendBoxXY and the graph
 * size it saw on an earlier call.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using System;
using System.Collections.Generic;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    /// <summary>
    /// Keeps layout state for one view between calls: the graph size truncated to int, the last
    /// graph size seen by AssignFinalPos, and the gathered maxima, which are exposed as internal
    /// fields.
    /// </summary>
    internal class LegendBoxLayoutCalculator
    {
        /// <summary>
        /// View being laid out. CalculateLayout sets it even when it returns early, and Clear sets
        /// it to null. CalculateLayoutForLegendBoxesAutoSpaced and both per-box methods dereference
        /// it without a null check.
        /// </summary>
        ViewXY.ViewXY m_viewXY;
        internal const string LegendBoxCaption_FreeformLines = "Freeform lines";
        internal const string LegendBoxCaption_PointLines = "Point lines";
        internal const string LegendBoxCaption_SampleData = "Sample data";
        internal const string LegendBoxCaption_SampleDataBlocks = "Sample data block";
        internal const string LegendBoxCaption_ConstantLines = "Constant lines";
        internal const string LegendBoxCaption_Bars = "Bars";
        internal const string LegendBoxCaption_Bands = "Bands";
        internal const string LegendBoxCaption_Areas = "Areas";
        internal const string LegendBoxCaption_HighsLows = "High/Low's";
        internal const string LegendBoxCaption_IntensityGrids = "Intensity grids";
        internal const string LegendBoxCaption_IntensityMeshes = "Intensity meshes";
        internal const string LegendBoxCaption_Polygons = "Polygons";
        internal const string LegendBoxCaption_PersistenceLayers = "Persistence layers";
        internal const string LegendBoxCaption_Stock = "Stock";
        internal const string LegendBoxCaption_LineCollections = "Line Collection";
        internal const int UpperPlacementMargin = 4;

        /// <summary>
        /// Graph size truncated toward zero, so 640.9 becomes 640. It is rewritten at the start of
        /// every PrepareLegendBoxXY and AssignFinalPos call and passed on to the grid and position
        /// calculations.
        /// </summary>
        int m_iGraphWidth;
        int m_iGraphHeight;


        /// <summary>
        /// Graph size recorded by the last AssignFinalPos call that found the size changed.
        /// Starting at double.MinValue makes the first call always take the changed-size branch.
        /// The values are updated while the first visible box is handled, so the remaining boxes of
        /// the same pass compare equal and take the drag or default branch.
        /// </summary>
        double m_dViewXYLastActualHeight = double.MinValue;
        double m_dViewXYLastActualWidth = double.MinValue;

        /// <summary>
        /// Largest border-inclusive height among boxes docked to the top chart edge. All four
        /// maxima are reset and refilled only when the view has auto spacing of legend boxes turned
        /// on; otherwise they keep their last values.
        /// </summary>
        internal float m_fMaxTopLegendBoxHeight = 0f;
        internal float m_fMaxRightLegendBoxWidth = 0f;
        internal float m_fMaxBottomLegendBoxHeight = 0f;
        internal float m_fMaxLeftLegendBoxWidth = 0f;
        /// <summary>
        /// Largest heights of boxes docked inside the graph's top and bottom. There is one slot per
        /// Y axis segment (Segmented), one per Y axis (Stacked) or a single slot (Layered), and the
        /// arrays are null when the view has no axis layout. In a Segmented layout with no
        /// segments, neither array is reassigned and both keep their previous contents.
        /// </summary>
        internal float[] m_afMaxGraphTopLegendBoxHeights;
        internal float[] m_afMaxGraphBottomLegendBoxHeights;
        internal float m_fAutoSpaceReserve;

        public LegendBoxLayoutCalculator()
        {
        }

        /// <summary>
        /// Entry point. measureText, the graph size, the titles margin and the scale factor are
        /// passed unchanged to both per-box passes. A null or empty box list returns before
        /// anything is measured, but m_viewXY has already been replaced.
        /// </summary>
        public void CalculateLayout(ViewXY.ViewXY viewXY, LightningChart.TextMeasureHandler measureText, double dGraphWidth, double dGraphHeight, int iTitlesMargin, float fScaleFactor)
        {
            this.m_viewXY = viewXY;

            if (this.m_viewXY.m_listLegendBoxes == null || this.m_viewXY.m_listLegendBoxes.Count < 1)
                return;

            // Sizing pass. Every index goes through PrepareLegendBoxXY, including null entries,
            // for which it returns false; the return value is not used.
            for (int i = 0; i < this.m_viewXY.m_listLegendBoxes.Count; i++)
            {
                if(this.m_viewXY.m_listLegendBoxes[i] != null)
                {
                    // SetSubNodeOwners is called with the view before the box is measured.
                    this.m_viewXY.m_listLegendBoxes[i].SetSubNodeOwners(viewXY);
                }
                // The checkbox size must be scaled before PrepareLegendBoxXY, because row height
                // and item widths are derived from it. The float product is truncated: base 13
                // with factor 1.25 gives 16.25, which is stored as 16.
                if (this.m_viewXY.m_listLegendBoxes[i] != null)
                    this.m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSize = (int)((float)this.m_viewXY.m_listLegendBoxes[i].m_iLegendBoxCheckBoxSizeBase * fScaleFactor);
                this.PrepareLegendBoxXY(i, measureText, dGraphWidth, dGraphHeight, iTitlesMargin, fScaleFactor);
            }

            // Gathers the maxima from the sizes just stored in each m_layoutResult.
            this.CalculateLayoutForLegendBoxesAutoSpaced();

            // Positioning pass in list order. It depends on the sizing pass, because
            // AssignFinalPos places each box by m_layoutResult.Width and Height.
            for (int i = 0; i < this.m_viewXY.m_listLegendBoxes.Count; i++)
            {
                this.AssignFinalPos(i, measureText, dGraphWidth, dGraphHeight, iTitlesMargin);
            }

            // Gathers the maxima again once every box has been placed.
            this.CalculateLayoutForLegendBoxesAutoSpaced();
        }

        /// <summary>
        /// Drops only the view reference. The gathered maxima, the arrays and the last-seen graph
        /// size remain, so a later CalculateLayout still compares against the old graph size.
        /// </summary>
        public void Clear()
        {
            this.m_viewXY = null;
        }


        /// <summary>
        /// For auto-spaced legend boxes, collects the largest height of boxes on the top and bottom
        /// chart edges, the largest width of left and right boxes, and per-segment top and bottom
        /// heights of boxes docked inside the graph. Heights add the border twice, so layout height
        /// 40 with border 2 counts as 44; widths are taken as stored, without the border. Does
        /// nothing when m_bAutoSpaceLegendBoxes is false.
        /// </summary>
        public void CalculateLayoutForLegendBoxesAutoSpaced()
        {
            if (this.m_viewXY.m_bAutoSpaceLegendBoxes)
            {
                m_fMaxTopLegendBoxHeight = 0f;
                m_fMaxRightLegendBoxWidth = 0f;
                m_fMaxBottomLegendBoxHeight = 0f;
                m_fMaxLeftLegendBoxWidth = 0f;

                // Set only when the per-segment arrays were allocated in this call. Graph-docked
                // boxes, including the left and right margin-centred ones, are counted only then.
                bool bDim1SegmentedCaching = false;

                YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
                if (this.m_viewXY.m_axisLayout != null)
                {
                    enumYAxesLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
                    // A Segmented layout needs a non-empty segment list. Without one no branch
                    // matches, the flag stays false and graph-docked boxes are ignored.
                    if (enumYAxesLayout == YAxesLayout.Segmented && this.m_viewXY.m_axisLayout.m_listYAxisSegments != null && 0 < this.m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                    {
                        m_afMaxGraphTopLegendBoxHeights = new float[this.m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        m_afMaxGraphBottomLegendBoxHeights = new float[this.m_viewXY.m_axisLayout.m_listYAxisSegments.Count];
                        bDim1SegmentedCaching = true;
                    }
                    else if (enumYAxesLayout == YAxesLayout.Layered)
                    {
                        // In a Layered layout all graph-docked boxes share one slot.
                        m_afMaxGraphTopLegendBoxHeights = new float[1];
                        m_afMaxGraphBottomLegendBoxHeights = new float[1];
                        bDim1SegmentedCaching = true;
                    }
                    else if (enumYAxesLayout == YAxesLayout.Stacked && this.m_viewXY.m_listYAxes != null && 0 < this.m_viewXY.m_listYAxes.Count)
                    {
                        // A Stacked layout keeps one slot per Y axis and needs at least one axis.
                        m_afMaxGraphTopLegendBoxHeights = new float[this.m_viewXY.m_listYAxes.Count];
                        m_afMaxGraphBottomLegendBoxHeights = new float[this.m_viewXY.m_listYAxes.Count];
                        bDim1SegmentedCaching = true;
                    }
                }
                else
                {
                    m_afMaxGraphTopLegendBoxHeights = null;
                    m_afMaxGraphBottomLegendBoxHeights = null;
                }

                if (this.m_viewXY.m_listLegendBoxes != null)
                {
                    foreach (LegendBoxXY legendBoxXY in (((System.Collections.Generic.IList<LegendBoxXY>)this.m_viewXY.m_listLegendBoxes) ?? new List<LegendBoxXY>()))
                    {
                        // Null entries are skipped, so the box list may contain gaps.
                        if (legendBoxXY == null)
                            continue;
                        int iHeightWithBorders = legendBoxXY.m_layoutResult.Height + legendBoxXY.m_iBorderWidth * 2;
                        int iWidth = legendBoxXY.m_layoutResult.Width;
                        switch (legendBoxXY.m_position)
                        {
                            case LegendBoxPosition.TopLeft:
                            case LegendBoxPosition.TopCenter:
                            case LegendBoxPosition.TopRight:
                                if (m_fMaxTopLegendBoxHeight < iHeightWithBorders)
                                {
                                    m_fMaxTopLegendBoxHeight = iHeightWithBorders;
                                }
                                break;

                            case LegendBoxPosition.BottomLeft:
                            case LegendBoxPosition.BottomCenter:
                            case LegendBoxPosition.BottomRight:
                                if (m_fMaxBottomLegendBoxHeight < iHeightWithBorders)
                                {
                                    m_fMaxBottomLegendBoxHeight = iHeightWithBorders;
                                }
                                break;

                            // LeftCenter boxes always count. GraphLeftMarginCenter boxes feed the
                            // same maximum, but only when the arrays were allocated.
                            case LegendBoxPosition.LeftCenter:
                                if (m_fMaxLeftLegendBoxWidth < iWidth)
                                {
                                    m_fMaxLeftLegendBoxWidth = iWidth;
                                }
                                break;

                            case LegendBoxPosition.GraphLeftMarginCenter:
                                if (bDim1SegmentedCaching && m_fMaxLeftLegendBoxWidth < iWidth)
                                {
                                    m_fMaxLeftLegendBoxWidth = iWidth;
                                }
                                break;

                            case LegendBoxPosition.RightCenter:
                                if (m_fMaxRightLegendBoxWidth < iWidth)
                                {
                                    m_fMaxRightLegendBoxWidth = iWidth;
                                }
                                break;

                            case LegendBoxPosition.GraphRightMarginCenter:
                                if (bDim1SegmentedCaching && m_fMaxRightLegendBoxWidth < iWidth)
                                {
                                    m_fMaxRightLegendBoxWidth = iWidth;
                                }
                                break;

                            case LegendBoxPosition.GraphTopLeft:
                            case LegendBoxPosition.GraphTopCenter:
                            case LegendBoxPosition.GraphTopRight:
                                if (bDim1SegmentedCaching)
                                {
                                    // The index always falls inside the array: Layered gives 0 for
                                    // a one-slot array, and the Stacked and Segmented checks bound
                                    // it by the same count the arrays were sized with.
                                    int iDim1Index = GetDim1Segment(enumYAxesLayout, legendBoxXY);
                                    if (m_afMaxGraphTopLegendBoxHeights[iDim1Index] < iHeightWithBorders)
                                    {
                                        m_afMaxGraphTopLegendBoxHeights[iDim1Index] = iHeightWithBorders;
                                    }
                                }
                                break;

                            case LegendBoxPosition.GraphBottomLeft:
                            case LegendBoxPosition.GraphBottomCenter:
                            case LegendBoxPosition.GraphBottomRight:
                                if (bDim1SegmentedCaching)
                                {
                                    int iDim1Index = GetDim1Segment(enumYAxesLayout, legendBoxXY);
                                    if (m_afMaxGraphBottomLegendBoxHeights[iDim1Index] < iHeightWithBorders)
                                    {
                                        m_afMaxGraphBottomLegendBoxHeights[iDim1Index] = iHeightWithBorders;
                                    }
                                }
                                break;

                        }
                    }
                }
            }
        }
        /// <summary>
        /// Maps a legend box to its slot in the per-segment arrays. In the stacked and segmented
        /// layouts an index outside the Y axis or segment list falls back to 0.
        /// </summary>
        private int GetDim1Segment(YAxesLayout enumYAxesLayout, LegendBoxXY legendBox)
        {
            if (enumYAxesLayout == YAxesLayout.Layered)
            {
                return 0;
            }
            else if (enumYAxesLayout == YAxesLayout.Stacked)
            {
                // In the Stacked layout m_iSegmentIndex is read as a Y axis index, bounded by the
                // Y axis count.
                if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < (int)this.m_viewXY.m_listYAxes.Count)
                {
                    return legendBox.m_iSegmentIndex;
                }
            }
            else if (enumYAxesLayout == YAxesLayout.Segmented)
            {
                if (0 <= legendBox.m_iSegmentIndex && legendBox.m_iSegmentIndex < this.m_viewXY.m_axisLayout.m_listYAxisSegments.Count)
                {
                    return legendBox.m_iSegmentIndex;
                }
            }
            return 0;
        }

        /// <summary>
        /// Builds a fresh layout result for one box and fills in its size and grid. Row height
        /// comes from the title, category and checkbox sizes. The box's intensity series and all
        /// persistent layers of the view are measured for a scale bar, and CalculateRowsAndColumns
        /// yields the grid. The size then comes either from the grid (auto size) or from the box's
        /// stored size, with scroll bar ranges set. Returns false for a null or hidden box and true
        /// once the results are stored.
        /// </summary>
        private bool PrepareLegendBoxXY(int iIndex, LightningChart.TextMeasureHandler measureText, double dGraphWidth, double dGraphHeight, int iTitlesMargin, float fScaleFactor)
        {
            this.m_iGraphWidth = (int)dGraphWidth;
            this.m_iGraphHeight = (int)dGraphHeight;

            LegendBoxXY legendBox = this.m_viewXY.m_listLegendBoxes[iIndex];
            if (legendBox == null)
                return false;

            // Replaced on every call, before the visibility test, so a hidden box also loses its
            // previous results.
            legendBox.m_layoutResult = new LegendBoxXYLayoutResult(legendBox, measureText, fScaleFactor);
            if (legendBox.m_bVisible == false)
            {
                return false;
            }

            // Running maxima filled by the scale bar measurement below. They stay 0 when the box
            // has no intensity entries or no scale bar.
            int iTitleSizeDim2 = 0;
            int iUnitsTextHeight = 0;
            int iValueTextMaxHeight = 0;
            float fRequiredWidth = 0f;
            int iScaleLegendHeight = 0;
            int iTitleLineCount = 0;
            PointInt ptTitlePos;
            ptTitlePos = default(PointInt);
            PointInt ptScalePos;
            ptScalePos = default(PointInt);
            PointInt ptTextsPos;
            ptTextsPos = default(PointInt);

            SharedFont fontSeriesTitle = legendBox.m_fontSeriesTitle;
            SharedFont fontCategory = legendBox.m_fontCategory;
            SharedFont fontUnitsText = legendBox.m_fontUnitsText;
            SharedFont fontValueText = legendBox.m_fontValueText;

            int iTitleTextHeight = LegendBoxRenderingSpecsBase.TextHeight(fontSeriesTitle, measureText);
            int iCategoryTextHeight = LegendBoxRenderingSpecsBase.TextHeight(fontCategory, measureText);

            // Row height is the tallest of the title text, the category text when categorization
            // is on, and the checkbox plus 4. With title 14, category 16 and checkbox 18 it
            // becomes 16 and then 22.
            int iRowHeight = iTitleTextHeight;
            if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
            {
                iRowHeight = System.Math.Max(iTitleTextHeight, iCategoryTextHeight);
            }
            if (legendBox.m_bShowCheckboxes == true)
            {
                iRowHeight = System.Math.Max(iRowHeight, legendBox.m_iLegendBoxCheckBoxSize + 4);
            }
            // Creates an empty list on the view so the code below and CalculateRowsAndColumns can
            // enumerate it without null checks.
            if (this.m_viewXY.m_listPersistentSeriesRenderingLayers == null)
            {
                this.m_viewXY.m_listPersistentSeriesRenderingLayers = new List<Views.ViewXY.PersistentSeriesRenderingLayerBase>();
            }

            // Intensity series that the view assigns to this box, copied into a new list.
            List<SeriesXY.IntensitySeriesBase> listIntensitySeries = new List<SeriesXY.IntensitySeriesBase>(this.m_viewXY.GetIntensitySeriesOfLegendBox(iIndex));
            // Persistent layers are taken from the whole view without filtering by legend box
            // index, so every box measures all of them along with its own intensity series.
            List<object> listIntensityAndPersistencyIntensityLayers = new List<object>(listIntensitySeries.Count + this.m_viewXY.m_listPersistentSeriesRenderingLayers.Count);
            listIntensityAndPersistencyIntensityLayers.AddRange(listIntensitySeries);
            listIntensityAndPersistencyIntensityLayers.AddRange(this.m_viewXY.m_listPersistentSeriesRenderingLayers.ToArray());
            int iNumberOfActiveIntensityLayers = 0;
            // A scale bar needs a visible intensity scale object on the box and at least one
            // intensity entry. The visibility of individual entries is checked later.
            bool bDrawScaleBar = legendBox.m_legendBoxIntensityScale != null && legendBox.m_legendBoxIntensityScale.m_bVisible == true && 0 < listIntensityAndPersistencyIntensityLayers.Count;
            // Stays true when no series of the box other than an intensity series is shown,
            // including a box with no series at all. UpdateIntensityItemWidth adds icon width in
            // vertical layouts only when this is false.
            bool bShowTitlesForOnlyThisLegendBox = true;
            IList<SeriesXY.SeriesBaseXY> seriesToCheckLbTitles = this.m_viewXY.GetSeriesByLegendBoxIndex(iIndex);
            foreach (SeriesXY.SeriesBaseXY srsCurLoop in seriesToCheckLbTitles)
            {
                if ((srsCurLoop is SeriesXY.IntensitySeriesBase) == false && srsCurLoop.m_bShowInLegendBox == true)
                {
                    bShowTitlesForOnlyThisLegendBox = false;
                    break;
                }
            }

            // All scale-bar measurement is skipped when the box has no intensity series and the
            // view has no persistent layers.
            if (0 < listIntensityAndPersistencyIntensityLayers.Count)
            {
                int iTitleSizeDim1 = 0;
                int iUnitsTextWidth = 0;
                int iMinValueTextMaxWidth = 0;
                int iMinValueTextWidth = 0;
                int iLastValueTextMaxWidth = 0;
                int iMinValueTextHeight = 0;
                int iLastValueTextWidth = 0;
                // The gap between texts and the scale bar is twice the scale's border width, so
                // border 1 gives 2.
                int iMarginBetweenTextAndScale = legendBox.m_legendBoxIntensityScale.m_iScaleBorderWidth * 2;
                bool bAnyIntensityTextsOrValues = false;
                // Intensity series with ShowInLegendBox off are skipped. Persistent intensity
                // layers are counted as active before their text flag is tested, so a layer that
                // hides its text still adds a category row in vertical SeriesType layouts. Other
                // persistent layer kinds are skipped and not counted.
                foreach (object r in listIntensityAndPersistencyIntensityLayers)
                {
                    ValueRangePalette palette = null;
                    Titles.BorderedFilledTitle titleItem = null;
                    string strUnitText = "";


                    if (r is SeriesXY.IntensitySeriesBase)
                    {
                        SeriesXY.IntensitySeriesBase intensitySeries = r as SeriesXY.IntensitySeriesBase;
                        if (intensitySeries.m_bShowInLegendBox == false)
                        {
                            continue;
                        }
                        palette = intensitySeries.m_palette;
                        titleItem = intensitySeries.m_title;
                        strUnitText = intensitySeries.m_strUnitsText;
                    }
                    else if (r is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        iNumberOfActiveIntensityLayers++;
                        Views.ViewXY.PersistentSeriesRenderingIntensityLayer persistenceLayer = r as Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                        if (persistenceLayer.m_bShowTextInLegendBox == false)
                        {
                            continue;
                        }
                        palette = persistenceLayer.m_palette;
                        titleItem = persistenceLayer.m_titleItem.m_titleInternal;
                        strUnitText = persistenceLayer.m_strUnitsText;
                    }
                    else
                    {
                        continue;
                    }

                    // Each call widens the running maxima passed by reference. After the loop they
                    // describe the largest title, units and value texts among all shown entries,
                    // and fRequiredWidth holds the widest item.
                    if (bDrawScaleBar)
                    {
                        LegendBoxLayoutUtils.CalculateScaleBarSize(
                            legendBox,
                            legendBox.m_legendBoxIntensityScale,
                            bShowTitlesForOnlyThisLegendBox,
                            legendBox.m_layout,
                            4,
                            fontSeriesTitle,
                            fontUnitsText,
                            fontValueText,
                            iMarginBetweenTextAndScale,
                            r,
                            palette,
                            titleItem,
                            strUnitText,
                            measureText,
                            ref iTitleSizeDim1,
                            ref iTitleSizeDim2,
                            ref iUnitsTextWidth,
                            ref iUnitsTextHeight,
                            ref iMinValueTextMaxWidth,
                            ref iValueTextMaxHeight,
                            ref iMinValueTextWidth,
                            ref iLastValueTextMaxWidth,
                            ref iMinValueTextHeight,
                            ref iLastValueTextWidth,
                            ref fRequiredWidth,
                            ref iScaleLegendHeight,
                            ref iTitleLineCount);

                        // Records whether any measured palette has a min-value or step label. This
                        // decides whether the layout reserves room for value texts.
                        bAnyIntensityTextsOrValues |= LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette);
                    }
                    else
                    {
                        // Without a scale bar only the title line count is kept, so "Left\nRight"
                        // counts as two lines.
                        string[] seriesTitles = titleItem.m_strTitleText.Split('\n');
                        if (iTitleLineCount < seriesTitles.Length)
                        {
                            iTitleLineCount = seriesTitles.Length;
                        }
                    }
                }

                // Turns the accumulated text and scale sizes into the title, scale and text anchor
                // points; fRequiredWidth is truncated to int.
                if (bDrawScaleBar)
                {
                    LegendBoxLayoutUtils.CalculateScaleBarLayout(
                        legendBox,
                        legendBox.m_legendBoxIntensityScale,
                        iTitleSizeDim1,
                        iTitleSizeDim2,
                        iUnitsTextWidth,
                        iUnitsTextHeight,
                        iMinValueTextMaxWidth,
                        iValueTextMaxHeight,
                        iMinValueTextWidth,
                        iLastValueTextMaxWidth,
                        iMinValueTextHeight,
                        iLastValueTextWidth,
                        (int)fRequiredWidth,
                        iScaleLegendHeight,
                        bAnyIntensityTextsOrValues,
                        fontUnitsText,
                        iMarginBetweenTextAndScale,
                        measureText,
                        ref ptTitlePos,
                        ref ptScalePos,
                        ref ptTextsPos);
                }
                else if (legendBox.m_bShowCheckboxes == true)
                {
                    // Without a scale bar, the title starts 8 pixels past the checkbox and is
                    // centred in the row: row 22 and title 14 give Y = 11 - 7 = 4.
                    ptTitlePos.X = legendBox.m_iLegendBoxCheckBoxSize + 8;
                    ptTitlePos.Y = iRowHeight / 2 - iTitleTextHeight / 2;
                }
            }

            // Row height is at least 5 plus twice the caller's titles margin, so it is never zero
            // for the divisions in CalculateRowsAndColumns when that margin is not negative. A
            // scale bar taller than the row raises it further. For example, margin 3 lifts a
            // 9-pixel row to 11.
            iRowHeight = System.Math.Max(iRowHeight, 5 + iTitlesMargin * 2);
            iRowHeight = System.Math.Max(iRowHeight, iScaleLegendHeight);

            // Starting values. CalculateRowsAndColumns uses iColumnWidth as a lower bound through
            // Math.Max and overwrites the counts.
            int iColumnCount = 1;
            int iRowCount = 1;
            int iColumnWidth = 1;

            CalculateRowsAndColumns(
                legendBox,
                m_viewXY,
                m_iGraphWidth,
                m_iGraphHeight,
                seriesToCheckLbTitles,
                measureText,
                (int)fRequiredWidth,
                fontSeriesTitle,
                fontCategory,
                iRowHeight,
                listIntensityAndPersistencyIntensityLayers,
                iNumberOfActiveIntensityLayers,
                iIndex,
                ref iColumnCount,
                ref iRowCount,
                ref iColumnWidth);

            // From here on, the margin is the border width plus 5, so border 2 gives 7 and adds 14
            // to each dimension. The caller's margin was used only for the row height floor above.
            iTitlesMargin = legendBox.m_iBorderWidth + 5;
            // While the user drags the box, mtyxj is called with LegendBoxPosition.Manual.
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                legendBox.mtyxj(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
            {
                legendBox.m_bAutoSize = false;
                legendBox.mtxgr();
                if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Vertical;
                }
                // The skip flag is raised only around SetCurrentValue, so the Layout property's
                // changed callback ignores this internal write. It is lowered again right after.
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.SetCurrentValue(LegendBoxBase.LayoutProperty, legendBox.m_layout);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }

            int iHeight;
            int iWidth;
            // Auto size takes the grid size: 3 rows of 22 with margin 7 give a height of 80, and 2
            // columns of 100 give a width of 214. mtxgj and mtxgi are set, so after a later switch
            // to fixed size the stored m_iHeight and m_iWidth are used.
            if (legendBox.m_bAutoSize == true)
            {
                iHeight = iRowCount * iRowHeight + iTitlesMargin * 2;
                iWidth = iColumnCount * iColumnWidth + iTitlesMargin * 2;
                legendBox.mtxgj = true;
                legendBox.mtxgi = true;
            }
            else
            {
                int iMouseDraggedOrFinalLayoutHeight;
                // For a fixed-size box, the height is taken from the grid only while mtxgj is
                // false, and the flag is then set. After that the stored m_iHeight is used, for
                // instance one set by a mouse resize. Width follows the same rule with mtxgi.
                if (legendBox.mtxgj == false)
                {
                    iHeight = iRowCount * iRowHeight + iTitlesMargin * 2;
                    iMouseDraggedOrFinalLayoutHeight = iHeight;
                    legendBox.mtxgj = true;
                }
                else
                {
                    iMouseDraggedOrFinalLayoutHeight = legendBox.m_iHeight;
                }

                int iMouseDraggedOrFinalLayoutWidth;
                if (legendBox.mtxgi == false)
                {
                    iWidth = iColumnCount * iColumnWidth + iTitlesMargin * 2;
                    iMouseDraggedOrFinalLayoutWidth = iWidth;
                    legendBox.mtxgi = true;
                }
                else
                {
                    iMouseDraggedOrFinalLayoutWidth = legendBox.m_iWidth;
                }

                // Natural content size of the grid, used only to decide whether scroll bars are
                // needed.
                int iLayoutHeight = iRowCount * iRowHeight + iTitlesMargin * 2;
                int iLayoutWidth = iColumnCount * iColumnWidth + iTitlesMargin * 2;

                int iScrollBarHeight;
                int iScrollBarWidth;
                // Only scroll bars that are shown take room. The horizontal bar's height plus both
                // its borders reduces the inner height, and the vertical bar's width plus both
                // borders reduces the inner width.
                switch (legendBox.m_scrollBarVisibility)
                {
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Both:
                        iScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        iScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Horizontal:
                        iScrollBarHeight = (int)(legendBox.m_horizontalScrollBar.m_size.m_dHeight + 2 * legendBox.m_horizontalScrollBar.m_border.m_dWidth);
                        iScrollBarWidth = 0;
                        break;
                    case LegendBoxBase.LegendBoxScrollBarVisibility.Vertical:
                        iScrollBarHeight = 0;
                        iScrollBarWidth = (int)(legendBox.m_verticalScrollBar.m_size.m_dWidth + 2 * legendBox.m_verticalScrollBar.m_border.m_dWidth);
                        break;
                    default:
                        iScrollBarHeight = 0;
                        iScrollBarWidth = 0;
                        break;
                }
                // Vertical scrolling is set up when the content inside the borders exceeds the
                // inner height. Example: content 200 with border 2 leaves 196, and box height 120
                // with a 16-pixel horizontal bar leaves 120 - 20 = 100 inside, so Maximum becomes
                // 195 and LargeChange 100. Otherwise Value returns to 0 and LargeChange goes one
                // past Maximum, covering the whole range.
                if (iLayoutHeight - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight))
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(iLayoutHeight - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight));
                }
                else
                {
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }

                // The same rule applies horizontally, with the vertical bar's width subtracted
                // from the inner width.
                if (iLayoutWidth - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth))
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(iLayoutWidth - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth));
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }

                // A fixed-size box keeps its stored or first computed size whatever its content;
                // the scroll ranges cover the difference.
                iHeight = iMouseDraggedOrFinalLayoutHeight;
                iWidth = iMouseDraggedOrFinalLayoutWidth;
            }

            // Clamped to the base class minimum after the scroll ranges were set, so those ranges
            // come from the unclamped size.
            if (iWidth < LegendBoxBase.MinWidth)
            {
                iWidth = LegendBoxBase.MinWidth;
            }

            if (iHeight < LegendBoxBase.MinHeight)
            {
                iHeight = LegendBoxBase.MinHeight;
            }

            // The size is written to the box fields, to the Height and Width dependency properties
            // with the changed callback suppressed, and to m_layoutResult. The auto-spacing pass
            // and AssignFinalPos read Width and Height from m_layoutResult.
            legendBox.m_iHeight = iHeight;
            legendBox.m_iWidth = iWidth;
            legendBox.m_bSkipDependencyPropertyChangedCallback = true;
            legendBox.SetCurrentValue(LegendBoxBase.HeightProperty, iHeight);
            legendBox.SetCurrentValue(LegendBoxBase.WidthProperty, iWidth);
            legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            legendBox.m_layoutResult.Width = iWidth;
            legendBox.m_layoutResult.Height = iHeight;
            legendBox.m_layoutResult.m_iColumnCount = iColumnCount;
            legendBox.m_layoutResult.m_iRowCount = iRowCount;
            legendBox.m_layoutResult.m_iRowHeight = iRowHeight;
            legendBox.m_layoutResult.m_iColumnWidth = iColumnWidth;
            legendBox.m_layoutResult.m_iTitleTextHeight = iTitleTextHeight;
            legendBox.m_layoutResult.m_iTitleLineCount = iTitleLineCount;
            legendBox.m_layoutResult.m_iTitleSizeDim2 = iTitleSizeDim2;
            legendBox.m_layoutResult.m_ptScalePos = ptScalePos;
            legendBox.m_layoutResult.m_ptTitlePos = ptTitlePos;
            legendBox.m_layoutResult.m_ptTextsPos = ptTextsPos;
            return true;
        }

        /// <summary>
        /// Chooses the box's pixel position, stores it in mtxgf, mtxge and m_layoutResult, and
        /// converts it to axis values for m_pointMouseMoveValuePosition. When the graph size has
        /// changed, undragged boxes are repositioned by their docking position and dragged boxes
        /// stay where they were. Otherwise a dragged box follows the mouse or stays put, and an
        /// undragged box is placed by docking position again. Must run after PrepareLegendBoxXY,
        /// whose Width and Height it uses.
        /// </summary>
        private void AssignFinalPos(int iIndex, LightningChart.TextMeasureHandler measureText, double dGraphWidth, double dGraphHeight, int iTextMarginLegendBoxEdge)
        {
            this.m_iGraphWidth = (int)dGraphWidth;
            this.m_iGraphHeight = (int)dGraphHeight;

            LegendBoxXY legendBox = this.m_viewXY.m_listLegendBoxes[iIndex];
            if (legendBox == null)
                return;

            if (legendBox.m_bVisible == false)
            {
                return;
            }

            // The same series and intensity entries as in PrepareLegendBoxXY; they are stored in
            // the layout result at the end.
            IList<SeriesXY.SeriesBaseXY> groupToCalcLayoutFor = this.m_viewXY.GetSeriesByLegendBoxIndex(iIndex);
            SharedFont fontSeriesTitle = legendBox.m_fontSeriesTitle;
            SharedFont fontCategory = legendBox.m_fontCategory;
            if (this.m_viewXY.m_listPersistentSeriesRenderingLayers == null)
            {
                this.m_viewXY.m_listPersistentSeriesRenderingLayers = new List<Views.ViewXY.PersistentSeriesRenderingLayerBase>();
            }

            List<SeriesXY.IntensitySeriesBase> listIntensitySeries = new List<SeriesXY.IntensitySeriesBase>(this.m_viewXY.GetIntensitySeriesOfLegendBox(iIndex));
            List<object> listIntensityAndPersistencyIntensityLayers = new List<object>(listIntensitySeries.Count + this.m_viewXY.m_listPersistentSeriesRenderingLayers.Count);
            listIntensityAndPersistencyIntensityLayers.AddRange(listIntensitySeries);
            listIntensityAndPersistencyIntensityLayers.AddRange(this.m_viewXY.m_listPersistentSeriesRenderingLayers.ToArray());
            int iLegendBoxX = 0;
            int iLegendBoxY = 0;
            // Changed graph size: a dragged box keeps the position stored by the previous call,
            // and any other box is placed from its docking position.
            if (m_dViewXYLastActualHeight != dGraphHeight || m_dViewXYLastActualWidth != dGraphWidth)
            {
                if (legendBox.m_bDraggedByUser)
                {
                    iLegendBoxX = legendBox.mtxgf;
                    iLegendBoxY = legendBox.mtxge;
                }
                else
                {
                    // The base offsets are 0 here. For an XY view the Graph* positions come back
                    // as (0, 0), because CalculateOffsetBasedPosition computes them only for views
                    // that are not ViewXY.
                    PointInt outputOffset = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, this.m_viewXY, 0, 0, 0, legendBox.m_shadow, legendBox.m_layoutResult.Width, legendBox.m_layoutResult.Height, m_iGraphWidth, m_iGraphHeight);
                    iLegendBoxX = outputOffset.X;
                    iLegendBoxY = outputOffset.Y;
                    LightningChart chart = this.m_viewXY.m_owner as LightningChart;
                    // A visible chart title aligned to the same edge pushes top-docked boxes down
                    // and bottom-docked boxes up by its truncated size, so a title size of 24.6
                    // moves a TopLeft box 24 pixels down. The alignment counts as top when it lies
                    // between TopLeft and TopRight in enum order, and as bottom between BottomLeft
                    // and BottomRight.
                    if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                    {
                        if (legendBox.m_position == LegendBoxPosition.TopLeft || legendBox.m_position == LegendBoxPosition.TopCenter || legendBox.m_position == LegendBoxPosition.TopRight)
                        {
                            if (ChartTitleAlignment.TopLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
                            {
                                iLegendBoxY += (int)chart.m_title.m_fAxisTitleSize;
                            }
                        }
                        else if (legendBox.m_position == LegendBoxPosition.BottomLeft || legendBox.m_position == LegendBoxPosition.BottomCenter || legendBox.m_position == LegendBoxPosition.BottomRight)
                        {
                            if (ChartTitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
                            {
                                iLegendBoxY -= (int)chart.m_title.m_fAxisTitleSize;
                            }
                        }
                    }
                }
                m_dViewXYLastActualHeight = dGraphHeight;
                m_dViewXYLastActualWidth = dGraphWidth;
            }
            else if (legendBox.m_bDraggedByUser == true)
            {
                if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    PointInt positionAfterMouseDrag = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX, legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);
                    // Docking fractions come from the border rectangle drawn earlier, not from the
                    // new drag position. X 300 in an 800-wide graph with right margin 40 gives 300
                    // / 760, about 0.39. The flags record whether that rectangle starts at or left
                    // of the left margin, at or right of the right margin line, and between the
                    // top and bottom margin lines.
                    legendBox.m_fDockingPosXRel = (float)legendBox.m_borderRect.X / (m_iGraphWidth - this.m_viewXY.m_iMarginRight);
                    legendBox.m_fDockingPosYRel = (float)legendBox.m_borderRect.Y / (m_iGraphHeight - this.m_viewXY.m_iMarginBottom);
                    legendBox.m_bDockingOnLeftBorder = legendBox.m_borderRect.X <= this.m_viewXY.m_iMarginLeft;
                    legendBox.m_bDockingOnRightBorder = m_iGraphWidth - this.m_viewXY.m_iMarginRight <= legendBox.m_borderRect.X;
                    legendBox.m_bDockingInsideVerticalMargins = this.m_viewXY.m_iMarginTop <= legendBox.m_borderRect.Y && legendBox.m_borderRect.Y <= m_iGraphHeight - this.m_viewXY.m_iMarginBottom;
                    iLegendBoxX = positionAfterMouseDrag.X;
                    iLegendBoxY = positionAfterMouseDrag.Y;
                }
                else
                {
                    iLegendBoxX = legendBox.mtxgf;
                    iLegendBoxY = legendBox.mtxge;
                }

                // The final position is written back as the box offset, both to the field and to
                // the Offset dependency properties, with the changed callback suppressed.
                legendBox.m_offset.m_iX = iLegendBoxX;
                legendBox.m_offset.m_iY = iLegendBoxY;
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.Offset.SetCurrentValue(PointIntXY.XProperty, iLegendBoxX);
                legendBox.Offset.SetCurrentValue(PointIntXY.YProperty, iLegendBoxY);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }
            else
            {
                PointInt outputOffset = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, legendBox.m_owner as ViewBase, 0, 0, 0, legendBox.m_shadow, legendBox.m_layoutResult.Width, legendBox.m_layoutResult.Height, m_iGraphWidth, m_iGraphHeight);
                iLegendBoxX = outputOffset.X;
                iLegendBoxY = outputOffset.Y;
                LightningChart chart = this.m_viewXY.m_owner as LightningChart;
                if (chart != null && chart.m_title != null && chart.m_title.m_bVisible)
                {
                    if (legendBox.m_position == LegendBoxPosition.TopLeft || legendBox.m_position == LegendBoxPosition.TopCenter || legendBox.m_position == LegendBoxPosition.TopRight)
                    {
                        if (ChartTitleAlignment.TopLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
                        {
                            iLegendBoxY += (int)chart.m_title.m_fAxisTitleSize;
                        }
                    }
                    else if (legendBox.m_position == LegendBoxPosition.BottomLeft || legendBox.m_position == LegendBoxPosition.BottomCenter || legendBox.m_position == LegendBoxPosition.BottomRight)
                    {
                        if (ChartTitleAlignment.BottomLeft <= chart.m_title.m_enumAlign && chart.m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
                        {
                            iLegendBoxY -= (int)chart.m_title.m_fAxisTitleSize;
                        }
                    }
                }
            }
            // Stored so the dragged branches can reuse the position on later passes.
            legendBox.mtxgf = iLegendBoxX;
            legendBox.mtxge = iLegendBoxY;
            // When the size differs from the one recorded in mtxgg and mtxgh,
            // FreeAllLegendBoxIconData is called on the view before the new size is recorded.
            if (legendBox.m_layoutResult.Width != legendBox.mtxgg || legendBox.m_layoutResult.Height != legendBox.mtxgh)
            {
                this.m_viewXY.FreeAllLegendBoxIconData();
                legendBox.mtxgg = legendBox.m_layoutResult.Width;
                legendBox.mtxgh = legendBox.m_layoutResult.Height;
            }

            // The box's own docking axes are used when set; otherwise the first X and Y axes of
            // the view.
            AxisX dockingXAxis = legendBox.m_axisX;
            AxisY dockingYAxis = legendBox.m_axisY;
            if (dockingXAxis == null)
            {
                dockingXAxis = this.m_viewXY.m_listXAxes != null ? this.m_viewXY.m_listXAxes[0] : null;
            }

            if (dockingYAxis == null)
            {
                dockingYAxis = this.m_viewXY.m_listYAxes != null ? this.m_viewXY.m_listYAxes[0] : null;
            }

            double dDockingX;
            double dDockingY;
            // The pixel position is converted to X and Y axis values through muddw and
            // CoordToValueInternal.
            dockingXAxis.muddw(iLegendBoxX, out dDockingX, false);
            dockingYAxis.CoordToValueInternal(iLegendBoxY, out dDockingY);
            legendBox.m_pointMouseMoveValuePosition = new PointDouble2D(dDockingX, dDockingY);

            // Stores the position, the caller's titles margin, the series list and the combined
            // intensity list for this box.
            legendBox.m_layoutResult.m_iX = iLegendBoxX;
            legendBox.m_layoutResult.m_iY = iLegendBoxY;
            legendBox.m_layoutResult.m_iTitlesMargin = iTextMarginLegendBoxEdge;
            legendBox.m_layoutResult.m_listSeries = groupToCalcLayoutFor;
            legendBox.m_layoutResult.m_listIntensityLayers = listIntensityAndPersistencyIntensityLayers;
            legendBox.m_layoutResult.m_fontCategory = fontCategory;
            legendBox.m_layoutResult.m_fontSeriesTitle = fontSeriesTitle;
        }

        /// <summary>
        /// Computes the grid of one legend box. Horizontal layouts place items and categories as
        /// columns in one row, and HorizontalRowSpan wraps them into more rows when they exceed the
        /// graph width. Vertical layouts stack items and category captions as rows, and
        /// VerticalColumnSpan splits them into more columns when they exceed the graph height.
        /// Column width is the largest of the widest item, the widest category, the incoming
        /// iColumnWidth and iMinColumnWidth. SeriesType captions are also measured into the layout
        /// result.
        /// </summary>
        private static void CalculateRowsAndColumns(LegendBoxXY legendBox, ViewXY.ViewXY viewXY, int iGraphWidth, int iGraphHeight, IList<SeriesXY.SeriesBaseXY> listSeries, LightningChart.TextMeasureHandler measureText, int iMinColumnWidth, SharedFont fontSeriesTitle, SharedFont fontCategory, int iRowHeight, List<object> listIntensityLayers, int iActiveIntensityLayerCount, int iLegendBoxIndex, ref int iColumnCount, ref int iRowCount, ref int iColumnWidth)
        {
            // Starts at int.MinValue so the first measured item always wins. With no items, the
            // later Math.Max against iColumnWidth (1 from the caller) discards the value.
            float fMaxItemWidth = int.MinValue;
            int iMaxCategoryWidth = int.MinValue;
            string strTitle = "";
            SharedFont fontValueText = legendBox.m_fontValueText;
            // True unless some shown series of this box is not an intensity series.
            bool bOnlyIntensitySeries = true;
            foreach (SeriesXY.SeriesBaseXY series in listSeries)
            {
                if ((series is SeriesXY.IntensitySeriesBase) == false && series.m_bShowInLegendBox)
                {
                    bOnlyIntensitySeries = false;
                    break;
                }
            }

            int iItemCount = 0;
            LegendBoxSurfaces scale = legendBox.m_legendBoxIntensityScale;

            // With SeriesType categorization, each series kind that has at least one shown series
            // in this box gets a caption: MeasureCategoryCaption stores its rectangle in the
            // layout result and adds one to iItemCount. Captions are measured in both layouts, but
            // iItemCount shapes only horizontal layouts.
            if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
            {
                if (IsAnySeriesShownInLegendBox(viewXY.m_listFreeformPointLineSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2276), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionFreeformLines, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listPointLineSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2077), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionPointLines, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listSampleDataSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2051), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionSampleData, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listSampleDataBlockSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2086), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionSampleDataBlocks, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listConstantLineSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2360), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionConstantLines, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listBarSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2351), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionBars, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listBands, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2388), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionBands, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listAreaSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2398), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionAreas, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listHighLowSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2407), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionHighLows, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listIntensityGridSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(2410), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionIntensityGrids, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listIntensityMeshSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(1690), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionIntensityMeshes, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listPolygonSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(1675), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionPolygons, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listStockStickSeries, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(1724), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionStock, ref iItemCount);
                }
                if (IsAnySeriesShownInLegendBox(viewXY.m_listLineCollections, iLegendBoxIndex))
                {
                    ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(1722), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionLineCollections, ref iItemCount);
                }
                // Persistent intensity layers share one caption, added once when any layer shows
                // its text.
                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in viewXY.m_listPersistentSeriesRenderingLayers)
                {
                    if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer && (layer as Views.ViewXY.PersistentSeriesRenderingIntensityLayer).m_bShowTextInLegendBox)
                    {
                        ViewBase.MeasureCategoryCaption(measureText, global::tastd.anfys(1706), legendBox.m_layoutResult, ref legendBox.m_layoutResult.m_rectCaptionPersistenceLayers, ref iItemCount);
                        break;
                    }
                }
            }

            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                // A horizontal item is the series title with an optional checkbox and icon, each
                // followed by 4 pixels: checkbox 18, icon 20 and title 60 give 4 + 22 + 24 + 64 =
                // 114.
                foreach (SeriesXY.SeriesBaseXY series in listSeries)
                {
                    // IsTitleShownInLegendBox must return true, and the series must belong to this box.
                    if (series.IsTitleShownInLegendBox(out strTitle) && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        iItemCount++;
                        RectangleRD rectTitle = measureText(strTitle, fontSeriesTitle);
                        // Intensity series use the scale-bar-aware width; other series use the
                        // plain item width below.
                        if (series is SeriesXY.IntensitySeriesBase)
                        {
                            SeriesXY.IntensitySeriesBase intensitySeries = series as SeriesXY.IntensitySeriesBase;
                            LegendBoxLayoutUtils.UpdateIntensityItemWidth(legendBox, scale, bOnlyIntensitySeries, 4, measureText, ref fMaxItemWidth, intensitySeries, intensitySeries.m_palette, intensitySeries.m_strUnitsText, ref rectTitle);
                        }
                        else
                        {
                            int iItemWidth = 4;
                            if (legendBox.m_bShowCheckboxes)
                            {
                                iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            }
                            if (legendBox.m_bShowIcons)
                            {
                                iItemWidth += legendBox.m_iIconSizeWidth + 4;
                            }
                            iItemWidth += (int)(rectTitle.Width + 4f);
                            if (fMaxItemWidth < iItemWidth)
                            {
                                fMaxItemWidth = iItemWidth;
                            }
                        }
                    }
                }

                // Every persistent intensity layer of the view that shows its text adds one item,
                // whichever box is being laid out.
                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in viewXY.m_listPersistentSeriesRenderingLayers)
                {
                    if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layer as Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                        if (intensityLayer.m_bShowTextInLegendBox)
                        {
                            iItemCount++;
                            RectangleRD rectTitle = measureText(intensityLayer.m_titleItem.m_strTitleText, fontSeriesTitle);
                            int iScaleWidth = 0;
                            int iItemWidth = 4;
                            int iMaxValueTextWidth = 0;
                            int iMinValueTextWidth = 0;
                            int iLastValueTextWidth = 0;
                            LegendBoxLayoutUtils.GetPaletteValueTextWidths(measureText, layer, intensityLayer.m_palette, fontValueText, ref iMinValueTextWidth, ref iLastValueTextWidth, ref iMaxValueTextWidth);
                            // Horizontal layouts take the scale's Dim1 size, its extent along X.
                            iScaleWidth = scale.m_iScaleSizeDim1;
                            // Title on top: the checkbox width replaces the initial 4 rather than
                            // adding to it, and then the wider of the title and the scale with its
                            // widest value text is added. Checkbox 18, scale 100 plus value text
                            // 30, and a title 50 wide give 22 + 134 = 156.
                            if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                            {
                                if (legendBox.m_bShowCheckboxes)
                                {
                                    iItemWidth = legendBox.m_iLegendBoxCheckBoxSize + 4;
                                }
                                if (rectTitle.Width < iScaleWidth + iMaxValueTextWidth)
                                {
                                    iItemWidth += iScaleWidth + iMaxValueTextWidth + 4;
                                }
                                else
                                {
                                    iItemWidth += (int)rectTitle.Width + 4;
                                }
                            }
                            else
                            {
                                if (legendBox.m_bShowCheckboxes)
                                {
                                    iItemWidth += legendBox.m_iLegendBoxCheckBoxSize;
                                }
                                // Title at the left: the title height, half of the min and last
                                // value texts, and the scale length are laid side by side.
                                iItemWidth += (int)rectTitle.Height + iMinValueTextWidth / 2 + iScaleWidth + iLastValueTextWidth / 2 + 4;
                            }
                            if (fMaxItemWidth < iItemWidth)
                            {
                                fMaxItemWidth = iItemWidth;
                            }
                        }
                    }
                }

                // With YAxes categorization, each Y axis that has a shown series in this box adds
                // one item, and the widest axis title sets the category width.
                if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes && viewXY.m_listYAxes != null && viewXY.m_listYAxes.Count != 0)
                {
                    int iYAxisIndex = -1;
                    foreach (AxisY yAxis in viewXY.m_listYAxes)
                    {
                        iYAxisIndex++;
                        if (IsAnySeriesOfYAxisInLegendBox(viewXY, iYAxisIndex, iLegendBoxIndex))
                        {
                            RectangleRD rectAxisTitle = measureText(yAxis.m_title.m_strTitleText, fontCategory);
                            iItemCount++;
                            if (rectAxisTitle.Width > iMaxCategoryWidth)
                            {
                                iMaxCategoryWidth = (int)rectAxisTitle.Width;
                            }
                        }
                    }
                }

                // The category width never falls below the layout result's minimum.
                if (iMaxCategoryWidth < legendBox.m_layoutResult.m_iMinCategoryWidth)
                {
                    iMaxCategoryWidth = legendBox.m_layoutResult.m_iMinCategoryWidth;
                }
                iColumnWidth = System.Math.Max(iColumnWidth, (int)fMaxItemWidth);
                iColumnWidth = System.Math.Max(iColumnWidth, iMaxCategoryWidth);
                iColumnWidth = System.Math.Max(iColumnWidth, iMinColumnWidth);
                // Without wrapping, every item becomes a column of a single row.
                iColumnCount = iItemCount;
                iRowCount = 1;
                // HorizontalRowSpan wraps when the row exceeds the graph width. For 7 items 100
                // wide in 300 pixels, rows = ceil(700 / 300) = 3 and columns = floor(7 / 3) = 2; 2
                // × 3 < 7, so rows grow to 4. Rows never exceed the item count, so there is always
                // at least one column.
                if (iColumnWidth * iItemCount > iGraphWidth && legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    iRowCount = (int)System.Math.Ceiling((double)(iColumnWidth * (float)iItemCount / iGraphWidth));
                    if (iRowCount > iItemCount)
                    {
                        iRowCount = iItemCount;
                    }
                    iColumnCount = (int)System.Math.Floor((double)(iItemCount / (float)iRowCount));
                    while (iColumnCount > 0)
                    {
                        if (iColumnCount * iRowCount >= iItemCount)
                        {
                            break;
                        }
                        iRowCount++;
                    }
                }
            }
            else
            {
                // Vertical layouts add one row height per shown series title.
                int iItemsHeight = 0;
                foreach (SeriesXY.SeriesBaseXY series in listSeries)
                {
                    if (series.IsTitleShownInLegendBox(out strTitle) && series.m_iLegendBoxIndex == iLegendBoxIndex)
                    {
                        RectangleRD rectTitle = measureText(strTitle, fontSeriesTitle);
                        iItemsHeight += iRowHeight;
                        if (series is SeriesXY.IntensitySeriesBase)
                        {
                            SeriesXY.IntensitySeriesBase intensitySeries = series as SeriesXY.IntensitySeriesBase;
                            LegendBoxLayoutUtils.UpdateIntensityItemWidth(legendBox, scale, bOnlyIntensitySeries, 4, measureText, ref fMaxItemWidth, intensitySeries, intensitySeries.m_palette, intensitySeries.m_strUnitsText, ref rectTitle);
                        }
                        else
                        {
                            // Vertical item: 4, the title, 4 more with categorization, then the
                            // checkbox and icon, each followed by 4.
                            int iItemWidth = 4;
                            iItemWidth += (int)rectTitle.Width;
                            if (legendBox.m_enumCategorization != LegendBoxCategorization.None)
                            {
                                iItemWidth += 4;
                            }
                            if (legendBox.m_bShowCheckboxes)
                            {
                                iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            }
                            if (legendBox.m_bShowIcons)
                            {
                                iItemWidth += legendBox.m_iIconSizeWidth + 4;
                            }
                            if (fMaxItemWidth < iItemWidth)
                            {
                                fMaxItemWidth = iItemWidth;
                            }
                        }
                    }
                }

                foreach (Views.ViewXY.PersistentSeriesRenderingLayerBase layer in viewXY.m_listPersistentSeriesRenderingLayers)
                {
                    if (layer is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        Views.ViewXY.PersistentSeriesRenderingIntensityLayer intensityLayer = layer as Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                        if (intensityLayer.m_bShowTextInLegendBox)
                        {
                            iItemsHeight += iRowHeight;
                            RectangleRD rectTitle = measureText(intensityLayer.m_titleItem.m_strTitleText, fontSeriesTitle);
                            int iScaleWidth = 0;
                            int iItemWidth = 4;
                            int iMaxValueTextWidth = 0;
                            int iMinValueTextWidth = 0;
                            int iLastValueTextWidth = 0;
                            // Value text widths are measured straight from the palette with the
                            // layer's format string: the min value, the maximum of each step
                            // except the last, and the last step. The widest of them is kept.
                            string strMinValue = intensityLayer.m_palette.m_dMinValue.ToString(intensityLayer.m_strLegendBoxValuesFormat);
                            RectangleRD rectValueText = measureText(strMinValue, fontValueText);
                            iMinValueTextWidth = (int)rectValueText.Width;
                            // The loop skips the last step, which is measured separately below. A
                            // palette without steps leaves the step widths at 0.
                            int iStepCount = intensityLayer.m_palette.rblhg.Count;
                            for (int iStep = 0; iStep < iStepCount - 1; iStep++)
                            {
                                rectValueText = measureText(intensityLayer.m_palette.rblhg[iStep].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), fontValueText);
                                if (iMaxValueTextWidth < rectValueText.Width)
                                {
                                    iMaxValueTextWidth = (int)rectValueText.Width;
                                }
                            }
                            if (0 < iStepCount)
                            {
                                rectValueText = measureText(intensityLayer.m_palette.rblhg[iStepCount - 1].m_dMaxValue.ToString(intensityLayer.m_strLegendBoxValuesFormat), fontValueText);
                                iLastValueTextWidth = (int)rectValueText.Width;
                            }
                            if (iMaxValueTextWidth < iMinValueTextWidth)
                            {
                                iMaxValueTextWidth = iMinValueTextWidth;
                            }
                            if (iMaxValueTextWidth < iLastValueTextWidth)
                            {
                                iMaxValueTextWidth = iLastValueTextWidth;
                            }
                            // Vertical layouts take the scale's Dim2 size, its extent along X.
                            iScaleWidth = scale.m_iScaleSizeDim2;
                            // Title on top: the item starts with the larger of the checkbox and
                            // half the min value text, plus 4. Example: checkbox 18, min text 40,
                            // title 30 (narrower than scale 80), widest value 40 give 24 + 80 + 4
                            // + 40 + 4 = 152.
                            if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                            {
                                if (legendBox.m_bShowCheckboxes)
                                {
                                    iItemWidth = System.Math.Max(legendBox.m_iLegendBoxCheckBoxSize, iMinValueTextWidth / 2) + 4;
                                }
                                if (rectTitle.Width < iScaleWidth)
                                {
                                    iItemWidth += iScaleWidth + 4 + iMaxValueTextWidth + 4;
                                }
                                else if (rectTitle.Width < iScaleWidth + iMaxValueTextWidth)
                                {
                                    iItemWidth += iScaleWidth + iMaxValueTextWidth + 4;
                                }
                                else
                                {
                                    iItemWidth += (int)rectTitle.Width + 4;
                                }
                            }
                            else
                            {
                                // Title at the left: the widest of the title height, half the min
                                // value text and the checkbox comes before the scale and the
                                // widest value text.
                                int iTitleSpace = (int)rectTitle.Height;
                                iTitleSpace = System.Math.Max(iTitleSpace, iMinValueTextWidth / 2);
                                if (legendBox.m_bShowCheckboxes)
                                {
                                    iTitleSpace = System.Math.Max(iTitleSpace, legendBox.m_iLegendBoxCheckBoxSize);
                                }
                                iItemWidth += iTitleSpace + iScaleWidth + 4 + iMaxValueTextWidth + 4;
                            }
                            if (fMaxItemWidth < iItemWidth)
                            {
                                fMaxItemWidth = iItemWidth;
                            }
                        }
                    }
                }

                // One caption row per series kind with a shown series in this box, plus one row
                // for persistent layers when PrepareLegendBoxXY counted any of them as active.
                int iCategoriesHeight = 0;
                if (legendBox.m_enumCategorization == LegendBoxCategorization.SeriesType)
                {
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listPointLineSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listFreeformPointLineSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listSampleDataSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listSampleDataBlockSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listConstantLineSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listBands, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listBarSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listAreaSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listHighLowSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listIntensityGridSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listIntensityMeshSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listPolygonSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listStockStickSeries, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (IsAnySeriesShownInLegendBox(viewXY.m_listLineCollections, iLegendBoxIndex))
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                    if (iActiveIntensityLayerCount > 0)
                    {
                        iCategoriesHeight += iRowHeight;
                    }
                }
                else if (legendBox.m_enumCategorization == LegendBoxCategorization.YAxes)
                {
                    // One caption row per Y axis that has a shown series in this box.
                    int iCategoryCount = 0;
                    int iYAxisIndex = -1;
                    if (viewXY.m_listYAxes != null)
                    {
                        foreach (AxisY yAxis in viewXY.m_listYAxes)
                        {
                            iYAxisIndex++;
                            if (IsAnySeriesOfYAxisInLegendBox(viewXY, iYAxisIndex, iLegendBoxIndex))
                            {
                                RectangleRD rectAxisTitle = measureText(yAxis.m_title.m_strTitleText, fontCategory);
                                iCategoryCount++;
                                if (rectAxisTitle.Width > iMaxCategoryWidth)
                                {
                                    iMaxCategoryWidth = (int)rectAxisTitle.Width;
                                }
                            }
                        }
                    }
                    iCategoriesHeight += iCategoryCount * iRowHeight;
                }

                int iTotalHeight = iItemsHeight + iCategoriesHeight;
                int iCheckBoxSpace = 0;
                // Checkbox room is added to the category width only when intensity entries exist.
                if (legendBox.m_bShowCheckboxes && 0 < listIntensityLayers.Count)
                {
                    iCheckBoxSpace = legendBox.m_iLegendBoxCheckBoxSize + 4;
                }
                if (iMaxCategoryWidth < legendBox.m_layoutResult.m_iMinCategoryWidth)
                {
                    iMaxCategoryWidth = legendBox.m_layoutResult.m_iMinCategoryWidth;
                }
                // Column width is the widest of the items, the scale's required width, and the
                // category plus checkbox room.
                iColumnWidth = (int)System.Math.Max(iColumnWidth, fMaxItemWidth);
                iColumnWidth = System.Math.Max(iColumnWidth, iMinColumnWidth);
                iColumnWidth = System.Math.Max(iColumnWidth, iMaxCategoryWidth + iCheckBoxSpace);
                // Row count is the total height divided by row height: 5 items and 2 captions at
                // 22 give 154 / 22 = 7.
                iRowCount = (int)(iTotalHeight / (float)iRowHeight);
                // VerticalColumnSpan splits the rows into columns. For total 154 and graph 60,
                // columns = ceil(154 / 60) = 3 and rows = (int)(154 / 3 / 22) = 2; 3 × 2 < 7, so
                // columns grow to 4. When the graph is shorter than one row, rows come out as 0,
                // the loop is skipped and the row count stays 0.
                if (iTotalHeight > iGraphHeight && legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    iColumnCount = (int)System.Math.Ceiling((double)(iTotalHeight / (float)iGraphHeight));
                    iRowCount = (int)(iTotalHeight / (float)iColumnCount / iRowHeight);
                    while (iRowCount > 0)
                    {
                        if (iColumnCount * iRowCount >= iTotalHeight / iRowHeight)
                        {
                            break;
                        }
                        iColumnCount++;
                    }
                }
            }
        }

        /// <summary>
        /// True as soon as one series in the list is assigned to this box and shown; a null list
        /// counts as having none.
        /// </summary>
        private static bool IsAnySeriesShownInLegendBox<T>(IList<T> listSeries, int iLegendBoxIndex) where T : SeriesXY.SeriesBaseXY
        {
            if (listSeries == null)
            {
                return false;
            }
            for (int i = 0; i < listSeries.Count; i++)
            {
                if (listSeries[i].m_iLegendBoxIndex == iLegendBoxIndex && listSeries[i].m_bShowInLegendBox)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Short-circuits at the first series kind that has a series on this Y axis shown in this
        /// box.
        /// </summary>
        private static bool IsAnySeriesOfYAxisInLegendBox(ViewXY.ViewXY viewXY, int iYAxisIndex, int iLegendBoxIndex)
        {
            return IsAnySeriesOfYAxisShown(viewXY.m_listPointLineSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listFreeformPointLineSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listSampleDataSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listSampleDataBlockSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listConstantLineSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listBands, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listBarSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listAreaSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listHighLowSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listIntensityGridSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listIntensityMeshSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listPolygonSeries, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listLineCollections, iYAxisIndex, iLegendBoxIndex)
                || IsAnySeriesOfYAxisShown(viewXY.m_listStockStickSeries, iYAxisIndex, iLegendBoxIndex);
        }

        /// <summary>
        /// Reads the public properties AssignYAxisIndex, ShowInLegendBox and LegendBoxIndex rather
        /// than the fields used by IsAnySeriesShownInLegendBox; a null list counts as having none.
        /// </summary>
        private static bool IsAnySeriesOfYAxisShown<T>(IList<T> listSeries, int iYAxisIndex, int iLegendBoxIndex) where T : SeriesXY.SeriesBaseXY
        {
            if (listSeries == null)
            {
                return false;
            }
            for (int i = 0; i < listSeries.Count; i++)
            {
                if (listSeries[i].AssignYAxisIndex == iYAxisIndex && listSeries[i].ShowInLegendBox && listSeries[i].LegendBoxIndex == iLegendBoxIndex)
                {
                    return true;
                }
            }
            return false;
        }

    }
}
