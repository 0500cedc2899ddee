/*
 * Draws one X axis of the chart, with its grid, series, ticks, markers, scroll bars and
 * annotations, once for each placed content entry of the axis. RenderViewX3D first checks whether
 * the sweeping gap splits the axis into a front rectangle and an end rectangle, and passes a
 * background rectangle to m_rd.FillRectangle for each. It then hands each side either to
 * RenderViewX, which draws everything, or to RenderXContent, which draws only annotations. For
 * each content entry, RenderViewX narrows lmtkp, lmtkr and the view margins to that entry and
 * builds its clip rectangle. The detailed RenderViewX overload then draws the layers in a fixed
 * back-to-front order, and the list-based RenderXContent builds and renders block series chunks.
 * Axis cursor fields (m_nCurrentItemIndex, m_nCurrentEndItemIndex, m_currentContent) are set
 * before later steps read them, and every routine that changes the margin fields saves them first
 * and restores them afterwards.
 */
#region

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using System;
using System.Collections.Generic;
using System.Linq;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.SeriesXY;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Text;
using RenderResource = ElvaRo.RenderingEngine.DrawData;

#endregion

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Renders the view of the given X axis, handling the sweeping gap.
        /// </summary>
        /// <param name="segConst">Render ticks and markers with the segments.</param>
        /// <param name="applySegmentChangeFilter">Apply segment change filter.</param>
        /// <param name="segBorder">The segment border.</param>
        /// <param name="axisX">The axis.</param>
        /// <param name="eraseBackground">if set to <c>true</c> [erase background].</param>
        /// <param name="onlyAboveAndBelowContent">Render only the annotations of the contents.</param>
        private void RenderViewX3D(bool segConst, bool applySegmentChangeFilter, int segBorder, AxisX axisX,
            bool eraseBackground, bool onlyAboveAndBelowContent = false)
        {
            // A value of 1 means one front area for the whole axis; 2 means the sweeping gap
            // splits the axis into a front area and an end area, each rendered separately.
            int segAreaCount = 1;

            // The axis is split only on the background-erasing path; otherwise the front side
            // comes from GetFrontSide and only the above contents are drawn.
            if (eraseBackground)
            {
                // Example: minimum 0, maximum 100 and a 10 percent gap give axisTimeSpan 100 and
                // gapTimeSpan 10. A scroll position of 95 is past 90, so two areas are used; a
                // scroll position of 80 keeps one.
                var axisTimeSpan = axisX.m_dMaximum - axisX.m_dMinimum;
                var gapTimeSpan = axisX.m_dSweepingGapPercents * axisTimeSpan / 100.0;
                if (axisX.m_dScrollPos > axisX.m_dMaximum - gapTimeSpan)
                {
                    segAreaCount = 2;
                }

                // With sweeping, erase background individually
                if (segAreaCount == 1)
                {
                    // With a single area, the front side is the whole border rectangle of the
                    // view.
                    axisX.m_rectFrontSide = m_viewXY.m_rectBorder;
                    var iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    // A valid grid segment index limits the fill vertically to that segment's top
                    // and bottom. A negative or too large index falls back to filling the whole
                    // front side.
                    if (0 <= iGridSegmentIndex && iGridSegmentIndex < m_viewXY.m_graphSectionInfo.SegmentCount)
                    {
                        var rect = new RectangleRD(
                            axisX.m_rectFrontSide.Left,
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex],
                            axisX.m_rectFrontSide.Width,
                            m_viewXY.m_graphSectionInfo.SegmentBottoms[iGridSegmentIndex] -
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex]);
                        m_rd.FillRectangle(rect);
                    }
                    else
                    {
                        m_rd.FillRectangle(axisX.m_rectFrontSide);
                    }

                    // When only annotations are wanted, RenderXContent draws those that are
                    // neither behind series nor behind axes; otherwise the full view is drawn for
                    // the above contents.
                    if (onlyAboveAndBelowContent)
                    {
                        RenderXContent(axisX, 0, 1, axisX.m_3DCalcInfo.lAbove, false, false);
                    }
                    else
                    {
                        // Front side (index 0) with position assignment 1, which marks a layout
                        // with a single area.
                        RenderViewX(0, 1, segConst, applySegmentChangeFilter, segBorder, axisX,
                            axisX.m_3DCalcInfo.lAbove);
                    }
                }
                else
                {
                    // Axis value at the left edge of the front area. Continuing the example,
                    // scroll 95, span 100 and gap 10 give start 5, so the front side covers values
                    // from 5 up to the right end.
                    var start = axisX.m_dScrollPos - axisTimeSpan + gapTimeSpan;

                    axisX.m_rectFrontSide.X = MathRoutines.RoundToInt(axisX.GetPixelFromAxisValue(start, false, null));
                    axisX.m_rectFrontSide.Y = m_viewXY.m_rectBorder.Y;
                    axisX.m_rectFrontSide.Height = m_viewXY.m_rectBorder.Height;
                    // The front side runs from the start pixel to one pixel short of the right
                    // margin, measured from the total width lmtct.
                    axisX.m_rectFrontSide.Width = lmtct - m_viewXY.m_iMarginRight - axisX.m_rectFrontSide.X - 1;

                    // On a reversed axis the front side instead runs from the border's left edge
                    // up to one pixel short of the start pixel.
                    if (axisX.m_bReversed)
                    {
                        var left = m_viewXY.m_rectBorder.X;
                        axisX.m_rectFrontSide.X = left;
                        axisX.m_rectFrontSide.Width =
                            MathRoutines.RoundToInt(axisX.GetPixelFromAxisValue(start, false, null)) - left - 1;
                    }

                    axisX.m_rectFrontSide.Y = m_viewXY.m_rectBorder.Y;
                    axisX.m_rectFrontSide.Height = m_viewXY.m_rectBorder.Height;

                    var topFV = m_viewXY.m_rectBorder;

                    // Gap width in pixels, taken from the plotting width. Example: lmtct 1000 with
                    // margins 50 and 50 leaves 900, and 10 percent of that gives a gapWidth of 90.
                    var gapWidth = MathRoutines.RoundToInt((lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) *
                                                           axisX.m_dSweepingGapPercents / 100.0);

                    if (axisX.m_bReversed)
                    {
                        // On a reversed axis the end side starts at the pixel of the oldest
                        // visible value. If moving left by the gap would pass the border's left
                        // edge, the width becomes the border width minus the gap; otherwise the
                        // end side runs from that pixel to the border's right edge.
                        var right = MathRoutines.RoundToInt(
                            axisX.GetPixelFromAxisValue(axisX.m_dScrollPos - axisTimeSpan, false, null));
                        axisX.m_rectEndSide.X = right;
                        if ((right - gapWidth) < topFV.Left)
                        {
                            axisX.m_rectEndSide.Width = topFV.Right - topFV.Left - gapWidth;
                        }
                        else
                        {
                            axisX.m_rectEndSide.Width = topFV.Right - right;
                        }
                    }
                    else
                    {
                        // Without reversal the end side ends at the pixel of the oldest visible
                        // value. If that pixel plus the gap passes the right margin, the left edge
                        // moves right by the excess. Example: x 930, gap 90 and a right limit of
                        // 950 move X by 70.
                        var x = MathRoutines.RoundToInt(
                            axisX.GetPixelFromAxisValue(axisX.m_dScrollPos - axisTimeSpan, false, null));
                        axisX.m_rectEndSide.X = topFV.X;
                        if (x + gapWidth > lmtct - m_viewXY.m_iMarginRight)
                        {
                            axisX.m_rectEndSide.X += x + gapWidth - (lmtct - m_viewXY.m_iMarginRight);
                        }

                        axisX.m_rectEndSide.Width = x - axisX.m_rectEndSide.X;
                    }

                    axisX.m_rectEndSide.Y = topFV.Y;
                    axisX.m_rectEndSide.Height = topFV.Height;

                    var iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    if (0 <= iGridSegmentIndex && iGridSegmentIndex < this.m_viewXY.m_graphSectionInfo.SegmentCount)
                    {
                        var r = new RectangleRD(axisX.m_rectFrontSide.Left,
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex],
                            axisX.m_rectFrontSide.Width,
                            m_viewXY.m_graphSectionInfo.SegmentBottoms[iGridSegmentIndex] -
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex]);
                        m_rd.FillRectangle(r);
                    }
                    else if (0 < axisX.m_rectFrontSide.Width)
                    {
                        m_rd.FillRectangle(axisX.m_rectFrontSide);
                    }

                    // The content cursor is reset before the front pass, so the first content is
                    // current even when no content loop runs.
                    axisX.m_nCurrentItemIndex = 0;
                    // If the front side has no width, only annotations are drawn. They are the
                    // behind-axes ones unless onlyAboveAndBelowContent is set. Position assignment
                    // 2 marks the two-area sweeping layout.
                    if (onlyAboveAndBelowContent || axisX.m_rectFrontSide.Width <= 0)
                    {
                        RenderXContent(axisX, 0, 2, axisX.m_3DCalcInfo.lAbove, false, !onlyAboveAndBelowContent);
                    }
                    else if (axisX.m_rectFrontSide.Width > 0)
                    {
                        RenderViewX(0, 2, segConst, applySegmentChangeFilter, segBorder, axisX,
                            axisX.m_3DCalcInfo.lAbove);
                    }

                    // Second half of the sweeping gap
                    axisX.m_rectFrontSide.Y = 0;
                    // After the front pass the front rectangle is stretched to start at Y 0 with
                    // height lmtcs, and m_rd.FillRectangle is called with an empty rectangle
                    // before the end pass begins.
                    axisX.m_rectFrontSide.Height = lmtcs;
                    m_rd.FillRectangle(RectangleRD.Empty);

                    // The end side uses the same grid segment check as the front side, with the
                    // end rectangle's horizontal extent.
                    var iGridSegmentIndex1 = axisX.m_iGridSegmentIndex;
                    if (0 <= iGridSegmentIndex1 && iGridSegmentIndex1 < m_viewXY.m_graphSectionInfo.SegmentCount)
                    {
                        var r = new RectangleRD(
                            axisX.m_rectEndSide.Left,
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex1],
                            axisX.m_rectEndSide.Width,
                            m_viewXY.m_graphSectionInfo.SegmentBottoms[iGridSegmentIndex1] -
                            m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex1]);
                        m_rd.FillRectangle(r);
                    }
                    else if (0 < axisX.m_rectEndSide.Width)
                    {
                        m_rd.FillRectangle(axisX.m_rectEndSide);
                    }

                    // The end pass uses side index 1 and the below contents, and follows the same
                    // rule as the front pass: annotations only when the end side has no width or
                    // only annotations are requested.
                    if (onlyAboveAndBelowContent || axisX.m_rectEndSide.Width <= 0)
                    {
                        RenderXContent(axisX, 1, 2, axisX.m_3DCalcInfo.lBelow, false, !onlyAboveAndBelowContent);
                    }
                    else if (axisX.m_rectEndSide.Width > 0)
                    {
                        RenderViewX(1, 2, segConst, applySegmentChangeFilter, segBorder, axisX,
                            axisX.m_3DCalcInfo.lBelow);
                    }

                    // The end rectangle receives the same height change after its pass, followed
                    // by another call with an empty rectangle.
                    axisX.m_rectEndSide.Height = lmtcs;
                    m_rd.FillRectangle(RectangleRD.Empty);
                }
            }
            else
            {
                // Without background erasing there is no sweeping split; the front side comes from
                // GetFrontSide and the end side is not drawn.
                axisX.m_rectFrontSide = GetFrontSide(axisX);

                var iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                if (0 <= iGridSegmentIndex && iGridSegmentIndex < m_viewXY.m_graphSectionInfo.SegmentCount)
                {
                    var rect = new RectangleRD(axisX.m_rectFrontSide.Left,
                        m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex],
                        axisX.m_rectFrontSide.Width,
                        m_viewXY.m_graphSectionInfo.SegmentBottoms[iGridSegmentIndex] -
                        m_viewXY.m_graphSectionInfo.SegmentTops[iGridSegmentIndex]);
                    m_rd.FillRectangle(rect);
                }
                else
                {
                    m_rd.FillRectangle(axisX.m_rectFrontSide);
                }

                // Only the above contents are drawn on this path; a null or empty list skips
                // drawing entirely.
                if (axisX.m_3DCalcInfo.lAbove != null && 0 < axisX.m_3DCalcInfo.lAbove.Count)
                {
                    // The button margins and view margins are saved before the pass and restored
                    // after it, so changes made per content entry do not leak into later
                    // rendering.
                    var savedMarginLeft = lmtkp;
                    var savedMarginRight = lmtkr;
                    var originalMarginLeft = m_viewXY.m_iMarginLeft;
                    var originalMarginRight = m_viewXY.m_iMarginRight;

                    if (onlyAboveAndBelowContent)
                    {
                        RenderXContent(axisX, 0, 1, axisX.m_3DCalcInfo.lAbove, false, false);
                    }
                    else
                    {
                        RenderViewX(0, 1, segConst, applySegmentChangeFilter, segBorder, axisX,
                            axisX.m_3DCalcInfo.lAbove);
                    }

                    lmtkp = savedMarginLeft;
                    lmtkr = savedMarginRight;
                    m_viewXY.m_iMarginLeft = originalMarginLeft;
                    m_viewXY.m_iMarginRight = originalMarginRight;
                }
            }

            // Every path of RenderViewX3D ends with this call using an empty rectangle.
            m_rd.FillRectangle(RectangleRD.Empty);
        }


        /// <summary>
        /// Renders the annotations of the upper or lower X axis contents.
        /// </summary>
        /// <param name="axisX">The axis X.</param>
        /// <param name="assignXAxisIndex">0 renders the contents of the front side, 1 the contents of the end side.</param>
        /// <param name="posAssign">The position assign.</param>
        /// <param name="contents">The contents.</param>
        /// <param name="behindSeries">Render the annotations that are behind the series.</param>
        /// <param name="behindAxes">Render the annotations that are behind the axes.</param>
        private void RenderXContent(AxisX axisX, int assignXAxisIndex, int posAssign,
            List<YPlacedXAxisContent> contents, bool behindSeries, bool behindAxes)
        {
            // A null or empty list returns before any margin or rectangle state is saved or
            // changed.
            if (contents == null || 0 >= contents.Count)
            {
                return;
            }

            // The margins are saved here, and the rectangle returned by PutRectangleSide is passed
            // back to FillRectangle at the end of the method.
            var ofLeft = lmtkp;
            var ofRight = lmtkr;

            var marginLeft = m_viewXY.m_iMarginLeft;
            var marginRight = m_viewXY.m_iMarginRight;
            var rectSwapped = m_rd.PutRectangleSide();
            // Whether segments exist is evaluated once for the side and used for every content
            // entry.
            var existsSegm = axisX.ExistsSegments(assignXAxisIndex);
            for (var yaInd = 0; yaInd < contents.Count; yaInd++)
            {
                var ya = contents[yaInd];
                // Graph area is shrinked and blocks must not draw over axes. In this case the block is drawn again, inside the clipped area.
                lmtkp = m_viewXY.m_iMarginLeft = (int)ya.m_rectContentSide.Left;
                // The right margin is the distance from the content's right edge to the total
                // width. Example: lmtct 1000 and a content right edge of 800 give a margin of 200.
                lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - ya.m_rectContentSide.Right);

                RectangleRD rect;
                // Side 0 records the entry index in m_nCurrentItemIndex and uses the front
                // rectangle; any other side uses m_nCurrentEndItemIndex and the end rectangle.
                // With segments, both sides take the content's horizontal extent and the front
                // side's vertical extent.
                if (assignXAxisIndex == 0)
                {
                    axisX.m_nCurrentItemIndex = yaInd;
                    if (existsSegm)
                    {
                        rect = new RectangleRD((int)ya.m_rectContentSide.X,
                            (int)axisX.m_rectFrontSide.Y,
                            (int)ya.m_rectContentSide.Width,
                            (int)axisX.m_rectFrontSide.Height);
                    }
                    else
                    {
                        rect = axisX.m_rectFrontSide;
                    }
                }
                else
                {
                    axisX.m_nCurrentEndItemIndex = yaInd;
                    if (existsSegm)
                    {
                        rect = new RectangleRD((int)ya.m_rectContentSide.X,
                            (int)axisX.m_rectFrontSide.Y,
                            (int)ya.m_rectContentSide.Width,
                            (int)axisX.m_rectFrontSide.Height);
                    }
                    else
                    {
                        rect = axisX.m_rectEndSide;
                    }
                }

                // ya is replaced with the entry that GetXContent selects from lAbove or lBelow by
                // side, which also sets axisX.m_currentContent. The list passed in only decides
                // how many entries are iterated.
                ya = GetXContent(assignXAxisIndex, axisX, yaInd);

                var annotations = m_viewXY.m_listAnnotations;
                if (annotations != null)
                {
                    foreach (var anno in annotations)
                    {
                        // Only visible annotations whose behind-series and behind-axes flags both
                        // match the requested layer are considered.
                        if (!anno.m_bVisible ||
                            anno.m_bBehind != behindSeries ||
                            anno.m_bRenderBehindAxes != behindAxes) continue;

                        // Annotations bound to another X axis are not drawn here. Unbound
                        // annotations use the range of the first X axis, receive no content, and
                        // are drawn again for each content entry. This branch needs at least one X
                        // axis in m_listXAxes.
                        if (anno.m_axisX != null)
                        {
                            if (anno.m_axisX == axisX)
                            {
                                // Correct axis content type
                                RenderAnnotationsExecute(anno.m_axisX.m_dMinimum,
                                    anno.m_axisX.m_dMaximum, assignXAxisIndex, posAssign, rect, anno, ya);
                            }
                        }
                        else
                        {
                            RenderAnnotationsExecute(m_viewXY.m_listXAxes[0].m_dMinimum,
                                m_viewXY.m_listXAxes[0].m_dMaximum, assignXAxisIndex,
                                posAssign, rect, anno, null);
                        }

                        // The Contains check keeps each annotation in the drawn list at most once,
                        // even when it passes the filter for several content entries.
                        if (!m_listDrawedAnnotations.Contains(anno))
                        {
                            m_listDrawedAnnotations.Add(anno);
                        }
                    }
                }
            }

            // The margins saved before the loop are restored here.
            lmtkp = ofLeft;
            lmtkr = ofRight;
            m_viewXY.m_iMarginLeft = marginLeft;
            m_viewXY.m_iMarginRight = marginRight;
            m_rd.FillRectangle(rectSwapped);
        }

        /// <summary>
        /// Ensure is bounds.
        /// </summary>
        private void EnsureIsBounds()
        {
            // The work runs only while lmtlj is set. Clearing it first means FinalGraphBoundsArea
            // runs on the first lmtlh entries of lmtlf once, until the flag is set again.
            if (lmtlj)
            {
                lmtlj = false;
                for (var i = 0; i < lmtlh; i++)
                {
                    lmtlf[i].FinalGraphBoundsArea();
                }
            }
        }

        /// <summary>
        /// Measures the Z axes and recreates the axes when the layout has changed.
        /// </summary>
        /// <param name="layoutState">The layout state compared with the stored one.</param>
        /// <param name="axisCount">The Y axis count.</param>
        /// <param name="marginLeft">The margin left.</param>
        /// <param name="marginRight">The margin right.</param>
        /// <param name="marginTop">The margin top.</param>
        /// <param name="marginBottom">The margin bottom.</param>
        /// <param name="isOnStart">If set to <c>true</c> [is on start].</param>
        private void DrawWithZAxis(int layoutState, int axisCount, int marginLeft, int marginRight, int marginTop,
            int marginBottom, bool isOnStart)
        {
            // The Z axes are measured before the comparison, so the stored values checked below
            // reflect this measurement.
            MeasureZAxes(isOnStart);

            // Any change in the layout state (compared with lmtlb), the axis count (compared with
            // lmtlh) or any of the four margins disposes the axes and creates them again. The new
            // axes are sized to lmtct minus the left and right margins.
            if (lmtlb != layoutState || lmtlh != axisCount ||
                m_viewXY.m_iMarginLeft != marginLeft || m_viewXY.m_iMarginTop != marginTop ||
                m_viewXY.m_iMarginRight != marginRight || m_viewXY.m_iMarginBottom != marginBottom)
            {
                // Dispose all axes
                m_viewXY.DisposeAxisS();

                lmtbx = true;
                m_viewXY.CreateAxisS(lmtct - marginLeft - marginRight, lmtgt, true);
            }

            // When lmtbx is set, by the block above or earlier, the axes are disposed and segment
            // info is computed both before and after a second measurement. This method does not
            // clear lmtbx, so the block repeats on each call while the flag stays set.
            if (lmtbx)
            {
                m_viewXY.DisposeAxisS();

                m_viewXY.m_graphSectionInfo = m_viewXY.GetGraphSegmentInfo();

                MeasureZAxes(isOnStart);

                m_viewXY.m_graphSectionInfo = m_viewXY.GetGraphSegmentInfo();
            }
        }



        /// <summary>
        /// Renders the view.
        /// </summary>
        /// <param name="assignXAxisIndex">The assign x axis index value.</param>
        /// <param name="assignYAxisIndex">The assign y axis index value.</param>
        /// <param name="segConst">Render ticks and markers with the segments.</param>
        /// <param name="applySegmentChangeFilter">Apply segment change filter.</param>
        /// <param name="segBorder">The segment border.</param>
        /// <param name="axisX">The axis.</param>
        /// <param name="content">The placed contents of the axis.</param>
        private void RenderViewX(int assignXAxisIndex, int assignYAxisIndex, bool segConst, bool applySegmentChangeFilter,
            int segBorder, AxisX axisX, List<YPlacedXAxisContent> content)
        {
            // A null or empty list draws nothing and leaves all state unchanged.
            if (content != null && 0 < content.Count)
            {
                // Save original margin information
                var savedMarginLeft = lmtkp;
                var savedMarginRight = lmtkr;
                var originalMarginLeft = m_viewXY.m_iMarginLeft;
                var originalMarginRight = m_viewXY.m_iMarginRight;
                var segmentsExist = false;

                // With segments, the back-side flag is held true only while UpdateAxesBounds and
                // UpdateAxesLayout run; otherwise ResetBackSideState is called instead.
                if (axisX.ExistsSegments(assignXAxisIndex))
                {
                    m_viewXY.m_bRenderingBackSide = true;
                    UpdateAxesBounds();
                    UpdateAxesLayout();
                    m_viewXY.m_bRenderingBackSide = false;
                    segmentsExist = true;
                }
                else
                {
                    m_viewXY.ResetBackSideState();
                }

                // Series are prepared once for all content entries, before the per-entry loop.
                m_viewXY.PrepareSeriesForRendering();


                int yaInd;
                for (yaInd = 0; yaInd < content.Count; yaInd++)
                {
                    var ya = content[yaInd];
                    // Graph area is shrinked and blocks must not draw content beyond axes
                    lmtkp = m_viewXY.m_iMarginLeft = (int)ya.m_rectContentSide.Left;
                    // As in the annotation loop, the margins are narrowed to this content entry
                    // for the duration of its rendering.
                    lmtkr = m_viewXY.m_iMarginRight = (int)(lmtct - ya.m_rectContentSide.Right);

                    RectangleRD rect;
                    // The rectangle is chosen by the same rule as in RenderXContent: the content's
                    // horizontal extent with the front side's vertical extent when segments exist,
                    // otherwise the whole front or end rectangle.
                    if (assignXAxisIndex == 0)
                    {
                        axisX.m_nCurrentItemIndex = yaInd;
                        if (segmentsExist)
                        {
                            rect = new RectangleRD(
                                (int)ya.m_rectContentSide.X, (int)axisX.m_rectFrontSide.Y,
                                (int)ya.m_rectContentSide.Width, (int)axisX.m_rectFrontSide.Height);
                        }
                        else
                        {
                            rect = axisX.m_rectFrontSide;
                        }
                    }
                    else
                    {
                        axisX.m_nCurrentEndItemIndex = yaInd;
                        rect = segmentsExist
                            ? new RectangleRD((int)ya.m_rectContentSide.X, (int)axisX.m_rectFrontSide.Y,
                                (int)ya.m_rectContentSide.Width, (int)axisX.m_rectFrontSide.Height)
                            : axisX.m_rectEndSide;
                    }

                    // The entry's minimum is passed both as the lower value and as the base value
                    // of the detailed overload.
                    RenderViewX(assignXAxisIndex, assignYAxisIndex, segConst, applySegmentChangeFilter, segBorder,
                        ya.m_dMin, ya.m_dMax, ya.m_dMin, rect, axisX, yaInd);
                }

                // The margins saved before the loop are restored after all content entries are
                // drawn.
                lmtkp = savedMarginLeft;
                lmtkr = savedMarginRight;
                m_viewXY.m_iMarginLeft = originalMarginLeft;
                m_viewXY.m_iMarginRight = originalMarginRight;
            }
        }

        /// <summary>
        /// Renders the view x.
        /// </summary>
        /// <param name="assignXAxisIndex">Index of the assign x axis.</param>
        /// <param name="assignYAxisIndex">Index of the assign y axis.</param>
        /// <param name="segConst">Render ticks and markers with the segments.</param>
        /// <param name="applySegmentChangeFilter">if set to <c>true</c> [apply segment change filter].</param>
        /// <param name="segmentLineBorderThickness">The segment line border thickness.</param>
        /// <param name="minVal">The minimum value.</param>
        /// <param name="maxVal">The maximum value.</param>
        /// <param name="baseValue">The base value of the content.</param>
        /// <param name="boundsForClipping">The clipping bounds.</param>
        /// <param name="axisX">The axis X.</param>
        /// <param name="contentIndex">Index of the content.</param>
        private void RenderViewX(int assignXAxisIndex, int assignYAxisIndex, bool segConst,
            bool applySegmentChangeFilter, int segmentLineBorderThickness, double minVal, double maxVal,
            double baseValue, RectangleRD boundsForClipping, AxisX axisX, int contentIndex)
        {
            // The total width and button margins are saved here and restored on both exits. The
            // view margins are then set from those restored values.
            var originalWidth = lmtct;
            var originalMarginLeftForButtons = lmtkp;
            var originalMarginRightForButtons = lmtkr;
            var segmentsExist = axisX.ExistsSegments(assignXAxisIndex);
            // GetXContent stores the content in axisX.m_currentContent, which the block series
            // pass reads later to obtain its graph bounds.
            var anno = GetXContent(assignXAxisIndex, axisX, contentIndex);

            // Segment borders are drawn only when the segment change filter is off.
            if (!applySegmentChangeFilter)
            {
                RenderXAxisContentSegBorders(axisX, assignXAxisIndex, assignYAxisIndex, minVal, maxVal,
                    segmentLineBorderThickness, anno);
                m_rd.FillRectangle(boundsForClipping);
            }

            // This call runs before the width check, so it happens even when the clip bounds are
            // too narrow to draw anything else.
            RenderXAxesContents(axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex, boundsForClipping, true, true, anno);
            // Bounds narrower than one pixel restore the saved state and return, skipping every
            // later layer, the error message and the final call with an empty rectangle.
            if (boundsForClipping.Width < 1)
            {
                // Fix for the bounds being too small
                lmtct = originalWidth;
                lmtkp = originalMarginLeftForButtons;
                lmtkr = originalMarginRightForButtons;
                m_viewXY.m_iMarginLeft = lmtkp;
                m_viewXY.m_iMarginRight = lmtkr;
                return;
            }

            //Front side X Axes
            RenderXAxesContents(axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex, boundsForClipping, false, true, anno);

            // When entry 1 of _featureNumbers is positive, the back layers are drawn in this
            // order: line thickness helper, logarithmic scale measuring, grid script tags, back
            // grid, back content, back series layer, grid axis, and the separator border.
            if (_featureNumbers[1] > 0)
            {
                RenderXLineThicknessHelper(axisX, minVal, maxVal, assignXAxisIndex, baseValue, assignYAxisIndex, segmentsExist);
                MeasureXLogarithmicScales(axisX, minVal, maxVal, assignXAxisIndex, baseValue, assignYAxisIndex);
                m_rd.FillRectangle(boundsForClipping);

                RenderXGridScriptTags(axisX, minVal, maxVal, true, assignXAxisIndex);
                m_rd.FillRectangle(boundsForClipping);
                RenderGridX(axisX, RenderLayer.Back, minVal, maxVal, assignXAxisIndex, boundsForClipping, segmentsExist);
                RenderXContent(true, axisX, RenderLayer.Back, minVal, maxVal, assignXAxisIndex, boundsForClipping,
                    contentIndex);
                RenderXSeriesLayer(axisX, RenderLayer.Back, assignXAxisIndex, boundsForClipping);
                RenderXGridAxis(axisX, minVal, maxVal, assignXAxisIndex, boundsForClipping, true, segmentsExist);
                // Callers in this class pass the pairs (0,1), (0,2) and (1,2), so the separator
                // border is drawn only on the front pass of a single-area layout.
                if (assignXAxisIndex != 1 && assignYAxisIndex != 2)
                {
                    RenderXSegmentSeparatorBorder(axisX, boundsForClipping, segmentsExist, anno);
                }
            }

            m_rd.FillRectangle(boundsForClipping);
            // Ticks and markers are drawn only when segConst is set, each gated by its own
            // _featureNumbers entry.
            if (segConst)
            {
                if (_featureNumbers[1] > 0)
                {
                    RenderXAxisTicks(axisX, minVal, maxVal, assignXAxisIndex, baseValue, assignYAxisIndex, segmentsExist, false);
                }

                if (_featureNumbers[2] > 0)
                {
                    RenderXAxisMarkers(axisX);
                }

                if (assignXAxisIndex != 1 && assignYAxisIndex != 2)
                {
                    m_rd.FillRectangle(boundsForClipping);
                }
            }

            // The message stays empty unless stock stick series exist while entry 22 of
            // _featureNumbers is not positive. In that case a string resource is loaded and shown
            // after drawing through RenderAssertionMessage.
            var strErrMsg = "";

            // Rendering normal (x) series

            if (_featureNumbers[1] > 0)
            {
                // Series preparation uses the same single-area front-pass condition as the
                // separator border.
                if (assignXAxisIndex != 1 && assignYAxisIndex != 2)
                {
                    PrepareXAxisSeries(axisX);
                }

                GetInternalLinesAndBarDimensions(axisX, minVal, maxVal, assignXAxisIndex, baseValue, assignYAxisIndex);
                // Stock stick dimensions are computed twice: with true before the block and line
                // series, and with false after RenderXSeries.
                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        RenderXStockSticksGetDimensions(axisX, minVal, maxVal, assignXAxisIndex,
                            baseValue, assignYAxisIndex, true);
                    }
                    else
                    {
                        strErrMsg = StringResources.GetString(85431);
                    }
                }

                RenderXLinesThicknessFix(axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);

                // With Z index ordering, OrderBy is stable, so series with equal ZIndex keep their
                // list order. Without it the lists are used in their original order. In both cases
                // the three kinds are drawn in the fixed order of sample data blocks, lite lines,
                // then lite freeform lines.
                if (m_viewXY.m_bApplyZIndex)
                {
                    RenderXContent(m_viewXY.m_listSampleDataBlockSeries.OrderBy(x => x.ZIndex).ToList<BlockSeriesBase>(), ref m_viewXY.m_sampleDataBlockRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                    RenderXContent(m_viewXY.m_listLiteLineSeries.OrderBy(x => x.ZIndex).ToList<BlockSeriesBase>(), ref m_viewXY.m_liteLineRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                    RenderXContent(m_viewXY.m_listLiteFreeformLineSeries.OrderBy(x => x.ZIndex).ToList<BlockSeriesBase>(), ref m_viewXY.m_liteFreeformLineRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                }
                else
                {
                    RenderXContent(BlockSeriesLists.FromSampleDataBlockSeries(m_viewXY.m_listSampleDataBlockSeries), ref m_viewXY.m_sampleDataBlockRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                    RenderXContent(BlockSeriesLists.FromLiteLineSeries(m_viewXY.m_listLiteLineSeries), ref m_viewXY.m_liteLineRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                    RenderXContent(BlockSeriesLists.FromLiteFreeformLineSeries(m_viewXY.m_listLiteFreeformLineSeries), ref m_viewXY.m_liteFreeformLineRenderParam, axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex);
                }

                RenderXSeries(axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex, false);

                if (m_viewXY.m_listStockStickSeries.Count > 0)
                {
                    if (_featureNumbers[22] > 0)
                    {
                        RenderXStockSticksGetDimensions(axisX, minVal, maxVal, assignXAxisIndex,
                            baseValue, assignYAxisIndex, false);
                    }
                    else
                    {
                        strErrMsg = StringResources.GetString(85431);
                    }
                }

                // The front layers follow: grid axis front pass, front series layer, front
                // content, front grid, then every graph section.
                RenderXGridAxis(axisX, minVal, maxVal, assignXAxisIndex, boundsForClipping, false, segmentsExist);
                RenderXSeriesLayer(axisX, RenderLayer.Front, assignXAxisIndex, boundsForClipping);

                // This rectangle keeps the clip bounds' horizontal extent but spans vertically
                // from Y 0 to lmtcs. It is passed around the scroll bar drawing.
                var withoutTopGapBoundsForClipping = new RectangleRD(boundsForClipping.X, 0, boundsForClipping.Width, lmtcs);

                m_rd.FillRectangle(boundsForClipping);
                RenderXContent(true, axisX, RenderLayer.Front, minVal, maxVal, assignXAxisIndex, boundsForClipping,
                    contentIndex);
                RenderGridX(axisX, RenderLayer.Front, minVal, maxVal, assignXAxisIndex, boundsForClipping, segmentsExist);

                foreach (var sect in m_viewXY.m_listGraphSections)
                {
                    RenderXAxisSection(boundsForClipping, sect);
                }

                m_rd.FillRectangle(withoutTopGapBoundsForClipping);
                RenderXAxisScrollBars(axisX, minVal, maxVal, assignXAxisIndex, anno);
                m_rd.FillRectangle(withoutTopGapBoundsForClipping);

                // Front grid script tags and a final axis contents pass, with flags true and
                // false, complete the layer order.
                RenderXGridScriptTags(axisX, minVal, maxVal, false, assignXAxisIndex);
                RenderXAxesContents(axisX, minVal, maxVal, assignXAxisIndex, assignYAxisIndex, boundsForClipping, true, false, anno);
            }

            // The message is rendered only when one of the stock stick checks set it.
            if (strErrMsg != "")
            {
                var str = new System.Text.StringBuilder();

                str.Append(strErrMsg);
                RenderAssertionMessage(str.ToString());
            }

            m_rd.FillRectangle(RectangleRD.Empty);
            // The saved width and button margins are restored, and the view margins are set from
            // the restored button margins.
            lmtct = originalWidth;

            lmtkp = originalMarginLeftForButtons; // original value
            lmtkr = originalMarginRightForButtons; // original value
            m_viewXY.m_iMarginLeft = lmtkp;
            m_viewXY.m_iMarginRight = lmtkr;
        }

        /// <summary>
        /// Selects the placed content of the given side and index as the current content of the axis.
        /// </summary>
        /// <param name="assignXAxisIndex">0 selects the upper contents, any other value the lower contents.</param>
        /// <param name="axisX">The axis.</param>
        /// <param name="contentIndex">Index of the content, negative for none.</param>
        /// <returns>The selected content or null.</returns>
        private static YPlacedXAxisContent GetXContent(int assignXAxisIndex, AxisX axisX, int contentIndex)
        {
            // The active content list and m_currentContent are updated on every call. A negative
            // index stores and returns null.
            YPlacedXAxisContent content = null;
            axisX.m_activeContentList = axisX.m_3DCalcInfo.lActive;
            if (0 <= contentIndex)
            {
                // Side 0 reads lAbove and any other side reads lBelow. The index must be within
                // that list, or the List indexer throws ArgumentOutOfRangeException.
                if (assignXAxisIndex == 0)
                {
                    content = axisX.m_3DCalcInfo.lAbove[contentIndex];
                }
                else
                {
                    content = axisX.m_3DCalcInfo.lBelow[contentIndex];
                }
            }

            axisX.m_currentContent = content;
            return content;
        }

        /// <summary>
        /// Renders the content with block series.
        /// </summary>
        /// <param name="seriesList">The series list.</param>
        /// <param name="renderParam">The render data of the series list.</param>
        /// <param name="axisX">The axis.</param>
        /// <param name="minVal">The minimum value visible on the axis.</param>
        /// <param name="maxVal">The maximum value visible on the axis.</param>
        /// <param name="assignXAxisIndex">Index of the assign x axis.</param>
        /// <param name="assignYAxisIndex">Index of the assign y axis.</param>
        private void RenderXContent(List<BlockSeriesBase> seriesList, ref RenderResource renderParam, AxisX axisX, double minVal, double maxVal, int assignXAxisIndex, int assignYAxisIndex)
        {
            // Counting series on this axis only decides the early return; nothing is built when no
            // series belongs to the axis.
            var seriesCount = 0;
            for (var i = 0; i < seriesList.Count; i++)
            {
                if (seriesList[i].m_axisX == axisX)
                {
                    seriesCount++;
                }
            }
            if (seriesCount == 0)
            {
                return;
            }

            // The arrays and render parameters are sized to the whole list, so indexes match
            // seriesList positions even for series of other axes.
            seriesCount = seriesList.Count;

            // Calculate render data
            var seriesFilled = false;
            long seriesSizeInBytes;
            // When no render data can be calculated, the method returns before depth testing is
            // enabled. seriesFilled decides below whether chunks are rendered per series or once
            // in total.
            if (!m_viewXY.CalculateBlockSeriesRenderData<BlockSeriesBase>(minVal, maxVal, m_rd, assignXAxisIndex, assignYAxisIndex, seriesList, out seriesFilled, out seriesSizeInBytes))
            {
                return;
            }

            // The bounds come from the content selected earlier by GetXContent, intersected with
            // the front or end rectangle of the current side.
            var graphBounds = axisX.m_currentContent.m_rectContentSide;

            if (assignXAxisIndex == 0)
            {
                graphBounds.IntersectWith(axisX.m_rectFrontSide);
            }
            else
            {
                graphBounds.IntersectWith(axisX.m_rectEndSide);
            }

            var layout = YAxesLayout.Layered;
            if (m_viewXY.m_axisLayout != null)
            {
                layout = m_viewXY.m_axisLayout.m_YAxesLayout;
            }

            // The top segment count is recomputed only on the front side; the end side reuses the
            // lmtlm value stored by a front pass.
            if (assignXAxisIndex == 0)
            {
                lmtlm = GetTopSegmentCount();
            }

            var topSegmentCount = lmtlm;
            var reversed = axisX.m_bReversed;

            m_rd.EnableDepthTest(true);
            // lmtll is reused while the first dimension of its chunk array equals the series
            // count; otherwise it is created again for the new count.
            if (lmtll == null || lmtll.RectangleGenerationChunk.GetLength(0) != seriesCount)
            {
                lmtll = new RenderParamRG(seriesCount);
            }

            lmtll.UseMultithreading = m_viewXY.m_bUseMultithreadingForBlockSeries;
            // pre-calculate render data
            var colors = new ColorRD[seriesCount];
            var fillMatrixColors = new float[seriesCount][];
            var lines = new double[seriesCount][,];
            var fillMatrixPolyPoints = new float[seriesCount][][];
            var fillMatrixLines = new float[seriesCount][][,];
            var fillGradientLines = new double[seriesCount][][,];
            // Example: 3 top segments give 6, and 4000 bytes over 2 series give 2000 bytes per
            // series, so the sparse method is used because 6 is less than 2000.
            var useSparseMethod = (topSegmentCount * 2) < (seriesSizeInBytes / seriesCount);

            // Work runs in parallel only when enabled and there is more than one series. Each
            // iteration writes only its own index of the arrays. Series of other axes get a
            // four-element color array, so fillMatrixColors has no null entries.
            if (m_viewXY.m_bUseMultithreadingForBlockSeries && 1 < seriesCount)
            {
                Parallel.For(0, seriesCount, ParallelSettings.Options, seriesIndex =>
                {
                    if (seriesList[seriesIndex].m_axisX == axisX)
                    {
                        seriesList[seriesIndex].PreCalculateLinesAndBarRects(minVal, maxVal, assignXAxisIndex, assignYAxisIndex,
                            ref colors, ref fillMatrixColors, ref lines,
                            ref fillMatrixPolyPoints, ref fillMatrixLines,
                            ref fillGradientLines, topSegmentCount, reversed, lmtll,
                            false, seriesIndex, useSparseMethod);
                    }
                    else
                    {
                        fillMatrixColors[seriesIndex] = new float[4];
                    }
                });
            }
            else
            {
                for (var i = 0; i < seriesCount; i++)
                {
                    if (seriesList[i].m_axisX == axisX)
                    {
                        seriesList[i].PreCalculateLinesAndBarRects(minVal, maxVal, assignXAxisIndex, assignYAxisIndex,
                            ref colors, ref fillMatrixColors, ref lines,
                            ref fillMatrixPolyPoints, ref fillMatrixLines, ref fillGradientLines,
                            topSegmentCount, reversed, lmtll, false, i, useSparseMethod);
                    }
                    else
                    {
                        fillMatrixColors[i] = new float[4];
                    }
                }
            }

            // Colors are set before the chunks are created from the precalculated geometry.
            m_rd.SetLinesColorsAndFillMatrixValues(colors, fillMatrixColors);

            m_rd.CreateChunks(ref renderParam, lines, fillMatrixPolyPoints,
                fillGradientLines, lmtll);

            for (var i = 0; i < seriesCount; i++)
            {
                var ser = seriesList[i];

                var contains = ser.ContainsRange(minVal, maxVal);

                // Without filled data each series' bounds are cleared first, so skipped series
                // keep empty bounds in lmtll.
                if (!seriesFilled)
                {
                    lmtll.SeriesBounds[i] = RectangleRD.Empty;
                }

                // Hidden series, series with a negative axis assignment, series without a Y axis
                // and series of another X axis are skipped.
                if (!ser.m_bVisible || ser.m_iAssignXAxisIndex < 0 || ser.m_iAssignYAxisIndex < 0)
                {
                    continue;
                }
                // Series with fewer than two points are kept only if they contain the visible
                // range.
                if (ser.m_iDataCount < 2 && !contains)
                {
                    continue;
                }
                var yAxis = ser.m_axisY;
                if (yAxis == null)
                {
                    continue;
                }

                if (ser.m_axisX == null || ser.m_axisX != axisX)
                {
                    continue;
                }
                lmtll.SeriesInRange[i] = contains;

                // The graph segment is always taken from the above list at the front cursor, on
                // both sides.
                var graphSegment = axisX.m_3DCalcInfo.lAbove[axisX.m_nCurrentItemIndex];
                var contentCount = axisX.m_3DCalcInfo.lAbove.Count;

                if (ser.m_iDataCount > 1)
                {
                    float yaTop, actualSegmentHeight;
                    yAxis.GetGraphSegmentTopAndHeight(out yaTop, out actualSegmentHeight);
                    var axisCExtendedBounds = GetSeriesClipBounds(axisX, assignXAxisIndex, graphBounds, layout, ser, graphSegment, contentCount, yaTop, actualSegmentHeight);

                    // Series whose clip bounds have no width are skipped before any clip or chunk
                    // state is set.
                    if (axisCExtendedBounds.Width <= 0)
                    {
                        continue;
                    }

                    lmtll.SeriesBounds[i] = axisCExtendedBounds;

                    if (seriesFilled)
                    {
                        m_rd.FillRectangle(axisCExtendedBounds);
                    }

                    RenderResource clipAreas = null;

                    // With filled data, clip areas are applied and released at once. Otherwise
                    // they are stored in lmtll together with the cull mode and clip color for the
                    // final combined render. Series without clip areas have m_clipAreaRects
                    // cleared.
                    if (ser.m_aClipAreas != null)
                    {
                        clipAreas = CalculateClipAreas(ser, minVal, maxVal, yaTop, actualSegmentHeight);
                        if (seriesFilled)
                        {
                            m_rd.SetColorX(lmtfs, 0);
                            m_rd.SetCullMode(lmtke);
                            m_rd.PutClipAreaRectsChange(clipAreas);
                            RenderResource.Release(ref clipAreas);
                        }
                    }
                    else
                    {
                        ser.m_clipAreaRects = null;
                    }

                    var lineWidth = (float)ser.m_dLineWidth;
                    // Highlighted series are drawn 2 pixels wider; for example, a 1.5 line width
                    // becomes 3.5.
                    if (ser.IsHighlighted())
                    {
                        lineWidth += 2f;
                    }

                    lmtll.LineWidths[i] = lineWidth;

                    if (seriesFilled)
                    {
                        m_rd.RenderChunk(renderParam, lmtll, i);
                    }
                    else
                    {
                        lmtll.SeriesBounds[i] = axisCExtendedBounds;
                        lmtll.ClipAreas[i] = clipAreas;
                        lmtll.CullMode = lmtke;
                        lmtll.ClipColor = lmtfs;
                    }


                    // The default clip area rectangles are set again after a filled series that
                    // used clip areas.
                    if (seriesFilled && ser.m_aClipAreas != null)
                    {
                        m_rd.SetClipAreaRectsToDefault();
                    }
                }

                // Annotations are recalculated from point data only when filled data was rendered
                // per series.
                if (!seriesFilled)
                {
                    continue;
                }

                // Recalculate point data
                RenderXRecalculateAnnotationsBy(minVal, maxVal, ser, assignXAxisIndex, assignYAxisIndex);
            }

            // Without filled data, all series are rendered once here using index -1, from the
            // state stored in lmtll.
            if (!seriesFilled)
            {
                m_rd.RenderChunk(renderParam, lmtll, -1);
            }

            // On the normal exit, the depth test enabled above is turned off and the cull mode is
            // set to CounterClockwise.
            m_rd.FillRectangle(RectangleRD.Empty);
            m_rd.EnableDepthTest(false);
            m_rd.SetRenderState<Cull>(RenderStateKey.CullMode, Cull.CounterClockwise);
        }

        private RectangleRD GetSeriesClipBounds(AxisX axisX, int assignXAxisIndex, RectangleRD graphBounds, YAxesLayout layout, BlockSeriesBase series, YPlacedXAxisContent content, int contentCount, float segmentTop, float segmentHeight)
        {
            // The bounds start as the graph bounds and can only shrink through the intersections
            // below.
            var rectBoundsForPlottingData = graphBounds;
            // Segment clipping applies only in stacked or segmented Y axis layouts. The vertical
            // extent comes from the segment top and height, and the horizontal extent from the
            // view border or, when the border renders behind series, from the content. Example:
            // with graph bounds X 0 to 500 and a segment top 100 and height 50, the result is X 0
            // to 500 and Y 100 to 150.
            if (series.m_eLimitYToSegment == LimitYToSegment.Clip || series.m_bLimitYToStackSegment)
            {
                if (layout == YAxesLayout.Stacked || layout == YAxesLayout.Segmented)
                {
                    RectangleRD newClip;
                    if (!m_viewXY.Border.m_RenderBehindSeries)
                    {
                        newClip = new RectangleRD(m_viewXY.m_rectBorder.Left, segmentTop,
                            m_viewXY.m_rectBorder.Width, segmentHeight);
                    }
                    else
                    {
                        newClip = new RectangleRD(content.m_rectContentSide.X, segmentTop,
                            content.m_rectContentSide.Width, segmentHeight);
                    }


                    newClip.IntersectWith(graphBounds);

                    rectBoundsForPlottingData = newClip;
                }
            }

            // segments always assigned on the front
            if (assignXAxisIndex == 0 && 0 <= axisX.m_nCurrentItemIndex && axisX.m_nCurrentItemIndex < contentCount)
            {
                var newClip = content.m_rectContentSide;
                newClip.IntersectWith(rectBoundsForPlottingData);

                rectBoundsForPlottingData = newClip;
            }

            return rectBoundsForPlottingData;
        }
    }
}
