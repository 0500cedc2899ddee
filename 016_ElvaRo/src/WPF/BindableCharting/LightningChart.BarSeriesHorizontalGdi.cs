/*
 * Draws every visible horizontal bar series tied to one X axis through the GDI renderer, one Y
 * axis at a time, after first filling the whole client area with white. For each Y axis it
 * collects the visible series bound to both this X axis and that Y axis and lets each one cancel
 * itself. It then builds bar group data, stores it on both axes, and paints in three passes:
 * shadows, then bars with any mouse highlight, then value labels. Labels of stacked bars that are
 * aligned to a bar side are held back until all series of that Y axis are painted, so they land on
 * top of every bar. Every pass changes the renderer's shared clip rectangle and stencil and
 * restores the clip it saved before going on.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization.Formatters.Binary;
using ElvaRo.Common;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingEngines.Gdi;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;
using ElvaRo.WPF.BindableCharting;
using System.Windows.Automation.Peers;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.BindableCharting.Axes;
using Microsoft.Win32;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// axisRange, when given, replaces the view's left margin and the client width as the
        /// horizontal bounds used to cull labels; clipRect is the plot area that bars, shadows and
        /// labels are clipped to.
        /// </summary>
        private void DrawBarSeriesHorizontalGDI(AxisX axisX, RectangleRD clipRect, AxisRange axisRange = null)
        {
            // Only a starting value: GetGraphSegmentTopAndHeight overwrites it for each Y axis
            // before it is read.
            Single dTopY = (float)clipRect.Left;

            // Layered is the default when the view has no axis layout object; Stacked and
            // Segmented layouts turn on per-segment clipping for series that limit Y to their
            // stack segment.
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;

            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // Fills the whole client area with white, so anything drawn earlier is wiped before
            // the bars are painted.
            m_rdGDI.MakeRectangle(new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH), 0d, ColorRD.White, ColorRD.White, 0d);

            // With no Y axis list the count is zero, the outer loop never runs, and only the white
            // background is drawn.
            int iYAxesC = (m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0);
            // True for every destination except SVG file output, despite the name. It only decides
            // whether the clip rectangle is set before the clip-area stencil is applied or after
            // it.
            Boolean bYAxesCountEqual1 = (m_dcGDI.m_destination != ElvaRo.Common.InternalEnums.Destination.FileSVG);

            for (int iYAxisIndex = 0; iYAxisIndex < iYAxesC; iYAxisIndex++)
            {
                AxisY axisY = m_viewXY.m_listYAxes[iYAxisIndex];

                List<BarSeries> aBarSeries = new List<BarSeries>();
                Single height;
                // dTopY and height receive this Y axis's graph segment, which later gives the
                // vertical extent of segment clipping and segment-anchored labels.
                axisY.GetGraphSegmentTopAndHeight(out dTopY, out height);

                // Largest value count among the collected series; it sets how many bar groups the
                // grouping step builds.
                Int32 iMaxPointCount = 0;
                // Screen X coordinate of value 0 on the X axis, passed on as the baseline that
                // horizontal bars extend from.
                Single dZero = axisX.ValueToCoord(0d, true);

                // Shared by all series in this pass and never reset, so once one series cancels
                // its rendering, every later series in the same Y-axis pass is skipped as well.
                Boolean cancel = false;
                Int32 iBarSeriesC = (m_viewXY.m_listBarSeries != null ? m_viewXY.m_listBarSeries.Count : 0);
                for (Int32 iBarSeriesIndex = 0; iBarSeriesIndex < iBarSeriesC; iBarSeriesIndex++)
                {
                    BarSeries barSeries = m_viewXY.m_listBarSeries[iBarSeriesIndex];
                    if (barSeries.m_bVisible)
                    {
                        if (barSeries != null)
                        {
                            // Refreshes the series' links to its owning view before its axis
                            // references are checked.
                            barSeries.SetSubNodeOwners(m_viewXY);
                        }
                        // A series whose X axis can't be resolved aborts the whole draw with a
                        // ChartException instead of being skipped.
                        if (!m_viewXY.CheckAndUpdateSeriesXAxis(barSeries))
                        {
                            throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid x-axis or index for BarSeries in when trying to draw.", false);
                        }
                        // Series bound to another X axis are left for that axis's call; series
                        // bound to another Y axis are left for that Y axis's iteration.
                        if (barSeries.m_axisX == axisX)
                        {
                            if (!m_viewXY.CheckAndUpdateSeriesYAxis(barSeries))
                            {
                                throw new ChartException(this, MessageType.InvalidAxisIndexForSeries, "Invalid y-axis or index for BarSeries in when trying to draw.", false);
                            }
                            if (barSeries.m_axisY == axisY)
                            {
                                // Lets subscribers cancel drawing of this series; cancel is passed
                                // by reference and read right after.
                                barSeries.RaiseBeforeSeriesRenderingEvent(ref cancel);
                                if (!cancel)
                                {
                                    // Last frame's rectangles are discarded so that the group
                                    // calculation below can rebuild them for this frame.
                                    barSeries.m_barRenderingData.m_rectangles.Clear();
                                    aBarSeries.Add(barSeries);
                                    Int32 iPointCount = barSeries.m_aValues.Count;
                                    if (iPointCount > iMaxPointCount)
                                    {
                                        iMaxPointCount = iPointCount;
                                    }
                                }
                            }
                        }
                    }
                }

                List<BarGroupData> listBarGroupData = new List<BarGroupData>();
                // Fills listBarGroupData with the groups for these series and returns the number
                // of bars in a segmented stack, which the width and data steps below both need.
                Int32 iBarsInSegmentedStack = GetBarSeriesGroupsHorizontal(aBarSeries, iMaxPointCount, ref listBarGroupData);

                // The Y axis keeps this frame's group list so other code can reach the bar groups
                // it owns.
                axisY.m_listBarGroupData = listBarGroupData;

                // Screen Y of the bottom edge of the plot area (client height minus bottom
                // margin), passed to the group width calculation.
                Int32 iYL0 = m_iClientSizeH - m_viewXY.m_iMarginBottom;
                Int32 iBarHP0 = CalculateBarSeriesGroupWidthHorizontal(axisY, iBarsInSegmentedStack, listBarGroupData, iYL0);

                // After this call the rectangle lists of the collected series, cleared above, are
                // read below as the bar geometry to paint and label.
                CalculateBarSeriesGroupDataHorizontal(axisX, axisY, iBarsInSegmentedStack, dZero, listBarGroupData, iBarHP0, axisRange);

                // Reset on every Y-axis pass, so after the loop these hold the first and last
                // groups of the last Y axis only, and stay null when that axis had no groups.
                axisX.m_barGroupDataFirst = null;
                axisX.m_barGroupDataLast = null;

                if (listBarGroupData.Count > 0)
                {
                    axisX.m_barGroupDataFirst = listBarGroupData[0];
                    axisX.m_barGroupDataLast = listBarGroupData[listBarGroupData.Count - 1];
                }

                #region DRAW SHADOWS

                // Plot bounds used to cull shadow rectangles and to drop labels that fall fully
                // above or below the plot.
                Single fLeft = clipRect.Left;
                Single fRight = clipRect.Right;
                Single fTop = clipRect.Top;
                Single fBottom = clipRect.Bottom;

                Int32 barSeriesCount = aBarSeries.Count;

                for (Int32 kindex0 = 0; kindex0 < barSeriesCount; kindex0++)
                {
                    BarSeries barSeries = aBarSeries[kindex0];

                    Int32 rectangleCount = barSeries.m_barRenderingData.m_rectangles.Count;

                    // Re-reads the segment for this series' Y axis, which equals axisY because
                    // only series bound to axisY were collected.
                    barSeries.m_axisY.GetGraphSegmentTopAndHeight(out dTopY, out height);

                    DrawDataGdi ddClipAreas = null;

                    if (barSeries.m_aClipAreas != null)
                    {
                        // Built from the X axis range and the segment, these areas are cut out of
                        // the stencil before the shadow is drawn so that no shadow is painted
                        // there.
                        ddClipAreas = MakeClipAreasDrawDataGDI(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, dTopY, height);
                    }

                    if (barSeries.m_shadow.m_bVisible)
                    {
                        RectangleRD oldClipRect = m_rdGDI.GetClipRect();

                        // One shadow rectangle per bar, shifted by the shadow offset; rectangles
                        // not filled below stay at zero size.
                        RectangleRD[] rectangles = new RectangleRD[rectangleCount];
                        for (Int32 i = 0; i < rectangleCount; i++)
                        {
                            RectangleRD rect = barSeries.m_barRenderingData.m_rectangles[i];

                            // Tests whether the union of the bar and its offset copy misses the
                            // plot. Example: Left 10, Right 50, X offset 5 and plot left 60 give
                            // max(55, 50) = 55 < 60, so the shadow is culled.
                            if (!(Math.Max(rect.Right + barSeries.m_shadow.m_offset.m_iX, rect.Right) < fLeft
                                            || fRight < Math.Min(rect.Left, rect.Left + barSeries.m_shadow.m_offset.m_iX)
                                            || Math.Max(rect.Bottom, rect.Bottom + barSeries.m_shadow.m_offset.m_iY) < fTop
                                            || fBottom < Math.Min(rect.Top, rect.Top + barSeries.m_shadow.m_offset.m_iY)))
                            {
                                rectangles[i].X = rect.X + barSeries.m_shadow.m_offset.m_iX;
                                rectangles[i].Y = rect.Y + barSeries.m_shadow.m_offset.m_iY;
                                rectangles[i].Width = rect.Width;
                                rectangles[i].Height = rect.Height;
                            }
                            else
                            {
                                // A culled shadow is kept in the array with zero width, so indexes
                                // still match the bars and nothing visible is drawn for it.
                                rectangles[i].Width = 0;
                            }
                        }
                        // The shadow color is used as fill, gradient and border color, with no
                        // gradient direction and zero border width, so each shadow is one flat
                        // block.
                        DrawDataGdi ddShadow = m_rdGDI.MakeRectListDrawData(rectangles,
                            barSeries.m_shadow.m_color,
                            barSeries.m_shadow.m_color,
                            RenderingDefinitions.Direction.None,
                            0f,
                            barSeries.m_shadow.m_color);

                        RectangleRD newClipRect;
                        // For shadows, clipping to the segment applies only in the Stacked layout;
                        // the bar pass below also applies it for Segmented.
                        if (barSeries.m_bLimitYToStackSegment && enumYAxesLayout == YAxesLayout.Stacked)
                        {
                            // The segment band spans the full plot width and is then cut to the
                            // plot, so the shadow can't leave either one.
                            RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                            r.Intersect(clipRect);
                            newClipRect = r;
                        }
                        else
                        {
                            newClipRect = clipRect;
                        }

                        // The order of clip and stencil differs between SVG file output and other
                        // destinations; the same split is repeated in the bar pass.
                        if (bYAxesCountEqual1)
                        {
                            m_rdGDI.SetClipRect(newClipRect);
                        }

                        if (ddClipAreas != null)
                        {
                            m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreas);
                            m_rdGDI.ApplyStencil();
                        }

                        if (!bYAxesCountEqual1)
                        {
                            m_rdGDI.SetClipRect(newClipRect);
                        }

                        m_rdGDI.DrawWithDrawData(ddShadow, true);
                        // Restores the clip saved before this shadow, so the next series starts
                        // from the same clip.
                        m_rdGDI.SetClipRect(oldClipRect);
                    }
                    else
                    {
                        // Drops any shadow draw data left from an earlier frame once the shadow is
                        // hidden.
                        barSeries.m_ddBarShadows = null;
                    }
                }

                #endregion

                #region DRAW BARS

                // These five lists run in parallel, one entry per deferred label, and are all read
                // with the same index after the series loop.
                List<List<BatchTextDrawItem>> listHorizontalBatchTextList = new List<List<BatchTextDrawItem>>();
                List<BarSeries> listHorizontalSeries = new List<BarSeries>();
                List<RectangleRD> listHorizontalTextBounds = new List<RectangleRD>();
                List<RectangleRD> listHorizontalOldClips = new List<RectangleRD>();
                List<Boolean> listHorizontalUsesSegmentClip = new List<bool>();

                for (Int32 barSeriesIndex = 0; barSeriesIndex < barSeriesCount; barSeriesIndex++)
                {
                    BarSeries barSeries = aBarSeries[barSeriesIndex];

                    Single top;
                    // Only height is used from this call; the top is read from dTopY, which
                    // already holds the same segment top.
                    barSeries.m_axisY.GetGraphSegmentTopAndHeight(out top, out height);

                    DrawDataGdi ddClipAreas = null;
                    if (barSeries.m_aClipAreas != null)
                    {
                        ddClipAreas = MakeClipAreasDrawDataGDI(barSeries, axisX.m_dMinimum, axisX.m_dMaximum, top, height);
                    }

                    RectangleRD oldClipRect = m_rdGDI.GetClipRect();

                    // The highlight state is stored on the series so it is known how the series
                    // was last painted.
                    Boolean isHighlighted = barSeries.IsHighlighted();
                    ColorRD colorBorderGradient = barSeries.m_colorBorder;
                    if (isHighlighted)
                    {
                        // The gradient result is not assigned, so the border keeps m_colorBorder;
                        // the bar draw call below is also given m_colorBorder directly.
                        colorBorderGradient.CalculateGradient(ColorRD.Black, 50);
                    }

                    barSeries.m_bIsDrawnHighlighted = isHighlighted;
                    Int32 rectangleCount = barSeries.m_barRenderingData.m_rectangles.Count;

                    // A series with no rectangles skips filling and drawing but still runs the
                    // label loop, which then does nothing.
                    if (0 < rectangleCount)
                    {
                        // set individual Fills for Bars, make it the default fill
                        while (barSeries.m_barRenderingData.m_fills.Count < rectangleCount)
                        {
                            // Pads the fill list with clones of the series fill until each
                            // rectangle has its own fill; fills already present keep their
                            // settings.
                            barSeries.m_barRenderingData.m_fills.Add(Fill.Clone(barSeries.m_fill, true));
                        }

                        // Extra fills past the rectangle count are removed, so fills and
                        // rectangles pair up one to one by index.
                        if (barSeries.m_barRenderingData.m_fills.Count > barSeries.m_barRenderingData.m_rectangles.Count)
                        {
                            for (int i = barSeries.m_barRenderingData.m_rectangles.Count; i < barSeries.m_barRenderingData.m_fills.Count; i++)
                            {
                                barSeries.RemoveFills(barSeries.m_barRenderingData.m_rectangles.Count, barSeries.m_barRenderingData.m_fills.Count - barSeries.m_barRenderingData.m_rectangles.Count);
                            }
                        }

                        Int32 fillsCount = barSeries.m_barRenderingData.m_fills.Count;

                        // The series fill colors are saved here so that after a highlighted draw
                        // every per-bar fill can be reset to them.
                        ColorRD oldFillColor = barSeries.m_fill.m_color;
                        ColorRD oldFillGradientColor = barSeries.m_fill.m_colorGradient;
                        ColorRD oldFillImageTintColor = barSeries.m_fill.m_bitmapFill.m_imageTintColor;
                        GradientFill oldFillGradientFillType = barSeries.m_fill.m_enumGradientFillType;

                        #region MOUSE HIGHLIGHT

                        // SWITCH MOUSE HIGHLIGHT
                        if (isHighlighted)
                        {
                            if (barSeries.m_mouseHighlight == Highlight.Blink)
                            {
                                // Counts a running blink effect for this draw; the count grows by
                                // one for each blinking series drawn.
                                m_iActiveEffectCount++;
                                for (int fillIndex = 0; fillIndex < fillsCount; fillIndex++)
                                {
                                    // Each per-bar fill is mixed 50 with the blink gradient color,
                                    // starting from the series colors rather than the bar's own
                                    // fill.
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_color = oldFillColor.CalculateGradient(m_colorBlinkGradient, 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_colorGradient = oldFillGradientColor.CalculateGradient(m_colorBlinkGradient, 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor = oldFillImageTintColor.CalculateGradient(m_colorBlinkGradient, 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_enumGradientFillType = oldFillGradientFillType;
                                }
                            }
                            else if (barSeries.m_mouseHighlight == Highlight.Simple)
                            {
                                for (int fillIndex = 0; fillIndex < fillsCount; fillIndex++)
                                {
                                    // Simple highlight does the same 50 mix, but toward the
                                    // default simple-highlight color, and leaves the effect count
                                    // alone.
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_color = oldFillColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_colorGradient = oldFillGradientColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor = oldFillImageTintColor.CalculateGradient(DefaultColors.SimpleHighlightGradient.ToColorRD(), 50);
                                    barSeries.m_barRenderingData.m_fills[fillIndex].m_enumGradientFillType = oldFillGradientFillType;
                                }
                            }
                        }

                        #endregion

                        RectangleRD newClipRect;
                        // The bar pass clips to the segment in both Stacked and Segmented layouts
                        // when the series limits Y to its stack segment.
                        if (barSeries.m_bLimitYToStackSegment
                                    && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                            r.Intersect(clipRect);
                            newClipRect = r;
                        }
                        else
                        {
                            newClipRect = clipRect;
                        }

                        if (bYAxesCountEqual1)
                        {
                            m_rdGDI.SetClipRect(newClipRect);
                        }

                        if (ddClipAreas != null)
                        {
                            m_rdGDI.ExcludeDrawDataFromStencil(ddClipAreas);
                            m_rdGDI.ApplyStencil();
                        }

                        if (!bYAxesCountEqual1)
                        {
                            m_rdGDI.SetClipRect(newClipRect);
                        }

                        // Bars are painted with their per-bar fills and the series border width
                        // and color; nothing has been changed on the series' own border value.
                        DrawRectListColorFilledGDI(barSeries.m_barRenderingData.m_rectangles, barSeries.m_barRenderingData.m_fills, 0,
                            (Single)barSeries.m_dBorderWidth, barSeries.m_colorBorder, false);

                        // Undoes the highlight by writing the saved series colors back into every
                        // per-bar fill, and into the series fill too.
                        if (isHighlighted)
                        {
                            barSeries.m_fill.m_color = oldFillColor;
                            barSeries.m_fill.m_colorGradient = oldFillGradientColor;

                            for (int fillIndex = 0; fillIndex < fillsCount; fillIndex++)
                            {
                                barSeries.m_barRenderingData.m_fills[fillIndex].m_color = oldFillColor;
                                barSeries.m_barRenderingData.m_fills[fillIndex].m_colorGradient = oldFillGradientColor;
                                barSeries.m_barRenderingData.m_fills[fillIndex].m_bitmapFill.m_imageTintColor = oldFillImageTintColor;
                            }
                        }
                    }

                    // draw labels

                    for (Int32 rectangleIndex = 0; rectangleIndex < rectangleCount; rectangleIndex++)
                    {
                        RectangleRD rect = barSeries.m_barRenderingData.m_rectangles[rectangleIndex];

                        // Bars narrower than one pixel get no label.
                        if (rect.Width < 1f)
                        {
                            continue;
                        }

                        // A negative data index means the rectangle has no explicit data point, so
                        // the rectangle's own index is used to look up the value.
                        Int32 pointIndex = barSeries.m_barRenderingData.m_dataIndexs[rectangleIndex];
                        if (pointIndex < 0)
                        {
                            pointIndex = rectangleIndex;
                        }

                        // Labels are drawn only when the label style is visible and the point has
                        // non-empty text; the point's value decides bar direction below.
                        if (barSeries.m_labelStyle.m_bVisible && barSeries.m_aValues[pointIndex].Text != null && barSeries.m_aValues[pointIndex].Text.Length > 0)
                        {
                            Double dTextYValue = barSeries.m_aValues[pointIndex].Value;

                            Alignment titleHorizAlign = Alignment.Center;
                            Alignment titleVertAlign = Alignment.Center;

                            Int32 textPointX = 0;
                            Single textPointY = 0;

                            Boolean drawClipping = false;
                            // The label's anchor Y comes from the bar or the segment edge. Outside
                            // puts it past that edge and inside puts it within. Example: AboveBar
                            // outside with Y 100, distance 4 and outer border width 2 gives 100 -
                            // 4 - 2 = 94, aligned Near.
                            if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.AboveBar)
                            {
                                textPointY = MathRoutines.RoundToInt(rect.Y);
                                if (barSeries.m_labelStyle.m_bOutside)
                                {
                                    titleVertAlign = Alignment.Near;
                                    textPointY -= barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        textPointY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                                else
                                {
                                    titleVertAlign = Alignment.Far;
                                    textPointY += barSeries.m_labelStyle.m_iDistance;
                                    if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                    {
                                        textPointY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                    }
                                }
                            }
                            else
                            {
                                #region BarCenter & BarBottom
                                if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarCenter)
                                {
                                    // The vertical midpoint of the bar, rounded; the text is
                                    // centered on it with no distance or border shift.
                                    textPointY = MathRoutines.RoundToInt(rect.Y + rect.Height / 2f);
                                    titleVertAlign = Alignment.Center;
                                }
                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.BarBottom)
                                {
                                    // The bottom edge of the bar. Outside moves down, past it,
                                    // aligned Far; inside moves up, aligned Near.
                                    textPointY = MathRoutines.RoundToInt(rect.Y + rect.Height);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        titleVertAlign = Alignment.Far;
                                        textPointY += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        titleVertAlign = Alignment.Near;
                                        textPointY -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                #endregion

                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentTop)
                                {
                                    // Segment-anchored labels save the current clip so it can be
                                    // restored after their text is drawn.
                                    drawClipping = true;
                                    // Anchored to the top of the Y-axis segment rather than to the
                                    // bar, so all labels of the segment line up along that edge.
                                    textPointY = dTopY;
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        titleVertAlign = Alignment.Near;
                                        textPointY -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        titleVertAlign = Alignment.Far;
                                        textPointY += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                else if (barSeries.m_labelStyle.m_enumVertAlign == BarsTitleVerticalAlign.StackSegmentBottom)
                                {
                                    drawClipping = true;
                                    // Anchored to the bottom edge of the segment (top plus
                                    // height), with the same outside and inside rules as a bar
                                    // bottom.
                                    textPointY = dTopY + height;
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        titleVertAlign = Alignment.Far;
                                        textPointY += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY += (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        titleVertAlign = Alignment.Near;
                                        textPointY -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointY -= (float)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                            }

                            // Set only for stacked bars with a side alignment; those labels are
                            // queued and drawn after every series of this Y axis.
                            bool drawLabelsWithOutsideRotatedAlignment = false;

                            if (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarCenter)
                            {
                                // The horizontal midpoint of the bar, rounded; the label is
                                // centered on it.
                                textPointX = MathRoutines.RoundToInt(rect.X + rect.Width / 2f);
                                titleHorizAlign = Alignment.Center;
                            }
                            else
                            {
                                bool positivelyDirected = false;

                                #region  Check bar directions in relation to axisX reversed
                                // Without stacking the side a label sits on depends on the value's
                                // sign and the axis direction. Example: BarLeft, axis not
                                // reversed, value 5 ≥ 0 gives true, so the label anchors at the
                                // bar's left edge.
                                if (m_viewXY.m_barViewOptions.m_enumStacking == BarsStacking.None)
                                {
                                    if ((barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.m_axisX.m_bReversed == false && 0d <= dTextYValue)
                                                || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.m_axisX.m_bReversed == true && dTextYValue < 0d)
                                                || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.m_axisX.m_bReversed == true && 0d <= dTextYValue)
                                                || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.m_axisX.m_bReversed == false && dTextYValue < 0))
                                    {
                                        positivelyDirected = true;
                                    }
                                }
                                else
                                {
                                    // With stacking the sign is ignored: only the alignment and
                                    // whether the axis is reversed pick the edge.
                                    positivelyDirected = (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarLeft && barSeries.m_axisX.m_bReversed == false)
                                                || (barSeries.m_labelStyle.m_enumHorizAlign == BarsTitleHorizontalAlign.BarRight && barSeries.m_axisX.m_bReversed == true);

                                    drawLabelsWithOutsideRotatedAlignment = true;
                                }
                                #endregion

                                if (positivelyDirected)
                                {
                                    // Anchored at the bar's left edge: outside moves further left,
                                    // aligned Near; inside moves right, aligned Far, into the bar.
                                    textPointX = MathRoutines.RoundToInt(rect.X);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        titleHorizAlign = Alignment.Near;
                                        textPointX -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            // The border width is cut to an integer here because
                                            // the X anchor is an Int32, while the Y anchor keeps
                                            // fractions.
                                            textPointX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        titleHorizAlign = Alignment.Far;
                                        textPointX += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                                else
                                {
                                    // Anchored at the bar's right edge: outside moves further
                                    // right, aligned Far; inside moves left, aligned Near.
                                    textPointX = MathRoutines.RoundToInt(rect.X + rect.Width);
                                    if (barSeries.m_labelStyle.m_bOutside)
                                    {
                                        titleHorizAlign = Alignment.Far;
                                        textPointX += barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointX += (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                    else
                                    {
                                        titleHorizAlign = Alignment.Near;
                                        textPointX -= barSeries.m_labelStyle.m_iDistance;
                                        if (barSeries.m_labelStyle.m_border.m_style == BorderType.Outer)
                                        {
                                            textPointX -= (int)barSeries.m_labelStyle.m_border.m_dWidth;
                                        }
                                    }
                                }
                            }

                            // The user offset from the label style is added last, after alignment,
                            // distance and border have been applied.
                            textPointX += barSeries.m_labelStyle.m_offset.m_iX;
                            textPointY += barSeries.m_labelStyle.m_offset.m_iY;

                            // Holds the clip to restore after drawing; it is read only when
                            // drawClipping is set.
                            RectangleRD prevClipRect = GDIRectFEmpty;

                            if (drawClipping)
                            {
                                prevClipRect = m_rdGDI.GetClipRect();
                            }

                            List<BatchTextDrawItem> listBatchTexts = new List<BatchTextDrawItem>();
                            // Labels use a font at 90 percent of the style's font size, and both
                            // measurements below use that smaller font.
                            SharedFont smallerLabelFont = new SharedFont(barSeries.m_labelStyle.m_font, barSeries.m_labelStyle.m_font.Size * 0.9f);
                            // The style's stored text measurement is swapped for this label's size
                            // and put back once the label is drawn.
                            RectangleRD dummyR = barSeries.m_labelStyle.m_rectTextMeasured;
                            // The measured rectangle is passed by reference into the batch item
                            // and also gives the width and height of the label bounds.
                            barSeries.m_labelStyle.m_rectTextMeasured = m_measureString(barSeries.m_aValues[pointIndex].Text, smallerLabelFont);
                            BatchTextDrawItem bti0 = new BatchTextDrawItem(barSeries, null, barSeries.m_aValues[pointIndex].Text, (new PointFloat(textPointX, textPointY)).ToRenderingType(), smallerLabelFont,
                                barSeries.m_labelStyle.m_color, (RenderingDefinitions.Alignment)titleHorizAlign, (RenderingDefinitions.Alignment)titleVertAlign,
                                barSeries.m_labelStyle.m_dAngle, ref barSeries.m_labelStyle.m_rectTextMeasured);

                            bti0.m_rectFTextMeasured = m_measureString(barSeries.m_aValues[pointIndex].Text, smallerLabelFont);
                            // The rotation-aware center point of the text; the bounds rectangle is
                            // centered on it with the measured size.
                            PointFloat p = CalcCenterPointOfBatchTextDrawItem(bti0, m_measureString).ToChartType();

                            RectangleRD rectBoundsF = new RectangleRD(p.X - barSeries.m_labelStyle.m_rectTextMeasured.Width/2,
                                                                        p.Y - barSeries.m_labelStyle.m_rectTextMeasured.Height/2,
                                                                        barSeries.m_labelStyle.m_rectTextMeasured.Width, barSeries.m_labelStyle.m_rectTextMeasured.Height);

                            // Without axisRange the label cull uses the view's left margin and the
                            // client width; with it, the range's draw rectangle.
                            float clientSizeWF = m_iClientSizeW;
                            Single leftF = m_viewXY.m_iMarginLeft;
                            if (axisRange != null)
                            {
                                leftF = axisRange.DrawRectangle.Left;
                                clientSizeWF = axisRange.DrawRectangle.Right;
                            }

                            // Drops labels that end left of 0, start past the right limit, start
                            // left of the left limit, or sit fully above or below the plot.
                            if (rectBoundsF.Right < 0 || clientSizeWF < rectBoundsF.Left || rectBoundsF.Left < leftF
                                        || rectBoundsF.Bottom < fTop || fBottom < rectBoundsF.Top)
                            {
                                //skip
                            }
                            else
                            {
                                if (drawLabelsWithOutsideRotatedAlignment)
                                {
                                    // A deferred label keeps its series, bounds, saved clip and
                                    // clip flag; its text list is added below, at the same index.
                                    listHorizontalSeries.Add(barSeries);
                                    listHorizontalTextBounds.Add(rectBoundsF);
                                    listHorizontalOldClips.Add(prevClipRect);
                                    listHorizontalUsesSegmentClip.Add(drawClipping);

                                }
                                else
                                {
                                    // The label background is clipped to its own bounds, further
                                    // cut to the segment band when the series is limited to its
                                    // segment.
                                    if (barSeries.m_bLimitYToStackSegment
                                        && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                                        r.Intersect(rectBoundsF);
                                        m_rdGDI.SetClipRect(r);
                                    }
                                    else
                                    {
                                        m_rdGDI.SetClipRect(rectBoundsF);
                                    }

                                    // Paints the label's rotated fill and border inside its
                                    // bounds; the inside flag is the negation of the outside
                                    // setting.
                                    DrawRectFillRotatedBorderedGDI(rectBoundsF, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
                                        barSeries.m_labelStyle.m_fill
                                                            , !barSeries.m_labelStyle.m_bOutside
                                                            , m_viewXY.m_drawRoundGraphRectInside
                                                            , barSeries.m_labelStyle.m_dAngle
                                                            , barSeries.m_labelStyle.m_border.m_style
                                                            , (float)barSeries.m_labelStyle.m_border.m_dWidth
                                                            , barSeries.m_labelStyle.m_border.m_color1
                                                            , barSeries.m_labelStyle.m_border.m_color2);
                                }

                                if (barSeries.m_labelStyle.m_shadow != null)
                                {
                                    // Shadow text items are added before the label itself, so they
                                    // are painted underneath it.
                                    listBatchTexts.AddRange(barSeries.m_labelStyle.m_shadow.MakeShadowBatchTextDrawItems(bti0));
                                }

                                listBatchTexts.Add(bti0);

                                if (drawLabelsWithOutsideRotatedAlignment)
                                {
                                    listHorizontalBatchTextList.Add(listBatchTexts);
                                }
                                else
                                {
                                    // Text is clipped to the plot, or to the segment band within
                                    // it, not to the label bounds used for the background.
                                    if (barSeries.m_bLimitYToStackSegment
                                            && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
                                    {
                                        RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                                        r.Intersect(clipRect);
                                        m_rdGDI.SetClipRect(r);
                                    }
                                    else
                                    {
                                        m_rdGDI.SetClipRect(clipRect);
                                    }

                                    m_rdGDI.DrawRotatedStringBatch(listBatchTexts);
                                }

                                // Puts back the style measurement saved earlier; a culled label
                                // skips this branch and so leaves this label's measurement in
                                // place.
                                barSeries.m_labelStyle.m_rectTextMeasured = dummyR;
                            }

                            if (drawClipping)
                            {
                                // Restores the clip saved for segment-anchored labels; other
                                // labels leave the clip as set and rely on the restore after the
                                // series.
                                m_rdGDI.SetClipRect(prevClipRect);
                            }
                        }
                    }

                    // Restores the clip saved before this series' bars, undoing the changes made
                    // by the bar and label steps.
                    m_rdGDI.SetClipRect(oldClipRect);

                    // Frees the series' per-frame draw data once its bars and labels have been
                    // painted.
                    barSeries.FreeDrawData(false);
                }

                // Deferred labels are drawn here, after every series of this Y axis, so no later
                // series' bars can cover them.
                if (0 < listHorizontalSeries.Count)
                {
                    Int32 i6 = listHorizontalSeries.Count;

                    for (int k2 = 0; k2 < i6; k2++)
                    {
                        BarSeries barSeries = listHorizontalSeries[k2];

                        // A series that lost its Y axis link is re-linked to the view before its
                        // segment is read.
                        if (barSeries.m_axisY == null)
                        {
                            barSeries.SetSubNodeOwners(m_viewXY);
                        }

                        if (barSeries.m_axisY != null)
                        {
                            // Reloads the segment of the label's series because dTopY may have
                            // been changed by earlier steps.
                            barSeries.m_axisY.GetGraphSegmentTopAndHeight(out dTopY, out height);
                        }

                        RectangleRD rectBoundsF = listHorizontalTextBounds[k2];
                        List<BatchTextDrawItem> listBatchTexts = listHorizontalBatchTextList[k2];
                        Boolean drawClipping = listHorizontalUsesSegmentClip[k2];
                        RectangleRD prevClipRect = listHorizontalOldClips[k2];

                        // Repeats the clipping used for labels drawn right away: the background
                        // goes to the label bounds, cut to the segment band when the series is
                        // limited to it.
                        if (barSeries.m_bLimitYToStackSegment
                                        && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                            r.Intersect(rectBoundsF);
                            m_rdGDI.SetClipRect(r);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rectBoundsF);
                        }

                        DrawRectFillRotatedBorderedGDI(rectBoundsF, (new PointFloat(0.5f, 0.5f)).ToRenderingType(),
                            barSeries.m_labelStyle.m_fill
                                                , !barSeries.m_labelStyle.m_bOutside
                                                , m_viewXY.m_drawRoundGraphRectInside
                                                , barSeries.m_labelStyle.m_dAngle
                                                , barSeries.m_labelStyle.m_border.m_style
                                                , (float)barSeries.m_labelStyle.m_border.m_dWidth
                                                , barSeries.m_labelStyle.m_border.m_color1
                                                , barSeries.m_labelStyle.m_border.m_color2);

                        // Text is clipped to the plot, or to the segment band within it, just like
                        // labels drawn right away.
                        if (barSeries.m_bLimitYToStackSegment
                                            && (enumYAxesLayout == YAxesLayout.Stacked || enumYAxesLayout == YAxesLayout.Segmented))
                        {
                            RectangleRD r = new RectangleRD(clipRect.Left, dTopY, clipRect.Width, height);
                            r.Intersect(clipRect);
                            m_rdGDI.SetClipRect(r);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(clipRect);
                        }

                        m_rdGDI.DrawRotatedStringBatch(listBatchTexts);

                        // Restores the clip saved when the label was queued; that clip was read
                        // before the series' own restore ran.
                        if (drawClipping)
                        {
                            m_rdGDI.SetClipRect(prevClipRect);
                        }
                    }
                }

                #endregion
            }
        }
    }
}
