/*
 * Draws parts of the XY view through the GDI renderer in m_rdGDI: the scale-break gaps next to an
 * X axis, X axis titles, and polygon series with their fills, borders, clip areas and titles.
 * DrawPolygonSeriesGDI walks m_viewXY.m_listPolygonSeries and rebuilds each series' screen data.
 * It then draws the fill and border under a clip rectangle, plus a stencil built from
 * MakeClipAreasDrawDataGDI when the series has clip areas. Titles are not drawn in that pass. They
 * are queued as BatchTextDrawItems, either in the auto label locator or in
 * m_viewXY.m_listPolygonSeriesTitles, and DrawPolygonSeriesTitleGDI paints one such item using the
 * m_rectDraw and m_fontGDIModified set during queuing. DrawXAxisTitleGDI likewise only positions a
 * title and appends it, with its shadow items, to a batch list passed in by reference.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Win32;
using MouseHighlight = ElvaRo.WPF.BindableCharting.Highlight; // another name of the item highlight enum

namespace ElvaRo.WPF.BindableCharting
{
    using ElvaRo.RenderingDefinitions;
    using ElvaRo.Common;
    using ElvaRo.Common.InternalEnums;
    using ElvaRo.Common.InternalExtensions;

    using ElvaRo.RenderingEngines.Gdi;


    using ElvaRo.WPF.BindableCharting.Titles;
    using ElvaRo.WPF.BindableCharting.Axes;
    using ElvaRo.WPF.BindableCharting.SeriesXY;
    using ElvaRo.WPF.BindableCharting.Views.ViewXY;

    /// <summary>
    /// LightningChart Wpf control. It is based on Standard wpf ContentControl.
    /// You can use this instead of the Standard Wpf ContentControl and use
    /// it with the XAML editor and use Drag and Drop to place it in the form.
    /// The you will see it like this (for instance):
    /// <code>
    /// 
    ///    &lt;my:LightningChart Name="Chart"  Margin="38,35,29,37" />
    /// </code>
    /// </summary>
    public sealed partial class LightningChart : ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region private methods
        #region drawing
        /// <summary>
        /// Draws the gap of one scale break next to an X axis range in the style er.m_style. With
        /// no axisRange, the gap runs from the graph edge to the screen position of the break end.
        /// For example, a graph X of 50 and a break end mapped to 80 give fX=50, fGap=30 and
        /// fX2=80. Reversed axes mirror this from the right edge. With an axisRange, a gap of width
        /// m_dGap sits just past the range rectangle, on its left side when the axis is reversed.
        /// Jump style draws nothing, and any other unhandled style only posts an information
        /// message.
        /// </summary>
        private void DrawXAxisGapGDI(AxisX axisX, AxisRange axisRange, ScaleBreak er)
        {
            // The top and bottom of the whole graph are the vertical extent of every gap style,
            // and the diagonal lines are also clipped to them.
            float fTop = m_viewXY.m_drawRoundGraphRect.Y;
            float fBottom = m_viewXY.m_drawRoundGraphRect.Bottom;
            float fX = 0;
            float fX2 = 0;
            // Starts from the break's own gap width; the branches without an axisRange replace it
            // with the measured distance to the break end.
            float fGap = (float)er.m_dGap;
            if (axisRange == null)
            {
                if (axisX.m_bReversed)
                {
                    // Right - 1 anchors the reversed gap on the last pixel column inside the
                    // graph, and fGap becomes the distance back to the break end's coordinate.
                    fX2 = m_viewXY.m_drawRoundGraphRect.Right - 1;
                    fGap = (float)(fX2 - axisX.ValueToCoordNonDPI(er.m_dEnd));
                    fX = fX2 - fGap;
                }
                else
                {
                    fX = m_viewXY.m_drawRoundGraphRect.X;
                    // A break end that maps left of the graph edge gives a negative fGap here,
                    // which the width check in the Fill branch turns into no drawing.
                    fGap = (float)(axisX.ValueToCoordNonDPI(er.m_dEnd) - fX);
                    fX2 = fX + fGap;
                }
            }
            else
            {
                if (axisX.m_bReversed)
                {
                    // A reversed axis puts the gap to the left of the range rectangle, ending
                    // exactly at its Left edge.
                    fX = axisRange.DrawRectangle.Left - fGap;
                    fX2 = axisRange.DrawRectangle.Left;
                }
                else
                {
                    fX = axisRange.DrawRectangle.Right;
                    // The non-reversed gap starts at the range's Right edge and is one pixel
                    // narrower than m_dGap. For example, Right=200 and a gap of 10 give fX=200 and
                    // fX2=209.
                    fGap -= 1;
                    fX2 = fX + fGap;
                }
            }

            // Fill style paints a plain rectangle of the gap width over the full graph height, one
            // pixel short at the bottom.
            if (er.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD rdGap = new RectangleRD();
                rdGap.X = fX;
                rdGap.Width = fGap;
                rdGap.Y = m_viewXY.m_drawRoundGraphRect.Y;
                rdGap.Height = m_viewXY.m_drawRoundGraphRect.Height - 1;
                // A zero or negative width (the break end on or past the graph edge) paints
                // nothing.
                if (rdGap.Width > 0)
                {
                    DrawRectFillGDI(rdGap, er.m_fill, true);
                }
            }
            else if (er.m_style == AxisRangeGapStyle.DiagonalLineDown ||
                er.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // Diagonal styles draw parallel segments from fX to fX2, stepped
                // m_dDiagonalLineSpacing apart vertically.
                float fSpacing = (float)er.m_dDiagonalLineSpacing;
                // Starting m_dGap above the graph top lets the first segments, which drop by fGap
                // across their width, still reach into the top corner of the strip.
                float fStart = (float)(fTop - er.m_dGap);
                // Two points per segment, one segment per spacing step from fStart to the bottom.
                // For example, fTop=10, a gap of 20, fBottom=110 and spacing 10 give (120/10+1)=13
                // segments and 26 points.
                PointFloat[] aLines = new PointFloat[(int)((fBottom - fStart) / fSpacing + 1) * 2];
                if (er.m_style == AxisRangeGapStyle.DiagonalLineUp)
                {
                    // Upward lines end fGap higher than they start, so their start moves down by
                    // fGap to cover the same band.
                    fStart += fGap;
                }
                // Each pass writes one segment, left point at fX and right point at fX2, then
                // moves down one spacing step.
                for (int i = 0; i < aLines.Length / 2; ++i)
                {
                    aLines[i * 2].X = fX;
                    aLines[i * 2].Y = fStart;
                    aLines[i * 2 + 1].X = fX2;
                    if (er.m_style == AxisRangeGapStyle.DiagonalLineDown)
                    {
                        aLines[i * 2 + 1].Y = fStart + fGap;
                    }
                    else
                    {
                        aLines[i * 2 + 1].Y = fStart - fGap;
                    }
                    fStart += fSpacing;
                }

                // All segments become one GDI draw data object using the break's line width,
                // pattern, pattern scale, antialiasing, colour and joint mitering.
                DrawDataGdi dd = m_rdGDI.MakeLineDrawData(aLines.ToRenderingType(), true, (float)er.m_lineStyle.m_dWidth,
                    ((LinePattern)er.m_lineStyle.m_enumPattern).ToRenderingType(), er.m_lineStyle.m_iPatternScale,
                    ((LineAntialias)er.m_lineStyle.m_enumAntiAliasing).ToRenderingType(), er.m_lineStyle.m_colorInt,
                    er.m_lineStyle.m_enumJointMitering, false, false);
                // The strip's horizontal extent is clamped to the graph rectangle. Only the clip
                // rectangle uses these values; the segment points keep their unclamped ends.
                if (m_viewXY.m_drawRoundGraphRect.Right < fX2)
                {
                    fX2 = m_viewXY.m_drawRoundGraphRect.Right;
                }
                if (fX < m_viewXY.m_drawRoundGraphRect.Left)
                {
                    fX = m_viewXY.m_drawRoundGraphRect.Left;
                }
                // If clamping leaves no width, nothing is drawn, but the draw data is still
                // disposed below.
                if (fX < fX2)
                {
                    // The current clip is saved and restored so that drawing after the gap keeps
                    // the caller's clip rectangle.
                    RectangleRD rdCurrentClip = m_rdGDI.GetClipRect();
                    m_rdGDI.SetClipRect(new RectangleRD(fX, fTop, fX2 - fX, fBottom - fTop - 1));
                    m_rdGDI.DrawWithDrawData(dd);
                    m_rdGDI.SetClipRect(rdCurrentClip);
                }
                dd.Dispose();
            }
            else if (er.m_style != AxisRangeGapStyle.Jump)
            {
                // Jump style is the accepted no-drawing case; any other style that reaches here
                // only reports an information message and draws nothing.
                HandleChartMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this,
                    string.Format("ScaleBreak Gap style <{0}> is not implemented", er.m_style), "");
            }
        }
        /// <summary>
        /// Positions an X axis title, or its units text when isUnits is true, relative to the axis
        /// line at lineY and returns the BatchTextDrawItem it built. The item is appended to
        /// listBatchTitlesAndUnits after its shadow items, so the shadows come first in the batch.
        /// Nothing is drawn here.
        /// </summary>
        private BatchTextDrawItem DrawXAxisTitleGDI(AxisX axisX, AxisXTitle title, float lineY, ref List<BatchTextDrawItem> listBatchTitlesAndUnits, bool isUnits = false)
        {
            float fY;
            int iX;
            Alignment enumVA;
            Alignment enumHA;

            // Bottom places the anchor m_iDistanceFromAxis+1 pixels below lineY, Top the same
            // distance above it, and Center on the line. For units text with an outer border, the
            // anchor also moves away from the axis by the border width.
            if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                fY = lineY + title.m_iDistanceFromAxis + 1;
                enumVA = Alignment.Far;
                if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    fY += (float)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                fY = lineY;
                enumVA = Alignment.Center;
            }
            else
            {
                fY = lineY - title.m_iDistanceFromAxis - 1;
                enumVA = Alignment.Near;
                if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    fY -= (float)title.m_border.m_dWidth;
                }
            }

            // Horizontal anchor: Left is one pixel inside the left margin, Right is one pixel
            // inside the right margin, and Center is midway between the margins. Any other value
            // uses the axis coordinate of m_dAlignToValue, centred on it.
            if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                iX = m_viewXY.m_iMarginLeft + 1;
                enumHA = Alignment.Far;
                if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    iX += (int)title.m_border.m_dWidth;
                }
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Integer midpoint of the area between the margins. For example, a left margin of
                // 60, a client width of 800 and a right margin of 40 give (60+800-40)/2 = 410.
                iX = ((m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2);
                enumHA = Alignment.Center;
            }
            else if (title.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                iX = m_iClientSizeW - m_viewXY.m_iMarginRight - 1;
                enumHA = Alignment.Near;
                if (isUnits && title.m_border != null && title.m_border.m_style == BorderType.Outer)
                {
                    iX -= (int)title.m_border.m_dWidth;
                }
            }
            else
            {
                iX = (int)axisX.ValueToCoord(title.m_dAlignToValue, true);
                enumHA = Alignment.Center;

            }

            // fY is rounded to the nearest pixel by adding 0.5 before the int cast; for example,
            // 123.6 becomes 124.
            PointFloat pnLocation = new PointFloat(iX, (int)(fY + 0.5f));
            // A title the user has dragged ignores the computed anchor.
            // CalculateDraggedTitleLocationGDI supplies its position and may change both
            // alignments through the ref arguments.
            if (title.m_bDraggedByUser)
            {
                pnLocation = CalculateDraggedTitleLocationGDI(title, ref enumVA, ref enumHA);
            }
            BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(
                title, title, title.m_strTitleText, pnLocation.ToRenderingType(), title.m_font, title.m_color,
                (ElvaRo.RenderingDefinitions.Alignment)enumHA, (ElvaRo.RenderingDefinitions.Alignment)enumVA,
                title.m_dAngle, ref title.m_rectTextMeasured);

            // Only the title currently under the mouse, with highlighting not set to None, gets
            // the highlight colour instead of its own.
            if (title == m_viewXY.m_mousedObject.Item && title.m_mouseHighlight != MouseHighlight.None)
            {
                batchTextDrawItem.m_color = MouseTitleHighlightColor(title);
            }
            batchTextDrawItem.m_rectFTextMeasured = m_measureString(title.m_strTitleText, title.m_font);
            // Shadow items go into the list before the text item, so in batch order the text
            // follows its own shadows.
            listBatchTitlesAndUnits.AddRange(title.m_shadow.MakeShadowBatchTextDrawItems(batchTextDrawItem));

            listBatchTitlesAndUnits.Add(batchTextDrawItem);

            return batchTextDrawItem;
        }

        /// <summary>
        /// Draws every visible polygon series assigned to axisX whose m_bBehind flag fits the
        /// filter: the background pass takes only series marked behind, and any other pass takes
        /// only the rest. For each series it checks the axes, raises the before-rendering event,
        /// rebuilds screen data for the series' Y segment, and draws the fill and optional border
        /// under the clip rectangle and any clip-area stencil. It then queues the title. Series
        /// with a negative axis index are skipped, while failed axis checks throw ChartException.
        /// </summary>
        private void DrawPolygonSeriesGDI(AxisX axisX, SeriesDrawingOrderFilter filter,
            double xMinimum, double xMaximum, int sweepPageIndex, RectangleRD clipRect)
        {
            // Titles queued by the non-background passes collect in this list until the next
            // background pass clears it.
            if (filter == SeriesDrawingOrderFilter.OnlyBackgroundObjects)
            {
                // Only on the first time.
                m_viewXY.m_listPolygonSeriesTitles.Clear();
            }

            // A null series list counts as empty and returns before any drawing.
            int iCount = m_viewXY.m_listPolygonSeries == null ? 0 : m_viewXY.m_listPolygonSeries.Count;
            if (iCount < 1)
            {
                return;
            }

            // Keeps a copy of the full clip area, because clipRect is reassigned per series and
            // must start from the whole area for each one.
            RectangleRD rdSeriesSegment = new RectangleRD(clipRect.Location, clipRect.Size);

            // Layered is the default when the view has no axis layout object; only Stacked and
            // Segmented layouts narrow the clip to a Y segment.
            YAxesLayout enumYAxesLayout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                enumYAxesLayout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            for (int axisIndex = 0; axisIndex < iCount; axisIndex++)
            {
                PolygonSeries polygonSeries = m_viewXY.m_listPolygonSeries[axisIndex];

                if (polygonSeries.m_iAssignXAxisIndex >= 0 && polygonSeries.m_iAssignYAxisIndex >= 0)
                {

                    // Missing owner or axis links are restored before the axis checks below, which
                    // resolve the series' axis references.
                    if (!polygonSeries.OwnerAndChartValidAndAxesNotNull(m_viewXY))
                    {
                        polygonSeries.SetSubNodeOwners(m_viewXY);
                    }


                    // Both axis checks throw rather than skip, so one series with a bad axis index
                    // stops drawing of the remaining series in this call.
                    if (!m_viewXY.CheckAndUpdateSeriesXAxis(polygonSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                            "Invalid x-axis or index for PolygonSeries in when trying to draw.", false);
                    }

                    if (!m_viewXY.CheckAndUpdateSeriesYAxis(polygonSeries))
                    {
                        throw new ChartException(this, MessageType.InvalidAxisIndexForSeries,
                            "Invalid y-axis or index for PolygonSeries in when trying to draw.", false);
                    }

                    if (polygonSeries.m_axisX != null && polygonSeries.m_axisY != null)
                    {
                        // This series was already drawn with filter (User's doing).
                        if (filter == SeriesDrawingOrderFilter.OnlyBackgroundObjects && polygonSeries.m_bBehind == false
                            || filter != SeriesDrawingOrderFilter.OnlyBackgroundObjects && polygonSeries.m_bBehind)
                        {
                            continue;
                        }

                        if (polygonSeries.m_bVisible == false)
                        {
                            // A hidden series removes its title from the auto label locator so no
                            // label is placed for it.
                            m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                            continue;
                        }
                        bool bUserCanceled = false;
                        // The event is raised before the X axis comparison, so it also fires for
                        // series that belong to other X axes and are then skipped.
                        polygonSeries.RaiseBeforeSeriesRenderingEvent(ref bUserCanceled);
                        if (polygonSeries.m_axisX != axisX || bUserCanceled == true)
                        {
                            // This series is not assigned to the given axis.
                            continue;
                        }

                        float graphSegmentTop, graphSegmentHeight;
                        AxisY ayG = polygonSeries.m_axisY;

                        // Starts each series from the full clip area, undoing any segment clip
                        // left by the previous series.
                        clipRect = rdSeriesSegment;
                        // The segment top and height of this Y axis feed both the optional segment
                        // clip and RebuildDrawData.
                        ayG.GetGraphSegmentTopAndHeight(out graphSegmentTop, out graphSegmentHeight);
                        // With limiting on in a stacked or segmented layout, the clip is the Y
                        // axis segment cut to the full area. For example, a segment top of 120.7
                        // and a height of 200.4 give a rectangle at Y 120 with height 200.
                        if (polygonSeries.m_bLimitYToStackSegment)
                        {
                            if (enumYAxesLayout == YAxesLayout.Stacked ||
                                enumYAxesLayout == YAxesLayout.Segmented)
                            {
                                // Position and size of the current YAxis segment.
                                clipRect = new RectangleRD(rdSeriesSegment.Left,
                                    (int)graphSegmentTop,
                                    rdSeriesSegment.Width,
                                    (int)graphSegmentHeight);
                                clipRect.Intersect(rdSeriesSegment);
                            }
                        }

                        // Screen data is rebuilt on every pass for the current X range and
                        // segment. The drawing below reads m_aCoordsEdges, m_rectFill0 and
                        // m_pnCenterOfGravity from the series.
                        polygonSeries.RebuildDrawData(graphSegmentTop, graphSegmentHeight, xMinimum, xMaximum, 0,
                            m_viewXY.m_drawRoundGraphRectInside);
                        polygonSeries.m_bRefreshDraw = true;

                        // The active page index selects which m_rectFill0 entry the title is
                        // aligned to.
                        int iPageIndex = polygonSeries.GetActivePageIndex();

                        if (polygonSeries.m_bDataVisible)
                        {

                            // Outside SVG output the clip rectangle is set before the stencil is
                            // built; for SVG it is set after the stencil.
                            bool bClipIsSet = m_dcGDI.m_destination != Destination.FileSVG;

                            if (bClipIsSet)
                            {
                                m_rdGDI.SetClipRect(clipRect);
                            }
                            if (polygonSeries.m_aClipAreas != null)
                            {
                                // The stencil starts as a white rectangle over the whole client
                                // area, and the clip area rectangles are then excluded from it
                                // before it is applied to the fill and border drawn next.
                                DrawDataGdi ddClipContent = MakeClipAreasDrawDataGDI(polygonSeries,
                                    xMinimum, xMaximum,
                                    graphSegmentTop, graphSegmentHeight);

                                DrawDataGdi ddStencil = m_rdGDI.MakeRectangle(
                                    new RectangleRD(0, 0, m_iClientSizeW, m_iClientSizeH), 0,
                                    ColorRD.White, ColorRD.White, 0);
                                m_rdGDI.ClearStencil();
                                m_rdGDI.AddDrawDataToStencil(ddStencil);
                                m_rdGDI.ExcludeDrawDataFromStencil(ddClipContent);
                                m_rdGDI.ApplyStencil();
                            }

                            if (!bClipIsSet)
                            {
                                m_rdGDI.SetClipRect(clipRect);
                            }

                            // With no edge coordinates, fill and border are skipped but the title
                            // is still processed.
                            if (polygonSeries.m_aCoordsEdges != null && polygonSeries.m_aCoordsEdges.Length != 0)
                            {
                                DrawDataGdi ddFill = new DrawDataGdi(DrawDataGdi.DDType.Polygon);
                                ddFill.AddPoints(polygonSeries.m_aCoordsEdges);
                                // The polygon is filled with a solid brush of the fill colour
                                // only; the other fill settings are not read here.
                                ddFill.m_brush = new System.Drawing.SolidBrush(
                                    polygonSeries.m_fill.m_color.ToWinFormsColor());
                                m_rdGDI.DrawWithDrawData(ddFill);
                                // The border is drawn after the fill, so it lies on top of the
                                // polygon's edge, and it uses the series line style.
                                if (polygonSeries.m_bBorderVisible)
                                {
                                    DrawDataGdi ddBorder = m_rdGDI.MakeLineDrawData(polygonSeries.m_aCoordsEdges,
                                        false, polygonSeries.m_lineStyle, true);
                                    m_rdGDI.DrawWithDrawData(ddBorder);
                                    ddBorder.Dispose();
                                }
                                ddFill.Dispose();
                            }

                            // The stencil is cleared after this series so that the next series and
                            // later drawing are not masked by it.
                            if (polygonSeries.m_aClipAreas != null)
                            {
                                m_rdGDI.ClearStencil();
                            }

                            if (polygonSeries.m_title.m_bVisible)
                            {
                                // Overlap prevention needs auto placement enabled on both the
                                // title and the view's label locator.
                                bool bOverlapPrevention = polygonSeries.m_title.m_bAutoPlacement &&
                                                          m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;

                                PolygonSeriesTitle polySeriesTitle = polygonSeries.m_title;
                                Alignment enumLoVertAlign = Alignment.Center;
                                Alignment enumLoHorizAlign = Alignment.Center;
                                PointFloat pnLocation = new PointFloat(0, 0);

                                bool bSeriesBorder = polySeriesTitle.m_border.m_style == BorderType.Outer;
                                float fBorderOffset = (float)polySeriesTitle.m_border.m_dWidth;
                                float fX = 0;
                                float fY = 0;
                                // Left and Right anchor at the page's fill rectangle edges, moved
                                // inward by the border width for an outer border, and keep centred
                                // alignment. Center uses the rectangle midpoint, and
                                // CenterOfGravity uses the series' centre point.
                                if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Left)
                                {
                                    fX = polygonSeries.m_rectFill0[iPageIndex].Left;
                                    if (bSeriesBorder)
                                    {
                                        fX += fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Right)
                                {
                                    fX = polygonSeries.m_rectFill0[iPageIndex].Left +
                                         polygonSeries.m_rectFill0[iPageIndex].Width;
                                    if (bSeriesBorder)
                                    {
                                        fX -= fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign == PolygonTitleAlignmentHorizontal.Center)
                                {
                                    // For example, a fill rectangle with Left=100 and Width=50
                                    // puts the anchor at X 125.
                                    fX = polygonSeries.m_rectFill0[iPageIndex].Left +
                                         polygonSeries.m_rectFill0[iPageIndex].Width / 2;
                                    enumLoHorizAlign = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumHorizAlign ==
                                         PolygonTitleAlignmentHorizontal.CenterOfGravity)
                                {
                                    fX = polygonSeries.m_pnCenterOfGravity.X;
                                    enumLoHorizAlign = Alignment.Center;
                                }

                                // Top anchors at the fill rectangle top with Far alignment and
                                // Bottom at its bottom with Near alignment; both move inward by
                                // the border width for an outer border. Center and CenterOfGravity
                                // work as in the horizontal case.
                                if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Top)
                                {
                                    fY = polygonSeries.m_rectFill0[iPageIndex].Top;
                                    enumLoVertAlign = Alignment.Far;
                                    if (bSeriesBorder)
                                    {
                                        fY += fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Bottom)
                                {
                                    fY = polygonSeries.m_rectFill0[iPageIndex].Top +
                                         polygonSeries.m_rectFill0[iPageIndex].Height;
                                    enumLoVertAlign = Alignment.Near;
                                    if (bSeriesBorder)
                                    {
                                        fY -= fBorderOffset;
                                    }
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign == PolygonTitleAlignmentVertical.Center)
                                {
                                    fY = polygonSeries.m_rectFill0[iPageIndex].Top +
                                         polygonSeries.m_rectFill0[iPageIndex].Height / 2;
                                    enumLoVertAlign = Alignment.Center;
                                }
                                else if (polygonSeries.m_title.m_enumVertAlign ==
                                         PolygonTitleAlignmentVertical.CenterOfGravity)
                                {
                                    fY = polygonSeries.m_pnCenterOfGravity.Y;
                                    enumLoVertAlign = Alignment.Center;
                                }
                                // The user's offset is added after alignment, so it shifts the
                                // title from any anchor mode.
                                fX += polySeriesTitle.m_offset.m_iX;
                                fY += polySeriesTitle.m_offset.m_iY;
                                pnLocation = new PointFloat(fX,
                                    fY);


                                SharedFont textFont = polySeriesTitle.m_font;
                                if (polySeriesTitle.m_rectTextMeasured == RectangleRD.Empty)
                                {
                                    polySeriesTitle.m_rectTextMeasured = m_measureString(
                                        polySeriesTitle.m_strTitleText, textFont);
                                }

                                if (polySeriesTitle.m_bDraggedByUser)
                                {
                                    pnLocation = CalculateDraggedTitleLocationGDI(polySeriesTitle, ref enumLoVertAlign, ref enumLoHorizAlign);
                                }

                                // Titles are drawn with a font at 90 percent of the title font
                                // size, so a 10 pt font becomes 9 pt. The font is stored on the
                                // title so that DrawPolygonSeriesTitleGDI draws with the same
                                // font.
                                SharedFont modifiedFont = new SharedFont(textFont, textFont.Size * 0.9f);
                                polySeriesTitle.m_fontGDIModified = modifiedFont;
                                // The measured size now comes from the smaller font and is passed
                                // by reference into the batch item built below.
                                polySeriesTitle.m_rectTextMeasured = m_measureString(polySeriesTitle.m_strTitleText, modifiedFont);
                                BatchTextDrawItem batchTextDrawItem = new BatchTextDrawItem(
                                    polygonSeries,
                                    polySeriesTitle, polySeriesTitle.m_strTitleText,
                                    pnLocation.ToRenderingType(),
                                    modifiedFont,
                                    polySeriesTitle.m_color,
                                    (ElvaRo.RenderingDefinitions.Alignment)enumLoHorizAlign,
                                    (ElvaRo.RenderingDefinitions.Alignment)enumLoVertAlign,
                                    polySeriesTitle.m_dAngle, ref polySeriesTitle.m_rectTextMeasured);

                                batchTextDrawItem.m_rectFTextMeasured = m_measureString(
                                    polySeriesTitle.m_strTitleText, modifiedFont);

                                // Finds the text centre from the anchor and alignments, then
                                // builds the screen rectangle of the measured size around it. For
                                // example, a centre of (200,100) and a size of 40x12 give
                                // (180,94,40,12).
                                PointFloat pnCenterOfMeasure = CalcCenterPointOfBatchTextDrawItem(batchTextDrawItem, m_measureString).ToChartType();
                                RectangleRD rdTitleRectScreen = new RectangleRD(pnCenterOfMeasure.X - polySeriesTitle.m_rectTextMeasured.Width / 2,
                                                                                pnCenterOfMeasure.Y - polySeriesTitle.m_rectTextMeasured.Height / 2,
                                                                                polySeriesTitle.m_rectTextMeasured.Width,
                                                                                polySeriesTitle.m_rectTextMeasured.Height);
                                // m_rectDraw, in whole pixels, is the rectangle that
                                // DrawPolygonSeriesTitleGDI fills and borders behind the text.
                                polySeriesTitle.m_rectDraw = new RectangleRD((int)rdTitleRectScreen.Left, (int)rdTitleRectScreen.Top, (int)rdTitleRectScreen.Width, (int)rdTitleRectScreen.Height);

                                // Undragged titles with overlap prevention go to the label locator
                                // for placement; dragged or non-auto titles go straight to the
                                // title list.
                                if (bOverlapPrevention && polySeriesTitle.m_bDraggedByUser == false)
                                {
                                    m_viewXY.m_autoLabelLocator.AddItem(new AutoLabelItem(batchTextDrawItem));
                                }
                                else
                                {
                                    m_viewXY.m_listPolygonSeriesTitles.Add(batchTextDrawItem);
                                }
                            }
                            else
                            {
                                // An invisible title is removed from the label locator so it stops
                                // taking part in placement.
                                m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                            }
                        }
                        else
                        {
                            // Data invisible.
                            m_viewXY.m_autoLabelLocator.RemoveTitle(polygonSeries.m_title);
                        }
                    }
                }
                
            }
        }

        /// <summary>
        /// Turns the series' combined clip areas into RectList draw data of screen rectangles, each
        /// stored as two corner points. X-direction areas become strips over the full graph height
        /// between their mapped X coordinates, and Y-direction areas become bands over the full
        /// graph width between their mapped Y coordinates. Areas wholly outside the visible axis
        /// range are dropped. The method returns null when there are no combined areas, no axes or
        /// no areas; if every area is dropped, the result has no points instead of being null.
        /// </summary>
        private DrawDataGdi MakeClipAreasDrawDataGDI(SeriesBaseXY series,
            double xMin, double xMax, float graphSegmentTop, float graphSegmentHeight)
        {
            // CombineClipAreas is called before m_aCombinedClipAreas is read.
            series.CombineClipAreas();
            if (series.m_aCombinedClipAreas == null ||
                series.m_axisX == null ||
                series.m_axisY == null)
            {
                return null;
            }
            ClipArea[] aClipAreas = series.m_aCombinedClipAreas.ToArray();

            if (aClipAreas == null ||
                series.m_axisX == null ||
                series.m_axisY == null)
            {
                return null;
            }

            int iCount = aClipAreas.Length;
            if (iCount == 0)
            {
                return null;
            }

            double yMin = series.m_axisY.m_dMinimum;
            double yMax = series.m_axisY.m_dMaximum;

            DrawDataGdi dd = new DrawDataGdi(DrawDataGdi.DDType.RectList);

            // Both arrays are sized for the case where every area is in one direction; iValueX and
            // iValueY count the entries actually used.
            double[] aValuesX = new double[iCount * 2];
            double[] aValuesY = new double[iCount * 2];
            int iValueX = 0;
            int iValueY = 0;
            for (int i = 0; i < iCount; i++)
            {
                double dBegin = aClipAreas[i].m_Begin;
                double dEnd = aClipAreas[i].m_End;
                ClipDirection enClipDir = aClipAreas[i].m_ClipDirection;

                if (enClipDir == ClipDirection.X)
                {
                    // An area is dropped only when both ends lie on the same side outside the
                    // range. For example, with xMin=0 and xMax=10, [-5,-1] and [12,20] are dropped
                    // but [-5,3] is kept.
                    if (dBegin < xMin && dEnd < xMin)
                    {
                        continue;
                    }
                    if (dBegin > xMax && dEnd > xMax)
                    {
                        continue;
                    }
                    // Data needs clipping in X direction.
                    aValuesX[iValueX++] = dBegin;
                    aValuesX[iValueX++] = dEnd;
                }
                else if (enClipDir == ClipDirection.Y)
                {
                    if (dBegin < yMin && dEnd < yMin)
                    {
                        continue;
                    }
                    if (dBegin > yMax && dEnd > yMax)
                    {
                        continue;
                    }
                    // Data needs clipping in Y direction.
                    aValuesY[iValueY++] = dBegin;
                    aValuesY[iValueY++] = dEnd;
                }
            }

            float[] aCoordsX = null;
            float[] aCoordsY = null;

            // Two corner points per kept area. Each kept area adds two values, so the sum is even
            // and the halving and doubling keep it unchanged.
            PointFloat[] v = new PointFloat[(iValueX + iValueY) / 2 * 2];
            int vi = 0;

            if (iValueX > 0)
            {
                if (iValueX != iCount * 2)
                {
                    // The array is trimmed so that only kept values are converted to coordinates.
                    Array.Resize(ref aValuesX, iValueX);
                }
                aCoordsX = series.m_axisX.ValuesToCoordsNonDPI(aValuesX, xMin, xMax);

                float left, right;
                for (int xi = 0; xi < iValueX; xi += 2)
                {
                    // The mapped ends are ordered by coordinate, because a reversed axis or a
                    // Begin greater than End gives the left edge the larger value.
                    if (aCoordsX[xi] < aCoordsX[xi + 1])
                    {
                        left = aCoordsX[xi];
                        right = aCoordsX[xi + 1];
                    }
                    else
                    {
                        left = aCoordsX[xi + 1];
                        right = aCoordsX[xi];
                    }
                    VerifyCoord(ref left, ref right);
                    v[vi].X = left;
                    // Each X strip reaches one pixel above the graph top and one pixel below its
                    // bottom.
                    v[vi++].Y = m_viewXY.m_drawRoundGraphRect.Top - 1;
                    v[vi].X = right;
                    v[vi++].Y = m_viewXY.m_drawRoundGraphRect.Bottom + 1;
                }
            }

            if (iValueY > 0)
            {
                if (iValueY != iCount * 2)
                {
                    Array.Resize(ref aValuesY, iValueY);
                }
                // Y values are mapped inside this series' graph segment, not the full graph
                // height, so bands follow stacked Y axes.
                aCoordsY = series.m_axisY.ValuesToCoords(
                    aValuesY, graphSegmentTop, graphSegmentHeight, false);

                float top, bottom;
                for (int yi = 0; yi < iValueY; yi += 2)
                {
                    if (aCoordsY[yi] < aCoordsY[yi + 1])
                    {
                        top = aCoordsY[yi];
                        bottom = aCoordsY[yi + 1];
                    }
                    else
                    {
                        top = aCoordsY[yi + 1];
                        bottom = aCoordsY[yi];
                    }
                    VerifyCoord(ref top, ref bottom);
                    // Each Y band reaches one pixel past the graph's left and right edges.
                    v[vi].X = m_viewXY.m_drawRoundGraphRect.Left - 1;
                    v[vi++].Y = top;
                    v[vi].X = m_viewXY.m_drawRoundGraphRect.Right + 1;
                    v[vi++].Y = bottom;
                }
            }

            dd.m_points = new List<ElvaRo.RenderingDefinitions.PointFloat>(v.ToRenderingType());
            // Filled white, the same colour as the whole-client stencil rectangle these rectangles
            // are excluded from.
            dd.m_brush = new System.Drawing.SolidBrush(System.Drawing.Color.White);

            return dd;
        }

        /// <summary>
        /// Paints one queued polygon title. It first draws the background fill and border over
        /// title.m_rectDraw, rotated by the title angle and clipped to clipRect, then draws a text
        /// batch with any shadow copies ahead of the text itself. btdiText.m_objectRelated must be
        /// a PolygonSeries. The title's m_rectDraw and m_fontGDIModified must already be set, as
        /// DrawPolygonSeriesGDI does when it queues the item.
        /// </summary>
        private void DrawPolygonSeriesTitleGDI(RectangleRD clipRect,
            BatchTextDrawItem btdiText)
        {

            // Capacity 9 fits the eight high-contrast copies plus the text item.
            List<BatchTextDrawItem> titlesAndUnits = new List<BatchTextDrawItem>(9);

            PolygonSeries polygonSeries = btdiText.m_objectRelated as PolygonSeries;
            PointFloat pnLocation = btdiText.m_pnLocation.ToChartType();
            PolygonSeriesTitle title = polygonSeries.m_title;
            ElvaRo.RenderingDefinitions.Alignment enumLoVertAlign = btdiText.m_enumVerticalAlign;
            ElvaRo.RenderingDefinitions.Alignment enumLoHorizAlign = btdiText.m_enumHorizontalAlign;

            RectangleRD rectTextMeasured = title.m_rectDraw;
            // Center of text to draw.
            float fX = pnLocation.X;
            float fY = pnLocation.Y;
            SharedFont fontModified = title.m_fontGDIModified;
            
            DrawRectFillRotatedBorderedGDI(rectTextMeasured, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), title.m_fill, false, clipRect,
                title.m_dAngle, title.m_border.m_style,
                (float)title.m_border.m_dWidth, title.m_border.m_color1, title.m_border.m_color2);

            // DropShadow adds one copy moved by the shadow offset, drawn in the title colour with
            // the reduced font.
            if (title.m_shadow.m_style == TextShadowStyle.DropShadow)
            {
                PointFloat pnShadow = new PointFloat(fX + title.m_shadow.m_offset.m_iX,
                    fY + title.m_shadow.m_offset.m_iY);
                if (title.m_bDraggedByUser)
                {
                    pnShadow = new PointFloat(pnLocation.X + title.m_shadow.m_offset.m_iX, pnLocation.Y + title.m_shadow.m_offset.m_iY);
                }

                RectangleRD rectTmeasured = RectangleRD.Empty;
                BatchTextDrawItem batchShadow = new BatchTextDrawItem(
                    polygonSeries,
                    title, title.m_strTitleText,
                    pnShadow.ToRenderingType(), fontModified, title.m_color,
                    enumLoHorizAlign, enumLoVertAlign, title.m_dAngle, ref rectTmeasured);
                batchShadow.m_rectFTextMeasured = m_measureString(title.m_strTitleText, fontModified);
                titlesAndUnits.Add(batchShadow);
            }
            else if (title.m_shadow.m_style == TextShadowStyle.HighContrast)
            {
                RectangleRD rectTmeasured = new RectangleRD();
                if (title.m_bDraggedByUser)
                {
                    fX = pnLocation.X;
                    fY = pnLocation.Y;
                }
                // HighContrast adds eight copies in the contrast colour, each moved one pixel to
                // one of the eight neighbouring positions around the anchor, which outlines the
                // text.
                int[] aDx = new int[] { 1, 1, 1, 0, -1, -1, -1, 0 };
                int[] aDy = new int[] { -1, 0, 1, 1, 1, 0, -1, -1 };
                for (int sh = 0; sh < 8; sh++)
                {
                    PointFloat pnShadow = new PointFloat(fX + aDx[sh], fY + aDy[sh]);
                    BatchTextDrawItem batchShadow = new BatchTextDrawItem(
                        polygonSeries,
                        title, title.m_strTitleText,
                        pnShadow.ToRenderingType(), fontModified, title.m_shadow.m_contrastColor,
                        enumLoHorizAlign, enumLoVertAlign, title.m_dAngle, ref rectTmeasured);
                    batchShadow.m_rectFTextMeasured = m_measureString(title.m_strTitleText, fontModified);
                    titlesAndUnits.Add(batchShadow);
                }
            }

            // The text item is added last, after all shadow copies in the batch.
            titlesAndUnits.Add(btdiText);

            m_rdGDI.DrawRotatedStringBatch(titlesAndUnits);
            // Resetting the measured rectangle makes the next DrawPolygonSeriesGDI pass measure
            // the title again before placing it.
            title.m_rectTextMeasured = RectangleRD.Empty;
        }

        #endregion
        #endregion

    }

}
