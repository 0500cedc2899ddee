/*
 * Renders the 2D XY view's axis scale breaks, X-axis titles, polygon series with their titles and
 * line collections through the GDI renderer m_rdGDI. It also builds clip-area exclusion geometry,
 * both as a GDI primitive and as triangle draw data through m_rd. Draw2DPolygons rebuilds each
 * matching series and draws it under a clip rectangle, plus an optional excluded region from
 * CreateClipAreaGeometry. It then queues a title draw item that Draw2DPolygonTitle later draws
 * with its shadows. Per-title state passes between the two: the scaled font in anbyu, m_rectDraw
 * and m_rectTextMeasured, which Draw2DPolygonTitle resets after drawing.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.Common.InternalExtensions;
using ScaleBreak = ElvaRo.WPF.ChartingMVVM.Axes.ScaleBreak;
using global::System;
using global::System.Collections.Generic;
using global::System.Linq;
using global::System.Runtime.InteropServices;
using global::System.Runtime.CompilerServices;
using global::System.ComponentModel;
using global::System.ComponentModel.Design;
using global::System.Diagnostics;
using global::System.Windows;
using global::System.Windows.Controls;
using global::System.Windows.Input;
using global::System.Windows.Markup;
using global::System.Windows.Media;
using global::System.Windows.Media.Imaging;
using global::System.Windows.Shapes;
using global::System.Threading;
using tasni = ElvaRo.Common.InternalEnums.SeriesDrawingOrderFilter;
#pragma warning disable 108
// Suppress "Member hides inherited member; missing new keyword" warnings

namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Top level control for the chart, include all the chart settings and series.
    /// Supports 2D, 2.5D and 3D charts.
    /// </summary>		
    public sealed partial class LightningChart : ContentControl,
                                                                System.Windows.IWeakEventListener,
                                                                ElvaRo.WPF.ChartingMVVM.IChartNode,
                                                                ElvaRo.WPF.ChartingMVVM.IChartNodeInt,
                                                                IDisposable
    {

        /// <summary>
        /// Draws XAxis breaks as white graph background.
        /// Draws XAxis breaks on XY graph.
        /// </summary>
        private void Draw2DBreaks(AxisX axisX, tasqq parentXSeg, ScaleBreak breakRange)
        {
            // Get top and bottom edges of graph.
            float graphTop = this.m_viewXY.m_drawRoundGraphRect.Y;
            float graphBottom = this.m_viewXY.m_drawRoundGraphRect.Bottom;

            // Calc break left and right edges.
            float xStart = 0.0f;
            // In every branch below, xEnd - xStart ends up equal to width. The diagonal hatching
            // relies on this, since it gives each hatch line a rise equal to its run.
            float xEnd = 0.0f;
            // width starts as the gap in pixels. Only the nested branches keep it, and the
            // non-reversed nested branch first subtracts one. The outermost branches replace it
            // with a measured pixel width.
            float width = (float)breakRange.m_dGap;
            // A null parent segment means this break is anchored to a graph edge. Otherwise the
            // band sits directly against the parent segment's drawn rectangle, on the side given
            // by the axis direction.
            if (parentXSeg == null)
            {
                if (axisX.m_bReversed)
                {
                    // Reversed axis: the band runs from the pixel of m_dEnd to one pixel inside
                    // the right edge. Example: right edge 500 and mtyav 430 give xEnd 499, width
                    // 69 and xStart 430.
                    xEnd = this.m_viewXY.m_drawRoundGraphRect.Right - 1;
                    width = (float)(xEnd - axisX.mtyav(breakRange.m_dEnd, false, null));
                    xStart = xEnd - width;
                }
                else
                {
                    // Normal axis: the band starts at the graph's left X and ends at the pixel of
                    // m_dEnd. Example: X 50 and mtyav 120 give width 70 and xEnd 120.
                    xStart = this.m_viewXY.m_drawRoundGraphRect.X;
                    width = (float)(axisX.mtyav(breakRange.m_dEnd, false, null) - xStart);
                    xEnd = xStart + width;
                }
            }
            else // nested.
            {
                if (axisX.m_bReversed)
                {
                    // Reversed nested break: the band ends at the parent's left edge and extends
                    // one gap to the left. Example: left 300 and gap 10 give 290 to 300.
                    xStart = parentXSeg.DrawRectangle.Left - width;
                    xEnd = parentXSeg.DrawRectangle.Left;
                }
                else
                {
                    // Normal nested break: the band starts at the parent's right edge, and width
                    // drops by one before xEnd is derived. Example: right 200 and gap 10 give 200
                    // to 209.
                    xStart = parentXSeg.DrawRectangle.Right;
                    width--;
                    xEnd = xStart + width;
                }
            }

            // Three styles draw something: Fill and the two diagonal styles. None draws nothing,
            // and any other value only raises a message.
            if (breakRange.m_style == AxisRangeGapStyle.Fill)
            {
                ElvaRo.RenderingDefinitions.RectangleRD rect = new ElvaRo.RenderingDefinitions.RectangleRD();
                rect.X = xStart;
                rect.Width = width;
                rect.Y = this.m_viewXY.m_drawRoundGraphRect.Y;
                // The rectangle is one pixel shorter than the graph rectangle. A band with zero or
                // negative width is not filled.
                rect.Height = this.m_viewXY.m_drawRoundGraphRect.Height - 1;

                if (0 < rect.Width)
                {
                    this.FillRectangle(rect, breakRange.m_fill, true);
                }
            }
            else if (breakRange.m_style == AxisRangeGapStyle.DiagonalLineDown ||
                breakRange.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // Hatch lines start one gap above the graph top and step by spacing down to the
                // bottom, with two points per line. Example: top 20, bottom 220, gap 10 and
                // spacing 10 give tempY 10, (210/10 + 1) = 22 lines and 44 points.
                float spacing = (float)breakRange.m_dDiagonalLineSpacing;
                float tempY = (float)(graphTop - breakRange.m_dGap);
                ElvaRo.RenderingDefinitions.PointFloat[] lineGeometry = new ElvaRo.RenderingDefinitions.PointFloat[(int)((graphBottom - tempY) / spacing + 1) * 2];
                if (breakRange.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    // Differing from design, with single line, all lines
                    // drawn with this function forms a continuous parallel line.
                    tempY += width;
                }

                // Create parallel lines in graph range which are one spacing apart.
                for (int i = 0; i < lineGeometry.Length / 2; i++)
                {
                    // Each line runs from (xStart, tempY) to (xEnd, tempY + width) for Down, or to
                    // (xEnd, tempY - width) for Up. Because the band is exactly width wide, each
                    // line moves as far vertically as horizontally. Lines beyond the graph are
                    // trimmed later by the clip rectangle, not here.
                    lineGeometry[i * 2].X = xStart;
                    lineGeometry[i * 2].Y = tempY;
                    lineGeometry[i * 2 + 1].X = xEnd;
                    if (breakRange.m_style == AxisRangeGapStyle.DiagonalLineDown)
                    {
                        lineGeometry[i * 2 + 1].Y = tempY + width;
                    }
                    else
                    {
                        lineGeometry[i * 2 + 1].Y = tempY - width;
                    }
                    tempY += spacing;
                }

                // One line primitive holds every pair. It is built from the unclamped band, so the
                // clipping below crops the lines instead of reshaping them.
                RenderPrimitive e = this.m_rdGDI.CreateLine(lineGeometry, true,
                    (float)breakRange.m_lineStyle.m_dWidth, (global::ElvaRo.RenderingDefinitions.LinePattern)breakRange.m_lineStyle.m_enumPattern,
                    breakRange.m_lineStyle.m_iPatternScale, (global::ElvaRo.RenderingDefinitions.LineAntialias)breakRange.m_lineStyle.m_enumAntiAliasing,
                    breakRange.m_lineStyle.m_iColor, breakRange.m_lineStyle.m_lineState, false, false);

                // Right edge over graph.
                if (this.m_viewXY.m_drawRoundGraphRect.Right < xEnd)
                {
                    // This clamping changes only the clip rectangle built below. The line geometry
                    // already created keeps the full band.
                    xEnd = this.m_viewXY.m_drawRoundGraphRect.Right;
                }
                // Left edge over graph.
                if (xStart < this.m_viewXY.m_drawRoundGraphRect.Left)
                {
                    xStart = this.m_viewXY.m_drawRoundGraphRect.Left;
                }
                // Width
                if (xStart < xEnd)
                {
                    // The current clip is saved, narrowed to the band within the graph height (one
                    // pixel short), used for the draw, then restored, so later drawing is not
                    // confined to the band. A band wholly outside the graph skips this step.
                    RectangleRD origClip = this.m_rdGDI.GetClipRect();
                    this.m_rdGDI.SetClipRect(new RectangleRD(xStart, graphTop, xEnd - xStart, graphBottom - graphTop - 1));
                    this.m_rdGDI.DrawPrimitive(e, true); // draw lines inside.
                    this.m_rdGDI.SetClipRect(origClip);
                }
                // The primitive is disposed whether or not the band overlapped the graph.
                e.Dispose();
            }
            else if (breakRange.m_style != AxisRangeGapStyle.None)
            {
                // Any other non-None style draws nothing and produces an informational message
                // with the style value formatted into it.
                this.HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting,
                    this, string.Format(tastd.anfys(73748), breakRange.m_style), "", false, null);
            }
        }

        /// <summary>
        /// Adjusts and creates geometry for XAxis title.
        /// </summary>
        /// <returns>Positioned XAxis title geometry.</returns>
        private global::ElvaRo.RenderingDefinitions.BatchTextDrawItem Draw2DAxixTitle(AxisX axisX,
            AxisXTitle title, float titleVertPos,
            ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowGeometryVerts, bool bRowTitle = false)
        {
            // Determine title y-position.
            float titleYPos;
            int titleXPos;
            Alignment titleVAlign;
            // Vertical placement is measured from titleVertPos. Bottom puts the anchor the
            // distance plus one below with Far alignment, Center puts it on the position, and any
            // other value puts it the distance plus one above with Near alignment. Example:
            // position 300 and distance 5 give 306 below or 294 above.
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                // Underneath axis.
                titleYPos = (titleVertPos + title.m_iDistanceFromAxis + 1);
                titleVAlign = Alignment.Far;
                // Border belongs to real title object so
                // need to adjust shadow position.
                if (bRowTitle)
                {
                    // Only for a row title (bRowTitle) with an Outer border, the anchor moves
                    // further from the axis by the border width. Example: width 2 turns 306 into
                    // 308, or 294 into 292 in the above case.
                    if (title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    {
                        titleYPos += (float)title.m_border.m_dWidth;
                    }
                }
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                // On X-axis.
                titleYPos = titleVertPos;
                titleVAlign = Alignment.Center;
            }
            else
            {
                // Above axis.
                titleYPos = (titleVertPos - title.m_iDistanceFromAxis - 1);
                titleVAlign = Alignment.Near;
                // Border belongs to real title object so
                // need to adjust shadow position.
                if (bRowTitle)
                {
                    if (title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    {
                        titleYPos -= (float)title.m_border.m_dWidth;
                    }
                }
            }

            // Horizontal alignment.
            Alignment titleHAlign;
            // Horizontal: Left anchors one pixel inside the left margin with Far alignment, and
            // Right one pixel inside the right margin with Near. Center uses the midpoint between
            // the margins. Any other value centres the text on the pixel of m_dAlignToValue from
            // ValueToCoord.
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                titleXPos = (m_viewXY.m_iMarginLeft + 1);
                titleHAlign = Alignment.Far;
                // Border belongs to real title object so
                // need to adjust shadow position.
                if (bRowTitle)
                {
                    if (title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    {
                        titleXPos += (int)title.m_border.m_dWidth;
                    }
                }
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Integer midpoint between the two margin edges. Example: left margin 60, client
                // width 800 and right margin 40 give (60 + 800 - 40) / 2 = 410.
                titleXPos = (m_viewXY.m_iMarginLeft + this.m_iClientSizeW - m_viewXY.m_iMarginRight) / 2;
                titleHAlign = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                titleXPos = (this.m_iClientSizeW - m_viewXY.m_iMarginRight - 1);
                titleHAlign = Alignment.Near;
                // Border belongs to real title object so
                // need to adjust shadow position.
                if (bRowTitle)
                {
                    if (title.m_border != null && title.m_border.m_style == BorderType.Outer)
                    {
                        titleXPos -= (int)title.m_border.m_dWidth;
                    }
                }
            }
            else
            {
                // Aligned on value.

                titleXPos =
                    (int)axisX.ValueToCoord(title.m_dAlignToValue, true);
                titleHAlign = Alignment.Center;
            }

            // Y is rounded to the nearest pixel by adding 0.5 and truncating, so 305.6 becomes
            // 306. X is already an integer.
            PointFloat titlePt = new PointFloat(titleXPos, (int)(titleYPos + 0.5f));

            // Check for cached v-h-align values.
            if (title.m_bDraggedByUser)
            {
                // For a title the user dragged, CalculateTitlePosition replaces the computed point
                // and can change both alignments through the ref arguments.
                titlePt = this.CalculateTitlePosition(title, ref titleVAlign, ref titleHAlign);
            }

            // The title is passed both as owner and as related object. m_rectTextMeasured goes in
            // by ref, so the item and the title share that field.
            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleGeom = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(title, title, title.m_strTitleText, titlePt.RDConv(),
                title.m_font, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)titleHAlign, (global::ElvaRo.RenderingDefinitions.Alignment)titleVAlign, title.m_dAngle, ref title.m_rectTextMeasured);

            // Check for mouse highlight.
            if (title == this.m_viewXY.m_mousedObject.Item)
            {
                // The highlight colour applies only while this title is the moused object and its
                // highlight mode is not None.
                if (title.m_mouseHighlight != Highlight.None)
                {
                    titleGeom.m_color = this.GetHighlightColor(title);
                }
            }

            // Measure title rect. Create correct shadow only after this.
            titleGeom.m_rectFTextMeasured =
                this.amxcp(title.m_strTitleText, title.m_font);
            // Shadow items are appended to the caller's list ahead of the title item, so when the
            // list is drawn in order the title lands on top. The list is appended to, never
            // replaced, despite being passed by ref.
            shadowGeometryVerts.AddRange(
                title.m_shadow.CreateShadowTexts(titleGeom));
            shadowGeometryVerts.Add(titleGeom);

            // The returned item is the same object that was just appended to shadowGeometryVerts.
            return titleGeom;
        }

        /// <summary>
        /// Polygon series rendering to graph.
        /// </summary>
        private void Draw2DPolygons(AxisX axisX, tasni background, double xMin, double xMax, int depth, ElvaRo.RenderingDefinitions.RectangleRD graphClip)
        {
            // Only the Behind pass empties the queued title list, and the other pass appends to
            // it. A frame's titles therefore come from the Behind call and whatever non-behind
            // calls follow it.
            if (background == tasni.Behind)
            {
                this.m_viewXY.m_listPolygonSeriesTitles.Clear();
            }

            // A null series list counts as empty, and the method returns before touching any clip
            // state.
            int seriesCount = this.m_viewXY.m_listPolygonSeries == null ? 0 : this.m_viewXY.m_listPolygonSeries.Count;
            if (seriesCount < 1)
            {
                return;
            }


            // A copy of graphClip serves as each series' default clip. Stack-segment limiting
            // narrows a separate copy, so this one stays intact across series.
            RectangleRD rectBkg = new RectangleRD(graphClip.Location, graphClip.Size);

            // Check for series with custom Y layout.
            YAxesLayout yLayout = YAxesLayout.Layered;
            // Without an axis layout the layout is treated as Layered, and stack-segment limiting
            // never applies.
            if (this.m_viewXY.m_axisLayout != null)
            {
                yLayout = this.m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int i = 0; i < seriesCount; i++)
            {
                // Only series with non-negative X and Y axis indices are processed. Others are
                // skipped without touching their titles.
                PolygonSeries ser = this.m_viewXY.m_listPolygonSeries[i];

                // Get the next visible series.
                if (ser.m_iAssignXAxisIndex >= 0 && ser.m_iAssignYAxisIndex >= 0)
                {
                    // Assigned axes and ranges has precedence over YLayout
                    if (!ser.muant(this.m_viewXY))
                    {
                        // Axes are resolved again only when muant returns false for this view.
                        ser.SetSubNodeOwners(this.m_viewXY); // Get assigned axes.
                    }

                    // Check axes validity
                    if (!this.m_viewXY.CheckAndUpdateSeriesXAxis(ser))
                    {
                        // An invalid axis index throws ChartException, which ends this pass for
                        // all remaining series too.
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        tastd.anfys(73786), false);
                    }
                    if (!this.m_viewXY.CheckAndUpdateSeriesYAxis(ser))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                        tastd.anfys(73828), false);
                    }

                    // Check that series' axes are assigned.
                    if (ser.m_axisX == null || ser.m_axisY == null)
                    {
                        // A series whose axes are still unresolved after the checks is skipped
                        // quietly.
                        continue;
                    }

                    // The Behind pass takes only series with m_bBehind set, and the other pass
                    // only the rest, so each series is drawn in one of the two passes.
                    if (background == tasni.Behind)
                    {
                        // First add all the behind series.
                        if (!ser.m_bBehind)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        // Then add only the non-behind series.
                        if (ser.m_bBehind)
                        {
                            continue;
                        }
                    }

                    // Check whether series is visible.
                    if (!ser.m_bVisible)
                    {
                        // A hidden series has its title removed from the auto label locator, so a
                        // label placed earlier is not kept on screen.
                        this.m_viewXY.m_autoLabelLocator.RemoveTitle(ser.m_title);
                        continue;
                    }

                    // Check whether visible.
                    bool bOutOfRange = false;
                    // muaob reports through bOutOfRange. Series on another X axis, or flagged out
                    // of range, are skipped without removing their titles, because only series on
                    // the given axisX belong to this call.
                    ser.muaob(ref bOutOfRange);
                    if (ser.m_axisX != axisX || bOutOfRange)
                    {
                        continue;
                    }

                    // Series should be drawn
                    AxisY y0 = ser.m_axisY;
                    ElvaRo.RenderingDefinitions.RectangleRD axisRect = rectBkg;


                    // Check, whether there is a stack segment
                    // to limit the drawing area

                    float segTop;
                    float segmentHeight;
                    // The segment top and height are read once and reused for stack limiting,
                    // RebuildDrawData and the clip-area geometry.
                    y0.GetGraphSegmentTopAndHeight(out segTop, out segmentHeight);

                    if (ser.m_bLimitYToStackSegment)
                    {
                        // Limit only regarding Y

                        if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                        {
                            // In Stacked or Segmented layouts the clip is narrowed to the axis's Y
                            // segment and intersected with the background. Example: background
                            // (50, 20, 700, 400) with segment top 120 and height 100 gives (50,
                            // 120, 700, 100).
                            axisRect = new RectangleRD(rectBkg.Left, (int)segTop,
                                rectBkg.Width, (int)segmentHeight);

                            axisRect.Intersect(rectBkg);
                        }
                    }

                    // The series data is rebuilt for the current X range and segment before any of
                    // its draw data is read below.
                    ser.RebuildDrawData(segTop, segmentHeight, xMin, xMax, 0, this.m_viewXY.m_drawRoundGraphRectInside);
                    // Series is valid and visible at this point.

                    ser.m_bRefreshDraw = true;

                    // Check, whether series is visible.
                    int validIndex = ser.GetRenderDataIndex();

                    // Drawing and title placement happen only when m_bInsideStackSegment is set.
                    // Otherwise the title is removed from the auto label locator.
                    if (ser.m_bInsideStackSegment) // check, whether to draw polygon
                    {
                        // Draw only if the series is visible in clip area

                        bool bClipCropping = !(this.m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG);

                        // The order of the clip rectangle and the clip paths depends on the
                        // destination. For anything but SVG file output the rectangle is set
                        // before the clip paths are built, and for SVG it is set after.
                        if (bClipCropping)
                        {
                            // 2D graph, rendered with full window coords.
                            this.m_rdGDI.SetClipRect(axisRect);
                        }

                        if (ser.m_aClipAreas != null)
                        {
                            // The clip region covers the whole client area, and the clip-area
                            // rectangles are excluded from it. The polygon therefore paints
                            // everywhere except inside the series' clip areas.
                            RenderPrimitive geom1 = this.CreateClipAreaGeometry(ser, xMin, xMax, segTop, segmentHeight);

                            RenderPrimitive geom0 = this.m_rdGDI.CreateRectangle(new RectangleRD(0, 0, this.m_iClientSizeW, this.m_iClientSizeH), 0, ColorRD.White,
                                ColorRD.White, 0);

                            this.m_rdGDI.ResetClipPaths();
                            this.m_rdGDI.AddClipRegion(geom0);
                            this.m_rdGDI.AddExcludedRegion(geom1);
                            this.m_rdGDI.ApplyClipPaths();
                        }

                        if (!bClipCropping)
                        {
                            // 2D graph, rendered with full window coords.
                            this.m_rdGDI.SetClipRect(axisRect);
                        }

                        // A null or empty point array draws nothing, but the title is still
                        // positioned below.
                        if (ser.m_apolygonPointsXY != null && 0 < ser.m_apolygonPointsXY.Length)
                        {
                            RenderPrimitive geom = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Polygon);
                            geom.AddPoints(ser.m_apolygonPointsXY.ToRenderingType());
                            // The fill colour comes from m_fill, converted to a System.Drawing
                            // colour for the brush.
                            geom.FillBrush = new System.Drawing.SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(ser.m_fill.m_color));
                            this.m_rdGDI.DrawPrimitive(geom, true);
                            if (ser.m_bBorderVisible)
                            {
                                // Render outline.
                                // Default to highlight border width whenever series SemiTransparent and no NonHighlightOutlines
                                var geomOutline = this.m_rdGDI.CreateLine(ser.m_apolygonPointsXY.ToRenderingType(), false, ser.m_lineStyle, true);
                                // The outline is drawn after the fill so it lies on top. Both
                                // primitives are disposed right after use.
                                this.m_rdGDI.DrawPrimitive(geomOutline, true);
                                geomOutline.Dispose();
                            }
                            geom.Dispose();
                        }

                        if (ser.m_aClipAreas != null)
                        {
                            // Clip paths are reset after each series so the next series is not
                            // excluded by this series' areas. The clip rectangle stays as set.
                            this.m_rdGDI.ResetClipPaths();
                        }

                        // Polygon values are only available after the polygon has been rendered
                        if (ser.m_title.m_bVisible)
                        {
                            // Auto placement needs both the title's own flag and the locator's
                            // global switch.
                            bool bAutoDrop = ser.m_title.m_bAutoPlacement &&
                                this.m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

                            PolygonSeriesTitle title = ser.m_title;

                            Alignment titleVAlign = Alignment.Center;
                            Alignment titleHAlign = Alignment.Center;
                            PointFloat titlePt = new PointFloat(0.0f, 0.0f);

                            // With an Outer border, edge-aligned anchors move inward by the border
                            // width.
                            bool limitTitleInsideFlag = title.m_border.m_style == BorderType.Outer;
                            float borderSize = (float)title.m_border.m_dWidth;

                            float x = 0.0f;
                            float y = 0.0f;

                            if (ser.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                            {
                                // Left and Right keep the Center alignment set above; Top and
                                // Bottom align the text inward from the edge.
                                // Only the anchor point moves to the edge of ancvk[validIndex].
                                x = ser.m_rectBB[validIndex].Left;
                                // Example: bounding-box left 100 and border width 2 give x = 102.
                                if (limitTitleInsideFlag)
                                {
                                    x += borderSize;
                                }
                            }
                            else if (ser.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                            {
                                // The right edge is Left + Width. Example: left 100 and width 60
                                // give 160, or 158 with a border of 2.
                                x = ser.m_rectBB[validIndex].Left + ser.m_rectBB[validIndex].Width;
                                if (limitTitleInsideFlag)
                                {
                                    x -= borderSize;
                                }
                            }
                            else if (ser.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                            {
                                // Example: left 100 and width 60 give a centre x of 130.
                                x = ser.m_rectBB[validIndex].Left + ser.m_rectBB[validIndex].Width / 2;
                                titleHAlign = Alignment.Center;
                            }
                            else if (ser.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.CenterOfGravity)
                            {
                                // The anchor uses the series' centre of gravity instead of its
                                // bounding box.
                                x = ser.m_centerOfGravity.X;
                                titleHAlign = Alignment.Center;
                            }

                            // Example for Top: box top 40 and border width 2 give y = 42 with Far
                            // alignment.
                            if (ser.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                            {
                                y = ser.m_rectBB[validIndex].Top;
                                titleVAlign = Alignment.Far;
                                if (limitTitleInsideFlag)
                                {
                                    y += borderSize;
                                }
                            }
                            else if (ser.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                            {
                                y = ser.m_rectBB[validIndex].Top + ser.m_rectBB[validIndex].Height;
                                titleVAlign = Alignment.Near;
                                if (limitTitleInsideFlag)
                                {
                                    y -= borderSize;
                                }
                            }
                            else if (ser.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                            {
                                // Example: top 40 and height 80 give a centre y of 80.
                                y = ser.m_rectBB[validIndex].Top + ser.m_rectBB[validIndex].Height / 2;
                                titleVAlign = Alignment.Center;
                            }
                            else if (ser.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.CenterOfGravity)
                            {
                                y = ser.m_centerOfGravity.Y;
                                titleVAlign = Alignment.Center;
                            }

                            // The user offset is added after alignment, whichever case was taken.
                            x += title.m_offset.m_iX;
                            y += title.m_offset.m_iY;

                            titlePt = new PointFloat(x, y);

                            // Create general size estimate.
                            global::ElvaRo.RenderingDefinitions.SharedFont titleFont = title.m_font;
                            // The text is measured only when the cached rectangle is empty.
                            // Draw2DPolygonTitle resets it to Empty after drawing, so each frame
                            // measures again.
                            if (title.m_rectTextMeasured == RectangleRD.Empty)
                            {
                                // Get font rect estimate stored into title object.
                                // Text cached, no need to check AutoFormat.
                                title.m_rectTextMeasured =
                                    this.amxcp(title.m_strTitleText, titleFont);
                            }

                            // Check for cached v-h-align values.
                            if (title.m_bDraggedByUser)
                            {
                                // A dragged title takes its position and alignments from
                                // CalculateTitlePosition instead of the bounding-box anchor.
                                titlePt = this.CalculateTitlePosition(title, ref titleVAlign, ref titleHAlign);
                            }

                            // Auto font size not supported.
                            global::ElvaRo.RenderingDefinitions.SharedFont fScaledFont = new global::ElvaRo.RenderingDefinitions.SharedFont(titleFont, titleFont.Size * 0.9f);
                            // The title font is scaled to 90%, so 10 becomes 9. The scaled font is
                            // stored in anbyu for Draw2DPolygonTitle, and the measured rectangle
                            // is replaced by one taken with that font.
                            title.anbyu = fScaledFont;
                            title.m_rectTextMeasured = this.amxcp(title.m_strTitleText, fScaledFont);

                            // Create geometry.
                            global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleGeom = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(ser, title, title.m_strTitleText, titlePt.RDConv(),
                                fScaledFont, title.m_color, (global::ElvaRo.RenderingDefinitions.Alignment)titleHAlign, (global::ElvaRo.RenderingDefinitions.Alignment)titleVAlign, title.m_dAngle, ref title.m_rectTextMeasured);
                            // The draw item gets its own measurement with the scaled font,
                            // separate from the title's cached rectangle.
                            titleGeom.m_rectFTextMeasured = this.amxcp(title.m_strTitleText, fScaledFont);

                            // Measure release for drop node.
                            ElvaRo.RenderingDefinitions.PointFloat rectCenter = this.GetLabelPosition(
                                titleGeom, this.amxcp);
                            // A rectangle of the measured size is centred on GetLabelPosition's
                            // result. Example: centre (100, 50) and size 40 x 12 give left 80 and
                            // top 44.
                            RectangleRD rectCentered = new RectangleRD(rectCenter.X - title.m_rectTextMeasured.Width / 2,
                                rectCenter.Y - title.m_rectTextMeasured.Height / 2,
                                title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);

                            // Polygon title does not rotate.
                            title.m_rectDraw =  // info
                                new RectangleRD(
                                (int)rectCentered.Left, (int)rectCentered.Top,
                                (int)rectCentered.Width, (int)rectCentered.Height);


                            // m_rectDraw holds the truncated centred rectangle, which
                            // Draw2DPolygonTitle uses as the border box. Non-dragged titles with
                            // auto placement go to the locator, and all others go straight into
                            // m_listPolygonSeriesTitles at their computed position.
                            if (bAutoDrop && !title.m_bDraggedByUser)
                            {
                                // Add for auto-dropping.
                                this.m_viewXY.m_autoLabelLocator.AddItem(new AutoLabelItem(titleGeom));
                            }
                            else
                            {
                                this.m_viewXY.m_listPolygonSeriesTitles.Add(titleGeom);
                            }
                        }
                        else
                        {
                            // A title that is not visible is removed from the locator so no
                            // earlier placement lingers.
                            this.m_viewXY.m_autoLabelLocator.RemoveTitle(ser.m_title);
                        }
                    }
                    else
                    {
                        // A series outside its stack segment also loses its title from the
                        // locator.
                        this.m_viewXY.m_autoLabelLocator.RemoveTitle(ser.m_title);
                    }
                }
            }
        }

        /// <summary>
        /// Creates clip-area geometry for the series.
        /// </summary>
        private RenderPrimitive CreateClipAreaGeometry(SeriesBaseXY ser, double xMin, double xMax, float segTop, float segmentHeight)
        {
            // muanx is called before muanm is read. A null list makes clipAreas null through the
            // null-conditional, and the method returns null.
            ser.muanx(); ClipArea[] clipAreas = ser.muanm?.ToArray();
            // Returns null when there are no areas or either axis is missing. Draw2DPolygons and
            // Draw2DLineCollections pass the result on to AddExcludedRegion as is.
            if (clipAreas == null || ser.m_axisX == null || ser.m_axisY == null)
            {
                return null;
            }

            int clipAreaCount = clipAreas.Length;
            if (clipAreaCount == 0)
            {
                return null;
            }

            // Y-axis range.
            double yMin = ser.m_axisY.m_dMinimum;
            // Y ranges are tested against the Y axis minimum and maximum, and X ranges against the
            // xMin and xMax arguments.
            double yMax = ser.m_axisY.m_dMaximum;

            RenderPrimitive geom1 = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Rectangles);

            // Each area has two slots. Only kept ranges fill them, and indexX and indexY count the
            // used slots.
            double[] arrX = new double[clipAreaCount * 2];
            double[] arrY = new double[clipAreaCount * 2];

            int indexX = 0;
            int indexY = 0;

            double start, end;

            // Graph edges, extended by one pixel.
            float graphTop = m_viewXY.m_drawRoundGraphRect.Top - 1;
            float graphBottom = m_viewXY.m_drawRoundGraphRect.Bottom + 1;
            float graphLeft = m_viewXY.m_drawRoundGraphRect.Left - 1;
            float graphRight = m_viewXY.m_drawRoundGraphRect.Right + 1;

            for (int i = 0; i < clipAreaCount; i++)
            {
                start = clipAreas[i].Begin;
                end = clipAreas[i].End;
                ClipDirection d = clipAreas[i].ClipDirection;
                if (d == ClipDirection.X)
                {
                    // A range is skipped only when both ends lie on the same side outside the
                    // visible span, so partial overlaps are kept. Example: with xMin 0 and xMax
                    // 10, (-3, 4) is kept and (12, 15) is skipped. Areas of any other direction
                    // are ignored.
                    if (start < xMin && end < xMin || xMax < start && xMax < end)
                    {
                        continue;
                    }
                    arrX[indexX++] = start;
                    arrX[indexX++] = end;
                }
                else if (d == ClipDirection.Y)
                {
                    if (start < yMin && end < yMin || yMax < start && yMax < end)
                    {
                        continue;
                    }
                    arrY[indexY++] = start;
                    arrY[indexY++] = end;
                }
            }

            // Pixel coordinates of X clip ranges.
            float[] geometry = null;

            // Pixel coordinates of Y clip ranges.
            float[] geometry1 = null;


            // Two points are stored per kept range, whichever direction it has.
            ElvaRo.RenderingDefinitions.PointFloat[] allArea =
                new ElvaRo.RenderingDefinitions.PointFloat[((indexX + indexY) / 2) * 2];

            int allAreaCount = 0;

            // Add top/bottom areas.
            if (0 < indexX)
            {
                // The array is trimmed so the conversion sees only the kept values.
                if (indexX != clipAreaCount * 2) System.Array.Resize(ref arrX, indexX);

                // mtyaw turns the X values into pixels. Each pixel pair can come back in either
                // order, so it is sorted into min and max.
                geometry = ser.m_axisX.mtyaw(arrX, xMin, xMax);

                float min;
                float max;

                for (int i = 0; i < indexX; i += 2)
                {
                    if (geometry[i] < geometry[i + 1])
                    {
                        min = geometry[i];
                        max = geometry[i + 1];
                    }
                    else
                    {
                        min = geometry[i + 1];
                        max = geometry[i];
                    }

                    // Both ends are pinned to plus or minus 1,000,000 pixels before use.
                    this.ClampToClipCoordinates(ref min, ref max);

                    // Each X range is stored in the Rectangles primitive as the point pair (min,
                    // graphTop) and (max, graphBottom), spanning the full graph height.
                    allArea[allAreaCount].X = min;
                    allArea[allAreaCount++].Y = graphTop;

                    allArea[allAreaCount].X = max;
                    allArea[allAreaCount++].Y = graphBottom;
                }
            }

            // Add left/right areas.
            if (0 < indexY)
            {
                if (indexY != clipAreaCount * 2) System.Array.Resize(ref arrY, indexY);

                // Y values are converted with the same segment top and height the series was drawn
                // with.
                geometry1 = ser.m_axisY.ValuesToCoordsInternal(arrY, segTop, segmentHeight, false);

                float min;
                float max;

                for (int i = 0; i < indexY; i += 2)
                {
                    if (geometry1[i] < geometry1[i + 1])
                    {
                        min = geometry1[i];
                        max = geometry1[i + 1];
                    }
                    else
                    {
                        min = geometry1[i + 1];
                        max = geometry1[i];
                    }

                    this.ClampToClipCoordinates(ref min, ref max);

                    // Each Y range is stored as (graphLeft, min) and (graphRight, max), spanning
                    // the full graph width.
                    allArea[allAreaCount].X = graphLeft; // prevent leak.
                    allArea[allAreaCount++].Y = min;

                    allArea[allAreaCount].X = graphRight;
                    allArea[allAreaCount++].Y = max;
                }
            }

            // The points are copied into a new list and given a white brush.
            geom1.Points = new List<ElvaRo.RenderingDefinitions.PointFloat>(allArea);
            geom1.FillBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

            return geom1;
        }

        // The Direct3D twin of CreateClipAreaGeometry above, under the names this chart calls (MakeClipAreasDrawData, ClampToClipCoordinates), with its two
        // clip coordinate limits.
        private const float MIN_COORDINATE_ON_CLIP = -1000000.0f;
        /// <summary>
        /// Upper bound paired with the lower bound above. ClampToClipCoordinates pins any pixel
        /// coordinate beyond plus or minus 1,000,000 to these limits.
        /// </summary>
        private const float MAX_COORDINATE_ON_CLIP = 1000000.0f;

        /// <summary>
        /// Builds the same exclusion bands as CreateClipAreaGeometry, but as triangle draw data
        /// through m_rd. It differs in three ways: MarginPixels widens each band, Y ranges are not
        /// range-filtered, and each band becomes two triangles. yStart and yEnd go to
        /// ValuesToCoordsInternal in the places where the GDI version passes segTop and
        /// segmentHeight.
        /// </summary>
        private ElvaRo.RenderingEngine.DrawData MakeClipAreasDrawData(SeriesBaseXY series, double xMin, double xMax, float yStart, float yEnd)
        {
            // muanx must run before muanm is read. The method returns null when there is no list
            // or either axis is missing.
            series.muanx();
            if (series.muanm == null || series.m_axisX == null || series.m_axisY == null)
            {
                return null;
            }

            ClipArea[] clipAreas = series.muanm.ToArray();
            int clipAreaCount = clipAreas.Length;
            if (clipAreaCount == 0)
            {
                return null;
            }

            // Parallel arrays: each margin is stored at the same index as the value it widens.
            var xValues = new double[clipAreaCount * 2];
            var xMargins = new int[clipAreaCount * 2];
            var yValues = new double[clipAreaCount * 2];
            var yMargins = new int[clipAreaCount * 2];
            int xCount = 0;
            int yCount = 0;
            float graphTop = m_viewXY.m_drawRoundGraphRect.Top - 1f;
            float graphBottom = m_viewXY.m_drawRoundGraphRect.Bottom + 1f;
            float graphLeft = m_viewXY.m_drawRoundGraphRect.Left - 1f;
            float graphRight = m_viewXY.m_drawRoundGraphRect.Right + 1f;
            for (int i = 0; i < clipAreaCount; i++)
            {
                double begin = clipAreas[i].m_Begin;
                double end = clipAreas[i].m_End;
                ClipDirection clipDirection = clipAreas[i].m_ClipDirection;
                int marginPixels = clipAreas[i].MarginPixels;
                if (clipDirection == ClipDirection.X)
                {
                    // X ranges wholly left of xMin or wholly right of xMax are dropped. Y ranges
                    // below take no such test.
                    if (begin < xMin && end < xMin)
                    {
                        continue;
                    }

                    if (begin > xMax && end > xMax)
                    {
                        continue;
                    }

                    xMargins[xCount] = marginPixels;
                    xValues[xCount++] = begin;
                    xMargins[xCount] = marginPixels;
                    xValues[xCount++] = end;
                }
                else if (clipDirection == ClipDirection.Y)
                {
                    yMargins[yCount] = marginPixels;
                    yValues[yCount++] = begin;
                    yMargins[yCount] = marginPixels;
                    yValues[yCount++] = end;
                }
            }

            float[] xCoords = null;
            float[] yCoords = null;
            // Six points are reserved per kept range, enough for two triangles.
            var points = new ElvaRo.RenderingDefinitions.PointFloat[(xCount + yCount) / 2 * 6];
            int pointIndex = 0;
            if (xCount > 0)
            {
                if (xCount != clipAreaCount * 2)
                {
                    System.Array.Resize(ref xValues, xCount);
                    System.Array.Resize(ref xMargins, xCount);
                }

                xCoords = series.m_axisX.mtyaw(xValues, xMin, xMax);
                for (int j = 0; j < xCount; j += 2)
                {
                    // The margin widens the sorted pixel range outward. Example: pixels 40 and 20
                    // with margin 3 give start 17 and end 43.
                    float margin = xMargins[j];
                    float start;
                    float end;
                    if (xCoords[j] < xCoords[j + 1])
                    {
                        start = xCoords[j];
                        start -= margin;
                        end = xCoords[j + 1];
                        end += margin;
                    }
                    else
                    {
                        start = xCoords[j + 1];
                        start -= margin;
                        end = xCoords[j];
                        end += margin;
                    }

                    // After clamping, a band with no positive width adds no triangles.
                    ClampToClipCoordinates(ref start, ref end);
                    if (end > start)
                    {
                        // Two triangles cover the band rectangle: (start, top), (end, top), (end,
                        // bottom), then (start, top), (end, bottom), (start, bottom).
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphBottom;
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphTop;
                        points[pointIndex].X = end;
                        points[pointIndex++].Y = graphBottom;
                        points[pointIndex].X = start;
                        points[pointIndex++].Y = graphBottom;
                    }
                }
            }

            if (yCount > 0)
            {
                if (yCount != clipAreaCount * 2)
                {
                    System.Array.Resize(ref yValues, yCount);
                    System.Array.Resize(ref yMargins, yCount);
                }

                yCoords = series.m_axisY.ValuesToCoordsInternal(yValues, yStart, yEnd, false);
                for (int k = 0; k < yCount; k += 2)
                {
                    float margin = yMargins[k];
                    float start;
                    float end;
                    if (yCoords[k] < yCoords[k + 1])
                    {
                        // Y bands widen by their margin the same way after ordering the converted
                        // pair.
                        start = yCoords[k] - margin;
                        end = yCoords[k + 1] + margin;
                    }
                    else
                    {
                        start = yCoords[k + 1] - margin;
                        end = yCoords[k] + margin;
                    }

                    ClampToClipCoordinates(ref start, ref end);
                    if (end > start)
                    {
                        // Same two-triangle layout as the X bands, spanning from graphLeft to
                        // graphRight.
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = end;
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = start;
                        points[pointIndex].X = graphRight;
                        points[pointIndex++].Y = end;
                        points[pointIndex].X = graphLeft;
                        points[pointIndex++].Y = end;
                    }
                }
            }

            // Returns null when no range passed the filters, which leaves the array empty.
            // Otherwise MakeTriangleDrawData fills geometry through its ref argument.
            if (points.Length != 0)
            {
                ElvaRo.RenderingEngine.DrawData geometry = null;
                m_rd.MakeTriangleDrawData(ref geometry, points, -1, true);
                return geometry;
            }

            return null;
        }

        /// <summary>
        /// Each value is clamped independently into the range MIN_COORDINATE_ON_CLIP to
        /// MAX_COORDINATE_ON_CLIP, and the pair is not reordered. Example: -5,000,000 becomes
        /// -1,000,000, while 20 stays 20.
        /// </summary>
        private void ClampToClipCoordinates(ref float first, ref float second)
        {
            if (first < MIN_COORDINATE_ON_CLIP)
            {
                first = MIN_COORDINATE_ON_CLIP;
            }

            if (first > MAX_COORDINATE_ON_CLIP)
            {
                first = MAX_COORDINATE_ON_CLIP;
            }

            if (second < MIN_COORDINATE_ON_CLIP)
            {
                second = MIN_COORDINATE_ON_CLIP;
            }

            if (second > MAX_COORDINATE_ON_CLIP)
            {
                second = MAX_COORDINATE_ON_CLIP;
            }
        }

        /// <summary>
        /// Draw preprocessed polygon title geometry.
        /// Use this function when drawing titles on screen.
        /// GDI+ rectangles use float-type coordinates for precision.
        /// </summary>
        private void Draw2DPolygonTitle(RectangleRD shadowParentRect, global::ElvaRo.RenderingDefinitions.BatchTextDrawItem pt)
        {
            // Capacity nine fits the largest case: eight high-contrast copies plus the title
            // itself.
            List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> shadowGeoms = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>(9);

            // The item's related object must be a PolygonSeries, as Draw2DPolygons creates it. The
            // series' own title supplies the border, shadow and font.
            PolygonSeries series = pt.m_objectRelated as PolygonSeries;

            ElvaRo.RenderingDefinitions.PointFloat titlePt =
                pt.m_pnLocation;

            PolygonSeriesTitle title = series.m_title;
            // hAlignment holds the item's vertical value and vAlignment its horizontal one. The
            // shadow constructors take vAlignment first, so each shadow ends up with the title's
            // alignments.
            global::ElvaRo.RenderingDefinitions.Alignment hAlignment = pt.m_enumVerticalAlign;
            global::ElvaRo.RenderingDefinitions.Alignment vAlignment = pt.m_enumHorizontalAlign;

            // The border box is the m_rectDraw rectangle computed in Draw2DPolygons. It is drawn
            // before any text, so the text appears over it.
            RectangleRD rectColor = title.m_rectDraw;

            float titleCenterX = titlePt.X;
            float titleCenterY = titlePt.Y;

            // anbyu holds the 90% font set in Draw2DPolygons. The shadows use it too, so they
            // match the title's size.
            global::ElvaRo.RenderingDefinitions.SharedFont autofitFont = title.anbyu;

            // Draw a border box for polygon title if such exists.
            this.DrawRectangle(
                rectColor,
                new PointFloat(0.5f, 0.5f),
                title.m_fill, false,
                shadowParentRect,
                title.m_dAngle,
                title.m_border.m_style,
                (float)title.m_border.m_dWidth,
                title.m_border.m_color1,
                title.m_border.m_color2);


            // DropShadow adds one copy in the title colour, offset by the shadow offset. Example:
            // anchor (100, 50) with offset (2, 3) gives (102, 53).
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                var ptOffset =
                    new PointFloat(
                        titleCenterX + (title.m_shadow.m_offset.m_iX),
                        titleCenterY + (title.m_shadow.m_offset.m_iY));

                // Check aligned pos.
                if (title.m_bDraggedByUser)
                {
                    ptOffset =
                        new PointFloat(
                            titlePt.X + (title.m_shadow.m_offset.m_iX),
                            titlePt.Y + (title.m_shadow.m_offset.m_iY));
                }
                // Each shadow gets a local empty measure rectangle, so shadow items do not touch
                // the title's cached rectangle.
                RectangleRD measureRect = RectangleRD.Empty;
                global::ElvaRo.RenderingDefinitions.BatchTextDrawItem shadowPt = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(
                    series, title, title.m_strTitleText, ptOffset.RDConv(), autofitFont,
                    title.m_color,
                    vAlignment,
                    hAlignment,
                    title.m_dAngle, ref measureRect);

                // Measure title rect.
                shadowPt.m_rectFTextMeasured =
                    this.amxcp(
                    title.m_strTitleText, autofitFont);

                shadowGeoms.Add(shadowPt);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                // HighContrast adds eight copies in the contrast colour, one pixel around the
                // anchor. The offsets run (1,-1), (1,0), (1,1), (0,1), (-1,1), (-1,0), (-1,-1),
                // (0,-1).
                RectangleRD measureRect = new RectangleRD();

                // Check for center style.
                if (title.m_bDraggedByUser)
                {
                    titleCenterX = titlePt.X;
                    titleCenterY = titlePt.Y;
                }

                int[] xpos = new int[8] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] ypos = new int[8] { -1, 0, 1, 1, 1, 0, -1, -1 };

                for (int i = 0; i < 8; i++)
                {
                    var ptOffset =
                        new PointFloat(
                            titleCenterX + xpos[i],
                            titleCenterY + ypos[i]);

                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem shadowPt = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(series, title,
                        title.m_strTitleText, ptOffset.RDConv(),
                        autofitFont, title.m_shadow.m_contrastColor,
                        vAlignment,
                        hAlignment,
                        title.m_dAngle, ref measureRect);

                    shadowPt.m_rectFTextMeasured =
                        this.amxcp(
                        title.m_strTitleText, autofitFont);

                    shadowGeoms.Add(shadowPt);
                }

            }

            // The title item goes last, so a single DrawTexts call paints it over all its shadows.
            // Afterwards the title's measured rectangle is reset so the next Draw2DPolygons
            // measures it again.
            shadowGeoms.Add(pt);

            // Draw all shadows and the title.
            this.m_rdGDI.DrawTexts(shadowGeoms);

            // Reset rect info.
            title.m_rectTextMeasured = RectangleRD.Empty;
        }

        /// <summary>
        /// Line collections rendering to graph.
        /// Currently only 2D view supported.
        /// </summary>
        private void Draw2DLineCollections(AxisX axisX, double xMin, double xMax, int depth, ElvaRo.RenderingDefinitions.RectangleRD graphClip, bool bBehind, bool bDrawCropping)
        {
            // A null or empty collection list returns before any clip change.
            int setCount = m_viewXY.m_listLineCollections == null ? 0 : m_viewXY.m_listLineCollections.Count;
            if (setCount < 1)
            {
                return;
            }

            bool flagUnitChanged = false;

            RectangleRD rectBkg = new RectangleRD(graphClip.Location, graphClip.Size);

            // Check for series with custom Y layout.
            YAxesLayout yLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                yLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // As in Draw2DPolygons, output other than SVG sets the clip rectangle before the
            // excluded region, and SVG sets it after.
            bool bClipCropping = !(m_dcGDI.Item == ElvaRo.Common.InternalEnums.Destination.FileSVG);
            // The clip rectangle is reset once before the loop, so it does not carry over from
            // earlier drawing.
            this.m_rdGDI.SetClipRect(this.GDIRectFEmpty);

            #region loop LineCollections
            for (int i = 0; i < setCount; i++, flagUnitChanged = false)
            {
                LineCollection col = m_viewXY.m_listLineCollections[i];

                // Ensure refresh.
                if (col != null)
                {
                    // Axes are reassigned for every non-null collection on every call, before the
                    // behind filter.
                    col.SetSubNodeOwners(m_viewXY); // Get assigned axes.
                }

                // Only collections whose m_bBehind matches the bBehind argument are drawn in this
                // call.
                if (col.m_bBehind != bBehind)
                {
                    continue;
                }
                // Check axes validity
                if (!m_viewXY.CheckAndUpdateSeriesXAxis(col))
                {
                    // An invalid axis index throws ChartException, which ends the loop for the
                    // remaining collections.
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                    tastd.anfys(74150), false);
                }
                if (!m_viewXY.CheckAndUpdateSeriesYAxis(col))
                {
                    throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                    tastd.anfys(74209), false);
                }

                // Get visible series to count done with XY plot
                if (!col.m_bVisible || col.m_iAssignXAxisIndex < 0 || col.m_iAssignYAxisIndex < 0)
                {
                    // Hidden collections and those with a negative axis index are skipped before
                    // any drawing work.
                    continue; // Invisible or invalid upcoming, no need to enlarge y axis
                }

                // Check that series' axes are assigned.
                if (col.m_axisX == null || col.m_axisY == null)
                {
                    // Axes still missing after the checks get one more assignment attempt.
                    col.SetSubNodeOwners(m_viewXY);
                }

                // Check whether not visible.
                if (col.m_axisX != axisX || flagUnitChanged)
                {
                    // Only collections on the given X axis are drawn here.
                    continue;
                }

                AxisY yAxis0 = col.m_axisY;

                if (yAxis0 != null)
                {
                    ElvaRo.RenderingDefinitions.RectangleRD axisRect = rectBkg;

                    float segTop;
                    float segmentHeight;
                    yAxis0.GetGraphSegmentTopAndHeight(out segTop, out segmentHeight);

                    // Check, whether there is a stack segment
                    // to limit the drawing area
                    if (col.m_bLimitYToStackSegment)
                    {
                        // Limit only regarding Y

                        if (yLayout == YAxesLayout.Stacked || yLayout == YAxesLayout.Segmented)
                        {
                            // The narrowing matches Draw2DPolygons, but keeps the float segment
                            // top and height without truncating them to integers.
                            axisRect = new RectangleRD(rectBkg.Left, segTop,
                                rectBkg.Width, segmentHeight);

                            axisRect.Intersect(rectBkg);
                        }
                    }

                    // Need to highlight these lineseries.
                    if (col.IsHighlighted() && col.m_mouseHighlight == Highlight.Blink)
                    {
                        // A blinking highlighted collection raises m_iActiveEffectCount by one each time it
                        // passes here.
                        col.mtuov(depth, false);
                        // A blinking highlighted collection calls mtuov with the current depth.
                        this.m_iActiveEffectCount++;
                    }

                    if (depth == 0)
                    {
                        // muagh runs only for depth 0 or 1, with that depth. Other depths skip it.
                        col.muagh(xMin, xMax, 0);
                    }
                    else if (depth == 1)
                    {
                        col.muagh(xMin, xMax, 1);
                    }

                    // Check data stat validity.
                    bool bDataOutsideVisible = false;
                    // With valid stats, the collection is skipped when its visible data lies
                    // wholly outside the range. Example: VisibleXMax 5 with xMin 10 skips it, and
                    // the same test applies to Y against the axis minimum and maximum. Invalid
                    // stats always draw.
                    if (col.m_stat.StatDataValid)
                    {
                        // X-axis.
                        if (col.m_stat.VisibleXMax < xMin ||
                            col.m_stat.VisibleXMin > xMax)
                        {
                            bDataOutsideVisible = true;
                        }
                        // Y-axis.
                        else if (col.m_stat.VisibleYMax < yAxis0.m_dMinimum ||
                            col.m_stat.VisibleYMin > yAxis0.m_dMaximum)
                        {
                            bDataOutsideVisible = true;
                        }
                    }

                    if (!bDataOutsideVisible)
                    {
                        // Select geometry for the depth.
                        RenderPrimitive geom = null;
                        // Depth 0 draws the highlight-off polyline and depth 1 the highlight-on
                        // one. A missing primitive or any other depth draws nothing.
                        if (depth == 0 && col.m_polyLineHighlightOff != null)
                        {
                            geom = col.m_polyLineHighlightOff;
                        }
                        else if (depth == 1 && col.m_polyLineHighlightOn != null)
                        {
                            geom = col.m_polyLineHighlightOn;
                        }

                        if (geom != null)
                        {
                            if (bClipCropping)
                            {
                                // 2D graph, rendered with full window coords.
                                this.m_rdGDI.SetClipRect(axisRect);
                            }

                            if (col.m_aClipAreas != null)
                            {
                                // Get unit coordinate region.
                                col.m_axisY.GetGraphSegmentTopAndHeight(out segTop, out segmentHeight);

                                // The segment is read again from col.m_axisY, the same axis as
                                // yAxis0, before the exclusion geometry is built.
                                RenderPrimitive geom1 = this.CreateClipAreaGeometry(col, xMin, xMax, segTop, segmentHeight);

                                this.m_rdGDI.AddExcludedRegion(geom1);
                                this.m_rdGDI.ApplyClipPaths();
                            }

                            if (!bClipCropping)
                            {
                                // 2D graph, rendered with full window coords.
                                this.m_rdGDI.SetClipRect(axisRect);
                            }

                            this.m_rdGDI.DrawPrimitive(geom, true);

                            if (col.m_aClipAreas != null)
                            {
                                // After a draw with clip areas, RestoreClipRect runs so the
                                // exclusion does not carry over.
                                this.m_rdGDI.RestoreClipRect();
                            }
                        }
                    }
                }
            }
            #endregion
            // LineCollections loop ended
        }

        /// <summary>
        /// Returns null for a null or empty array. Otherwise the points are filtered through
        /// ClipPointsToGraph and filled with the fill colour.
        /// </summary>
        private RenderPrimitive CreatePolygonFillGeometry(ElvaRo.RenderingDefinitions.PointFloat[] points, Fill fill)
        {
            if (points == null || points.Length < 1)
            {
                return null;
            }

            RenderPrimitive tgeom = new RenderPrimitive(RenderPrimitive.PrimitiveKind.Polygon);

            ElvaRo.RenderingDefinitions.PointFloat[] inside = this.ClipPointsToGraph(points);
            tgeom.AddPoints(inside);
            tgeom.FillBrush = new System.Drawing.SolidBrush(ElvaRo.Common.InternalExtensions.InternalExtensions.ToWinFormsColor(fill.m_color));
        
            return tgeom;
        }

        
        private ElvaRo.RenderingDefinitions.PointFloat[] ClipPointsToGraph(ElvaRo.RenderingDefinitions.PointFloat[] points)
        {
            // i starts as the last index and serves as the loop limit, which the trimming below
            // can change. There must be at least one point, and a single point yields an empty
            // result.
            int i = points.Length - 1;
            var end = points[i];

            List<ElvaRo.RenderingDefinitions.PointFloat> tempValues = new List<ElvaRo.RenderingDefinitions.PointFloat>(i + 1);

            int n = 0;

            // The bounds come from the margins. Example: client 800 x 600 with margins left 60,
            // top 20, right 40 and bottom 50 gives x 60 to 760 and y 20 to 550. Points exactly on
            // a bound count as inside.
            var totalLeft = m_viewXY.m_iMarginLeft;
            var totalTop = m_viewXY.m_iMarginTop;
            var totalRight = this.m_iClientSizeW - m_viewXY.m_iMarginRight;
            var totalBottom = this.m_iClientSizeH - m_viewXY.m_iMarginBottom;

            bool firstMatch = true;
            // j stays below i, so the point at index i enters the result only as a points[k]
            // neighbour.
            for (int j = 0; j < i; j++)
            {
                bool flag = false;

                ElvaRo.RenderingDefinitions.PointFloat start = points[j];
                int k = j + 1;
                ElvaRo.RenderingDefinitions.PointFloat startNext = points[k];

                // The sides are tested in the order left, top, right, bottom. A point outside two
                // sides is handled by the first that matches.
                if (start.X < totalLeft)
                {
                    flag = false;
                    // k advances over the following points that lie outside the same side. It
                    // stops at the first point not outside, or at i.
                    while (startNext.X < totalLeft && k < i)
                    {
                        k++;
                        startNext = points[k];
                        flag = true;
                    }

                    // firstMatch is cleared on the first iteration in every branch, so trailing
                    // trimming happens only when points[0] is outside. Example: length 10 with p6
                    // inside and p7 to p9 outside left leaves i at 5, then raises it to 8.
                    if (firstMatch)
                    {
                        bool flag1 = false;
                        while (end.X < totalLeft && 0 < i)
                        {
                            end = points[i--];
                            flag1 = true;
                        }

                        if (flag1)
                        {
                            i += 3;
                        }

                        if (i >= points.Length)
                        {
                            i = points.Length - 1;
                        }

                        firstMatch = false;
                    }
                }
                else if (start.Y < totalTop)
                {
                    flag = false;
                    while (startNext.Y < totalTop && k < i)
                    {
                        k++;
                        startNext = points[k];
                        flag = true;
                    }

                    if (firstMatch)
                    {
                        bool flag1 = false;
                        while (end.Y < totalTop && 0 < i)
                        {
                            end = points[i--];
                            flag1 = true;
                        }

                        if (flag1)
                        {
                            i += 3;
                        }

                        if (i >= points.Length)
                        {
                            i = points.Length - 1;
                        }

                        firstMatch = false;
                    }
                }
                else if (totalRight < start.X)
                {
                    flag = false;
                    while (totalRight < startNext.X && k < i)
                    {
                        k++;
                        startNext = points[k];
                        flag = true;
                    }

                    if (firstMatch)
                    {
                        bool flag1 = false;
                        while (totalRight < end.X && 0 < i)
                        {
                            end = points[i--];
                            flag1 = true;
                        }

                        if (flag1)
                        {
                            i += 3;
                        }

                        if (i >= points.Length)
                        {
                            i = points.Length - 1;
                        }

                        firstMatch = false;
                    }
                }
                else if (totalBottom < start.Y)
                {
                    flag = false;
                    while (totalBottom < startNext.Y && k < i)
                    {
                        k++;
                        startNext = points[k];
                        flag = true;
                    }

                    if (firstMatch)
                    {
                        bool flag1 = false;
                        while (totalBottom < end.Y && 0 < i)
                        {
                            end = points[i--];
                            flag1 = true;
                        }

                        if (flag1)
                        {
                            i += 3;
                        }

                        if (i >= points.Length)
                        {
                            i = points.Length - 1;
                        }

                        firstMatch = false;
                    }
                }
                else
                {
                    // An inside point is appended unless it equals the last appended point, so
                    // consecutive duplicates collapse.
                    if (n == 0 ||
                        (0 < n && (tempValues[n - 1].X != start.X || tempValues[n - 1].Y != start.Y)))
                    {
                        tempValues.Add(start);
                        n++;
                    }

                    firstMatch = false;
                    continue;
                }
                if (flag)
                {
                    // k steps back to the last point of the outside run. Example: p0 inside, p1 to
                    // p3 outside left and p4 inside give p0, p1, p3, p4.
                    k--;
                }
                if (j != k)
                {
                    if (n == 0 || (0 < n && (tempValues[n - 1].X != start.X || tempValues[n - 1].Y != start.Y)))
                    {
                        tempValues.Add(start);
                        n++;
                    }

                    if (0 < n && (tempValues[n - 1].X != points[k].X || tempValues[n - 1].Y != points[k].Y))
                    {
                        tempValues.Add(points[k]);
                        n++;
                    }

                    // Setting j to k - 1 makes the next iteration start at k.
                    j = k - 1;
                }
            }

            // The result is a new array. The input array is not changed.
            return tempValues.ToArray();
        }
    }
}
