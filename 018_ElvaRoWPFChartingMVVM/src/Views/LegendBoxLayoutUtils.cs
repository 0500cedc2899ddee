/*
 * Static helpers shared by legend box layout. CalculateScaleBarSize measures the titles, units and
 * palette value texts of one intensity entry into running maxima passed by reference, and
 * CalculateScaleBarLayout turns those maxima into title, scale and text anchor points.
 * UpdateIntensityItemWidth and the palette helpers size one scale-bar item and format its value
 * labels, dispatching on the entry's runtime type: intensity series, 3D surface series, persistent
 * intensity layers or polar series. CalculateOffsetBasedPosition maps a docking position to
 * pixels. UpdateMouseActivePosition combines sizing, scroll ranges and positioning for a box owned
 * by any view.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesPolar;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;

namespace ElvaRo.WPF.ChartingMVVM.Views
{
    internal static class LegendBoxLayoutUtils
    {

        /// <summary>
        /// Measures one intensity entry. Title, units and widest value text sizes are running
        /// maxima across calls, so the caller zeroes them once and then calls this for each entry.
        /// iMinValueTextWidth, iMinValueTextHeight and iLastValueTextWidth take the values of the
        /// latest entry that shows the matching label. iRequiredHeight is recomputed from the
        /// maxima on every call, and fRequiredWidth grows through UpdateIntensityItemWidth.
        /// </summary>
        internal static void CalculateScaleBarSize(LegendBoxBase legendBox, LegendBoxSurfaces scale, bool bShowTitlesForOnlyThisLegendBox, LegendBoxLayout layout, int iMargin, SharedFont fontSeriesTitle, SharedFont fontUnitsText, SharedFont fontValueText, int iMarginBetweenTextAndScale, object series, ValueRangePalette palette, Titles.BorderedFilledTitle titleItem, string strUnitText, LightningChart.TextMeasureHandler measureText, ref int iTitleSizeDim1, ref int iTitleSizeDim2, ref int iUnitsTextWidth, ref int iUnitsTextHeight, ref int iMinValueTextMaxWidth, ref int iValueTextMaxHeight, ref int iMinValueTextWidth, ref int iLastValueTextMaxWidth, ref int iMinValueTextHeight, ref int iLastValueTextWidth, ref float fRequiredWidth, ref int iRequiredHeight, ref int iNumberOfLegendBoxRows)
        {
            int iTextLength = 0;
            // The title is split into lines at '\n', and the line count also raises
            // iNumberOfLegendBoxRows.
            string[] seriesTitles = titleItem.m_strTitleText.Split('\n');
            if (iNumberOfLegendBoxRows < seriesTitles.Length)
            {
                iNumberOfLegendBoxRows = seriesTitles.Length;
            }

            RectangleRD rectText;
            // Title on top: Dim2 is the first line's height times the line count (2 lines of 15
            // give 30), and Dim1 is the widest line. With the title at the left, the two
            // dimensions are swapped.
            if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                rectText = measureText(seriesTitles[0], fontSeriesTitle);
                iTextLength = (int)rectText.Height;
                if (iTitleSizeDim2 < iTextLength * seriesTitles.Length)
                {
                    iTitleSizeDim2 = iTextLength * seriesTitles.Length;
                }

                foreach (string s in seriesTitles)
                {
                    rectText = measureText(s, fontSeriesTitle);
                    int iLineWidth = (int)rectText.Width;
                    if (iTitleSizeDim1 < iLineWidth)
                    {
                        iTitleSizeDim1 = iLineWidth;
                    }
                }
            }
            else
            {
                rectText = measureText(seriesTitles[0], fontSeriesTitle);
                int iLineHeight = (int)rectText.Height;
                if (iTitleSizeDim1 < iLineHeight * seriesTitles.Length)
                {
                    iTitleSizeDim1 = iLineHeight * seriesTitles.Length;
                }

                foreach (string s in seriesTitles)
                {
                    rectText = measureText(s, fontSeriesTitle);
                    iTextLength = (int)rectText.Width;
                    if (iTitleSizeDim2 < iTextLength)
                    {
                        iTitleSizeDim2 = iTextLength;
                    }
                }
            }

            // The units text is measured only when the scale is visible. Multi-line units follow
            // the same height-times-lines rule.
            bool bShowUnitText = scale.m_bVisible;
            if (bShowUnitText == true && string.IsNullOrEmpty(strUnitText) == false)
            {
                string[] strings = strUnitText.Split('\n');
                rectText = measureText(strings[0], fontUnitsText);
                iTextLength = (int)rectText.Height;
                if (iUnitsTextHeight < iTextLength * strings.Length)
                {
                    iUnitsTextHeight = iTextLength * strings.Length;
                }

                foreach (string s in strings)
                {
                    rectText = measureText(s, fontUnitsText);
                    int iLineWidth = (int)rectText.Width;
                    if (iUnitsTextWidth < iLineWidth)
                    {
                        iUnitsTextWidth = iLineWidth;
                    }
                }
            }

            // Polar series have threshold labels only with the LineStyle color style; every other
            // entry is treated as having them.
            bool bAnyThresholds = true;
            if (series is PointLineSeriesPolar)
            {
                bAnyThresholds = (series as PointLineSeriesPolar).m_ColorStyle == PolarColorStyle.LineStyle;
            }

            if (palette != null & bAnyThresholds == true)
            {
                // rblhk is called whenever rblhf or rblhg is missing or has a count different from
                // m_listSteps, before rblhg is read below.
                int iSteps = palette.m_listSteps != null ? palette.m_listSteps.Count : 0;
                if (palette.rblhf == null || palette.rblhf.Count != iSteps || palette.rblhg == null || palette.rblhg.Count != iSteps)
                {
                    palette.rblhk();
                }

                if (bShowUnitText == true && LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette))
                {
                    string sValueText = "";
                    RectangleRD rectValueTextSize = RectangleRD.Empty;
                    // Index -1 asks for the min value text; an empty result leaves the measured
                    // size empty.
                    sValueText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1);
                    if (string.IsNullOrEmpty(sValueText) == false)
                    {
                        rectValueTextSize = measureText(sValueText, fontValueText);
                    }

                    // The min label sets the min text size and raises the widest min text and the
                    // tallest value text.
                    if (palette.m_bShowMinValueLegendLabel == true)
                    {
                        if (iMinValueTextWidth < rectValueTextSize.Width)
                        {
                            iMinValueTextWidth = (int)rectValueTextSize.Width;
                        }

                        iMinValueTextWidth = (int)rectValueTextSize.Width;
                        if (iMinValueTextMaxWidth < rectValueTextSize.Width)
                        {
                            iMinValueTextMaxWidth = (int)rectValueTextSize.Width;
                        }

                        if (iValueTextMaxHeight < rectValueTextSize.Height)
                        {
                            iValueTextMaxHeight = (int)rectValueTextSize.Height;
                        }

                        iMinValueTextHeight = (int)rectValueTextSize.Height;
                    }

                    // Each labelled step raises the tallest value text. The last step also sets
                    // the last value width and its maximum.
                    for (int i = 0; i < palette.rblhg.Count; i++)
                    {
                        if (palette.rblhg[i].m_bShowLegendLabel == true)
                        {
                            sValueText = LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, i);
                            rectValueTextSize = measureText(sValueText, fontValueText);
                            if (iValueTextMaxHeight < rectValueTextSize.Height)
                            {
                                iValueTextMaxHeight = (int)rectValueTextSize.Height;
                            }

                            if (i == palette.rblhg.Count - 1)
                            {
                                if (iLastValueTextMaxWidth < rectValueTextSize.Width)
                                {
                                    iLastValueTextMaxWidth = (int)rectValueTextSize.Width;
                                }

                                iLastValueTextWidth = (int)rectValueTextSize.Width;
                            }
                        }
                    }
                }
            }

            // The title and palette are taken from whichever of the four types the entry is. For
            // any other object the title is empty and no palette values count as shown.
            string strTitle = "";
            bool bShowValues = true;
            ValueRangePalette seriesPalette = null;
            if (series is IntensitySeriesBase)
            {
                IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                strTitle = intensitySeries.m_title.m_strTitleText;
                seriesPalette = intensitySeries.m_palette;
            }
            else if (series is SurfaceSeries3DBase)
            {
                SurfaceSeries3DBase surfaceSeries = series as SurfaceSeries3DBase;
                strTitle = surfaceSeries.m_title.m_strTitleText;
                seriesPalette = surfaceSeries.m_palette;
            }
            else if (series is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
            {
                Views.ViewXY.PersistentSeriesRenderingIntensityLayer persistenceLayer = series as Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                strTitle = persistenceLayer.m_titleItem.m_strTitleText;
                seriesPalette = persistenceLayer.m_palette;
            }
            else if (series is PointLineSeriesPolar)
            {
                PointLineSeriesPolar polarSeries = series as PointLineSeriesPolar;
                strTitle = polarSeries.m_title.m_strTitleText;
                seriesPalette = polarSeries.m_palette;
            }

            // Values are shown only with a visible scale, a palette, and at least one min or step
            // label.
            bool bPaletteValuesShown = bShowUnitText && LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(seriesPalette);
            bShowValues = seriesPalette != null & bPaletteValuesShown;
            RectangleRD rectTitle = measureText(strTitle, fontSeriesTitle);
            // Grows fRequiredWidth to this entry's item width, using the title rectangle measured
            // just above.
            LegendBoxLayoutUtils.UpdateIntensityItemWidth(legendBox, scale, bShowTitlesForOnlyThisLegendBox, iMargin, measureText, ref fRequiredWidth, series, palette, strUnitText, ref rectTitle);

            // Horizontal layout, title on top: two margins, the title, the scale's Dim2 with the
            // gap and the taller of values and units, then a final margin. Margin 4, title 15,
            // Dim2 20, gap 2, values 12 and units 10 give 8 + 15 + 22 + 12 + 4 = 61.
            if (legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    iRequiredHeight = iMargin * 2;
                    iRequiredHeight = iRequiredHeight + iTitleSizeDim2;
                    if (bShowValues == true)
                    {
                        iRequiredHeight = iRequiredHeight + (scale.m_iScaleSizeDim2 + iMarginBetweenTextAndScale);
                        if (iValueTextMaxHeight < iUnitsTextHeight)
                        {
                            iRequiredHeight = iRequiredHeight + iUnitsTextHeight;
                        }
                        else
                        {
                            iRequiredHeight = iRequiredHeight + iValueTextMaxHeight;
                        }
                    }
                    else if (scale.m_iScaleSizeDim2 + iMarginBetweenTextAndScale < iUnitsTextHeight)
                    {
                        iRequiredHeight = iRequiredHeight + iUnitsTextHeight;
                    }
                    else if (bShowUnitText == true)
                    {
                        iRequiredHeight = iRequiredHeight + (scale.m_iScaleSizeDim2 + iMarginBetweenTextAndScale);
                    }
                    iRequiredHeight = iRequiredHeight + iMargin;
                }
                else
                {
                    // Horizontal layout, title at the left: between two margins, the larger of the
                    // title's Dim2 and the scale's Dim2 with the gap and the taller text.
                    iRequiredHeight = iMargin;
                    int iSurfaceLegendBoxWidthFromBorderSpace = scale.m_iScaleSizeDim2 + iMarginBetweenTextAndScale;
                    if (bShowValues == true)
                    {
                        if (iValueTextMaxHeight < iUnitsTextHeight)
                        {
                            if (iTitleSizeDim2 < iSurfaceLegendBoxWidthFromBorderSpace + iUnitsTextHeight)
                            {
                                iRequiredHeight = iRequiredHeight + (iSurfaceLegendBoxWidthFromBorderSpace + iUnitsTextHeight);
                            }
                            else
                            {
                                iRequiredHeight = iRequiredHeight + iTitleSizeDim2;
                            }
                        }
                        else if (iTitleSizeDim2 < iSurfaceLegendBoxWidthFromBorderSpace + iValueTextMaxHeight)
                        {
                            iRequiredHeight = iRequiredHeight + (iSurfaceLegendBoxWidthFromBorderSpace + iValueTextMaxHeight);
                        }
                        else
                        {
                            iRequiredHeight = iRequiredHeight + iTitleSizeDim2;
                        }
                    }
                    else
                    {
                        // Without values, the fallback still includes a margin and any measured
                        // value height; the units height wins when it is taller.
                        int iRequiredHeightIfNoValues = iSurfaceLegendBoxWidthFromBorderSpace + iMargin + iValueTextMaxHeight;
                        if (iTitleSizeDim2 < iRequiredHeightIfNoValues)
                        {
                            if (iRequiredHeightIfNoValues < iUnitsTextHeight)
                            {
                                iRequiredHeight = iRequiredHeight + iUnitsTextHeight;
                            }
                            else
                            {
                                iRequiredHeight = iRequiredHeight + iRequiredHeightIfNoValues;
                            }
                        }
                        else if (iTitleSizeDim2 < iUnitsTextHeight)
                        {
                            iRequiredHeight = iRequiredHeight + iUnitsTextHeight;
                        }
                        else
                        {
                            iRequiredHeight = iRequiredHeight + iTitleSizeDim2;
                        }
                    }

                    iRequiredHeight = iRequiredHeight + iMargin;
                }
            }
            else if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
            {
                iRequiredHeight = System.Math.Max(iTitleSizeDim2, iMargin * 4) + iMinValueTextHeight / 2 + iLastValueTextWidth / 2 + iMargin * 4;
                if (bShowUnitText)
                {
                    iRequiredHeight = iRequiredHeight + (iUnitsTextHeight + scale.m_iScaleSizeDim1 + iMarginBetweenTextAndScale);
                }
            }
            else
            {
                // Vertical layout, title at the left: four margins, half the end texts and the
                // scale block. The result is raised to the sum that includes the title's Dim2 and
                // the units when that sum is larger.
                iRequiredHeight = iMargin + iMargin + iMinValueTextHeight / 2 + iLastValueTextWidth / 2 + iMargin + iMargin;
                if (bShowUnitText)
                {
                    iRequiredHeight = iRequiredHeight + (scale.m_iScaleSizeDim1 + iMarginBetweenTextAndScale + iUnitsTextHeight);
                }
                if (iRequiredHeight < iMargin + iTitleSizeDim2 + iMargin + iMinValueTextHeight / 2 + iLastValueTextWidth / 2 + iMargin + iUnitsTextHeight + iMargin)
                {
                    iRequiredHeight = iMargin + iTitleSizeDim2 + iMargin + iMinValueTextHeight / 2 + iLastValueTextWidth / 2 + iMargin + iUnitsTextHeight + iMargin;
                }
            }

            // The box is never shorter than a checkbox with a margin above and below.
            if (legendBox.m_bShowCheckboxes == true && iRequiredHeight < legendBox.m_iLegendBoxCheckBoxSize + iMargin * 2)
            {
                iRequiredHeight = legendBox.m_iLegendBoxCheckBoxSize + iMargin * 2;
            }
        }

        /// <summary>
        /// Computes three anchor points inside the box: the title (ptPointLineTitlePos), the scale
        /// bar (ptCategoryPos, which PrepareLegendBoxXY passes as its scale position) and the value
        /// texts (ptPersistenceTexts). The layout decides which scale size runs along X, the title
        /// position decides whether texts sit above or beside the scale, and checkboxes, icons and
        /// half the min value text shift the points to the right. Every point is finally shifted by
        /// the border width.
        /// </summary>
        internal static void CalculateScaleBarLayout(LegendBoxBase legendBox, LegendBoxSurfaces scale, int iTitleSizeDim1, int iTitleSizeDim2, int iUnitsTextWidth, int iUnitsTextHeight, int iMinValueTextMaxWidth, int iValueTextMaxHeight, int iMinValueTextWidth, int iLastValueTextMaxWidth, int iMinValueTextHeight, int iLastValueTextWidth, float fRequiredWidth, int iRequiredHeight, bool bAnyTextsOrValues, SharedFont fontUnitsText, int iMarginBetweenTextAndScale, LightningChart.TextMeasureHandler measureText, ref PointInt ptPointLineTitlePos, ref PointInt ptCategoryPos, ref PointInt ptPersistenceTexts)
        {
            LegendBoxLayout layout = legendBox.m_layout;
            int iLeftOrTopWhenNoSmallerThanScale = 0;
            int iRightOrBottomWhenNoSmallerThanScale = 0;
            if (layout == LegendBoxLayout.Horizontal || layout == LegendBoxLayout.HorizontalRowSpan)
            {
                if (scale.m_bVisible)
                {
                    // Horizontal: Dim1 runs along X and Dim2 along Y; both offsets stay 0 when the
                    // scale is hidden.
                    iLeftOrTopWhenNoSmallerThanScale = scale.m_iScaleSizeDim2;
                    iRightOrBottomWhenNoSmallerThanScale = scale.m_iScaleSizeDim1;
                }

                bool boolTopOrLeftMarginAtleastSurfaceSize = false;
                bool boolTopOrLeftMarginAtleastTitlesSize = false;
                if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    // Title on top at (8, 8), one pixel higher when the scale is hidden, and 8
                    // more to the right when muegx() returns true.
                    ptPointLineTitlePos = new PointInt(8, 8 - (!scale.m_bVisible ? 1 : 0));
                    if (legendBox.muegx())
                    {
                        ptPointLineTitlePos.X += 8;
                    }

                    // The scale starts 12 below the top, plus the title height.
                    ptCategoryPos = new PointInt(8, 12);
                    ptCategoryPos.Y += iTitleSizeDim2;
                }
                else
                {
                    // Title at the left, anchored at the bottom of the required height. The scale
                    // starts after the title width and half the min value text.
                    ptPointLineTitlePos = new PointInt(4, iRequiredHeight - 4);
                    ptCategoryPos = new PointInt(4 + iTitleSizeDim1 + 4 + iMinValueTextWidth / 2, 8);
                    boolTopOrLeftMarginAtleastSurfaceSize = true;
                }
                // With value texts, the checkbox shifts both points by the wider of the checkbox
                // and half the min value text, plus 4. With checkbox 18 and min text 30, 15 < 18,
                // so both points move 22.
                if (bAnyTextsOrValues)
                {
                    if (legendBox.m_bShowCheckboxes == true)
                    {
                        if (iMinValueTextWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                        {
                            ptPointLineTitlePos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            ptCategoryPos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                            boolTopOrLeftMarginAtleastTitlesSize = true;
                        }
                        else
                        {
                            ptPointLineTitlePos.X += iMinValueTextWidth / 2 + 4;
                            ptCategoryPos.X += iMinValueTextWidth / 2 + 4;
                            boolTopOrLeftMarginAtleastSurfaceSize = true;
                        }

                    }
                    // Icons move the scale by half the min value text plus 4 when that half is at
                    // least the checkbox size and no such room was reserved yet.
                    if (legendBox.m_bShowIcons == true)
                    {
                        if (iMinValueTextWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                        {
                            if (!boolTopOrLeftMarginAtleastTitlesSize && legendBox.m_bShowCheckboxes == true)
                            {
                                ptCategoryPos.X += legendBox.m_iIconSizeWidth + 4;
                            }
                        }
                        else if (boolTopOrLeftMarginAtleastSurfaceSize == false)
                        {
                            ptCategoryPos.X += iMinValueTextWidth / 2 + 4;
                        }

                    }
                    else if (legendBox.m_bShowCheckboxes == false && boolTopOrLeftMarginAtleastSurfaceSize == false)
                    {
                        ptCategoryPos.X += iMinValueTextWidth / 2;
                    }

                    // Value texts start to the right of the scale by its X extent, the gap, half
                    // the last value text and 4, and below it by its Y extent, 4 and the gap.
                    ptPersistenceTexts = new PointInt(ptCategoryPos.X + iRightOrBottomWhenNoSmallerThanScale + iMarginBetweenTextAndScale + iLastValueTextMaxWidth / 2 + 4, ptCategoryPos.Y + iLeftOrTopWhenNoSmallerThanScale + 4 + iMarginBetweenTextAndScale);
                }
                else
                {
                    // Without value texts only the checkbox shift applies, and the texts sit
                    // beside the scale at its top.
                    if (legendBox.m_bShowCheckboxes == true && boolTopOrLeftMarginAtleastTitlesSize == false)
                    {
                        ptPointLineTitlePos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                        ptCategoryPos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                    }
                    ptPersistenceTexts = new PointInt(ptCategoryPos.X + iRightOrBottomWhenNoSmallerThanScale + iMarginBetweenTextAndScale + 4, ptCategoryPos.Y);
                }
            }
            else
            {
                // Vertical: Dim1 runs along Y and Dim2 along X.
                if (scale.m_bVisible)
                {
                    iLeftOrTopWhenNoSmallerThanScale = scale.m_iScaleSizeDim1;
                    iRightOrBottomWhenNoSmallerThanScale = scale.m_iScaleSizeDim2;
                }
                if (scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Top)
                {
                    ptPointLineTitlePos = new PointInt(4, 9);
                    ptCategoryPos = new PointInt(4, 12);
                    // When value texts exist and half the last value width exceeds the title
                    // height, the scale moves down by that half-width instead of the title height.
                    if (iTitleSizeDim2 < iLastValueTextWidth / 2 & bAnyTextsOrValues)
                    {
                        ptCategoryPos.Y += iLastValueTextWidth / 2;
                    }
                    else
                    {
                        ptCategoryPos.Y += iTitleSizeDim2;
                    }

                    // Both points move 4 to the right, then past the checkbox, then 12 more when
                    // muegx() returns true.
                    ptPointLineTitlePos.X += 4;
                    ptCategoryPos.X += 4;
                    if (legendBox.m_bShowCheckboxes == true)
                    {
                        ptPointLineTitlePos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                        ptCategoryPos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                    }
                    if (legendBox.muegx())
                    {
                        ptPointLineTitlePos.X += 12;
                        ptCategoryPos.X += 12;
                    }
                }
                else
                {
                    // Title at the left of a vertical scale: the scale starts after the title's
                    // Dim1, plus the checkbox and 8, or plus 4 without a checkbox.
                    ptPointLineTitlePos = new PointInt(16, 0);
                    ptCategoryPos = new PointInt(4, 8);
                    if (legendBox.m_bShowCheckboxes == true)
                    {
                        ptCategoryPos.X += legendBox.m_iLegendBoxCheckBoxSize + 8 + iTitleSizeDim1;
                        ptPointLineTitlePos.X += legendBox.m_iLegendBoxCheckBoxSize + 4;
                    }
                    else
                    {
                        ptCategoryPos.X += iTitleSizeDim1 + 4;
                    }

                    // A title longer than the scale's Y offset pushes the scale down by the
                    // difference, and the scale never starts above half the tallest value text.
                    if (iLeftOrTopWhenNoSmallerThanScale < iTitleSizeDim2)
                    {
                        ptCategoryPos.Y += iTitleSizeDim2 - iLeftOrTopWhenNoSmallerThanScale;
                    }
                    if (ptCategoryPos.Y < iValueTextMaxHeight / 2)
                    {
                        ptCategoryPos.Y = iValueTextMaxHeight / 2;
                    }

                    // The title's Y follows the scale's top plus its Y extent.
                    ptPointLineTitlePos.Y = ptCategoryPos.Y + iLeftOrTopWhenNoSmallerThanScale;
                    if (legendBox.muegx())
                    {
                        ptPointLineTitlePos.X += 8;
                        ptPersistenceTexts.X += 8;
                        ptCategoryPos.X += 8;
                    }
                }
                // Value texts sit to the right of the scale by its X extent, the gap and 4, and
                // below its start by its Y extent, the gap, 4 and half the min text height.
                if (bAnyTextsOrValues)
                {
                    ptPersistenceTexts = new PointInt(ptCategoryPos.X + iRightOrBottomWhenNoSmallerThanScale + iMarginBetweenTextAndScale + 4, ptCategoryPos.Y + iLeftOrTopWhenNoSmallerThanScale + iMarginBetweenTextAndScale + 4 + iMinValueTextHeight / 2);
                }
                else
                {
                    ptPersistenceTexts = new PointInt(ptCategoryPos.X + iMarginBetweenTextAndScale + 4, ptCategoryPos.Y + iLeftOrTopWhenNoSmallerThanScale + 4 + iMarginBetweenTextAndScale);
                }
                // Applied after the text anchor was computed, so only the scale point moves 8
                // down.
                ptCategoryPos.Y += 8;
            }
            // All points become relative to the inside of the border.
            int iBorder = legendBox.m_iBorderWidth;
            ptPointLineTitlePos.X += iBorder;
            ptPointLineTitlePos.Y += iBorder;
            ptCategoryPos.X += iBorder;
            ptCategoryPos.Y += iBorder;
            ptPersistenceTexts.X += iBorder;
            ptPersistenceTexts.Y += iBorder;
        }

        /// <summary>
        /// Converts a docking position to the box's top-left pixel. Edge positions sit
        /// iBaseOffsetMagicNumber from the graph edges or are centred on them. A visible shadow
        /// pointing toward that edge pulls the box in by the shadow offset: TopRight in an 800-wide
        /// graph with width 150 and shadow X 5 gives 650 - 5 = 645. Graph positions use the view
        /// margins and apply only to views that are not ViewXY; for a ViewXY they stay (0, 0). Base
        /// offsets are added last in every case.
        /// </summary>
        internal static PointInt CalculateOffsetBasedPosition(LegendBoxPosition enumPosition, ViewBase view, int iBaseOffsetX, int iBaseOffsetY, int iBaseOffsetMagicNumber, Shadow shadow, int iWidth, int iHeight, int iGraphWidth, int iGraphHeight)
        {
            bool bShadowEnabled = shadow.m_bVisible;

            int iLegendBoxX = 0;
            int iLegendBoxY = 0;

            switch (enumPosition)
            {
                // Manual starts from the same corner and shadow rule as TopLeft.
                case LegendBoxPosition.Manual:
                    iLegendBoxX = iBaseOffsetMagicNumber;
                    iLegendBoxY = iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (shadow.m_offset.m_iX < 0)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (shadow.m_offset.m_iY < 0)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.TopLeft:
                    iLegendBoxX = iBaseOffsetMagicNumber;
                    iLegendBoxY = iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (shadow.m_offset.m_iX < 0)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (shadow.m_offset.m_iY < 0)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.TopCenter:
                    // Centred: graph width 800 and box width 150 give 400 - 75 = 325.
                    iLegendBoxX = iGraphWidth / 2 - iWidth / 2;
                    iLegendBoxY = iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (0 < shadow.m_offset.m_iX)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (shadow.m_offset.m_iY < 0)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.TopRight:
                    iLegendBoxX = iGraphWidth - iWidth - iBaseOffsetMagicNumber;
                    iLegendBoxY = iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (0 < shadow.m_offset.m_iX)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (shadow.m_offset.m_iY < 0)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.BottomLeft:
                    iLegendBoxX = iBaseOffsetMagicNumber;
                    iLegendBoxY = iGraphHeight - iHeight - iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (shadow.m_offset.m_iX < 0)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (0 < shadow.m_offset.m_iY)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.BottomCenter:
                    iLegendBoxX = iGraphWidth / 2 - iWidth / 2;
                    iLegendBoxY = iGraphHeight - iHeight - iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (0 < shadow.m_offset.m_iX)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (0 < shadow.m_offset.m_iY)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.BottomRight:
                    iLegendBoxX = iGraphWidth - iWidth - iBaseOffsetMagicNumber;
                    iLegendBoxY = iGraphHeight - iHeight - iBaseOffsetMagicNumber;
                    if (bShadowEnabled)
                    {
                        if (0 < shadow.m_offset.m_iX)
                        {
                            iLegendBoxX -= shadow.m_offset.m_iX;
                        }

                        if (0 < shadow.m_offset.m_iY)
                        {
                            iLegendBoxY -= shadow.m_offset.m_iY;
                        }

                    }
                    break;

                case LegendBoxPosition.LeftCenter:
                    iLegendBoxX = iBaseOffsetMagicNumber;
                    iLegendBoxY = iGraphHeight / 2 - iHeight / 2;
                    if (bShadowEnabled && shadow.m_offset.m_iX < 0)
                    {
                        iLegendBoxX -= shadow.m_offset.m_iX;
                    }
                    break;

                case LegendBoxPosition.RightCenter:
                    iLegendBoxX = iGraphWidth - iWidth - iBaseOffsetMagicNumber;
                    iLegendBoxY = iGraphHeight / 2 - iHeight / 2;
                    if (bShadowEnabled && 0 < shadow.m_offset.m_iX)
                    {
                        iLegendBoxX -= shadow.m_offset.m_iX;
                    }
                    break;

                case LegendBoxPosition.GraphTopLeft:
                    // With auto-sized margins the box moves out of the plot into the top margin:
                    // margin top 60 and height 40 give 64 - 48 = 16.
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = view.m_iMarginLeft + 4;
                        iLegendBoxY = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxX -= 4;
                            iLegendBoxY -= iHeight + 8;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphTopCenter:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        // Centred within the plot, between the left and right margins.
                        iLegendBoxX = view.m_iMarginLeft + (iGraphWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iWidth / 2;
                        iLegendBoxY = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxY -= iHeight + 8;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphTopRight:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = iGraphWidth - view.m_iMarginRight - iWidth - 4;
                        iLegendBoxY = view.m_iMarginTop + 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxX += 4;
                            iLegendBoxY -= iHeight + 8;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphLeftMarginCenter:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = view.m_iMarginLeft + 4;
                        // Vertically centred between the top and bottom margins. With auto-sized
                        // margins, X goes to 4 from the chart's left edge.
                        iLegendBoxY = view.m_iMarginTop + (iGraphHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iHeight / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxX = 4;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphRightMarginCenter:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = iGraphWidth - view.m_iMarginRight - iWidth - 4;
                        iLegendBoxY = view.m_iMarginTop + (iGraphHeight - view.m_iMarginTop - view.m_iMarginBottom) / 2 - iHeight / 2;
                        if (view.m_bAutoSizeMargins)
                        {
                            // With auto-sized margins the box moves right by its width plus 4, out
                            // of the plot into the right margin.
                            iLegendBoxX += iWidth + 4;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphBottomLeft:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = view.m_iMarginLeft + 4;
                        // With auto-sized margins the box moves below the plot by its height plus
                        // 8.
                        iLegendBoxY = iGraphHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxX -= 4;
                            iLegendBoxY += iHeight + 8;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphBottomCenter:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = view.m_iMarginLeft + (iGraphWidth - view.m_iMarginLeft - view.m_iMarginRight) / 2 - iWidth / 2;
                        iLegendBoxY = iGraphHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxY += iHeight + 8;
                        }

                    }
                    break;

                case LegendBoxPosition.GraphBottomRight:
                    if ((view is Views.ViewXY.ViewXY) == false)
                    {
                        iLegendBoxX = iGraphWidth - view.m_iMarginRight - iWidth - 4;
                        iLegendBoxY = iGraphHeight - view.m_iMarginBottom - iHeight - 4;
                        if (view.m_bAutoSizeMargins)
                        {
                            iLegendBoxX += 4;
                            iLegendBoxY += iHeight + 8;
                        }

                    }
                    break;
            }
            // Base offsets apply to every position, including unknown ones, which otherwise give
            // (0, 0).
            iLegendBoxX += iBaseOffsetX;
            iLegendBoxY += iBaseOffsetY;
            return new PointInt(iLegendBoxX, iLegendBoxY);
        }

        /// <summary>
        /// Computes the width of one scale-bar item and raises fMaxItemWidth to it. The scale's
        /// Dim1 is its size in horizontal layouts and Dim2 in vertical ones. Value text widths come
        /// from GetPaletteValueTextWidths and the units width from measureText, both only with a
        /// visible scale. With the title at the left, the title's height, the scale and the texts
        /// sit side by side; otherwise the title and the scale with its texts share the width, and
        /// the wider decides.
        /// </summary>
        internal static void UpdateIntensityItemWidth(LegendBoxBase legendBox, LegendBoxSurfaces scale, bool bShowTitlesForOnlyThisLegendBox, int iMargin, LightningChart.TextMeasureHandler measureText, ref float fMaxItemWidth, object series, ValueRangePalette palette, string strUnitsText, ref RectangleRD rectTitle)
        {
            int iItemWidth = iMargin;
            SharedFont fontValueText = legendBox.m_fontValueText;
            SharedFont fontUnitsText = legendBox.m_fontUnitsText;
            int iScaleSize = 0;
            bool bHorizontal = legendBox.m_layout == LegendBoxLayout.Horizontal || legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan;
            if (scale != null && scale.m_bVisible)
            {
                if (bHorizontal)
                {
                    iScaleSize = scale.m_iScaleSizeDim1;
                }
                else
                {
                    iScaleSize = scale.m_iScaleSizeDim2;
                }
            }

            int iMinValueTextWidth = 0;
            int iLastValueTextWidth = 0;
            int iMaxValueTextWidth = 0;
            bool bShowValues = false;
            if (scale.m_bVisible)
            {
                bShowValues = LegendBoxLayoutUtils.GetPaletteValueTextWidths(measureText, series, palette, fontValueText, ref iMinValueTextWidth, ref iLastValueTextWidth, ref iMaxValueTextWidth);
            }

            string strUnits = strUnitsText;
            int iUnitsTextWidth = 0;
            if (scale != null && scale.m_bVisible && !string.IsNullOrEmpty(strUnits))
            {
                RectangleRD rectUnits = measureText(strUnits, fontUnitsText);
                iUnitsTextWidth = (int)rectUnits.Width;
            }

            if (scale != null && scale.m_bVisible && scale.m_surfaceScaleTitlePosition == SurfaceLegendBoxTitlePosition.Left)
            {
                // Horizontal example: margin 4, checkbox 18, title height 15, scale 100, min text
                // 20, last text 30 and units 25 give 4 + 22 + 15 + 108 + 29 + 25 + 4 = 207.
                if (bHorizontal)
                {
                    if (legendBox.m_bShowCheckboxes)
                    {
                        iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + iMargin;
                    }
                    iItemWidth += (int)rectTitle.Height;
                    iItemWidth += iMargin + iScaleSize + iMargin;
                    if (bShowValues)
                    {
                        iItemWidth += iMinValueTextWidth / 2 + iLastValueTextWidth / 2 + iMargin;
                    }
                    iItemWidth += iUnitsTextWidth;
                }
                else
                {
                    // Vertical: values and units share a column, so the wider of the two is added;
                    // muegx() returning true adds two more margins.
                    if (legendBox.m_bShowCheckboxes)
                    {
                        iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + iMargin;
                    }
                    iItemWidth += (int)rectTitle.Height + iMargin;
                    iItemWidth += iScaleSize + iMargin;
                    if (bShowValues)
                    {
                        if (iUnitsTextWidth < iMaxValueTextWidth)
                        {
                            iItemWidth += iMaxValueTextWidth;
                        }
                        else
                        {
                            iItemWidth += iUnitsTextWidth;
                        }
                        iItemWidth += iMargin;
                    }
                    if (legendBox.muegx())
                    {
                        iItemWidth += iMargin * 2;
                    }
                }
                iItemWidth += iMargin;
            }
            else
            {
                // Title on top, horizontal: the leading room is the wider of the checkbox and half
                // the min value text, plus a margin.
                if (bHorizontal)
                {
                    if (legendBox.m_bShowCheckboxes)
                    {
                        if (iMinValueTextWidth / 2 < legendBox.m_iLegendBoxCheckBoxSize)
                        {
                            iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + iMargin;
                        }
                        else
                        {
                            iItemWidth += iMinValueTextWidth / 2 + iMargin;
                        }
                    }
                    else
                    {
                        iItemWidth += iMinValueTextWidth / 2 + iMargin;
                    }
                }
                else if (legendBox.m_bShowCheckboxes)
                {
                    iItemWidth += legendBox.m_iLegendBoxCheckBoxSize + iMargin;
                }

                // A title narrower than the scale leaves the scale and its texts to set the width.
                if (rectTitle.Width < iScaleSize)
                {
                    if (bShowValues)
                    {
                        iItemWidth += iScaleSize;
                        if (bHorizontal)
                        {
                            iItemWidth += iLastValueTextWidth / 2 + iMargin + iUnitsTextWidth;
                        }
                        else if (iUnitsTextWidth < iMaxValueTextWidth)
                        {
                            iItemWidth += iMaxValueTextWidth;
                        }
                        else
                        {
                            iItemWidth += iUnitsTextWidth;
                        }
                    }
                    else if (bHorizontal)
                    {
                        iItemWidth += iScaleSize + iMargin + iUnitsTextWidth;
                    }
                    else if (iScaleSize < iUnitsTextWidth)
                    {
                        iItemWidth += iUnitsTextWidth;
                    }
                    else
                    {
                        iItemWidth += iScaleSize;
                    }
                }
                else if (0 < iScaleSize)
                {
                    if (bShowValues)
                    {
                        int iScaleItemWidth = iScaleSize + iMargin;
                        if (bHorizontal)
                        {
                            iScaleItemWidth += iLastValueTextWidth / 2 + iUnitsTextWidth;
                        }
                        else if (iUnitsTextWidth < iMaxValueTextWidth)
                        {
                            iScaleItemWidth += iMaxValueTextWidth;
                        }
                        else
                        {
                            iScaleItemWidth += iUnitsTextWidth;
                        }

                        if (iScaleItemWidth < rectTitle.Width)
                        {
                            iItemWidth += (int)rectTitle.Width;
                        }
                        else
                        {
                            iItemWidth += iScaleItemWidth;
                        }
                    }
                    else
                    {
                        iItemWidth += (int)rectTitle.Width;
                    }
                }
                else
                {
                    iItemWidth += (int)rectTitle.Width;
                }

                // Icons add width only in vertical layouts of boxes that also hold non-intensity
                // series.
                if (!bHorizontal && legendBox.m_bShowIcons && !bShowTitlesForOnlyThisLegendBox)
                {
                    iItemWidth += legendBox.m_iIconSizeWidth + iMargin;
                }
                iItemWidth += iMargin;
            }

            if (fMaxItemWidth < iItemWidth)
            {
                fMaxItemWidth = iItemWidth;
            }
        }

        /// <summary>
        /// Measures the min value label, the last step label and the widest of all shown labels,
        /// raising iMaxValueTextWidth from its incoming value. Returns whether the palette has any
        /// min or step label, even when rblhg is empty and nothing is measured.
        /// </summary>
        internal static bool GetPaletteValueTextWidths(LightningChart.TextMeasureHandler measureText, object series, ValueRangePalette palette, SharedFont fontValueText, ref int iMinValueTextWidth, ref int iLastValueTextWidth, ref int iMaxValueTextWidth)
        {
            bool bHasValues = LegendBoxLayoutUtils.HaveDimColorPaletteLegendBoxTextOrValues(palette);
            if (bHasValues && palette != null && 0 < palette.rblhg.Count)
            {
                int iCount = palette.rblhg.Count;
                if (palette.m_bShowMinValueLegendLabel)
                {
                    iMinValueTextWidth = (int)measureText(LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, -1), fontValueText).Width;
                }
                if (palette.rblhg[iCount - 1].m_bShowLegendLabel)
                {
                    iLastValueTextWidth = (int)measureText(LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, iCount - 1), fontValueText).Width;
                }
                if (iMaxValueTextWidth < iMinValueTextWidth)
                {
                    iMaxValueTextWidth = iMinValueTextWidth;
                }
                if (iMaxValueTextWidth < iLastValueTextWidth)
                {
                    iMaxValueTextWidth = iLastValueTextWidth;
                }
                for (int i = 0; i < iCount - 1; i++)
                {
                    if (palette.rblhg[i].m_bShowLegendLabel)
                    {
                        int iTextWidth = (int)measureText(LegendBoxLayoutUtils.DimColorPaletteValueToLegendBoxString(series, palette, i), fontValueText).Width;
                        if (iMaxValueTextWidth < iTextWidth)
                        {
                            iMaxValueTextWidth = iTextWidth;
                        }
                    }
                }
            }
            return bHasValues;
        }

        /// <summary>
        /// True when the min-value label is on or any rblhg entry shows its label; false for a null
        /// palette. Because of the final OR, the min label counts even when rblhg is empty.
        /// </summary>
        internal static bool HaveDimColorPaletteLegendBoxTextOrValues(ValueRangePalette palette)
        {
            bool bResult = false;
            if (palette != null)
            {
                int iCount = palette.rblhg.Count;
                bResult = palette.m_bShowMinValueLegendLabel && 0 < iCount;
                for (int i = 0; i < iCount; i++)
                {
                    if (palette.rblhg[i].m_bShowLegendLabel)
                    {
                        bResult = true;
                        break;
                    }
                }
                bResult |= palette.m_bShowMinValueLegendLabel;
            }
            return bResult;
        }

        /// <summary>
        /// Formats a palette value for the legend. Index -1 means the min value; any other index
        /// means the maximum of that rblhg entry. A non-empty result from palette.rblhh is used as
        /// is. Otherwise surface series use their value axis format, and other entries are
        /// formatted by value type with their legend values format. Any exception yields a fixed
        /// fallback text.
        /// </summary>
        internal static string DimColorPaletteValueToLegendBoxString(object series, ValueRangePalette palette, int iIndex)
        {
            string strResult = palette.rblhh(iIndex < 0 ? palette.m_dMinValue : palette.rblhg[iIndex].m_dMaxValue);
            if (!string.IsNullOrEmpty(strResult))
            {
                return strResult;
            }

            try
            {
                // A hidden min label makes index -1 return null.
                if (!palette.m_bShowMinValueLegendLabel && iIndex < 0)
                {
                    return null;
                }

                double dValue = iIndex < 0 ? palette.m_dMinValue : palette.rblhg[iIndex].m_dMaxValue;
                if (series is SurfaceSeries3DBase)
                {
                    // Surface series try the axis's custom label formatting first, then fall back
                    // to FormatAxisValue with the axis's time and number formats.
                    AxisBase valueAxis = (series as SurfaceSeries3DBase).ValueAxis;
                    strResult = valueAxis.DoFormatLabelValue(dValue);
                    if (strResult == null || strResult.Length == 0)
                    {
                        strResult = valueAxis.FormatAxisValue(dValue, valueAxis.m_strLabelsTimeFormat, valueAxis.m_strLabelsNumberFormat, true);
                    }
                }
                else
                {
                    // Defaults for an entry that is not an intensity series, persistent layer or
                    // polar series: number formatting with a fixed format string. Polar series
                    // change only the format.
                    AxisValueType valueType = AxisValueType.Number;
                    string strFormat = global::tastd.anfys(85472);
                    if (series is IntensitySeriesBase)
                    {
                        IntensitySeriesBase intensitySeries = series as IntensitySeriesBase;
                        valueType = intensitySeries.m_valueType;
                        strFormat = intensitySeries.m_strLegendBoxValuesFormat;
                    }
                    else if (series is Views.ViewXY.PersistentSeriesRenderingIntensityLayer)
                    {
                        Views.ViewXY.PersistentSeriesRenderingIntensityLayer persistenceLayer = series as Views.ViewXY.PersistentSeriesRenderingIntensityLayer;
                        valueType = persistenceLayer.m_valueType;
                        strFormat = persistenceLayer.m_strLegendBoxValuesFormat;
                    }
                    else if (series is PointLineSeriesPolar)
                    {
                        strFormat = (series as PointLineSeriesPolar).m_strLegendBoxValuesFormat;
                    }

                    switch (valueType)
                    {
                        case AxisValueType.Number:
                            strResult = dValue.ToString(strFormat);
                            break;

                        case AxisValueType.Time:
                        case AxisValueType.DateTime:
                            // Negative times get a fixed prefix and are formatted by their
                            // absolute value.
                            if (dValue < 0d)
                            {
                                strResult = global::tastd.anfys(85474);
                                dValue = -dValue;
                            }
                            // The seconds become DateTime ticks, so 90 formats as 00:01:30 with
                            // "HH:mm:ss". A format string of one character or none falls back to
                            // the default DateTime.ToString.
                            TimeSpan timeSpan = TimeSpan.FromSeconds(dValue);
                            DateTime dateTime = new DateTime(timeSpan.Ticks);
                            if (1 < strFormat.Length)
                            {
                                strResult += dateTime.ToString(strFormat);
                            }
                            else
                            {
                                strResult += dateTime.ToString();
                            }
                            break;

                        case AxisValueType.MapCoordsDegrees:
                        case AxisValueType.MapCoordsDegNESW:
                        case AxisValueType.MapCoordsDegMinSecNESW:
                        case AxisValueType.MapCoordsDegPadMinSecNESW:
                            // Map coordinates go through the axis formatter on the Y dimension.
                            strResult = AxisBase.FormatValueToMapCoordinate(dValue, strFormat, AxisDimension.Y, 1e-300, valueType);
                            break;

                        // Other value types keep the rblhh result.
                        default:
                            break;
                    }
                }
            }
            catch (Exception)
            {
                strResult = global::tastd.anfys(85484);
            }
            return strResult;
        }

        /// <summary>
        /// Sizes and positions a legend box of any view from its grid metrics in one call. Drag and
        /// resize handling matches PrepareLegendBoxXY, but the AutoSize property is also written
        /// back. The auto height is rows times row height plus two margins minus 8, while the
        /// scroll decision uses the content size without the 8. The position follows a change in
        /// the chart's actual size, the box's drag state or its docking position, using the box
        /// offset as base offset and the chart's client size. No minimum size is applied here.
        /// </summary>
        internal static void UpdateMouseActivePosition(LightningChart lightningChart, LegendBoxBase legendBox, int iColumnWidth, int iColumnCount, int iRowHeight, int iRowCount, out int iLegendBoxX, out int iLegendBoxY, out int iLayoutWidth, out int iLayoutHeight, int iTitlesMarginFromMinSize)
        {
            if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
            {
                legendBox.mtyxj(LegendBoxPosition.Manual);
            }
            else if (legendBox.m_bAllowMouseResize && legendBox.m_interactionState == UserInteractiveObject.InteractionState.Resize && legendBox.m_bAutoSize)
            {
                legendBox.m_bAutoSize = false;
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.SetCurrentValue(LegendBoxBase.AutoSizeProperty, false);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
                legendBox.mtxgr();
                if (legendBox.m_layout == LegendBoxLayout.HorizontalRowSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Horizontal;
                }
                else if (legendBox.m_layout == LegendBoxLayout.VerticalColumnSpan)
                {
                    legendBox.m_layout = LegendBoxLayout.Vertical;
                }
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.SetCurrentValue(LegendBoxBase.LayoutProperty, legendBox.m_layout);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }

            PointInt ptOutput;
            if (legendBox.m_bAutoSize == true)
            {
                // Example: 3 rows of 20 with margin 6 give a height of 60 + 12 - 8 = 64.
                iLayoutHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize - 8;
                iLayoutWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;
                legendBox.mtxgj = true;
                legendBox.mtxgi = true;
            }
            else
            {
                int iMouseDraggedOrFinalLayoutHeight;
                if (legendBox.mtxgj == false)
                {
                    iLayoutHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize - 8;
                    iMouseDraggedOrFinalLayoutHeight = iLayoutHeight;
                    legendBox.mtxgj = true;

                }
                else
                {
                    iMouseDraggedOrFinalLayoutHeight = legendBox.m_iHeight;
                }

                int iMouseDraggedOrFinalLayoutWidth;
                if (legendBox.mtxgi == false)
                {
                    iLayoutWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;
                    iMouseDraggedOrFinalLayoutWidth = iLayoutWidth;
                    legendBox.mtxgi = true;

                }
                else
                {
                    iMouseDraggedOrFinalLayoutWidth = legendBox.m_iWidth;
                }

                // Content size for the scroll decision, without the 8-pixel reduction.
                int iContentHeight = iRowHeight * iRowCount + 2 * iTitlesMarginFromMinSize;
                int iContentWidth = iColumnWidth * iColumnCount + 2 * iTitlesMarginFromMinSize;

                int iScrollBarHeight;
                int iScrollBarWidth;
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
                    case LegendBoxBase.LegendBoxScrollBarVisibility.None:
                    default:
                        iScrollBarHeight = 0;
                        iScrollBarWidth = 0;
                        break;
                }
                // Same scroll rule as PrepareLegendBoxXY: ranges are set when the content inside
                // the borders exceeds the inner size; otherwise the bar resets to 0 with
                // LargeChange one past Maximum.
                if (iContentHeight - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight))
                {
                    legendBox.m_verticalScrollBar.m_dMaximum = (ulong)(iContentHeight - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_verticalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutHeight - (2 * legendBox.m_iBorderWidth + iScrollBarHeight));
                }
                else
                {
                    legendBox.m_verticalScrollBar.m_dValue = 0;
                    legendBox.m_verticalScrollBar.m_dLargeChange = legendBox.m_verticalScrollBar.m_dMaximum + 1;
                }

                if (iContentWidth - 2 * legendBox.m_iBorderWidth > iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth))
                {
                    legendBox.m_horizontalScrollBar.m_dMaximum = (ulong)(iContentWidth - 2 * legendBox.m_iBorderWidth - 1L);
                    legendBox.m_horizontalScrollBar.m_dLargeChange = (ulong)(long)(iMouseDraggedOrFinalLayoutWidth - (2 * legendBox.m_iBorderWidth + iScrollBarWidth));
                }
                else
                {
                    legendBox.m_horizontalScrollBar.m_dValue = 0;
                    legendBox.m_horizontalScrollBar.m_dLargeChange = legendBox.m_horizontalScrollBar.m_dMaximum + 1;
                }

                iLayoutHeight = iMouseDraggedOrFinalLayoutHeight;
                iLayoutWidth = iMouseDraggedOrFinalLayoutWidth;
            }
            // The size goes to the box fields and to the Width and Height dependency properties,
            // with the changed callback suppressed.
            legendBox.m_iHeight = iLayoutHeight;
            legendBox.m_iWidth = iLayoutWidth;
            legendBox.m_bSkipDependencyPropertyChangedCallback = true;
            legendBox.SetCurrentValue(LegendBoxBase.WidthProperty, iLayoutWidth);
            legendBox.SetCurrentValue(LegendBoxBase.HeightProperty, iLayoutHeight);
            legendBox.m_bSkipDependencyPropertyChangedCallback = false;

            // The chart's last actual size is compared and updated here, so after a resize only
            // the first box handled takes this branch.
            if (lightningChart.m_dLastActualHeight != lightningChart.ActualHeight || lightningChart.m_dLastActualWidth != lightningChart.ActualWidth)
            {
                if (legendBox.m_bDraggedByUser)
                {
                    iLegendBoxX = legendBox.mtxgf;
                    iLegendBoxY = legendBox.mtxge;
                }
                else
                {
                    ViewBase view = legendBox.m_owner as ViewBase;
                    // With auto-sized margins, the view's margins are adjusted for the box plus 8
                    // pixels each way before the position is computed, so the Graph positions use
                    // the updated margins.
                    if (view.m_bAutoSizeMargins)
                    {
                        int iReservedWidth = iLayoutWidth + 8;
                        int iReservedHeight = iLayoutHeight + 8;
                        view.AdjustMarginsByLegendBoxPosition(iReservedWidth, iReservedHeight, legendBox);
                    }
                    ptOutput = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, iLayoutWidth, iLayoutHeight, lightningChart.m_iClientSizeW, lightningChart.m_iClientSizeH);
                    iLegendBoxX = ptOutput.X;
                    iLegendBoxY = ptOutput.Y;
                }
                lightningChart.m_dLastActualHeight = lightningChart.ActualHeight;
                lightningChart.m_dLastActualWidth = lightningChart.ActualWidth;
            }
            else if (legendBox.m_bDraggedByUser == true)
            {
                if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                {
                    // During a drag the position is the drag start plus the mouse offset, and the
                    // chart's m_iActiveEffectCount is incremented on each such call.
                    ptOutput = new PointInt(legendBox.m_iDragStartItemPositionX + legendBox.m_iMouseMoveOffsetFromDownX, legendBox.m_iDragStartItemPositionY + legendBox.m_iMouseMoveOffsetFromDownY);
                    if (legendBox.m_interactionState == UserInteractiveObject.InteractionState.Drag)
                    {
                        lightningChart.m_iActiveEffectCount++;
                    }

                    iLegendBoxX = ptOutput.X;
                    iLegendBoxY = ptOutput.Y;
                }
                else
                {
                    iLegendBoxX = legendBox.mtxgf;
                    iLegendBoxY = legendBox.mtxge;
                }

                // The position becomes the box offset, written through the X and Y setters and the
                // Offset dependency properties.
                legendBox.m_offset.X = iLegendBoxX;
                legendBox.m_offset.Y = iLegendBoxY;
                legendBox.m_bSkipDependencyPropertyChangedCallback = true;
                legendBox.Offset.SetCurrentValue(PointIntXY.XProperty, iLegendBoxX);
                legendBox.Offset.SetCurrentValue(PointIntXY.YProperty, iLegendBoxY);
                legendBox.m_bSkipDependencyPropertyChangedCallback = false;
            }
            else
            {
                ViewBase view = legendBox.m_owner as ViewBase;
                if (view.m_bAutoSizeMargins)
                {
                    int iReservedWidth = iLayoutWidth + 8;
                    int iReservedHeight = iLayoutHeight + 8;
                    view.AdjustMarginsByLegendBoxPosition(iReservedWidth, iReservedHeight, legendBox);
                }
                ptOutput = LegendBoxLayoutUtils.CalculateOffsetBasedPosition(legendBox.m_position, legendBox.m_owner as ViewBase, legendBox.m_offset.m_iX, legendBox.m_offset.m_iY, 0, legendBox.m_shadow, iLayoutWidth, iLayoutHeight, lightningChart.m_iClientSizeW, lightningChart.m_iClientSizeH);
                iLegendBoxX = ptOutput.X;
                iLegendBoxY = ptOutput.Y;
            }
            // Stored so the dragged branches can reuse the position on later calls.
            legendBox.mtxgf = iLegendBoxX;
            legendBox.mtxge = iLegendBoxY;
            // When the size differs from mtxgg and mtxgh, mtxgw is called before the new size is
            // recorded.
            if (iLayoutWidth != legendBox.mtxgg || iLayoutHeight != legendBox.mtxgh)
            {
                legendBox.mtxgw();
                legendBox.mtxgg = iLayoutWidth;
                legendBox.mtxgh = iLayoutHeight;
            }
        }

    }
}
