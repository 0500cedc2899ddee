/*
 * Computes and draws the bars, shadows and value labels of every bar series attached to one X
 * axis, taking one Y axis at a time. For each Y axis it gathers the visible series bound to that
 * X/Y pair, then turns their values into bar groups, group centers and bar rectangles through
 * GetBarSeriesGroupsVertical, CalculateBarGroupCenters and CalculateBarRectangles, and stores the
 * groups and the first and last group on the axis. It then makes three passes over those series:
 * shadows, then fills with labels, then the labels held back for stacked modes, which are drawn
 * after every bar of the axis so that later bars cannot paint over them. Series with clip areas
 * use a stencil sequence around each pass, and the clip rectangle found at entry is put back after
 * each series.
 */
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.RenderingDefinitions;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using TransformInfo = ElvaRo.RenderingEngine.DrawData;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt
    {
        #region members
        /// <summary>
        /// Builds bar geometry and draws it for each Y axis against axisX. When plotData is true,
        /// each selected series has its rectangle and data index lists emptied before the geometry
        /// steps run; when it is false those lists are left as they are here. A non-null
        /// stackedBarsGroup replaces the axis range with its own Minimum and Maximum, and is also
        /// passed to CalculateBarGroupCenters.
        /// </summary>
        private void CalculateAndRenderBarsXY(AxisX axisX, RectangleRD plottingScreenRect, bool plotData, global::tasqq stackedBarsGroup = null)
        {

            // Filled separately for each Y axis by GetGraphSegmentTopAndHeight; they set the
            // value-to-pixel mapping and, in stacked or segmented layouts, the clip band of that
            // axis.
            float yGraphTop;
            float yGraphHeight;
            // The X range feeds bar grouping and the clip-area draw data built in every pass
            // below.
            double dXMin = axisX.m_dMinimum;
            double dXMax = axisX.m_dMaximum;
            // With a stacked bars group, its own range is used for every Y axis in this call
            // instead of the axis minimum and maximum.
            if (stackedBarsGroup != null)
            {
                dXMin = stackedBarsGroup.Minimum;
                dXMax = stackedBarsGroup.Maximum;
            }
            // Clip rectangle at entry, restored after the shadow drawing and after each series in
            // the second pass, so a segment or plot clip set for one series does not leak into
            // later drawing.
            RectangleRD auxRenderRect = m_rd.GetClipRect();
            // A null Y axis list gives a count of zero, so the method draws nothing and touches no
            // axis state.
            int iYAxesCount = m_viewXY.m_listYAxes?.Count ?? 0;
            for (int iYaxisIndex = 0; iYaxisIndex < iYAxesCount; iYaxisIndex++)
            {
                // get the layout properties for this y axis
                AxisY currentAxisY = m_viewXY.m_listYAxes[iYaxisIndex];
                // The segment top and height are pixel values for this axis alone; in layered
                // layouts every axis may report the same band, in stacked or segmented ones each
                // has its own slice.
                currentAxisY.GetGraphSegmentTopAndHeight(out yGraphTop, out yGraphHeight);

                // Holds only the series that pass every filter below, in the order of the view's
                // bar series list; that order is also the drawing order, so later series draw over
                // earlier ones.
                List<BarSeries> barSeries = new List<BarSeries>();
                // Length of the longest value array among the selected series; for three series
                // holding 5, 8 and 3 values it ends at 8 and is passed to the grouping step.
                int iMaxValueCountInSeries = 0;
                // Pixel Y of the value zero on this axis, passed to CalculateBarRectangles as the
                // baseline position.
                float yZeroPosition = currentAxisY.ValueToCoordInternal(0, yGraphTop, yGraphHeight);
                // Passed by reference to muaob for each candidate series and never reset between
                // them, so each call starts from the value the previous one left; a series is kept
                // only if the flag is false after its own call.
                bool errorsProcessed = false;
                int iBarSeriesCount;
                {
                    // A null bar series list counts as zero, giving no selected series and empty
                    // geometry for this axis.
                    iBarSeriesCount = m_viewXY.m_listBarSeries?.Count ?? 0;
                    for (int iSerieIndex = 0; iSerieIndex < iBarSeriesCount; iSerieIndex++)
                    {
                        var serie = m_viewXY.m_listBarSeries[iSerieIndex];
                        // Hidden series are skipped before any validation, so an invalid axis
                        // index on a hidden series does not throw.
                        if (serie.m_bVisible == false)
                        {
                            continue;
                        }
                        if (serie.muant(m_viewXY) == false)
                        {
                            // If bar series has a built in internal x axis, don't call this because then
                            // the x axis is invalid and won't be possible to get Luid.
                            serie.SetSubNodeOwners(m_viewXY);
                        }
                        // The X axis index is checked for every visible series, including those
                        // bound to other X axes; a failed check throws a ChartException and stops
                        // this whole render call.
                        if (m_viewXY.CheckAndUpdateSeriesXAxis(serie) == false)
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                                StringTable.ChartExceptionInvalidAxisIndexForSeries, false);
                        }
                        // Reference comparison: series on other X axes are left for the calls made
                        // for those axes.
                        if (serie.m_axisX == axisX)
                        {
                            // The Y axis index is validated only for series on this X axis, and
                            // throws in the same way as the X check.
                            if (m_viewXY.CheckAndUpdateSeriesYAxis(serie) == false)
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                                    StringTable.ChartExceptionInvalidAxisIndexForSeries, false);
                            }
                            // A series is selected only for its own Y axis and only when it has a
                            // value array; a null array is skipped without an error.
                            if (serie.m_axisY == currentAxisY && serie.m_aValues != null)
                            {
                                serie.muaob(ref errorsProcessed);
                                if (errorsProcessed == false)
                                {
                                    barSeries.Add(serie);
                                    // Clearing here lets the geometry steps start from empty
                                    // rectangle and index lists for this render.
                                    if (plotData)
                                    {
                                        serie.mtzpn(plottingScreenRect);
                                        serie.m_barRenderingData.m_rectangles.Clear();
                                        serie.m_barRenderingData.m_dataIndexs.Clear();
                                    }
                                    // Counts the raw values, not the bars that end up drawn, so a
                                    // series whose values yield fewer bars still raises the
                                    // maximum.
                                    int iValuesCount = serie.m_aValues.Length;
                                    if (iValuesCount > iMaxValueCountInSeries)
                                    {
                                        iMaxValueCountInSeries = iValuesCount;
                                    }
                                }
                            }
                        }
                    }
                }
                // The same list object is shared with the axis below and filled by the grouping
                // step, then read by the center and rectangle steps.
                List<BarGroupData> tickPositionsForBars = new(); //stores the tick information for later use in text component rendering
                // The returned count decides whether edge groups are set; when it is above zero,
                // the first and last entries of the list are taken as the edge groups.
                int validDataIndex = GetBarSeriesGroupsVertical(barSeries, iMaxValueCountInSeries, ref tickPositionsForBars, dXMin, dXMax);
                // The axis keeps a reference to this list, not a copy, so entries added or changed
                // by the steps below are visible through m_stackGroups.
                currentAxisY.m_stackGroups = tickPositionsForBars;
                //calculate x positions, widths, and shift -values (optional)
                int overlappingOffset = CalculateBarGroupCenters(axisX, validDataIndex, tickPositionsForBars, stackedBarsGroup);
                CalculateBarRectangles(axisX, yGraphTop, yGraphHeight, currentAxisY, overlappingOffset, validDataIndex, yZeroPosition, tickPositionsForBars);

                // Reset on every render so an axis that now has no valid groups does not keep the
                // edge groups of an earlier frame.
                currentAxisY.m_minEdgeBarGroup = null;
                currentAxisY.m_maxEdgeBarGroup = null;
                // With a count of, for example, 4 valid groups, the edge groups are list entries 0
                // and Count - 1, whatever the list length is.
                if (validDataIndex > 0)
                {
                    currentAxisY.m_minEdgeBarGroup = tickPositionsForBars[0];
                    currentAxisY.m_maxEdgeBarGroup = tickPositionsForBars[tickPositionsForBars.Count - 1];
                }

                //get Y values
                float renderRectLeft = plottingScreenRect.Left;
                // Plot rectangle edges cached for culling shadows and labels that fall fully
                // outside the plot area.
                float renderRectRight = plottingScreenRect.Right;
                float renderRectTop = plottingScreenRect.Top;
                float renderRectBottom = plottingScreenRect.Bottom;

                // Layered is the fallback when no layout object exists; the layout only changes
                // clipping for series with m_bLimitYToStackSegment set.
                YAxesLayout enumAxesLayout = YAxesLayout.Layered;
                if (m_viewXY.m_axisLayout != null)
                {
                    enumAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
                }

                // First pass: shadows of every selected series, drawn before any fill so that
                // every bar on this axis covers every shadow.
                int iBarSeriesCountInYAxis = barSeries.Count;
                for (int iBarSeriesIndex = 0; iBarSeriesIndex < iBarSeriesCountInYAxis; iBarSeriesIndex++)
                {
                    var currentBarSeries = barSeries[iBarSeriesIndex];
                    currentBarSeries.mtzpn(plottingScreenRect);

                    TransformInfo info = null;

                    // Calculate transform for interpolation for border if on device and bans
                    bool usingOnDeviceRenderingPlatform = currentBarSeries.m_aClipAreas != null;
                    // A series with clip areas gets stencil draw data built from those areas over
                    // the X range and this axis band; the stencil is cleared and filled from
                    // m_ddFillChartStencil here, and the clip shape is removed from it further
                    // down.
                    if (usingOnDeviceRenderingPlatform)
                    {
                        info = MakeClipAreasDrawData(currentBarSeries, dXMin, dXMax, yGraphTop, yGraphHeight);

                        // Ensure filled triangles for band strip under transform created
                        m_rd.ClearStencil(m_colorStencilClear, 0);
                        m_rd.DrawDataAsStencil(m_ddFillChartStencil);
                    }
                    else
                    {
                        // We don't acquire logical transform:s in this case, so reset the transform:
                        currentBarSeries.muanm = null;
                    }

                    // render bar shadows:
                    if (currentBarSeries.m_shadow.m_bVisible)
                    {
                        // If a clipping zone was set due to YAxesLayout.Stacked/Segmented, Shadows also needs it so it will not overlap the top of bars
                        m_rd.SetClipRect(plottingScreenRect);

                        if (currentBarSeries.m_barRenderingData == null) return;
                        // One shadow slot per bar, so the shadow array lines up with the bar
                        // rectangle list; culled bars keep their slot with a zero width instead of
                        // being removed.
                        RectangleRD[] shadowRects = new RectangleRD[currentBarSeries.m_barRenderingData.m_rectangles.Count];
                        {
                            for (int iBarIndex = 0; iBarIndex < currentBarSeries.m_barRenderingData.m_rectangles.Count; iBarIndex++)
                            {
                                RectangleRD r = currentBarSeries.m_barRenderingData.m_rectangles[iBarIndex];

                                // Culls a shadow only when the box covering both the bar and its
                                // offset copy lies fully outside the plot rectangle; with Right
                                // 100, offset X 5 and plot left 110, max(105, 100) = 105 < 110, so
                                // that shadow is culled.
                                if (!(Math.Max(r.Right + currentBarSeries.m_shadow.m_offset.m_iX, r.Right) < renderRectLeft ||
                                    renderRectRight < Math.Min(r.Left, r.Left + currentBarSeries.m_shadow.m_offset.m_iX) ||
                                    Math.Max(r.Bottom, r.Bottom + currentBarSeries.m_shadow.m_offset.m_iY) < renderRectTop ||
                                    renderRectBottom < Math.Min(r.Top, r.Top + currentBarSeries.m_shadow.m_offset.m_iY)))
                                {
                                    // The shadow keeps the bar size and is only moved by the
                                    // offset, for example a bar at (20, 50) with offset (3, 4)
                                    // gives a shadow at (23, 54).
                                    shadowRects[iBarIndex].X = r.X + currentBarSeries.m_shadow.m_offset.m_iX;
                                    shadowRects[iBarIndex].Y = r.Y + currentBarSeries.m_shadow.m_offset.m_iY;
                                    shadowRects[iBarIndex].Width = r.Width;
                                    shadowRects[iBarIndex].Height = r.Height;
                                }
                                else
                                {
                                    // The slot keeps its default coordinates and only the width is
                                    // set to zero, giving an empty rectangle for the draw data.
                                    shadowRects[iBarIndex].Width = 0.0f; // skip this shadow
                                }
                            }
                        }

                        // dispose prev resource, before acquiring new one.
                        DrawData.Dispose(currentBarSeries.mtzpe);
                        // Shadow draw data uses the shadow color for every color argument, no
                        // gradient direction and a border width of zero, and is stored on the
                        // series until the next render or until shadows are turned off.
                        currentBarSeries.mtzpe = m_rd.MakeRectListDrawData(shadowRects, currentBarSeries.m_shadow.m_color, currentBarSeries.m_shadow.m_color, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, currentBarSeries.m_shadow.m_color);
                        // Series limited to their stack segment in stacked or segmented layouts
                        // are clipped to this axis band intersected with the plot area; for plot
                        // top 0, height 400 and a band from 200 with height 200 the clip spans 200
                        // to 400.
                        if (currentBarSeries.m_bLimitYToStackSegment)
                        {
                            if (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD tmpRenderRect = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);
                                tmpRenderRect.Intersect(plottingScreenRect);

                                m_rd.SetClipRect(tmpRenderRect);
                                // On the stencil path a white rectangle of the clip area is drawn
                                // into the stencil, then the series clip-area data is removed from
                                // it; the temporary draw data is released right away.
                                if (usingOnDeviceRenderingPlatform)
                                {
                                    TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(new RectangleRD[] { tmpRenderRect }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                    m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                    m_rd.ClearDataFromStencil(info);
                                    DrawData.Dispose(tmpTrnsfrmInfo);
                                }
                            }
                            else
                            {
                                // A segment-limited series in a layered layout is clipped to the
                                // plot area, as any series without the limit is.
                                m_rd.SetClipRect(plottingScreenRect);
                                if (usingOnDeviceRenderingPlatform)
                                {
                                    TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(new RectangleRD[] { plottingScreenRect }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                    m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                    m_rd.ClearDataFromStencil(info);
                                    DrawData.Dispose(tmpTrnsfrmInfo);
                                }
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(plottingScreenRect);
                            if (usingOnDeviceRenderingPlatform)
                            {
                                TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(new RectangleRD[] { plottingScreenRect }, ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, 0.0f, ColorRD.White);
                                m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                m_rd.ClearDataFromStencil(info);
                                DrawData.Dispose(tmpTrnsfrmInfo);
                            }
                        }
                        // Drawn with whatever clip and stencil the branches above set, after which
                        // the entry clip is restored.
                        m_rd.DrawWithDrawData(currentBarSeries.mtzpe);
                        m_rd.SetClipRect(auxRenderRect);
                    }
                    else
                    {
                        // With shadows hidden, the draw data from an earlier render is released
                        // and the reference cleared, so no stale shadow remains on the series.
                        DrawData.Dispose(currentBarSeries.mtzpe);
                        currentBarSeries.mtzpe = null;
                    }
                    // Ends the stencil use begun for this series; the clip-area draw data is
                    // released for every series because the next pass builds it again.
                    if (usingOnDeviceRenderingPlatform)
                    {
                        // Finish transform
                        m_rd.DisableStencil();
                    }
                    // Delete band strip transform
                    DrawData.Dispose(info);
                }

                // Five parallel lists with one entry per held-back label at the same index in
                // each; they are filled in the second pass and read back in the third.
                var bandsWithTextToRender = new List<List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>>();
                var barsWithLabelsToRender = new List<BarSeries>();
                var helpRenderRects = new List<RectangleRD>();
                var zeroPositionRenderRects = new List<RectangleRD>();
                var overlayTextOnBar = new List<bool>();

                // Second pass, renders the bars
                for (int iBarSeriesIndex = 0; iBarSeriesIndex < iBarSeriesCountInYAxis; iBarSeriesIndex++)
                {
                    var currentBarSeries = barSeries[iBarSeriesIndex];

                    // Calculate transform for interpolation for band fill and border if on device and bars
                    TransformInfo info = null;
                    // The clip-area draw data is built again because the first pass released it at
                    // the end of each series.
                    bool usingOnDeviceRenderingPlatform = currentBarSeries.m_aClipAreas != null;
                    if (usingOnDeviceRenderingPlatform)
                    {
                        info = MakeClipAreasDrawData(currentBarSeries, dXMin, dXMax, yGraphTop, yGraphHeight);
                    }
                    else
                    {
                        // We don't acquire logical transform:s in this case, so reset the transform:
                        currentBarSeries.muanm = null;
                    }

                    // With no bars, the whole fill block is skipped and the label loop below runs
                    // zero times.
                    int barsInSeriesCount = currentBarSeries.m_barRenderingData.m_rectangles.Count;
                    if (0 < barsInSeriesCount)
                    {
                        bool highlightChanged = currentBarSeries.IsHighlighted();
                        _ = currentBarSeries.mtwny;
                        if (highlightChanged)
                            currentBarSeries.mtwny.CalculateGradient(ElvaRo.RenderingDefinitions.ColorRD.Black, 50);


                        // Stores this render's highlight state on the series.
                        currentBarSeries.m_bLastTranslation = highlightChanged;

                        // If fill style uses a bitmap, register its image with the renderer:
                        if ((currentBarSeries.m_fill.m_enumStyle == RectFillStyle.Bitmap || currentBarSeries.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) &&
                            currentBarSeries.m_fill.m_bitmapFill.m_image != null &&
                            (currentBarSeries.m_fill.m_bitmapFill.m_iResourceId < 0 || m_rd.IsTextureDisposed(currentBarSeries.m_fill.m_bitmapFill.m_iResourceId)))
                        {
                            currentBarSeries.m_fill.m_bitmapFill.m_iResourceId = m_rd.CreateTexture(currentBarSeries.m_fill.m_bitmapFill.m_imageSource, currentBarSeries.m_fill.m_bitmapFill.m_iImageAlpha);
                        }
                        // Ensure there is a fill for each bar.
                        while (currentBarSeries.m_barRenderingData.m_fills.Count < barsInSeriesCount)
                        {
                            currentBarSeries.m_barRenderingData.m_fills.Add(Fill.Clone(currentBarSeries.m_fill, true));
                        }
                        // Each fill, including any beyond the bar count, has its fill and stencil
                        // vertex data flagged dirty so it is rebuilt for the current rectangles.
                        foreach (var fill in currentBarSeries.m_barRenderingData.m_fills)
                        {

                            if (fill.m_ddFill != null)
                            {
                                fill.m_ddFill.MarkVertexDataDirty();
                            }
                            if (fill.m_ddStencil != null)
                            {
                                fill.m_ddStencil.MarkVertexDataDirty();
                            }

                        }
                        // Clones of the fills needs to sync with match amount of rects.
                        if (currentBarSeries.m_barRenderingData.m_fills.Count > currentBarSeries.m_barRenderingData.m_rectangles.Count)
                        {
                            // mtzpo gets the rectangle count as its first argument and the surplus
                            // as its second; 7 fills against 5 rectangles give the arguments (5,
                            // 2).
                            for (int i = currentBarSeries.m_barRenderingData.m_rectangles.Count; i < currentBarSeries.m_barRenderingData.m_fills.Count; i++)
                            {
                                currentBarSeries.mtzpo(currentBarSeries.m_barRenderingData.m_rectangles.Count, currentBarSeries.m_barRenderingData.m_fills.Count - currentBarSeries.m_barRenderingData.m_rectangles.Count);
                            }
                        }

                        // Cache current color states:
                        int iFillCount = currentBarSeries.m_barRenderingData.m_fills.Count;
                        // The series-level colors, gradient angle and gradient type are captured
                        // once, so each per-bar fill is blended from the same base and can be
                        // reset to it after drawing.
                        ColorRD color = currentBarSeries.m_fill.m_color;
                        ColorRD Color2 = currentBarSeries.m_fill.m_colorGradient;
                        ColorRD colorInImageFill = currentBarSeries.m_fill.m_bitmapFill.m_imageTintColor;
                        double gradientFillAngle = currentBarSeries.m_fill.m_dGradientDirection;
                        GradientFill enumGradientFillType = currentBarSeries.m_fill.m_enumGradientFillType;

                        if (highlightChanged)
                        {
                            // Blinking bumps m_iActiveEffectCount once per blinking series per
                            // render and blends each per-bar color 50 with m_colorBlinkGradient.
                            if (currentBarSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                // Blink fill under mouse, by blending with the blink color
                                m_iActiveEffectCount++;
                                for (int j = 0; j < iFillCount; ++j)
                                {
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_color = color.CalculateGradient(m_colorBlinkGradient, 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_colorGradient = Color2.CalculateGradient(m_colorBlinkGradient, 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorInImageFill.CalculateGradient(m_colorBlinkGradient, 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                            else if (currentBarSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                // Simple highlight, by blending with the highlight color
                                for (int j = 0; j < iFillCount; ++j)
                                {
                                    // Same 50 blend as blinking, but with the default simple
                                    // highlight color and without touching the active effect
                                    // count.
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_color = color.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_colorGradient = Color2.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorInImageFill.CalculateGradient(ElvaRo.Common.InternalExtensions.InternalExtensions.ToColorRD(DefaultColors.SimpleHighlightGradient), 50);
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_enumGradientFillType = enumGradientFillType;
                                }
                            }
                        }

                        // Invert gradient angles for negative values
                        int clonedFillsCount = currentBarSeries.m_barRenderingData.m_fills.Count;
                        // Saves each fill's own gradient angle so the inversion below only lasts
                        // for this draw.
                        List<double> dGradientDirectionBeforeFilling = null;
                        if (0 < clonedFillsCount)
                        {
                            dGradientDirectionBeforeFilling = new(clonedFillsCount);
                            for (int j = 0; j < clonedFillsCount; ++j)
                            {
                                dGradientDirectionBeforeFilling.Add(currentBarSeries.m_barRenderingData.m_fills[j].m_dGradientDirection);
                            }
                            for (int j = 0; j < clonedFillsCount; ++j)
                            {
                                // Fill j is tested against value j of the rendering data; the new
                                // angle is derived from the series angle, not the fill's own, so
                                // 90 gives 270, 450 gives 360 - 90 = 270, and -30 gives 390
                                // because the remainder keeps the sign.
                                if (currentBarSeries.m_barRenderingData.m_values[j] < 0)
                                {
                                    currentBarSeries.m_barRenderingData.m_fills[j].m_dGradientDirection = (360.0 - (gradientFillAngle % 360.0));
                                }
                            }
                        }

                        // Render fills:
                        if (currentBarSeries.m_bLimitYToStackSegment)
                        {
                            if (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD tmpRenderRect = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);
                                tmpRenderRect.Intersect(plottingScreenRect);

                                m_rd.SetClipRect(tmpRenderRect);
                                if (usingOnDeviceRenderingPlatform)
                                {
                                    m_rd.ClearStencil(m_colorStencilClear, 0);
                                    TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(currentBarSeries.m_barRenderingData.m_rectangles.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)currentBarSeries.m_dBorderWidth, ColorRD.White);
                                    m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                    m_rd.ClearDataFromStencil(info);
                                    DrawData.Dispose(tmpTrnsfrmInfo);
                                }
                            }
                            else
                            {
                                m_rd.SetClipRect(plottingScreenRect);
                                if (usingOnDeviceRenderingPlatform)
                                {
                                    m_rd.ClearStencil(m_colorStencilClear, 0);
                                    TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(currentBarSeries.m_barRenderingData.m_rectangles.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)currentBarSeries.m_dBorderWidth, ColorRD.White);
                                    m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                    m_rd.ClearDataFromStencil(info);
                                    DrawData.Dispose(tmpTrnsfrmInfo);
                                }
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(plottingScreenRect);
                            if (usingOnDeviceRenderingPlatform)
                            {
                                m_rd.ClearStencil(m_colorStencilClear, 0);
                                TransformInfo tmpTrnsfrmInfo = m_rd.MakeRectListDrawData(currentBarSeries.m_barRenderingData.m_rectangles.ToArray(), ColorRD.White, ColorRD.White, ElvaRo.RenderingDefinitions.Direction.None, (float)currentBarSeries.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawDataAsStencil(tmpTrnsfrmInfo);
                                m_rd.ClearDataFromStencil(info);
                                DrawData.Dispose(tmpTrnsfrmInfo);
                            }
                        }

                        // Plot bar borders
                        DrawRectangleFills(currentBarSeries.m_barRenderingData.m_rectangles, currentBarSeries.m_barRenderingData.m_fills, 0, (float)currentBarSeries.m_dBorderWidth, currentBarSeries.mtwny, usingOnDeviceRenderingPlatform);

                        // Finish (reset) rendering transform if used:
                        if (usingOnDeviceRenderingPlatform)
                        {
                            // Stencil use is ended right after the fills, before any label is
                            // drawn.
                            m_rd.DisableStencil();
                        }

                        // Restore gradient angles for negative values
                        if (dGradientDirectionBeforeFilling != null)
                        {
                            // Puts back each fill's saved angle by index, undoing the
                            // negative-value inversion.
                            for (int j = 0; j < clonedFillsCount; ++j)
                            {
                                currentBarSeries.m_barRenderingData.m_fills[j].m_dGradientDirection = dGradientDirectionBeforeFilling[j];
                            }
                        }

                        // Restore original states after each series is handled
                        if (highlightChanged)
                        {
                            // Per-bar colors and tint are reset to the captured base values so the
                            // highlight blend does not build up across renders.
                            currentBarSeries.m_fill.m_color = color;
                            currentBarSeries.m_fill.m_colorGradient = Color2;
                            for (int j = 0; j < iFillCount; ++j)
                            {
                                currentBarSeries.m_barRenderingData.m_fills[j].m_color = color;
                                currentBarSeries.m_barRenderingData.m_fills[j].m_colorGradient = Color2;
                                currentBarSeries.m_barRenderingData.m_fills[j].m_bitmapFill.m_imageTintColor = colorInImageFill;
                            }
                        }
                    }
                    // The clip-area data is released before the labels; this pass's label drawing
                    // does not use it.
                    DrawData.Dispose(info);

                    // Render labels

                    m_rd.SetClipRect(RectangleRD.Empty);
                    // One label per bar rectangle, read through the bar's data index into the
                    // series values.
                    for (int iBarIndex = 0; iBarIndex < barsInSeriesCount; iBarIndex++)
                    {
                        // Get bar rect
                        RectangleRD barRect = currentBarSeries.m_barRenderingData.m_rectangles[iBarIndex];

                        // Get values index
                        int valsIndex = currentBarSeries.m_barRenderingData.m_dataIndexs[iBarIndex];
                        // A negative data index falls back to the bar index, so bar 3 with index
                        // -1 reads value 3.
                        if (valsIndex < 0)
                            valsIndex = iBarIndex;

                        // Check if label is visible
                        if (currentBarSeries.m_labelStyle.m_bVisible == false || currentBarSeries.m_aValues[valsIndex].Text == null ||
                            currentBarSeries.m_aValues[valsIndex].Text.Length <= 0)
                            continue;

                        // Decide label font for bar, during render
                        ElvaRo.RenderingDefinitions.SharedFont labelFont = currentBarSeries.m_labelStyle.m_font;

                        // Check what label sizing calc to be used for this bar
                        if (currentBarSeries.m_aValues[valsIndex].amzis == ElvaRo.RenderingDefinitions.RectangleRD.Empty ||
                            currentBarSeries.m_aValues[valsIndex].amzit != labelFont.Size)
                        {
                            //Recalc
                            currentBarSeries.m_aValues[valsIndex].amzis = amxcp(currentBarSeries.m_aValues[valsIndex].Text, labelFont);
                            currentBarSeries.m_aValues[valsIndex].amzit = labelFont.Size;
                        }
                        // Get label size
                        RectangleRD labelRect = currentBarSeries.m_aValues[valsIndex].amzis;

                        // The raw value chooses, together with the reversed flag, which bar edge
                        // counts as the top in the top and bottom alignment cases.
                        double value = currentBarSeries.m_aValues[valsIndex].Value;
                        Alignment hAlign = Alignment.Center;
                        Alignment vAlign = Alignment.Center;
                        int xp = 0;
                        float yp = 0;
                        bool overlayTextOnBarStackSegment = false;

                        // Rotation

                        if (currentBarSeries.m_labelStyle.m_dAngle % 360 != 0)
                        {
                            // For an angle that is not a whole turn, the label size becomes the
                            // extents RotateRect reports for the rotated rectangle, which the
                            // later clipping tests use.
                            RenderingEngineBase.RotateRect(labelRect.Width, labelRect.Height, SharpDX.MathUtil.DegreesToRadians((float)currentBarSeries.m_labelStyle.m_dAngle), out float maxX, out float minX, out float maxY, out float minY);

                            labelRect.Width = maxX - minX;
                            labelRect.Height = maxY - minY;
                        }

                        // Stays false except for bar top or bottom alignment with any stacking
                        // other than None; true sends the label to the held-back third pass.
                        bool bOutOfClippingRectTest = false;

                        // Hor and Vert placement
                        if (currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                        {
                            // Center alignment ignores distance, border and the outside flag; a
                            // bar at Y 100 with height 50 gives yp 125.
                            yp = MathRoutines.RoundToInt(barRect.Y + barRect.Height / 2);
                            vAlign = Alignment.Center;
                        }
                        else if (currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop ||
                            currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                        {
                            bool bTop = false;
                            int iDistance = currentBarSeries.m_labelStyle.m_iDistance;
                            float iBorderWidth = (float)currentBarSeries.m_labelStyle.m_border.m_dWidth;

                            // Without stacking, or with plain stacking, the value sign picks the
                            // edge: BarTop with value -5 on a normal axis gives bTop false, so the
                            // label goes to the lower rectangle edge, the far end of a downward
                            // bar.
                            if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None ||
                                m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.Stack)
                            {
                                bTop = currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && ((!currentBarSeries.m_axisY.m_bReversed && 0 <= value) || (currentBarSeries.m_axisY.m_bReversed && value < 0))
                                    || currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && ((!currentBarSeries.m_axisY.m_bReversed && value < 0) || (currentBarSeries.m_axisY.m_bReversed && 0 <= value));
                            }
                            else
                            {
                                // Other stacking modes ignore the sign and use only the alignment
                                // and whether the axis is reversed.
                                bTop = currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop && !currentBarSeries.m_axisY.m_bReversed
                                    || currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom && currentBarSeries.m_axisY.m_bReversed;
                            }

                            bOutOfClippingRectTest = m_viewXY.m_barViewOptions.m_enumStacking != BarsStacking.None;

                            if (bTop)
                            {
                                // Top edge: yp starts at the rectangle's top, then the outside or
                                // inside step below moves it by the distance and any outer border.
                                yp = MathRoutines.RoundToInt(barRect.Y);
                            }
                            else
                            {
                                // Bottom edge shifts by the label height and flips distance and
                                // border so the shared step below moves the other way; Y 100,
                                // height 50, label 12, distance 4, outside gives 162, then 162 -
                                // (-4) = 166.
                                yp = MathRoutines.RoundToInt(barRect.Y + barRect.Height);
                                if (currentBarSeries.m_labelStyle.m_bOutside == false)
                                    yp -= labelRect.Height;
                                else
                                    yp += labelRect.Height;

                                iDistance = -iDistance;
                                iBorderWidth = -iBorderWidth;
                            }
                            // Outside labels use Near alignment and move by minus the distance;
                            // inside ones use Far and plus; for bottom placement the flipped signs
                            // reverse those moves.
                            if (currentBarSeries.m_labelStyle.m_bOutside)
                            {
                                vAlign = Alignment.Near;
                                yp -= iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp -= iBorderWidth;
                            }
                            else
                            {
                                vAlign = Alignment.Far;
                                yp += iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp += iBorderWidth;
                            }
                        }
                        else if (currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                        {
                            // Segment top alignment anchors the label to this axis band rather
                            // than to the bar, and marks it as overlay so the clip is saved and
                            // cleared around it.
                            overlayTextOnBarStackSegment = true;

                            yp = yGraphTop;

                            if (currentBarSeries.m_labelStyle.m_bOutside)
                            {
                                vAlign = Alignment.Near;
                                yp -= currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp -= (float)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                vAlign = Alignment.Far;
                                yp += currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp += (float)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }
                        else if (currentBarSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                        {
                            overlayTextOnBarStackSegment = true;
                            // Segment bottom uses the band's lower edge; outside moves down with
                            // Far alignment, inside moves up with Near, the reverse of segment
                            // top.
                            yp = yGraphTop + yGraphHeight;

                            if (currentBarSeries.m_labelStyle.m_bOutside)
                            {
                                vAlign = Alignment.Far;
                                yp += currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp += (float)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                vAlign = Alignment.Near;
                                yp -= currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    yp -= (float)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }

                        // xp is an int, so each border width is cut to a whole number: 1.5 becomes
                        // 1. BarLeft at X 20, outside, distance 3 gives xp 17 with Near alignment.
                        if (currentBarSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft)
                        {
                            xp = MathRoutines.RoundToInt(barRect.X);
                            if (currentBarSeries.m_labelStyle.m_bOutside)
                            {
                                hAlign = Alignment.Near;
                                xp -= currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    xp -= (int)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                hAlign = Alignment.Far;
                                xp += currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    xp += (int)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }
                        else if (currentBarSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                        {
                            // Centered horizontally, ignoring distance, border and the outside
                            // flag.
                            xp = MathRoutines.RoundToInt(barRect.X + barRect.Width / 2);
                            hAlign = Alignment.Center;
                        }
                        else if (currentBarSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight)
                        {
                            // Right edge mirrors left: outside moves right with Far alignment,
                            // inside moves left with Near.
                            xp = MathRoutines.RoundToInt(barRect.X + barRect.Width);
                            if (currentBarSeries.m_labelStyle.m_bOutside)
                            {
                                hAlign = Alignment.Far;
                                xp += currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    xp += (int)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                            else
                            {
                                hAlign = Alignment.Near;
                                xp -= currentBarSeries.m_labelStyle.m_iDistance;
                                if (currentBarSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    xp -= (int)currentBarSeries.m_labelStyle.m_border.m_dWidth;
                            }
                        }

                        //Apply offset:
                        xp += currentBarSeries.m_labelStyle.m_offset.m_iX;
                        // The style offset is added last, after every alignment rule.
                        yp += currentBarSeries.m_labelStyle.m_offset.m_iY;

                        // Clipping the text by stack segments set orientation:
                        RectangleRD zeroPositionRect = RectangleRD.Empty;
                        // Overlay labels save the current clip and clear it to Empty, restoring it
                        // once the label is done; other labels are clipped to the plot area.
                        if (overlayTextOnBarStackSegment)
                        {
                            zeroPositionRect = m_rd.GetClipRect();
                            m_rd.SetClipRect(RectangleRD.Empty);
                        }
                        else
                        {
                            m_rd.SetClipRect(plottingScreenRect);
                        }

                        // Holds this label's shadow texts and the text itself; drawn now, or
                        // stored for the third pass.
                        List<ElvaRo.RenderingDefinitions.BatchTextDrawItem> textForBar = new List<ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                        // A copy of the cached label rectangle, passed by reference to the text
                        // item; its width and height after that call size the label rectangle r.
                        var textToTransform = currentBarSeries.m_aValues[valsIndex].amzis;
                        ElvaRo.RenderingDefinitions.BatchTextDrawItem textWithTransform = new ElvaRo.RenderingDefinitions.BatchTextDrawItem(currentBarSeries,
                            null,
                            currentBarSeries.m_aValues[valsIndex].Text,
                            new ElvaRo.RenderingDefinitions.PointFloat(xp, yp),
                            labelFont,
                            currentBarSeries.m_labelStyle.m_color,
                            (ElvaRo.RenderingDefinitions.Alignment)hAlign,
                            (ElvaRo.RenderingDefinitions.Alignment)vAlign,
                            currentBarSeries.m_labelStyle.m_dAngle,
                            ref textToTransform);


                        // Convert to rendererd physical coordinates, to ensure rendering coords match with the clipping test rect.
                        ElvaRo.RenderingDefinitions.PointFloat p = GetLabelPosition(textWithTransform, amxcp);

                        // Transformed label rectangle, also used for the label border
                        RectangleRD r = new(
                            p.X - textToTransform.Width / 2.0f,
                            p.Y - textToTransform.Height / 2.0f,
                            textToTransform.Width,
                            textToTransform.Height
                        );

                        // Skips labels fully outside the plot horizontally or outside 0 to
                        // m_iClientSizeH vertically; a skipped label adds nothing to the held-back
                        // lists.
                        if (r.Right < renderRectLeft || renderRectRight < r.Left ||
                            r.Bottom < 0 || m_iClientSizeH < r.Top)
                        {
                            // Skip one that's completely overlapping
                        }
                        else
                        {
                            // The text is re-anchored to the center of r with center alignment,
                            // replacing the near and far alignments chosen above.
                            textWithTransform.m_pnLocation.X = r.X + r.Width / 2;
                            textWithTransform.m_pnLocation.Y = r.Y + r.Height / 2;
                            textWithTransform.m_enumHorizontalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;
                            textWithTransform.m_enumVerticalAlign = ElvaRo.RenderingDefinitions.Alignment.Center;

                            // Four held-back lists are appended here and the text list a few steps
                            // below under the same condition, so all five stay the same length and
                            // aligned by index.
                            if (bOutOfClippingRectTest)
                            {
                                barsWithLabelsToRender.Add(currentBarSeries);
                                helpRenderRects.Add(r);
                                zeroPositionRenderRects.Add(zeroPositionRect);
                                overlayTextOnBar.Add(overlayTextOnBarStackSegment);
                            }
                            else
                            {
                                // Labels drawn at once get their background now, clipped to this
                                // axis band when the series is segment-limited in a stacked or
                                // segmented layout.
                                if (currentBarSeries.m_bLimitYToStackSegment)
                                {
                                    if (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented)
                                    {
                                        RectangleRD tmpRenderRectAlsoBare = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);
                                        m_rd.SetClipRect(tmpRenderRectAlsoBare);
                                    }
                                }
                                m_PaintRectangle(r, new PointFloat(0.5f, 0.5f), currentBarSeries.m_labelStyle.m_fill, !currentBarSeries.m_labelStyle.m_bOutside,
                                    m_viewXY.m_drawRoundGraphRectInside, currentBarSeries.m_labelStyle.m_dAngle, currentBarSeries.m_labelStyle.m_border.m_style,
                                    (float)currentBarSeries.m_labelStyle.m_border.m_dWidth, currentBarSeries.m_labelStyle.m_border.m_color1,
                                    currentBarSeries.m_labelStyle.m_border.m_color2, false);
                            }

                            // Either an original label text, or eventual shadow and the text collected
                            // to the text rendering batch and rendered later, after main loop.
                            if (currentBarSeries.m_labelStyle.m_shadow != null)
                            {
                                // Shadow texts go into the batch before the label text so the text
                                // is drawn over its shadows.
                                textForBar.AddRange(currentBarSeries.m_labelStyle.m_shadow.CreateShadowTexts(textWithTransform));
                            }
                            textForBar.Add(textWithTransform);

                            if (bOutOfClippingRectTest)
                            {
                                bandsWithTextToRender.Add(textForBar);
                            }
                            else
                            {
                                // Segment-limited series draw text inside the band intersected
                                // with the plot area; otherwise outside labels clear the clip, and
                                // inside labels keep the clip already set.
                                if (currentBarSeries.m_bLimitYToStackSegment &&
                                    (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented))
                                {
                                    RectangleRD tmpRenderRectAlsoOnBar = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);
                                    tmpRenderRectAlsoOnBar.Intersect(plottingScreenRect);
                                    m_rd.SetClipRect(tmpRenderRectAlsoOnBar);
                                }
                                else
                                {
                                    if (currentBarSeries.m_labelStyle.m_bOutside)
                                        m_rd.SetClipRect(RectangleRD.Empty); // Currently this Empty rectangle needs to be set done to allow outside text to get rendered
                                }
                                m_rd.DrawRotatedStringBatch(textForBar, false);
                            }
                        }

                        // Finish outer clipping
                        if (overlayTextOnBarStackSegment)
                        {
                            // Restores the clip saved for overlay labels, so the next bar starts
                            // from the same clip.
                            m_rd.SetClipRect(zeroPositionRect);
                        }
                    }

                    // Restore original state after each series is handled

                    m_rd.SetClipRect(auxRenderRect);

                }

                // Third pass: held-back labels drawn after every bar of this axis, in the order
                // they were collected.
                if (0 < barsWithLabelsToRender.Count)
                {
                    // index holds the list count, read once before looping.
                    for (int index = barsWithLabelsToRender.Count, i = 0; i < index; i++)
                    {
                        var currentBarSeries = barsWithLabelsToRender[i];
                        var helpRenderRect = helpRenderRects[i];
                        var textForBar = bandsWithTextToRender[i];
                        bool overlayText = overlayTextOnBar[i];
                        var zeroPositionRect = zeroPositionRenderRects[i];

                        TransformInfo info = null;
                        bool usingOnDeviceRenderingPlatform = currentBarSeries.m_aClipAreas != null;
                        // On the stencil path the stencil is cleared, filled from
                        // m_ddFillChartStencil, and the series clip-area data removed from it; the
                        // draw data is then released before painting, and stencil use continues
                        // until the end of this entry.
                        if (usingOnDeviceRenderingPlatform)
                        {
                            info = MakeClipAreasDrawData(currentBarSeries, dXMin, dXMax, yGraphTop, yGraphHeight);

                            // Ensure filled triangles for band strip under transform created
                            m_rd.ClearStencil(m_colorStencilClear, 0);
                            m_rd.DrawDataAsStencil(m_ddFillChartStencil);

                            m_rd.ClearDataFromStencil(info);
                        }
                        else
                        {
                            // We don't acquire logical transform:s in this case, so reset the transform:
                            currentBarSeries.muanm = null;
                        }

                        // Segment-limited series in stacked or segmented layouts use the
                        // unintersected axis band; any other label uses its saved rectangle, which
                        // is Empty for every label that was not an overlay.
                        if (currentBarSeries.m_bLimitYToStackSegment &&
                            (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD tmpRenderRect = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);

                            m_rd.SetClipRect(tmpRenderRect);
                        }
                        else
                        {
                            m_rd.SetClipRect(zeroPositionRect);
                        }
                        DrawData.Dispose(info);

                        // Unlike the immediate path, the background receives the on-device flag as
                        // its last argument.
                        m_PaintRectangle(helpRenderRect, new PointFloat(0.5f, 0.5f), currentBarSeries.m_labelStyle.m_fill, !currentBarSeries.m_labelStyle.m_bOutside, m_viewXY.m_drawRoundGraphRectInside,
                            currentBarSeries.m_labelStyle.m_dAngle, currentBarSeries.m_labelStyle.m_border.m_style, (float)currentBarSeries.m_labelStyle.m_border.m_dWidth,
                            currentBarSeries.m_labelStyle.m_border.m_color1, currentBarSeries.m_labelStyle.m_border.m_color2, usingOnDeviceRenderingPlatform);

                        // Text of segment-limited series is clipped to the band intersected with
                        // the plot area, a tighter clip than its background used.
                        if (currentBarSeries.m_bLimitYToStackSegment)
                        {
                            if (enumAxesLayout == YAxesLayout.Stacked || enumAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD tmpRenderRect = new RectangleRD(plottingScreenRect.Left, yGraphTop, plottingScreenRect.Width, yGraphHeight);
                                tmpRenderRect.Intersect(plottingScreenRect);

                                m_rd.SetClipRect(tmpRenderRect);
                            }
                        }

                        m_rd.DrawRotatedStringBatch(textForBar, false);

                        // Puts back the clip saved for an overlay label, as the second pass did.
                        if (overlayText)
                        {
                            m_rd.SetClipRect(zeroPositionRect);
                        }

                        // Ends the stencil use begun for this held-back label.
                        if (usingOnDeviceRenderingPlatform)
                        {
                            // Finish transform
                            m_rd.DisableStencil();
                        }
                    }
                }


            } // for all Y axes
        }

        #endregion members
    }
}
