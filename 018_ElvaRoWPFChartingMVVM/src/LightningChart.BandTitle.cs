/*
 * Places and draws the title of one chart band within a single X segment, and chooses how bar
 * series are rendered. RenderBandTitle first finds the rectangle the title must fit in. For
 * X-bound bands this is the widest border rectangle on the segment's page; for Y-bound bands it is
 * the band's draw rectangle, cut down to the graph margins and the stack segment. It then turns
 * the title's horizontal and vertical alignment into an anchor point and a text alignment, adds
 * the user offset and, for a dragged title, takes the fitted position. Finally it either queues
 * the title with the view's auto label locator, or draws shadows, background and text under a
 * temporary clip rectangle that it restores afterwards. RenderBarSeries returns early when there
 * are no bar series and otherwise picks the horizontal or vertical path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Titles;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM;

/// <summary>
///     Chart control.
/// </summary>
public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
{
    private void RenderBandTitle(Band band, int xSegmentIndex, RectangleRD segmentBounds)
    {
        SeriesTitle title = band.m_title;
        // Auto placement applies only when both the title's own flag and the locator-wide flag are
        // set.
        var autoPlace = title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
        var x = 0;
        var y = 0;
        // These defaults remain only when an alignment value matches none of the switch cases
        // below.
        var verticalAlignment = Extensions.ConversionExtensions.ToAlignment(AlignmentVertical.Top);
        var horizontalAlignment = Extensions.ConversionExtensions.ToAlignment(AlignmentHorizontal.Right);
        global::ElvaRo.RenderingDefinitions.PointFloat position;
        var area = RectangleRD.Empty;
        var axisY = band.m_axisY;
        var segmentTop = 0f;
        // The value -1 marks the stack segment as not yet computed; the Y-bound branch checks for
        // it.
        var segmentHeight = -1f;
        var borderOffset = band.m_dBorderWidth;
        // An outer title border adds its width to the band border, so with a band border of 1 and
        // an outer border of 2 the text is inset by 3.
        if (title.m_border.m_style == BorderType.Outer) borderOffset += title.m_border.m_dWidth;
        if (band.m_bLimitYToStackSegment)
        {
            // With no bound Y axis, the band falls back to the axis at its assigned index, but
            // only if that index is within range; a negative or past-end index leaves axisY null.
            if (axisY == null)
            {
                var axisCount = m_viewXY.m_listYAxes == null ? 0 : m_viewXY.m_listYAxes.Count;
                if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < axisCount)
                    axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
            }

            if (axisY != null)
                axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
            else
            {
                // With no Y axis, the segment spans the graph between the margins: a client height
                // of 400 with margins 30/20 gives top 30 and height 350.
                segmentTop = m_viewXY.m_iMarginTop;
                segmentHeight = m_iClientSizeH - segmentTop - m_viewXY.m_iMarginBottom;
            }
        }

        if (band.m_enumBinding == AxisBinding.XAxis)
        {
            // Segment index 0 reads the page 0 rectangles and any other index reads page 1; an
            // empty list leaves area Empty.
            var segments = xSegmentIndex == 0 ? band.m_rectBorderPage0 : band.m_rectBorderPage1;
            for (var index = 0; index < segments.Count; index++)
            {
                var segment = segments[index];
                // The strict comparison keeps the first of several equally wide rectangles.
                if (area.Width < segment.Width)
                    area = segment;
            }
        }
        else
        {
            area = band.m_rectDrawWhenBindToYAxis;

            if (band.m_title.m_bLimitInsideGraphMargins)
                area.Intersect(new RectangleRD(0f, m_iMarginTop, m_iClientSizeW, m_iClientSizeH - m_iMarginBottom - m_iMarginTop));
            if (band.m_bLimitYToStackSegment)
            {
                // Queries the axis again only while the -1 marker is still present.
                if (segmentHeight == -1f && axisY != null)
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                area.Intersect(new RectangleRD(0f, segmentTop, m_iClientSizeW, segmentHeight));
            }
        }

        switch (title.m_enumHorizAlign)
        {
            case AlignmentHorizontal.Left:
                // When the title is limited or the band is Y-bound, the anchor is the area's left
                // edge; otherwise it is the pixel of the band's smaller value, or the larger one
                // on a reversed axis where values grow leftward.
                if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
                    x = MathRoutines.RoundToInt(area.X + borderOffset);
                else if (band.m_axisX.m_bReversed)
                    x = MathRoutines.RoundToInt(band.m_axisX.mtyav(Math.Max(band.m_dValueBegin, band.m_dValueEnd),
                        band.m_axisX.muddt()) + borderOffset);
                else
                    x = MathRoutines.RoundToInt(band.m_axisX.mtyav(Math.Min(band.m_dValueBegin, band.m_dValueEnd),
                        band.m_axisX.muddt()) + borderOffset);
                // Shifts the anchor one pixel inward from the left edge.
                x++;
                horizontalAlignment = Alignment.Far;
                break;
            case AlignmentHorizontal.Center:
                // Centering always uses the chosen area, whatever the binding.
                x = MathRoutines.RoundToInt(area.X + area.Width / 2f);
                horizontalAlignment = Alignment.Center;
                break;
            case AlignmentHorizontal.Right:
                // Mirrors the left case: right edge minus border, then one more pixel inward; the
                // axis path adds 0.5 before rounding.
                if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
                    x = MathRoutines.RoundToInt(area.X + area.Width - borderOffset) - 1;
                else if (band.m_axisX.m_bReversed)
                    x = MathRoutines.RoundToInt(band.m_axisX.mtyav(Math.Min(band.m_dValueBegin, band.m_dValueEnd),
                                                        band.m_axisX.muddt()) + 0.5 - borderOffset);
                else
                    x = MathRoutines.RoundToInt(band.m_axisX.mtyav(Math.Max(band.m_dValueBegin, band.m_dValueEnd),
                                                        band.m_axisX.muddt()) + 0.5 - borderOffset);
                horizontalAlignment = Alignment.Near;
                break;
        }

        switch (title.m_enumVertAlign)
        {
            case AlignmentVertical.Top:
                verticalAlignment = Alignment.Far;
                // topLimit is used only by the stack-segment path and the default path.
                var topLimit = MathRoutines.RoundToInt(area.Y + borderOffset);
                if (band.m_bLimitYToStackSegment)
                {
                    // Starts at the stack segment top but never above the area's top edge.
                    y = MathRoutines.RoundToInt(segmentTop + borderOffset);
                    if (y < topLimit) y = topLimit;
                }
                else if (band.m_enumBinding == AxisBinding.YAxis)
                {
                    // A reversed Y axis draws its minimum value at the top, so that value gives
                    // the top edge.
                    if (band.m_axisY.m_bReversed)
                        y = MathRoutines.RoundToInt(band.m_axisY.ValueToCoord(Math.Min(band.m_dValueBegin,
                                                            band.m_dValueEnd)) + 0.5 + borderOffset);
                    else
                        y = MathRoutines.RoundToInt(band.m_axisY.ValueToCoord(Math.Max(band.m_dValueBegin,
                                                            band.m_dValueEnd)) + 0.5 + borderOffset);
                    if (band.m_title.m_bLimitInsideGraphMargins)
                    {
                        // Clamps y between the margins, each inset by borderOffset.
                        if (y < m_iMarginTop + borderOffset) y = MathRoutines.RoundToInt(m_iMarginTop + borderOffset);
                        if (m_iClientSizeH - m_iMarginBottom - borderOffset < y) y = MathRoutines.RoundToInt(m_iClientSizeH - m_iMarginBottom - borderOffset);
                    }
                }
                else
                    y = topLimit;

                // Moves the anchor one pixel down, inside the top edge.
                y++;
                break;
            case AlignmentVertical.Center:
                verticalAlignment = Alignment.Center;
                if (band.m_bLimitYToStackSegment)
                    y = (int)(segmentTop + segmentHeight / 2);
                else
                    y = MathRoutines.RoundToInt(area.Y + area.Height / 2f);
                break;
            case AlignmentVertical.Bottom:
                verticalAlignment = Alignment.Near;
                var bottomLimit = MathRoutines.RoundToInt(area.Y + area.Height - borderOffset);
                if (band.m_bLimitYToStackSegment)
                {
                    // Starts at the stack segment bottom but never below the area's bottom edge.
                    y = MathRoutines.RoundToInt(segmentTop + segmentHeight - borderOffset);
                    if (bottomLimit < y) y = bottomLimit;
                }
                else if (band.m_enumBinding == AxisBinding.YAxis)
                {
                    if (band.m_axisY.m_bReversed)
                        y = MathRoutines.RoundToInt(band.m_axisY.ValueToCoord(Math.Max(band.m_dValueBegin,
                                                            band.m_dValueEnd)) + 0.5 - borderOffset);
                    else
                        y = MathRoutines.RoundToInt(band.m_axisY.ValueToCoord(Math.Min(band.m_dValueBegin,
                                                            band.m_dValueEnd)) + 0.5 - borderOffset);
                    if (band.m_title.m_bLimitInsideGraphMargins)
                    {
                        // Unlike the top case, this clamp does not subtract borderOffset.
                        if (y < m_iMarginTop) y = m_iMarginTop;
                        if (m_iClientSizeH - m_iMarginBottom < y) y = m_iClientSizeH - m_iMarginBottom;
                    }
                }
                else
                    y = bottomLimit;

                // Moves the anchor one pixel up, inside the bottom edge.
                y--;
                break;
        }

        // The user offset is applied after alignment, so a dragged title's fitted position below
        // replaces it.
        x += title.m_offset.m_iX;
        y += title.m_offset.m_iY;
        position = new global::ElvaRo.RenderingDefinitions.PointFloat(x, y);
        var font = title.m_font;
        // The text is measured only while the cached rectangle is Empty; after that the stored
        // size is reused.
        if (title.m_rectTextMeasured == RectangleRD.Empty)
            title.m_rectTextMeasured = amxcp.Invoke(title.m_strTitleText, font);
        if (title.m_bDraggedByUser)
        {
            PointFloat fittedPosition;
            // CalculateTitlePosition may also change both alignments, because they are passed by
            // reference.
            fittedPosition = CalculateTitlePosition(title, ref verticalAlignment, ref horizontalAlignment);
            position.X = fittedPosition.X;
            position.Y = fittedPosition.Y;
        }

        var titlePrimitives = new List<BatchTextDrawItem>();
        // The measured rectangle is passed by reference so the draw item and the title share the
        // same size.
        var titleText = new BatchTextDrawItem(band, title, title.m_strTitleText, position, font, title.m_color,
            (global::ElvaRo.RenderingDefinitions.Alignment)horizontalAlignment, (global::ElvaRo.RenderingDefinitions.Alignment)verticalAlignment,
            title.m_dAngle, ref title.m_rectTextMeasured);

        // The highlight colour is used only when this title is the object under the mouse and
        // highlighting is enabled.
        if (title == m_viewXY.m_mousedObject.Item && title.m_mouseHighlight != Highlight.None)
            titleText.m_color = GetHighlightColor(title);
        var center = GetLabelPosition(titleText, amxcp);
        // The bounds are centred on the computed label position: a centre of (100,50) with a 40x10
        // size gives (80,45,40,10).
        var textBounds = new RectangleRD(center.X - title.m_rectTextMeasured.Width / 2f,
            center.Y - title.m_rectTextMeasured.Height / 2f,
            title.m_rectTextMeasured.Width, title.m_rectTextMeasured.Height);
        // Stores the bounds truncated to integers and copies them to the DX rectangle.
        title.m_rectDraw = new RectangleRD((int)textBounds.Location.X, (int)textBounds.Location.Y,
            (int)textBounds.Size.Width, (int)textBounds.Size.Height);
        title.UpdateDrawRectWPF();
        title.m_rectDrawDX = title.m_rectDraw;
        // Auto-placed titles are only queued with the locator here; this method does not draw
        // them.
        if (autoPlace && !title.m_bDraggedByUser)
        {
            m_viewXY.m_autoLabelLocator.AddItem(new AutoLabelItem(titleText));
        }
        else
        {
            // Removes any earlier locator entry for this title, so only the directly drawn copy
            // remains.
            m_viewXY.m_autoLabelLocator.RemoveTitle(title);
            // Shadow texts go into the list before the text itself, so the text is drawn over
            // them.
            titlePrimitives.AddRange(title.m_shadow.CreateShadowTexts(titleText));
            titlePrimitives.Add(titleText);
            m_PaintRectangle(textBounds, new PointFloat(0.5f, 0.5f), title.m_fill, title.m_bLimitInsideGraphMargins,
                m_viewXY.m_drawRoundGraphRectInside,
                title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.m_color1,
                title.m_border.m_color2, false);
            // Saves the current clip so it can be restored after the batch is drawn.
            var previousClip = m_rd.GetClipRect();
            if (title.m_bLimitInsideGraphMargins)
            {
                var graphClip = m_viewXY.m_drawRoundGraphRect;
                // X-bound titles are also clipped horizontally to their own segment, so they
                // cannot spill into a neighbouring X segment.
                if (band.m_enumBinding == AxisBinding.XAxis)
                    m_rd.SetClipRect(new RectangleRD(segmentBounds.X, graphClip.Y, segmentBounds.Width, graphClip.Height));
                else
                    m_rd.SetClipRect(graphClip);
            }
            else if (band.m_enumBinding == AxisBinding.XAxis)
            {
                m_rd.SetClipRect(new RectangleRD(segmentBounds.X, 0, segmentBounds.Width, m_iClientSizeH));
            }
            else
            {
                // Y-bound titles that are not limited are drawn with an Empty clip rectangle.
                m_rd.SetClipRect(RectangleRD.Empty);
            }

            m_rd.DrawRotatedStringBatch(titlePrimitives, false);
            // The drawn items are also appended to the view's list of band titles.
            m_viewXY.m_listBandTitles.AddRange(titlePrimitives);
            m_rd.SetClipRect(previousClip);
        }

        ExtensionsClass.DisposeAllAndClear(titlePrimitives);
    }

    private void RenderBarSeries(AxisX axisX, RectangleRD bounds, bool renderLabels, global::tasqq measurer = null)
    {
        // A null or empty bar series list draws nothing.
        if (m_viewXY.m_listBarSeries == null ||
            m_viewXY.m_listBarSeries.Count < 1)
            return;
        // The horizontal path returns after drawing; any orientation other than Horizontal or
        // Vertical draws nothing.
        if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
        {
            DrawBarSeriesHorizontal(axisX, bounds, renderLabels, measurer);
            return;
        }

        if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            CalculateAndRenderBarsXY(axisX, bounds, renderLabels, measurer);
    }
}
