// Out of the build: first-commit method bodies of LanneRenControl.cs replaced by 016's (method-level join), kept verbatim.
// Each is a rewrite on members declared nowhere; the built method of the same name takes 016's body.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM
{
	public sealed partial class LightningChart
	{
			// RenderBars (first commit)
        /// <summary>
        /// Renders the high/low bar series of one X axis. a_dataIndex 0 uses the vertical layout
        /// rectangle and the per-array bar lists indexed by GetDataArrayIndex. Any other value uses
        /// the horizontal rectangle and the horizontal and temp lists. Antialias and clip are
        /// restored only at the end, so the early returns skip that restore.
        /// </summary>
        private void RenderBars(IList<HighLowSeriesBase> a_seriesList, int a_dataIndex, AxisX xAxis, double a_min, double a_max, bool a_bDrawToOffscreenBuffer, int a_renderBarIndex)
        {
            // Saved here because each series and line style changes the antialias setting. It is
            // put back after the loop.
            bool prevAa = this.m_rd.GetAntialias();

            RenderingDefinitions.RectangleRD rectAll = (a_dataIndex==0) ? xAxis.m_layoutRectVer : xAxis.m_layoutRectHor;
                       
            // Largest built palette step count over all series. One multi-colour material is
            // created from it so it is wide enough for every series. For example, series with 3
            // and 5 steps give 5.
            int maxColorListCount = 0;
            bool usePalette = false;

            foreach (HighLowSeriesBase s in a_seriesList)
            {
                // A missing built step list, or one whose count differs from the configured steps,
                // means the palette is stale. It is rebuilt before its count is read below.
                int steps = (s.m_palette.m_listSteps != null) ? s.m_palette.m_listSteps.Count : 0;
                if (s.m_palette.m_paletteStepsArrayList == null || steps != s.m_palette.m_paletteStepsArrayList.Count)
                    s.m_palette.InvalidateChart();

                if (maxColorListCount < s.m_palette.m_paletteStepsArrayList.Count)
                    maxColorListCount = s.m_palette.m_paletteStepsArrayList.Count;

                // Set once any series uses a palette with at least one configured step. The |=
                // keeps it true for the rest of the loop.
                usePalette |= (s.m_bUsePalette && s.m_palette != null && steps > 0);
            }

            if (usePalette)
            {
                this.m_rd.SetMaterial(this.m_rd.CreateMaterialEffect(RenderingDefinitions.EffectFlags.MultiColorLineEffect, new int[] { maxColorListCount }));
                // If the material is not ready, the whole call returns before any series is drawn.
                if (!this.m_rd.IsValidDevice()) 
                    return;

                this.m_rd.SetColorField("g_multiColors");
            }

            // Layered is the default when the view has no axis layout.
            YAxesLayout layout = YAxesLayout.Layered;

            if (this.m_viewXY.m_axisLayout != null)
                layout = this.m_viewXY.m_axisLayout.m_YAxesLayout;

            // render all given series
            foreach (HighLowSeriesBase series in a_seriesList)
            {
                if (series!=null)
                    series.Lock_OutOfRange_List_Containing_Classes(m_viewXY); // Data checking

                // Drawing into the offscreen buffer includes series that are not visible.
                if (series.m_bVisible || a_bDrawToOffscreenBuffer)
                {
                    // A series is drawn only when it has a Y axis and no pending data change.
                    if (series.m_aYAxis != null && !series.m_bDataChanged)
                    {
                        if (!series.Is_Lock_OutOfRange_List_Containing_Classes(m_viewXY))
                            series.Lock_OutOfRange_List_Containing_Classes(m_viewXY); // Data checking

                        // A series whose Y or X axis fails the view's test throws instead of being
                        // drawn.
                        if (!this.m_viewXY.Is_TestSeriesIntoYAxis(series))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Series is contained into unsupported axis.", false);

                        if (!this.m_viewXY.Is_TestSeriesIntoXAxis(series))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Series is contained into unsupported axis.", false);

                        // series y axis index
                        int axY = (this.m_viewXY.m_listYAxes != null) ? this.m_viewXY.m_listYAxes.IndexOf(series.m_aYAxis) : -1; 
                        // In the Layered layout the axis index is forced to 0, so any assigned
                        // axis passes. In other layouts IndexOf gives -1 for an axis not in the
                        // list, or when the list is null, and the series is skipped.
                        if (layout == YAxesLayout.Layered)
                            axY = 0;

                        if (axY >= 0)
                        {
                            // start render
                            bool prevAntialiasing = series.m_bAntialias;
                            bool antialiasing = series.m_lineStyle.m_enumAntiAliasing == LineAntialias.Normal;
                            bool antiAliasLow = false; // Open/low
                            if (series.m_lineStyleLow != null)
                                antiAliasLow = series.m_lineStyleLow.m_enumAntiAliasing == LineAntialias.Normal;

                            // The points-changed flag is cleared only for this data index.
                            series.m_aHasPointsChangedSinceLastDrawdataUpdate[a_dataIndex] = false;
                                                        
                            bool isCyclic = series.m_enumDataCyclicWhenReset;

                            // Axis Top and height
                            float y;
                            float height;
                            series.m_aYAxis.GetGraphSegmentTopAndHeight(out y, out height);

                            // If at split view, limit YAxis to belonging axis segment.
                            RenderingDefinitions.RectangleRD yAxRect = rectAll;
                            // The limit applies only in the Stacked and Segmented layouts; Layered
                            // ignores the flag. The segment is intersected with rectAll so the
                            // clip never extends past the graph area. For example, rectAll at top
                            // 0 height 400 and a segment at y 300 height 200 give a clip of 300 to
                            // 400.
                            if (series.m_bLimitYToStackSegment)
                            {
                                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                                {
                                    RenderingDefinitions.RectangleRD yAxisSegment = new RenderingDefinitions.RectangleRD(rectAll.Left, y, rectAll.Width, height);
                                    yAxisSegment.Intersect(rectAll);
                                    yAxRect = yAxisSegment;
                                }
                            }
                                                        
                            // Scale breaks are handled only for data index 0. The clip becomes the
                            // top break segment's rectangle rather than the Y segment chosen
                            // above.
                            if (a_dataIndex == 0 && xAxis.IsScaleBroken(a_dataIndex))
                            {
                                // An out-of-range segment ID leaves the clip as chosen above.
                                if (0 <= xAxis.m_axisBreakSegmentIDTop && xAxis.m_axisBreakSegmentIDTop < xAxis.m_ScaleSplitter.m_splitScaleCollection.Count)
                                {
                                    SplittedScaleRange rangeSegment = xAxis.m_ScaleSplitter.m_splitScaleCollection[xAxis.m_axisBreakSegmentIDTop];

                                    RenderingDefinitions.RectangleRD rect1 = rangeSegment.m_rect;
                                    // When the series continues over the break, the segment is
                                    // widened by the gap. On a reversed axis it also moves left by
                                    // the gap, so the extra width lies on the other side. For
                                    // example, X 100 width 50 gap 10 becomes X 90 width 60 when
                                    // reversed.
                                    if (series.m_bContinuousOverScaleBreak && 0 <= rangeSegment.m_splitValueIndex)
                                    {
                                        float gap = (float)xAxis.m_axisBreakSettings[rangeSegment.m_splitValueIndex].m_dGap;

                                        rect1.Width += gap;
                                        if (xAxis.m_bReversed)
                                            rect1.X -= gap;
                                    }
                                    else
                                    {
                                        // Without continuity, a reversed axis trims half a pixel
                                        // off the segment width.
                                        if (xAxis.m_bReversed)
                                            rect1.Width -= 0.5f;
                                    }

                                    rect1.Intersect(rectAll);
                                    // This return also skips the remaining series and the final
                                    // antialias and clip restore.
                                    if (rect1.Width < 1.0f) return; // otherwise end X bar minimum width will become less than 1 pix and axis start position will change

                                    yAxRect = rect1;
                                }
                            }
                                                        
                            // This clip stays in force for every part of this series: bars, lines,
                            // points and the last value marker.
                            this.m_rd.SetClipRect(yAxRect);

                            if (series.m_bUsePalette && series.m_palette != null)
                            {
                                // if color list was changed, need update first
                                if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                {
                                    // The palette is updated against the series' Y axis and
                                    // drawing starts in black with dark enabled. Both are switched
                                    // off again after the bars, before lines and points.
                                    AxisXY_UpdatePalette(series.m_aYAxis, series.m_palette);
                                    this.m_rd.DarkEnable();
                                    this.m_rd.SetColorAndUpdateColorRD(0);  // set black color
                                }
                            }

                            if (a_dataIndex == 0)
                            {
                                RenderDataArray rda = null;

                                int dataArrayIndex = series.GetDataArrayIndex();

                                // Only scrolling mode passes the series' update flag, and only
                                // scrolling uses the cyclic variant. Sweeping always passes false
                                // and skips an empty list.
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling)
                                {
                                    if (isCyclic)
                                        rda = this.m_rd.RenderCyclicLineN(series.m_listBarsData[dataArrayIndex].m_listBars, series.m_bUpdateLineData);
                                    else
                                        rda = this.m_rd.RenderLineN(series.m_listBarsData[dataArrayIndex].m_listBars, series.m_bUpdateLineData, true);
                                }
                                else 
                                {
                                    if (series.m_listBarsData[dataArrayIndex].m_listBars.Count > 0)
                                        rda = this.m_rd.RenderLineN(series.m_listBarsData[dataArrayIndex].m_listBars, false, true);
                                }

                                RenderDataArray colorMat = null;
                                // Without a multi-colour effect the series' cached multi-colour
                                // material is cleared. colorMat is disposed once all parts of the
                                // series are drawn.
                                if (series.m_multiColorEffect != null)
                                    colorMat = this.RenderCreateMultiColorMaterials(series, a_min, a_max, (float)y, (float)height);
                                else
                                    series.m_multiColorMaterial = null;

                                // Outlines or background need the state block and RenderBarFill.
                                // Otherwise the bars are drawn as a plain curve.
                                bool styledFill = series.m_showOutlines || series.m_showBackround;

                                // high bars
                                if (rda != null)
                                {
                                    // The built data is added to the same bar entry it was built
                                    // from.
                                    series.m_listBarsData[dataArrayIndex].AddRenderData(rda);
                                    this.m_rd.EnableAntiAlias(prevAntialiasing);
                                    object renderTarget = null;
                                    if (!styledFill)
                                    {
                                        this.m_rd.RenderCurve(rda);
                                    }
                                    else
                                    {
                                        // With an active target while drawing offscreen, the
                                        // target is saved and reset around the fill, then restored
                                        // and released afterwards.
                                        if (a_bDrawToOffscreenBuffer && this.m_rd.IsRenderTargetActive())
                                        {
                                            renderTarget = this.m_rd.SaveRenderTarget();
                                            this.m_rd.ResetRenderTarget();
                                        }

                                        // This state block stays open through RenderBarFill and is
                                        // closed by the StateEnd after this block.
                                        this.m_rd.StateBegin(m_colorStencilClear, 0);
                                        this.m_rd.StateSetData(rda);
                                        if (colorMat != null)
                                            this.m_rd.StateSetMaterial(colorMat);

                                        // false selects the high bars; the low bars below pass
                                        // true.
                                        this.RenderBarFill(series, false);

                                        if (a_bDrawToOffscreenBuffer && this.m_rd.IsRenderTargetActive())
                                            this.m_rd.RestoreRenderTarget(renderTarget);

                                        if (renderTarget != null)
                                            this.m_rd.ReleaseRenderTarget(renderTarget);
                                    }
                                    // Cleared so the low-bar test below sees only its own result,
                                    // which stays null when there is no low-bar data.
                                    rda = null;
                                }

                                // Called whenever the fill is styled, even if no high-bar state
                                // was opened.
                                if (styledFill)
                                    this.m_rd.StateEnd();

                                // low bars
                                if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling && 0 < series.m_listBarsData2.Count)
                                    rda = this.m_rd.RenderLineN(series.m_listBarsData2[dataArrayIndex].m_listBars, series.m_bUpdateLineData, true);
                                else if (series.m_listBarsData2.Count > 0)
                                    rda = this.m_rd.RenderLineN(series.m_listBarsData2[dataArrayIndex].m_listBars, false, true);

                                if (rda != null)
                                {
                                    series.m_listBarsData2[dataArrayIndex].AddRenderData(rda);
                                    this.m_rd.EnableAntiAlias(prevAntialiasing);
                                    object renderTarget2 = null;
                                    if (!styledFill)
                                    {
                                        this.m_rd.RenderCurve(rda);
                                    }
                                    else
                                    {
                                        if (a_bDrawToOffscreenBuffer && this.m_rd.IsRenderTargetActive())
                                        {
                                            renderTarget2 = this.m_rd.SaveRenderTarget();
                                            this.m_rd.ResetRenderTarget();
                                        }

                                        this.m_rd.StateBegin(m_colorStencilClear, 0);
                                        this.m_rd.StateSetData(rda);
                                        if (colorMat != null)
                                            this.m_rd.StateSetMaterial(colorMat);

                                        this.RenderBarFill(series, true);

                                        if (a_bDrawToOffscreenBuffer && this.m_rd.IsRenderTargetActive())
                                            this.m_rd.RestoreRenderTarget(renderTarget2);
                                    }
                                    rda = null;
                                }

                                // Turns off the palette darkening set up before the bars, so lines
                                // and points are not drawn with it.
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        this.m_rd.DarkDisable();      // disable effect
                                        this.m_rd.ClearMaterial();
                                    }
                                }

                                if (styledFill)
                                    this.m_rd.StateEnd();

                                // LINES
                                if ((series.m_bLineVisible && 0 < series.m_listConvertedPoints.Count && 0 < series.m_listConvertedPoints[dataArrayIndex].m_listBars.Count)  || // Open/High
                                    (series.m_bLineVisibleLow && 0 < series.m_listConvertedPointsLow.Count && 0 < series.m_listConvertedPointsLow[dataArrayIndex].m_listBars.Count)) // Low/Close
                                {
                                    // Low lines are drawn before high lines so the high line ends
                                    // up on top. Low lines use the low style's antialias and high
                                    // lines the main style's.
                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) 
                                    {
                                        if (series.m_listConvertedPointsLow.Count > 0) // open / low
                                        {
                                            if (isCyclic)
                                                rda = this.m_rd.RenderCyclicLineN(series.m_listConvertedPointsLow[dataArrayIndex].m_listBars, series.m_bUpdateLineData);
                                            else
                                                rda = this.m_rd.RenderLineN(series.m_listConvertedPointsLow[dataArrayIndex].m_listBars, series.m_bUpdateLineData, true);

                                            // This multi-colour state stays open across both lines
                                            // and is closed after the high line.
                                            if (colorMat != null)
                                            {
                                                this.m_rd.StateBegin(m_colorStencilClear, 0);
                                                this.m_rd.StateSetData(m_ddFillChartStencil);
                                                this.m_rd.StateSetMaterial(colorMat);
                                            }
                                            
                                            if (rda != null)
                                            {
                                                series.m_listConvertedPointsLow[dataArrayIndex].AddRenderData(rda);
                                                this.m_rd.EnableAntiAlias(antiAliasLow);
                                                this.m_rd.RenderCurve(rda);
                                                rda = null;
                                            }
                                        }

                                        if (series.m_listConvertedPoints.Count > 0) // high / close
                                        {
                                            if (isCyclic)
                                                rda = this.m_rd.RenderCyclicLineN(series.m_listConvertedPoints[dataArrayIndex].m_listBars, series.m_bUpdateLineData);
                                            else
                                                rda = this.m_rd.RenderLineN(series.m_listConvertedPoints[dataArrayIndex].m_listBars, series.m_bUpdateLineData, true);

                                            if (rda != null)
                                            {
                                                series.m_listConvertedPoints[dataArrayIndex].AddRenderData(rda);
                                                this.m_rd.EnableAntiAlias(antialiasing);
                                                this.m_rd.RenderCurve(rda);
                                            }
                                        }

                                        if (colorMat != null)
                                            this.m_rd.StateEnd();
                                    }
                                    else // Sweeping
                                    {
                                        // The instanced path for the low line needs a solid
                                        // pattern and a render bar index above 1.
                                        bool useInstancedLineEffect = series.m_lineStyle.m_enumPattern == LinePattern.Solid
                                                                      && (xAxis.m_enumScrollMode == XAxisScrollMode.Sweeping && a_renderBarIndex > 1);
                                        RenderDataArray rda2 = null;

                                        if (series.m_listConvertedPointsLow != null && series.m_listConvertedPointsLow.Count > 0 && series.m_listConvertedPointsLow[dataArrayIndex].m_listBars.Count > 0)
                                        {
                                            rda = this.m_rd.RenderLineN(series.m_listConvertedPointsLow[dataArrayIndex].m_listBars, false, true);
                                            if (rda != null)
                                                series.m_listConvertedPointsLow[dataArrayIndex].AddRenderData(rda);

                                            // The line is drawn from the first entry of the list,
                                            // not from the data just built.
                                            rda2 = series.m_listConvertedPointsLow[dataArrayIndex].m_listBars[0];
                                        } // low line rendering done here

                                        if (useInstancedLineEffect && rda2 != null) // use with Solid line only
                                        {
                                            // A changed material effect drops the cached instanced
                                            // material. CreateMaterialFromRda then rebuilds it and
                                            // sets m_useReversedIndices. The instanced path is
                                            // used only when it returns a material.
                                            if (this.m_rd.GetChangedMaterialEffect(rda2))
                                            {
                                                useInstancedLineEffect = false;
                                                if (series.m_materialInstancedLineLow1 != null)
                                                {
                                                    this.m_rd.RemoveMaterial(ref series.m_materialInstancedLineLow1);
                                                    series.m_materialInstancedLineLow1 = null;
                                                }
                                            }

                                            if (series.m_listConvertedPointsLow[dataArrayIndex].m_listBars.Count > 0)
                                            {
                                                series.m_materialInstancedLineLow1 = this.m_rd.CreateMaterialFromRda(series.m_materialInstancedLineLow1, rda2, true, out series.m_useReversedIndices);
                                                useInstancedLineEffect = (series.m_materialInstancedLineLow1 != null);
                                            }
                                        } // low instanced line effect mat

                                        if (colorMat != null)
                                        {
                                            this.m_rd.StateBegin(m_colorStencilClear, 0);
                                            this.m_rd.StateSetData(m_ddFillChartStencil);
                                            this.m_rd.StateSetMaterial(colorMat);
                                        }

                                        if (rda2 != null)
                                        {
                                            this.m_rd.EnableAntiAlias(antiAliasLow);

                                            if (useInstancedLineEffect)
                                                this.m_rd.RenderInstancedLine(series.m_materialInstancedLineLow1, rda2, series.m_useReversedIndices);
                                            else
                                                this.m_rd.RenderCurve(rda2);
                                        } // low line rendering

                                        // Both are cleared so the high line starts from its own
                                        // data only.
                                        rda = null;
                                        rda2 = null;
                                        
                                        if (dataArrayIndex < series.m_listConvertedPoints.Count && series.m_listConvertedPoints[dataArrayIndex].m_listBars.Count > 0)
                                        {
                                            rda = this.m_rd.RenderLineN(series.m_listConvertedPoints[dataArrayIndex].m_listBars, false, true);
                                            if (rda != null)
                                                series.m_listConvertedPoints[dataArrayIndex].AddRenderData(rda);
                                        } // high line rendering done here
                                        
                                        if (dataArrayIndex < series.m_listConvertedPoints.Count && series.m_listConvertedPoints[dataArrayIndex].m_listBars.Count > 0)
                                            rda2 = series.m_listConvertedPoints[dataArrayIndex].m_listBars[0];

                                        // For the high line, instancing is decided only by the
                                        // material effect check and by whether material creation
                                        // succeeds.
                                        useInstancedLineEffect = true;
                                        if (this.m_rd.GetChangedMaterialEffect(rda2))
                                        {
                                            useInstancedLineEffect = false;
                                            if (series.m_materialInstancedLine1 != null)
                                            {
                                                this.m_rd.RemoveMaterial(ref series.m_materialInstancedLine1);
                                                series.m_materialInstancedLine1 = null;
                                            }
                                        }

                                        // m_useReversedIndices is shared with the low line; this
                                        // call overwrites the value the low line set.
                                        if (dataArrayIndex < series.m_listConvertedPoints.Count && series.m_listConvertedPoints[dataArrayIndex].m_listBars.Count > 0)
                                        {
                                            series.m_materialInstancedLine1 = this.m_rd.CreateMaterialFromRda(series.m_materialInstancedLine1, rda2, true, out series.m_useReversedIndices);
                                            useInstancedLineEffect = (series.m_materialInstancedLine1 != null);
                                        } // high instanced line effect Mat

                                        if (rda2 != null)
                                        {
                                            this.m_rd.EnableAntiAlias(antialiasing);

                                            if (useInstancedLineEffect)
                                                this.m_rd.RenderInstancedLine(series.m_materialInstancedLine1, rda2, series.m_useReversedIndices);
                                            else
                                                this.m_rd.RenderCurve(rda2);
                                        } // high line rendering

                                        if (colorMat != null)
                                            this.m_rd.StateEnd();
                                    }

                                }
                                
                                // POINTS
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {
                                    RenderDataArray rdaPl = null;
                                    RenderDataArray rdaPh = null;

                                    if (xAxis.m_enumScrollMode == XAxisScrollMode.Scrolling) 
                                    {
                                        if (isCyclic)
                                        {
                                            if (series.m_bPointsVisibleLow && series.m_listPointsLow.Count > 0)
                                                rdaPl = this.m_rd.RenderCyclicLineN(series.m_listPointsLow[dataArrayIndex].m_listBars, series.m_bUpdatePointData);

                                            if (series.m_bPointsVisibleHigh && series.m_listPoints.Count > 0)
                                                rdaPh = this.m_rd.RenderCyclicLineN(series.m_listPoints[dataArrayIndex].m_listBars, series.m_bUpdatePointData);
                                        }
                                        else
                                        {
                                            if (series.m_bPointsVisibleLow && series.m_listPointsLow.Count > 0)
                                                rdaPl = this.m_rd.RenderLineN(series.m_listPointsLow[dataArrayIndex].m_listBars, series.m_bUpdatePointData, true);
                                            
                                            if (series.m_bPointsVisibleHigh && series.m_listPoints.Count > 0)
                                                rdaPh = this.m_rd.RenderLineN(series.m_listPoints[dataArrayIndex].m_listBars, series.m_bUpdatePointData, true);
                                        }
                                    }
                                    else
                                    {
                                        if (series.m_bPointsVisibleLow && series.m_listPointsLow.Count > 0)
                                            rdaPl = this.m_rd.RenderLineN(series.m_listPointsLow[dataArrayIndex].m_listBars, false, true);

                                        if (series.m_bPointsVisibleHigh && series.m_listPoints.Count > 0)
                                            rdaPh = this.m_rd.RenderLineN(series.m_listPoints[dataArrayIndex].m_listBars, false, true);
                                    }

                                    // The low point style's antialias is set before the low
                                    // points. The high style, or else the general point style, is
                                    // set before the high points.
                                    if (series.m_pointStyleLow != null)
                                        this.m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);

                                    if (colorMat != null)
                                    {
                                        this.m_rd.StateBegin(m_colorStencilClear, 0);
                                        this.m_rd.StateSetData(m_ddFillChartStencil);
                                        this.m_rd.StateSetMaterial(colorMat);
                                    }

                                    if (rdaPl != null)
                                    {
                                        series.m_listPointsLow[dataArrayIndex].AddRenderData(rdaPl);
                                        this.m_rd.RenderCurve(rdaPl);
                                    }

                                    if (series.m_pointStyleHigh != null)
                                        this.m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                    else if (series.m_pointStyle != null)
                                        this.m_rd.EnableAntiAlias(series.m_pointStyle.m_bAntialiasing);

                                    if (rdaPh != null)
                                    {
                                        series.m_listPoints[dataArrayIndex].AddRenderData(rdaPh);
                                        this.m_rd.RenderCurve(rdaPh);
                                    }

                                    if (colorMat != null)
                                        this.m_rd.StateEnd();
                                }

                                // Disposed only after every state block that used it has ended.
                                RenderDataArray.DisposeObject(colorMat);
                            
                            } // if (dataIndex == 0)
                            else
                            {
                                // The horizontal path has no scroll mode split, no offscreen
                                // target swap and no cyclic variant. Its lists are used directly.
                                RenderDataArray colorMat = null;
                                if (series.m_multiColorEffect != null)
                                    colorMat = this.RenderCreateMultiColorMaterials(series, a_min, a_max, (float)y, (float)height);
                                else
                                    series.m_multiColorMaterial = null;

                                RenderDataArray rda = null;
                                rda = this.m_rd.RenderLineN(series.m_listBarsDataHorizontal, false, true);
                                if (rda != null)
                                {
                                    // The built data is appended to the list it was built from.
                                    series.m_listBarsDataHorizontal.Add(rda);
                                    this.m_rd.EnableAntiAlias(prevAntialiasing);
                                    this.m_rd.StateBegin(m_colorStencilClear, 0);
                                    this.m_rd.StateSetData(rda);
                                    if (colorMat != null)
                                        this.m_rd.StateSetMaterial(colorMat);
                                    this.RenderBarFill(series, false);
                                }

                                rda = this.m_rd.RenderLineN(series.m_listBarsDataHorizontal2, false, true);
                                if (rda != null)
                                {
                                    series.m_listBarsDataHorizontal2.Add(rda);
                                    this.m_rd.EnableAntiAlias(prevAntialiasing);
                                    this.m_rd.StateBegin(m_colorStencilClear, 0);
                                    this.m_rd.StateSetData(rda);
                                    if (colorMat != null)
                                        this.m_rd.StateSetMaterial(colorMat);
                                    this.RenderBarFill(series, true);
                                }

                                // As in the vertical path, the palette darkening ends after the
                                // bars, before lines and points.
                                if (series.m_bUsePalette && series.m_palette != null)
                                {
                                    if (((series.m_palette.m_listSteps != null) ? series.m_palette.m_listSteps.Count : 0) > 0)
                                    {
                                        this.m_rd.DarkDisable();      // disable effect
                                        this.m_rd.ClearMaterial();
                                    }
                                } // palette

                                // A single StateEnd follows both fills. It runs even when neither
                                // fill opened a state block.
                                this.m_rd.StateEnd();

                                // LINES
                                if ((series.m_bLineVisible && 0 < series.m_listTempLinesHigh.Count) || (series.m_bLineVisibleLow && 0 < series.m_listTempLinesLow.Count))
                                {
                                    // open / low
                                    rda = this.m_rd.RenderLineN(series.m_listTempLinesLow, false, true);
                                    if (colorMat != null)
                                    {
                                        this.m_rd.StateBegin(m_colorStencilClear, 0);
                                        this.m_rd.StateSetData(m_ddFillChartStencil);
                                        this.m_rd.StateSetMaterial(colorMat);
                                    }
                                    if (rda != null)
                                    {
                                        series.m_listTempLinesLow.Add(rda);
                                        this.m_rd.EnableAntiAlias(antiAliasLow);
                                        this.m_rd.RenderCurve(rda);
                                    }

                                    // high
                                    rda = this.m_rd.RenderLineN(series.m_listTempLinesHigh, false, true);
                                    if (rda != null)
                                    {
                                        series.m_listTempLinesHigh.Add(rda);
                                        this.m_rd.EnableAntiAlias(antialiasing);
                                        this.m_rd.RenderCurve(rda);
                                    }

                                    if (colorMat != null)
                                        this.m_rd.StateEnd();
                                }

                                // POINTS
                                if (series.m_bPointsVisibleLow || series.m_bPointsVisibleHigh)
                                {
                                    if (colorMat != null)
                                    {
                                        this.m_rd.StateBegin(m_colorStencilClear, 0);
                                        this.m_rd.StateSetData(m_ddFillChartStencil);
                                        this.m_rd.StateSetMaterial(colorMat);
                                    }

                                    rda = this.m_rd.RenderLineN(series.m_listTempBarsLow, false, true);
                                    if (rda != null)
                                    {
                                        series.m_listTempBarsLow.Add(rda);
                                        // Unlike the vertical path, both point styles are read
                                        // here without a null test.
                                        this.m_rd.EnableAntiAlias(series.m_pointStyleLow.m_bAntialiasing);
                                        this.m_rd.RenderCurve(rda);
                                    }

                                    RenderDataArray rda2 = this.m_rd.RenderLineN(series.m_listTempBarsHigh, false, true);
                                    if (rda2 != null)
                                    {
                                        series.m_listTempBarsHigh.Add(rda2);
                                        this.m_rd.EnableAntiAlias(series.m_pointStyleHigh.m_bAntialiasing);
                                        this.m_rd.RenderCurve(rda2);
                                    }

                                    if (colorMat != null)
                                        this.m_rd.StateEnd();
                                }

                                RenderDataArray.DisposeObject(colorMat);

                            } // if (dataIndex == 1)

                            // Drawn after all other parts of the series, under the series' clip
                            // rectangle.
                            this.RenderLastValueMarker(a_min, a_max, series, a_dataIndex, a_renderBarIndex);
                            
                        } // axY >= 0

                    } // Series contains all needed data lists etc
                    
                } // If (series.m_bVisible || A_Bdrawtooffscreenbuffer == True)

            } // foreach (HighLowSeriesBase series in a_seriesList)
            
            // Restores the antialias setting saved at entry and the clip of the whole layout
            // rectangle for the next caller.
            this.m_rd.EnableAntiAlias(prevAa);
            this.m_rd.SetClipRect(rectAll);
        }
}
}
