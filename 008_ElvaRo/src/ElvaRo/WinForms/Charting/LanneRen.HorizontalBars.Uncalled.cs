// First-commit body of LanneRen.HorizontalBars.cs (DrawBars, the horizontal bar pass of the engine path; NET4's ibiyo calls it for horizontal
// bars, first commit ibiyq), moved here verbatim (kept out of the build): it is a rewrite on names no part declares (BarData,
// GraphicsTempState, CreateRectangleBatch, TextPointer, ...). LanneRen.HorizontalBars.cs keeps the method with the body of 016's same method.
using System;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views.ViewXY;

namespace ElvaRo.WinForms.Charting
{
    #region - Chart control -
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        // Draw bars
        private void DrawBars(AxisX axis_x, RectangleRD paneR_inner, Boolean bPrepareCoords, WindowXYAxisesMinMax windowXYaxisesMinMax = null)
        {
            // X Axis
            double xmin = axis_x.m_dMinimum;
            // The X range comes from the axis unless windowXYaxisesMinMax supplies its own. It is
            // used only when clip areas are prepared.
            double xmax = axis_x.m_dMaximum;
            if (windowXYaxisesMinMax != null)
            {
                xmin = windowXYaxisesMinMax.m_minX;
                xmax = windowXYaxisesMinMax.m_maxX;
            }

            // Stacking mode
            YAxesLayout yAxesLayout = YAxesLayout.Layered;
            // Without an axis layout object the Y axes count as Layered, so segment clipping never
            // applies.
            if (m_viewXY.m_axisLayout != null)
            {
                yAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Loop Y Axes 
            Int32 iAxisCount = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0);
            // Each Y axis is handled on its own: select its series, position auto series, draw
            // shadows, then bars with their immediate labels, then the deferred labels. When
            // m_bApplyZIndex is set, both series passes sort by ZIndex. OrderBy is stable, so
            // series with equal ZIndex keep their list order, and shadows and bars come out in the
            // same order.
            for (Int32 iAxisIdx = 0; iAxisIdx < iAxisCount; iAxisIdx++)
            {
                // Loop axis scales
                AxisY axis_y = m_viewXY.m_listYAxes[iAxisIdx];

                // Collect all BarSeries that refers to x-axis and y-axis
                List<BarSeries> allSelectedSeries = new List<BarSeries>();

                // Get segment top and height 
                Single ftop_y, fHeightAxis;
                axis_y.GetGraphSegmentTopAndHeight(out ftop_y, out fHeightAxis);

                // Calculate y parameters for each axis separately based on the portion of the pane height allocated for the axis
                // Maximum number of bars per any BarSeries linked to this axis (in case when no arguments)
                Int32 iSeriesMaxBarCount = 0; // Max. bar count in bar series
                // This is the screen position of value 0 on the X axis, taken without a range
                // check, so it may lie outside the pane when 0 is outside the axis range.
                Single yBaseLine = axis_x.getScreenForValue_NoRangeCheck(0.0d, false, null);

                // Get list of BarSeries which refers to restricted x-axis and y-axis
                Boolean bDataCleared = false;
                // With no bar series list the count is 0 and nothing is selected for this axis.
                Int32 iBarSeriesCount = (m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0);
                for (Int32 iBarSeriesIdx = 0; iBarSeriesIdx < iBarSeriesCount; iBarSeriesIdx++)
                {
                    BarSeries agent = m_viewXY.m_listBarSeries[iBarSeriesIdx];
                    if (agent.m_bVisible)
                    {
                        if (agent != null)
                            agent.Check_VolatilePreComputedVariablesAndProperties(m_viewXY);

                        // The X axis check runs for every visible series before the axis filter. A
                        // series whose X axis is not attached therefore aborts drawing even when
                        // it belongs to another axis pair. The Y axis is checked only for series
                        // on this X axis.
                        if (!m_viewXY.IsSeriesXAxisValid(agent))
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid X Axis for Series. Series should use X Axes attached to the Chart", false);
                        if (agent.AxisXInternal == axis_x)
                        {
                            if (!m_viewXY.IsSeriesYAxisValid(agent))
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid Y Axis for Series. Series should use Y Axes attached to the Chart", false);
                            if (agent.AxisYInternal == axis_y)
                            {
                                if (agent.m_aValues != null)
                                {
                                    // bDataCleared is shared by all series of this Y axis and is
                                    // not reset between them here.
                                    agent.CheckDataCleared(ref bDataCleared);
                                    if (!bDataCleared)
                                    {
                                        allSelectedSeries.Add(agent);

                                        // With bPrepareCoords set, the prepared rectangles and
                                        // indices are emptied here. The shadow pass below prepares
                                        // coordinates again for every selected series.
                                        if (bPrepareCoords)
                                        {
                                            agent.PrepareBarCoordinates(paneR_inner);
                                            // Reset prepared bar data
                                            if (agent.BarData != null)
                                            {
                                                agent.BarData.Rectangles.Clear();
                                                agent.BarData.DataIndices.Clear();
                                            }
                                        }

                                        // Keep track of the max. bar count in any axis.
                                        Int32 barCount = agent.m_aValues.Length;
                                        if (barCount > iSeriesMaxBarCount)
                                            iSeriesMaxBarCount = barCount;
                                    }
                                }
                            } // if y-axis
                        } // if x-axis
                    } // if visible
                } // for all bar series

                // Bar series, one value set, No arguments
                // Validate properties
                List<YPosRefs> yPosValNoArgs = new List<YPosRefs>();
                Int32 iAutoSeriesCount = ParameterCheck_AutoSeries(allSelectedSeries, iSeriesMaxBarCount, ref yPosValNoArgs);

                // Calculate auto scaling -> axis range parameters
                axis_x.FirstBarPosRefs = null;
                axis_x.LastBarPosRefs = null;
                // Auto positioning runs only when some selected series qualifies, and its first
                // and last positions are stored on the X axis. These are reset for every Y axis,
                // so after the loop they hold the values from the last Y axis, or null if that
                // axis had none.
                if (0 < iAutoSeriesCount)
                {
                    axis_y.m_listYPosRefs = yPosValNoArgs;
                    // The visible height is lmtcs less the bottom margin. It limits the spacing
                    // computed for auto series.
                    int visiblePaneHeight = lmtcs - m_viewXY.m_iMarginBottom;
                    Int32 deltaY = GetYDelta_Series(axis_y, iAutoSeriesCount, yPosValNoArgs, visiblePaneHeight);
                    CalculateYData_Series(axis_x, axis_y, iAutoSeriesCount, yBaseLine, yPosValNoArgs, deltaY, windowXYaxisesMinMax);

                    axis_x.FirstBarPosRefs = yPosValNoArgs[0];
                    axis_x.LastBarPosRefs = yPosValNoArgs[yPosValNoArgs.Count - 1];
                }

                // Graph top, bottom, left, right
                Single fLeft = paneR_inner.Left;
                Single fRight = paneR_inner.Right;
                Single fBottom = paneR_inner.Top;
                Single fTop2 = paneR_inner.Bottom;

                // PREPARE RECTANGLES
                foreach (BarSeries agent in
                    (m_viewXY.m_bApplyZIndex ?
                        // Sort bar series by zIndex before rendering
                        allSelectedSeries.OrderBy(
                            a => a.ZIndexInternal
                            ).ToList()
                        :
                        allSelectedSeries
                    )
                    )
                {
                    // Prpare coords for bars
                    agent.PrepareBarCoordinates(paneR_inner);
                    if (agent.BarData == null) return;

                    Int32 iBarCount = agent.BarData.Rectangles.Count;
                    // The segment is read again from the series' own Y axis, which the selection
                    // above makes equal to axis_y.
                    agent.AxisYInternal.GetGraphSegmentTopAndHeight(out ftop_y, out fHeightAxis);

                    // Prepare clip areas
                    GraphicsTempState graphicsState = null;
                    // bQualityChanged is true exactly when the series has clip areas. In that case
                    // graphicsState is created here, applied through the clip mask, released by
                    // RestoreClipMask, and disposed at the end of this series' pass.
                    Boolean bQualityChanged = agent.m_aClipAreas != null;
                    if (bQualityChanged)
                    {
                        graphicsState = this.PrepareClipAreas(agent, xmin, xmax, ftop_y, fHeightAxis);
                    }
                    else
                    {
                        agent.ClipAreaData = null;
                    }

                    // Shadow
                    if (agent.m_shadow.m_bVisible)
                    {
                        // The clip rectangle in force before the shadows is saved and put back
                        // after they are drawn, so shadow clipping does not carry over into the
                        // bar pass.
                        RectangleRD rd_clipArea_shadow = m_rd.GetClipRect();
                        m_rd.SetClipRect(paneR_inner);

                        // Copy shadows
                        RectangleRD[] shadowRect = new RectangleRD[iBarCount];
                        for (Int32 c = 0; c < iBarCount; c++)
                        {
                            RectangleRD rdr_temp = agent.BarData.Rectangles[c];
                            // A shadow entry is kept when the span of the bar together with its
                            // offset copy overlaps the pane. For example, a bar from X 10 to 30
                            // with an X offset of -5 spans 5..30 and is kept while fLeft is at
                            // most 30. Otherwise width 0 marks the entry as empty, and the array
                            // stays iBarCount long so entries line up with the bars.
                            if (
                                !(
                                    (
                                        Math.Max(rdr_temp.Right + agent.m_shadow.m_offset.m_iX, rdr_temp.Right) < fLeft
                                    ||
                                        fRight < Math.Min(rdr_temp.Left, rdr_temp.Left + agent.m_shadow.m_offset.m_iX)
                                    )
                                    ||
                                    (
                                        Math.Max(rdr_temp.Bottom, rdr_temp.Bottom + agent.m_shadow.m_offset.m_iY) < fBottom
                                    ||
                                        fTop2 < Math.Min(rdr_temp.Top, rdr_temp.Top + agent.m_shadow.m_offset.m_iY)
                                    )
                                )
                            )
                            {
                                shadowRect[c].X = rdr_temp.X + agent.m_shadow.m_offset.m_iX;
                                shadowRect[c].Y = rdr_temp.Y + agent.m_shadow.m_offset.m_iY;
                                shadowRect[c].Width = rdr_temp.Width;
                                shadowRect[c].Height = rdr_temp.Height;
                            }
                            else
                            {
                                shadowRect[c].Width = 0.0f;
                            }
                        }

                        // The previous shadow batch is disposed before a new one replaces it on
                        // every draw. When shadows are off, the reference is simply cleared.
                        GraphicsTempState.SafeDispose(agent.ShadowData);
                        agent.ShadowData = m_rd.CreateRectangleBatch(shadowRect, agent.m_shadow.ColorInternal, agent.m_shadow.ColorInternal,
                            GradientTypes.Linear, 0.0f, agent.m_shadow.ColorInternal);

                        if (agent.m_bLimitYToStackSegment)
                        {
                            // In Stacked or Segmented Y layouts each axis owns a vertical segment.
                            // A series limited to it is clipped to that segment cut to the pane.
                            // Every other case clips to the whole pane.
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                temp.IntersectWith(paneR_inner);
                                m_rd.SetClipRect(temp);

                                // The white batch only marks where drawing may show through the
                                // clip mask. It is disposed right after being applied.
                                if (bQualityChanged)
                                {
                                    // Clip all to the current bounds
                                    GraphicsTempState gf1 = m_rd.CreateRectangleBatch(new RectangleRD[] { temp }, ColorRD.White, ColorRD.White, GradientTypes.Linear, 0,
                                        ColorRD.White);
                                    m_rd.DrawToClipMask(gf1);
                                    m_rd.ApplyClipMask(graphicsState);

                                    GraphicsTempState.SafeDispose(gf1);
                                }
                            }
                            else
                            {
                                m_rd.SetClipRect(paneR_inner);

                                if (bQualityChanged)
                                {
                                    // Clip all to the current bounds
                                    GraphicsTempState gf1 = m_rd.CreateRectangleBatch(new RectangleRD[] { paneR_inner }, ColorRD.White, ColorRD.White, GradientTypes.Linear, 0,
                                        ColorRD.White);
                                    m_rd.DrawToClipMask(gf1);
                                    m_rd.ApplyClipMask(graphicsState);

                                    GraphicsTempState.SafeDispose(gf1);
                                }
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(paneR_inner);

                            if (bQualityChanged)
                            {
                                // Clip all to the current bounds
                                GraphicsTempState gf1 = m_rd.CreateRectangleBatch(new RectangleRD[] { paneR_inner }, ColorRD.White, ColorRD.White, GradientTypes.Linear, 0,
                                    ColorRD.White);
                                m_rd.DrawToClipMask(gf1);
                                m_rd.ApplyClipMask(graphicsState);

                                GraphicsTempState.SafeDispose(gf1);
                            }
                        }
                        m_rd.DrawRectangleBatch(agent.ShadowData);
                        m_rd.SetClipRect(rd_clipArea_shadow);
                    }
                    else
                    {
                        agent.ShadowData = null;
                    }

                    // Drawing restore
                    if (bQualityChanged)
                    {
                        m_rd.RestoreClipMask();
                    }

                    GraphicsTempState.SafeDispose(graphicsState);
                } //for

                // Draw bars and labels
                List<List<TextPointer>> listLabels = new List<List<TextPointer>>();
                // These five lists run in parallel: entry j of each one describes the same
                // deferred label. They must always be appended together and read by the same
                // index.
                List<BarSeries> listLabeledBars = new List<BarSeries>();
                List<RectangleRD> listLabelRects = new List<RectangleRD>();
                List<RectangleRD> listLabelClipRects = new List<RectangleRD>();
                List<Boolean> listLabelRestoreClip = new List<Boolean>();

                foreach (BarSeries agent in
                    (m_viewXY.m_bApplyZIndex ?
                        // Sort bar series by zIndex before rendering
                        allSelectedSeries.OrderBy(
                            a => a.ZIndexInternal
                            ).ToList()
                        :
                        allSelectedSeries
                    )
                    )
                {
                    // Segment top and height
                    Single fTop_Y;
                    agent.AxisYInternal.GetGraphSegmentTopAndHeight(out fTop_Y, out fHeightAxis);

                    // Prepare clip areas
                    GraphicsTempState graphicsState = null;
                    Boolean bQualityChanged = agent.m_aClipAreas != null;
                    if (bQualityChanged)
                    {
                        graphicsState = this.PrepareClipAreas(agent, xmin, xmax, fTop_Y, fHeightAxis);
                    }
                    else
                    {
                        agent.ClipAreaData = null;
                    }

                    // This is the clip rectangle in force before this series. It is put back after
                    // the series' labels.
                    RectangleRD rd_clipArea_currBarseries = m_rd.GetClipRect();
                    // Highlight state is read once per series and stored on it, so all fills in
                    // this pass agree.
                    Boolean bSeriesHighlighted = agent.IsHighlighted();
                    if (bSeriesHighlighted)
                    {
                        agent.BorderColorInternal.BlendWith(ColorRD.Black, 50.0d);
                    }
                    agent.HighlightedInternal = bSeriesHighlighted;

                    Int32 iBarCount = agent.BarData.Rectangles.Count;
                    if (0 < iBarCount)
                    {
                        // Regenerate gradients from settings
                        ColorRD seriesFillColor = ColorRD.White;
                        if ((agent.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                            agent.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap) && agent.m_fill.m_bitmapFill != null)
                        {
                            seriesFillColor = agent.m_fill.m_bitmapFill.OverlayColorInternal;

                            if (agent.m_fill.m_bitmapFill.BitmapInternal != null)
                            {
                                // A texture is created when none exists yet (negative id) or when
                                // the renderer reports that it must be reloaded. Otherwise the
                                // stored id is reused.
                                if (agent.m_fill.m_bitmapFill.TextureId < 0 ||
                                    m_rd.IsTextureReloadNeeded(agent.m_fill.m_bitmapFill.TextureId))
                                {
                                    agent.m_fill.m_bitmapFill.TextureId = m_rd.CreateTexture(agent.m_fill.m_bitmapFill.BitmapData, agent.m_fill.m_bitmapFill.m_iImageAlpha);
                                }
                            }
                        }

                        // Fills are kept one per bar rectangle. Missing fills are copies of the
                        // series fill, and fills beyond the rectangle count are removed, so
                        // Fills[j] pairs with Rectangles[j] in DrawIndexedBars and in the
                        // highlight loops.
                        while (agent.BarData.Fills.Count < iBarCount)
                        {
                            agent.BarData.Fills.Add(
                                Fill.CreateCopy(agent.m_fill, true));
                        }

                        if (agent.BarData.Fills.Count > agent.BarData.Rectangles.Count)
                        {
                            for (Int32 j = agent.BarData.Rectangles.Count; j < agent.BarData.Fills.Count; j++)
                            {
                                agent.RemoveExtraFills(agent.BarData.Rectangles.Count,
                                    agent.BarData.Fills.Count - agent.BarData.Rectangles.Count);
                            }
                        }

                        Int32 iFillCount = agent.BarData.Fills.Count;

                        ColorRD c1 = agent.m_fill.ColorInternal;
                        ColorRD c2 = agent.m_fill.GradientColorInternal;
                        GradientFill high_fillType = agent.m_fill.m_enumGradientFillType;
                        // Only Blink and Simple change the fills. Each per-bar fill, and its
                        // bitmap overlay for bitmap styles, is blended 50 with the highlight
                        // colour and keeps the series gradient type.
                        if (bSeriesHighlighted)
                        {
                            if (agent.m_mouseHighlight == Highlight.Blink)
                            {
                                lmtcq++;
                                for (Int32 j = 0; j < iFillCount; j++)
                                {
                                    agent.BarData.Fills[j].ColorInternal = c1.BlendWith(lmtby, 50.0d); // ** Highlight Transparency
                                    agent.BarData.Fills[j].GradientColorInternal = c2.BlendWith(lmtby, 50.0d); // ** Highlight Transparency

                                    if (agent.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                                        agent.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        agent.BarData.Fills[j].m_bitmapFill.OverlayColorInternal = seriesFillColor.BlendWith(lmtby, 50.0d); // ** Highlight Transparency
                                    }

                                    agent.BarData.Fills[j].m_enumGradientFillType = high_fillType;
                                }
                            }
                            else if (agent.m_mouseHighlight == Highlight.Simple)
                            {
                                ColorRD hl = ChartExtensions.ColorToRD(DefaultColors.SimpleHighlightGradient);
                                for (Int32 j = 0; j < iFillCount; j++)
                                {
                                    agent.BarData.Fills[j].ColorInternal = c1.BlendWith(hl, 50.0d); // ** Highlight Transparency
                                    agent.BarData.Fills[j].GradientColorInternal = c2.BlendWith(hl, 50.0d); // ** Highlight Transparency

                                    if (agent.m_fill.m_enumStyle == RectFillStyle.Bitmap ||
                                        agent.m_fill.m_enumStyle == RectFillStyle.ColorOverBitmap)
                                    {
                                        agent.BarData.Fills[j].m_bitmapFill.OverlayColorInternal = seriesFillColor.BlendWith(hl, 50.0d); // ** Highlight Transparency
                                    }

                                    agent.BarData.Fills[j].m_enumGradientFillType = high_fillType;
                                }
                            }
                        }

                        // Bars are clipped to the pane by default. A segment clip replaces this
                        // only for series limited to their stack segment in a Stacked or Segmented
                        // layout.
                        m_rd.SetClipRect(paneR_inner);

                        if (agent.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                temp.IntersectWith(paneR_inner);
                                m_rd.SetClipRect(temp);

                                // Before the bars are drawn the mask is cleared and rebuilt from
                                // the bar rectangles themselves, including the border width, and
                                // is then applied with graphicsState.
                                if (bQualityChanged)
                                {
                                    m_rd.ClearClipMask(lmtfs, 0);

                                    // Clip all to the current bounds
                                    GraphicsTempState gf1 = m_rd.CreateRectangleBatch(agent.BarData.Rectangles.ToArray(), ColorRD.White, ColorRD.White, GradientTypes.Linear, 
                                        (Single)agent.m_dBorderWidth, ColorRD.White);
                                    m_rd.DrawToClipMask(gf1);
                                    m_rd.ApplyClipMask(graphicsState);

                                    GraphicsTempState.SafeDispose(gf1);
                                }
                            }
                            else
                            {
                                m_rd.SetClipRect(paneR_inner);

                                if (bQualityChanged)
                                {
                                    m_rd.ClearClipMask(lmtfs, 0);

                                    // Clip all to the current bounds
                                    GraphicsTempState gf1 = m_rd.CreateRectangleBatch(agent.BarData.Rectangles.ToArray(), ColorRD.White, ColorRD.White, GradientTypes.Linear, 
                                        (Single)agent.m_dBorderWidth, ColorRD.White);
                                    m_rd.DrawToClipMask(gf1);
                                    m_rd.ApplyClipMask(graphicsState);

                                    GraphicsTempState.SafeDispose(gf1);
                                }
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(paneR_inner);

                            if (bQualityChanged)
                            {
                                m_rd.ClearClipMask(lmtfs, 0);

                            // Clip all to the current bounds
                            GraphicsTempState gf1 = m_rd.CreateRectangleBatch(agent.BarData.Rectangles.ToArray(), ColorRD.White, ColorRD.White, GradientTypes.Linear, 
                                (Single)agent.m_dBorderWidth, ColorRD.White);
                                m_rd.DrawToClipMask(gf1);
                                m_rd.ApplyClipMask(graphicsState);

                                GraphicsTempState.SafeDispose(gf1);
                            }
                        }

                        // Draw bars
                        DrawIndexedBars(agent.BarData.Rectangles, agent.BarData.Fills, 0.0d, (Single)agent.m_dBorderWidth, agent.BorderColorInternal, bQualityChanged, BorderType.Inner);

                        if (bQualityChanged)
                        {
                            m_rd.RestoreClipMask();
                        }

                        // The unblended colours are put back once the bars are drawn, so the
                        // highlight lasts only for this draw. The series fill itself also gets c1
                        // and c2 back. This must stay after DrawIndexedBars, otherwise the
                        // highlight never shows.
                        if (bSeriesHighlighted)
                        {
                            agent.m_fill.ColorInternal = c1;
                            agent.m_fill.GradientColorInternal = c2;
                            for (Int32 i = 0; i < iFillCount; i++)
                            {
                                agent.BarData.Fills[i].ColorInternal = c1;
                                agent.BarData.Fills[i].GradientColorInternal = c2;

                                agent.BarData.Fills[i].m_bitmapFill.OverlayColorInternal = seriesFillColor;
                            }
                        }
                    } // if count

                    GraphicsTempState.SafeDispose(graphicsState);


                    // LABELS
                    for (Int32 i = 0; i < iBarCount; i++)
                    {
                        RectangleRD bar = agent.BarData.Rectangles[i];
                        Int32 iDataIndex = agent.BarData.DataIndices[i];
                        // A negative data index means no source value was recorded for the bar, so
                        // the bar's own position i is used. This requires m_aValues to have at
                        // least iBarCount entries.
                        if (iDataIndex < 0)
                        {
                            iDataIndex = i;
                        }

                        // Check for empty strings using "Length" because it is faster than string comparison
                        if (agent.m_labelStyle.m_bVisible && agent.m_aValues[iDataIndex].Text != null && agent.m_aValues[iDataIndex].Text.Length > 0)
                        {
                            Double valueWorld = agent.m_aValues[iDataIndex].Value;
                            Alignment valueAlign = Alignment.Center;
                            Alignment aiVertAlignment = Alignment.Center;
                            Int32 barMarkerPointXInt = 0;
                            Single barMarkerPointYFloat = 0.0f;
                            Boolean bYAreaInGraphRectangle = false;

                            // Example for BarTop: bar.Y = 50.6, distance 3, an Outer border of
                            // width 1.5. Outside placement gives 51 - 3 - 1.5 = 46.5 with Near
                            // alignment. Inside placement gives 51 + 3 + 1.5 = 55.5 with Far
                            // alignment.
                            if (agent.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarTop)
                            {
                                barMarkerPointYFloat = MathRoutines.RoundToInt(bar.Y);
                                if (agent.m_labelStyle.m_bOutside)
                                {
                                    aiVertAlignment = Alignment.Near;
                                    barMarkerPointYFloat -= agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat -= (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    aiVertAlignment = Alignment.Far;
                                    barMarkerPointYFloat += agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat += (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (agent.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                            {
                                barMarkerPointYFloat = MathRoutines.RoundToInt(bar.Y + bar.Height / 2.0f);
                                aiVertAlignment = Alignment.Center;
                            }
                            else if (agent.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                            {
                                barMarkerPointYFloat = MathRoutines.RoundToInt(bar.Y + bar.Height);
                                if (agent.m_labelStyle.m_bOutside)
                                {
                                    aiVertAlignment = Alignment.Far;
                                    barMarkerPointYFloat += agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat += (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    aiVertAlignment = Alignment.Near;
                                    barMarkerPointYFloat -= agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat -= (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (agent.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                            {
                                // Segment alignments anchor to the Y axis segment instead of the
                                // bar. They set bYAreaInGraphRectangle, so the clip rectangle is
                                // swapped for RectangleRD.Empty while this label is handled and is
                                // put back afterwards.
                                bYAreaInGraphRectangle = true;
                                barMarkerPointYFloat = ftop_y;
                                if (agent.m_labelStyle.m_bOutside)
                                {
                                    aiVertAlignment = Alignment.Near;
                                    barMarkerPointYFloat -= agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat -= (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    aiVertAlignment = Alignment.Far;
                                    barMarkerPointYFloat += agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat += (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else if (agent.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                            {
                                bYAreaInGraphRectangle = true;
                                // Example: a segment top of 200 and a height of 150 put the anchor
                                // at 350 before the distance and border are applied.
                                barMarkerPointYFloat = ftop_y + fHeightAxis;
                                if (agent.m_labelStyle.m_bOutside)
                                {
                                    aiVertAlignment = Alignment.Far;
                                    barMarkerPointYFloat += agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat += (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    aiVertAlignment = Alignment.Near;
                                    barMarkerPointYFloat -= agent.m_labelStyle.m_iDistance;
                                    if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        barMarkerPointYFloat -= (Single)agent.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }

                            Boolean bXAreaInGraphRectangle = false;
                            if (agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                barMarkerPointXInt = MathRoutines.RoundToInt(bar.X + bar.Width / 2.0f);
                                valueAlign = Alignment.Center;
                            }
                            else
                            {
                                Boolean bAlignLeft = false;

                                // With Overlap stacking the side depends on the bar's direction.
                                // For values of 0 or more, BarLeft takes the left edge on a normal
                                // X axis and the right edge on a reversed one, and BarRight does
                                // the opposite. A negative value swaps the side, so BarLeft with a
                                // value of -3 on a normal axis goes to the right edge.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarStacking.Overlap)
                                {
                                    // If alignment is LEFT, place bar left, if RIGHT, place bar right
                                    if (
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft &&
                                            !agent.AxisXInternal.m_bReversed &&
                                            0.0d <= valueWorld
                                        )
                                        ||
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft &&
                                            agent.AxisXInternal.m_bReversed &&
                                            valueWorld < 0.0d
                                        )
                                        ||
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight &&
                                            agent.AxisXInternal.m_bReversed &&
                                            0.0d <= valueWorld
                                        )
                                        ||
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight &&
                                            !agent.AxisXInternal.m_bReversed &&
                                            valueWorld < 0.0d
                                        )
                                    )
                                    {
                                        bAlignLeft = true;
                                    }
                                    else
                                    {
                                        bAlignLeft = false;
                                    }
                                }
                                else
                                {
                                    // Without Overlap the sign of the value is ignored. The label
                                    // takes the left edge for BarLeft on a normal axis or BarRight
                                    // on a reversed one. These labels are also marked for deferred
                                    // drawing.
                                    if (
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft &&
                                            !agent.AxisXInternal.m_bReversed
                                        )
                                        ||
                                        (
                                            agent.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight &&
                                            agent.AxisXInternal.m_bReversed
                                        )
                                    )
                                    {
                                        bAlignLeft = true;
                                    }
                                    else
                                    {
                                        bAlignLeft = false;
                                    }

                                    bXAreaInGraphRectangle = true;
                                }

                                // Example: bar.X = 100.4, distance 4, an Outer border of width
                                // 2.7, outside placement gives 100 - 4 - 2 = 94. The border width
                                // is truncated to an integer for X, while the Y placement keeps it
                                // as Single.
                                if (bAlignLeft)
                                {
                                    barMarkerPointXInt = MathRoutines.RoundToInt(bar.X);
                                    if (agent.m_labelStyle.m_bOutside)
                                    {
                                        valueAlign = Alignment.Near;
                                        barMarkerPointXInt -= agent.m_labelStyle.m_iDistance;
                                        if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            barMarkerPointXInt -= (Int32)agent.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        valueAlign = Alignment.Far;
                                        barMarkerPointXInt += agent.m_labelStyle.m_iDistance;
                                        if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            barMarkerPointXInt += (Int32)agent.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                else
                                {
                                    barMarkerPointXInt = MathRoutines.RoundToInt(bar.X + bar.Width);
                                    if (agent.m_labelStyle.m_bOutside)
                                    {
                                        valueAlign = Alignment.Far;
                                        barMarkerPointXInt += agent.m_labelStyle.m_iDistance;
                                        if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            barMarkerPointXInt += (Int32)agent.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        valueAlign = Alignment.Near;
                                        barMarkerPointXInt -= agent.m_labelStyle.m_iDistance;
                                        if (agent.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            barMarkerPointXInt -= (Int32)agent.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                            }

                            // The user offset is added last, after alignment, distance and border,
                            // so it shifts the label the same way for every placement.
                            barMarkerPointXInt += agent.m_labelStyle.m_offset.m_iX;
                            barMarkerPointYFloat += agent.m_labelStyle.m_offset.m_iY;

                            // Drawing label
                            // Take out label clip area if bars are clipped in stack segment
                            RectangleRD oldClipRectBeforeLabels = RectangleRD.Empty;
                            // For segment-anchored labels the current clip is saved and replaced.
                            // All other labels are clipped to the pane while their position is
                            // checked.
                            if (bYAreaInGraphRectangle)
                            {
                                oldClipRectBeforeLabels = m_rd.GetClipRect();
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rd.SetClipRect(paneR_inner);
                            }

                            List<TextPointer> listLabelTextLines = new List<TextPointer>();
                            LabelStyle labelStyle = agent.m_labelStyle.FontInternal;

                            // If text has not been measured at all
                            // Or if font is changed - remeasure text size.
                            if (
                                agent.m_aValues[iDataIndex].CachedTextRect == RectangleRD.Empty
                                ||
                                agent.m_aValues[iDataIndex].CachedFontHash != labelStyle.FontHash
                                )
                            {
                                // Text size is cached on each value together with the hash of the
                                // font it was measured with. Measuring happens only when no size
                                // is cached or the font hash differs.
                                agent.m_aValues[iDataIndex].CachedTextRect = lmtgt(agent.m_aValues[iDataIndex].Text, labelStyle);
                                agent.m_aValues[iDataIndex].CachedFontHash = labelStyle.FontHash;
                            }

                            RectangleRD textRect = agent.m_aValues[iDataIndex].CachedTextRect;

                            TextPointer labelTextPointer = new TextPointer(agent, null, agent.m_aValues[iDataIndex].Text, new PointFloat(barMarkerPointXInt, barMarkerPointYFloat),
                                labelStyle, agent.m_labelStyle.ColorInternal, (TextAlignment)valueAlign,
                                (TextAlignment)aiVertAlignment, agent.m_labelStyle.m_dAngle, ref textRect, false);

                            PointFloat fPoint = GetRealLabelPosition(labelTextPointer, lmtgt);
                            // The draw box is centred on the point returned by
                            // GetRealLabelPosition. Example: a point of (120, 40) with a 30 x 12
                            // text gives a box from (105, 34) to (135, 46).
                            RectangleRD textDrawBox = new RectangleRD(
                                fPoint.X - textRect.Width / 2, fPoint.Y - textRect.Height / 2, textRect.Width, textRect.Height);
                            // Horizontal culling bounds default to the left margin and lmtct. They
                            // are replaced by the window bounds when windowXYaxisesMinMax is
                            // given.
                            Single paneClippingStart = m_viewXY.m_iMarginLeft;
                            Single paneClippingEnd = lmtct;

                            if (windowXYaxisesMinMax != null)
                            {
                                paneClippingStart = windowXYaxisesMinMax.m_windowBounds.Left;
                                paneClippingEnd = windowXYaxisesMinMax.m_windowBounds.Right;
                            }

                            // A label is skipped when its box lies outside the horizontal clipping
                            // range or vertically outside the pane. On a normal X axis a box that
                            // starts before paneClippingStart is dropped. On a reversed axis only
                            // a box that ends before it is dropped. With a start of 50, a box
                            // spanning 40..80 is dropped on a normal axis but kept on a reversed
                            // one.
                            Boolean bDrawPolygons = false;
                            if (axis_x.m_bReversed)
                            {
                                bDrawPolygons =
                                    (textDrawBox.Right < 0.0f || paneClippingEnd < textDrawBox.Left || textDrawBox.Right < paneClippingStart
                                        || textDrawBox.Bottom < fBottom || fTop2 < textDrawBox.Top);
                            }
                            else
                            {
                                bDrawPolygons =
                                    (textDrawBox.Right < 0.0f || paneClippingEnd < textDrawBox.Left || textDrawBox.Left < paneClippingStart
                                        || textDrawBox.Bottom < fBottom || fTop2 < textDrawBox.Top);
                            }

                            if (!bDrawPolygons)
                            {
                                //
                                // DEVNOTE: For some reason we must draw labels groups one-by-one.
                                //          Cannot collect everything to single list and remove repeated clipping/cull and all.
                                //
                                if (bXAreaInGraphRectangle)
                                {
                                    // DEVNOTE: Delay drawing the labels closer to end, must draw all repeated bars first.
                                    listLabeledBars.Add(agent);
                                    // Labels marked by bXAreaInGraphRectangle are queued with
                                    // their box, the saved clip and the restore flag instead of
                                    // being drawn now.
                                    listLabelRects.Add(textDrawBox);
                                    listLabelClipRects.Add(oldClipRectBeforeLabels);
                                    listLabelRestoreClip.Add(bYAreaInGraphRectangle);
                                }
                                else
                                {
                                    // Set clipping
                                    if (agent.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            // An immediate label background limited to the stack
                                            // segment is clipped to the segment cut to the label's
                                            // own box. Its text below uses the segment cut to the
                                            // pane.
                                            RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                            temp.IntersectWith(textDrawBox);
                                            m_rd.SetClipRect(temp);
                                        }
                                        else
                                        {
                                            m_rd.SetClipRect(paneR_inner);
                                        }
                                    }
                                    else
                                    {
                                        m_rd.SetClipRect(paneR_inner);
                                    }

                                    this.DrawLabelBackground(textDrawBox, new PointFloat(0.5f, 0.5f), agent.m_labelStyle.m_fill, !agent.m_labelStyle.m_bOutside,
                                        m_viewXY.RenderOptionsInternal, agent.m_labelStyle.m_dAngle,
                                        agent.m_labelStyle.m_border.m_style, (Single)agent.m_labelStyle.m_border.m_dWidth,
                                        agent.m_labelStyle.m_border.ColorInternal, agent.m_labelStyle.m_border.GradientColorInternal, 
                                        false,
                                        false);
                                }

                                // Put label shadow before text
                                if (agent.m_labelStyle.m_shadow != null)
                                {
                                    // Shadow texts go in before the label text, so one DrawTexts
                                    // call draws them underneath it.
                                    listLabelTextLines.AddRange(agent.m_labelStyle.m_shadow.CreateShadowTexts(labelTextPointer));
                                }
                                listLabelTextLines.Add(labelTextPointer);

                                // The queued text lines pair with the entries added above under
                                // the same condition, so the indices stay aligned.
                                if (bXAreaInGraphRectangle)
                                {
                                    // DEVNOTE: Delay drawing the labels closer to end, must draw all repeated bars first.
                                    listLabels.Add(listLabelTextLines);
                                }
                                else
                                {
                                    // Set clipping
                                    if (agent.m_bLimitYToStackSegment)
                                    {
                                        if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                                        {
                                            RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                            temp.IntersectWith(paneR_inner);
                                            m_rd.SetClipRect(temp);
                                        }
                                        else
                                        {
                                            m_rd.SetClipRect(paneR_inner);
                                        }
                                    }
                                    else
                                    {
                                        m_rd.SetClipRect(paneR_inner);
                                    }

                                    m_rd.DrawTexts(listLabelTextLines, false);
                                }
                            }

                            // Restore clip area after labels
                            if (bYAreaInGraphRectangle)
                            {
                                // The clip saved for a segment-anchored label is restored before
                                // the next bar is handled.
                                m_rd.SetClipRect(oldClipRectBeforeLabels);
                            }
                        } // if label visible
                    } // for i

                    // The clip rectangle saved before this series is restored, so the next series
                    // starts from the same state.
                    m_rd.SetClipRect(rd_clipArea_currBarseries);
                } // for

                // draw bar series labels
                if (0 < listLabeledBars.Count)
                {
                    // Deferred labels are drawn only after every series on this Y axis has drawn
                    // its bars, so bars of later series cannot cover them. Each label first draws
                    // its background, clipped to its own box (cut to the stack segment when the
                    // series is limited to it in a Stacked or Segmented layout), and then its
                    // text, clipped to the pane or to the segment.
                    for (Int32 i = listLabeledBars.Count, j = 0; j < i; j++)
                    {
                        BarSeries ds = listLabeledBars[j];
                        RectangleRD drr = listLabelRects[j];
                        List<TextPointer> ldd = listLabels[j];
                        Boolean bRestoreClip = listLabelRestoreClip[j];
                        RectangleRD rdycf = listLabelClipRects[j];

                        // Set clipping
                        if (ds.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                temp.IntersectWith(drr);
                                m_rd.SetClipRect(temp);
                            }
                            else
                            {
                                m_rd.SetClipRect(drr);
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(drr);
                        }

                        this.DrawLabelBackground(drr, new PointFloat(0.5f, 0.5f), ds.m_labelStyle.m_fill, !ds.m_labelStyle.m_bOutside,
                            m_viewXY.RenderOptionsInternal, ds.m_labelStyle.m_dAngle,
                            ds.m_labelStyle.m_border.m_style, (Single)ds.m_labelStyle.m_border.m_dWidth,
                            ds.m_labelStyle.m_border.ColorInternal, ds.m_labelStyle.m_border.GradientColorInternal,
                            false,
                            false);

                        // Set clipping
                        if (ds.m_bLimitYToStackSegment)
                        {
                            if (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented)
                            {
                                RectangleRD temp = new RectangleRD(paneR_inner.Left, ftop_y, paneR_inner.Width, fHeightAxis);
                                temp.IntersectWith(paneR_inner);
                                m_rd.SetClipRect(temp);
                            }
                            else
                            {
                                m_rd.SetClipRect(paneR_inner);
                            }
                        }
                        else
                        {
                            m_rd.SetClipRect(paneR_inner);
                        }

                        m_rd.DrawTexts(ldd, false);

                        if (bRestoreClip)
                        {
                            m_rd.SetClipRect(rdycf);
                        }
                    }
                }
            } // YAxis Loop
        }
    }
    #endregion
}
