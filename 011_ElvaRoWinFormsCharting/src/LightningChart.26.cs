/*
 * Places and draws a band's title, chooses how bars are rendered by their orientation, and
 * provides two Y comparers. RenderBandTitle finds a vertical segment from the Y axis or the view
 * margins, then a bounding rectangle from the band's stored rectangles. From these it takes an
 * anchor point based on the title's alignment, the band's value range, an inset and the title's
 * offset. It measures the text once and caches the size on the title, then records the title's
 * rectangle. It then either hands the text primitive to the view's auto label locator or draws
 * shadow, fill, border and text under a temporary clip, restoring the previous clip afterwards.
 * RenderBars returns early without bar series and otherwise delegates by BarViewOptions
 * orientation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using Band = ElvaRo.WinForms.Charting.SeriesXY.Band;
#pragma warning disable 414

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Methods

        /// <summary>
        /// segmentIndex 0 selects the nvjuf rectangles of an X-bound band and any other value
        /// selects nvjug; clipRect sets the horizontal clip extent for X-bound titles.
        /// </summary>
        private void RenderBandTitle(Band band, int segmentIndex, RectangleRD clipRect)
        {
            SeriesTitle title = band.m_title;
            // Auto placement needs both the title's flag and the view-wide locator flag, and a
            // title with nvjfy set skips it further down.
            bool autoPlace = title.m_bAutoPlacement && m_viewXY.m_autoLabelLocator.m_bEnableSeriesTitleAutoPlacement;
            int titleX = 0;
            int titleY = 0;
            // These defaults stay only if an alignment enum holds a value outside the switch cases
            // below.
            Alignment horizontalAlignment = tcwxo.hqdql(AlignmentHorizontal.Right);
            Alignment verticalAlignment = tcwxo.hqdqm(AlignmentVertical.Top);
            PointFloat position;
            RectangleRD bounds = RectangleRD.Empty;
            AxisY axisY = band.nvjga;
            float segmentTop = 0;
            // -1 is a sentinel for a segment height not yet obtained, tested again in the Y-bound
            // branch.
            float segmentHeight = -1;
            // The inset keeps the title off the band border and, for an Outer title border, off
            // that border too; band border 2 and outer title border 1 give an inset of 3.
            double inset = band.m_dBorderWidth + (title.m_border.m_style == BorderType.Outer ? title.m_border.m_dWidth : 0);
            tcwut textFormat;
            List<tcwui> primitives;
            tcwui textPrimitive;
            PointFloat center;
            RectangleRD titleRect;
            int topEdge;
            int bottomEdge;
            if (band.m_bLimitYToStackSegment)
            {
                if (axisY == null)
                {
                    // A null axis list counts as zero axes, so no assigned index can match.
                    int axisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                    if (band.m_iAssignYAxisIndex >= 0 && band.m_iAssignYAxisIndex < axisCount)
                    {
                        axisY = m_viewXY.m_listYAxes[band.m_iAssignYAxisIndex];
                    }
                }
                if (axisY != null)
                {
                    axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                }
                else
                {
                    // Without an axis the segment runs from the top margin to oapch minus the
                    // bottom margin; top 30, bottom 40 and oapch 500 give a height of 430.
                    segmentTop = m_viewXY.m_iMarginTop;
                    segmentHeight = oapch - segmentTop - m_viewXY.m_iMarginBottom;
                }
            }
            List<RectangleRD> rects; int index; RectangleRD rect;
            if (band.m_enumBinding == AxisBinding.XAxis)
            {
                // The widest rectangle wins; an empty list leaves bounds as RectangleRD.Empty.
                rects = segmentIndex == 0 ? band.nvjuf : band.nvjug;
                for (index = 0; index < rects.Count; index++)
                {
                    rect = rects[index];
                    if (bounds.Width < rect.Width)
                    {
                        bounds = rect;
                    }
                }
            }
            else
            {
                bounds = band.nvjuh;
                if (band.m_title.m_bLimitInsideGraphMargins)
                {
                    // The rectangle passed to jowis spans vertically from oapjo to oapch minus
                    // oapjq.
                    bounds.jowis(new RectangleRD(0, oapjo, oapci, oapch - oapjq - oapjo));
                }
                if (band.m_bLimitYToStackSegment)
                {
                    // The axis is queried again only while the sentinel still holds.
                    if (segmentHeight == -1 && axisY != null)
                    {
                        axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    }
                    bounds.jowis(new RectangleRD(0, segmentTop, oapci, segmentHeight));
                }
            }
            switch (title.m_enumHorizAlign)
            {
                case AlignmentHorizontal.Left:
                    // Inside margins or on a Y-bound band the left edge of bounds is used;
                    // otherwise ctlmj gets the smaller band value, or the larger one when nvjfz is
                    // reversed.
                    if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
                    {
                        titleX = MathRoutines.RoundToInt(bounds.X + inset);
                    }
                    else if (band.nvjfz.m_bReversed)
                    {
                        titleX = MathRoutines.RoundToInt(band.nvjfz.ctlmj(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.nvjfz.ctlmh(), null) + inset);
                    }
                    else
                    {
                        titleX = MathRoutines.RoundToInt(band.nvjfz.ctlmj(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.nvjfz.ctlmh(), null) + inset);
                    }
                    // One extra pixel moves the anchor right, away from the left edge.
                    titleX++;
                    horizontalAlignment = Alignment.Far;
                    break;

                case AlignmentHorizontal.Center:
                    // The center case ignores the inset and the axis values and uses only bounds.
                    titleX = MathRoutines.RoundToInt(bounds.X + bounds.Width / 2);
                    horizontalAlignment = Alignment.Center;
                    break;

                case AlignmentHorizontal.Right:
                    if (band.m_title.m_bLimitInsideGraphMargins || band.m_enumBinding == AxisBinding.YAxis)
                    {
                        // The right edge minus the inset is taken one pixel further left,
                        // mirroring the left case.
                        titleX = MathRoutines.RoundToInt(bounds.X + bounds.Width - inset) - 1;
                    }
                    else if (band.nvjfz.m_bReversed)
                    {
                        // 0.5 is added before rounding; the larger band value is used unless nvjfz
                        // is reversed.
                        titleX = MathRoutines.RoundToInt(band.nvjfz.ctlmj(Math.Min(band.m_dValueBegin, band.m_dValueEnd), band.nvjfz.ctlmh(), null) + 0.5 - inset);
                    }
                    else
                    {
                        titleX = MathRoutines.RoundToInt(band.nvjfz.ctlmj(Math.Max(band.m_dValueBegin, band.m_dValueEnd), band.nvjfz.ctlmh(), null) + 0.5 - inset);
                    }
                    horizontalAlignment = Alignment.Near;
                    break;
            }
            switch (title.m_enumVertAlign)
            {
                case AlignmentVertical.Top:
                    verticalAlignment = Alignment.Far;
                    // topEdge is the lowest Y the title may take when limited to the stack
                    // segment.
                    topEdge = MathRoutines.RoundToInt(bounds.Y + inset);
                    if (band.m_bLimitYToStackSegment)
                    {
                        // The segment top plus inset is clamped so the title never sits above the
                        // bounds top plus inset.
                        titleY = MathRoutines.RoundToInt(segmentTop + inset);
                        if (titleY < topEdge)
                        {
                            titleY = topEdge;
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        // On Y-bound bands umqef gets the larger band value, or the smaller when
                        // nvjga is reversed.
                        if (band.nvjga.m_bReversed)
                        {
                            titleY = MathRoutines.RoundToInt(band.nvjga.umqef(Math.Min(band.m_dValueBegin, band.m_dValueEnd)) + 0.5 + inset);
                        }
                        else
                        {
                            titleY = MathRoutines.RoundToInt(band.nvjga.umqef(Math.Max(band.m_dValueBegin, band.m_dValueEnd)) + 0.5 + inset);
                        }
                        if (band.m_title.m_bLimitInsideGraphMargins)
                        {
                            // Clamps between oapjo plus inset and oapch minus oapjq minus inset;
                            // with oapjo 20, inset 3, oapch 400 and oapjq 30, titleY stays within
                            // 23..367.
                            if (titleY < oapjo + inset)
                            {
                                titleY = MathRoutines.RoundToInt(oapjo + inset);
                            }
                            if (oapch - oapjq - inset < titleY)
                            {
                                titleY = MathRoutines.RoundToInt(oapch - oapjq - inset);
                            }
                        }
                    }
                    else
                    {
                        titleY = topEdge;
                    }
                    // One pixel down keeps the text clear of the top edge.
                    titleY++;
                    break;

                case AlignmentVertical.Center:
                    verticalAlignment = Alignment.Center;
                    if (band.m_bLimitYToStackSegment)
                    {
                        // The cast truncates here, while the other cases round.
                        titleY = (int)(segmentTop + segmentHeight / 2);
                    }
                    else
                    {
                        titleY = MathRoutines.RoundToInt(bounds.Y + bounds.Height / 2);
                    }
                    break;

                case AlignmentVertical.Bottom:
                    verticalAlignment = Alignment.Near;
                    // bottomEdge is the greatest Y the title may take when limited to the stack
                    // segment.
                    bottomEdge = MathRoutines.RoundToInt(bounds.Y + bounds.Height - inset);
                    if (band.m_bLimitYToStackSegment)
                    {
                        titleY = MathRoutines.RoundToInt(segmentTop + segmentHeight - inset);
                        if (bottomEdge < titleY)
                        {
                            titleY = bottomEdge;
                        }
                    }
                    else if (band.m_enumBinding == AxisBinding.YAxis)
                    {
                        if (band.nvjga.m_bReversed)
                        {
                            titleY = MathRoutines.RoundToInt(band.nvjga.umqef(Math.Max(band.m_dValueBegin, band.m_dValueEnd)) + 0.5 - inset);
                        }
                        else
                        {
                            titleY = MathRoutines.RoundToInt(band.nvjga.umqef(Math.Min(band.m_dValueBegin, band.m_dValueEnd)) + 0.5 - inset);
                        }
                        if (band.m_title.m_bLimitInsideGraphMargins)
                        {
                            // The bottom case clamps to the margins without the inset, unlike the
                            // top case.
                            if (titleY < oapjo)
                            {
                                titleY = oapjo;
                            }
                            if (oapch - oapjq < titleY)
                            {
                                titleY = oapch - oapjq;
                            }
                        }
                    }
                    else
                    {
                        titleY = bottomEdge;
                    }
                    // One pixel up keeps the text clear of the bottom edge.
                    titleY--;
                    break;
            }
            // The user offset is added after all clamping, so it can move the title past the
            // limits above.
            titleX += title.m_offset.m_iX;
            titleY += title.m_offset.m_iY;
            position = new PointFloat(titleX, titleY);
            textFormat = title.nvjet;
            // The text is measured through oapfv only while the cached size equals
            // RectangleRD.Empty.
            if (title.nvjtv == RectangleRD.Empty)
            {
                title.nvjtv = oapfv.Invoke(title.m_strTitleText, textFormat);
            }
            if (title.nvjfy)
            {
                // qbufi supplies the position and may change both alignments through the ref
                // arguments.
                PointFloat manualPosition = qbufi(title, ref verticalAlignment, ref horizontalAlignment);
                position.X = manualPosition.X;
                position.Y = manualPosition.Y;
            }
            primitives = new List<tcwui>();
            textPrimitive = new tcwui(band, title, title.m_strTitleText, position, textFormat, title.nvjes, (tcwsy)horizontalAlignment, (tcwsy)verticalAlignment, title.m_dAngle, ref title.nvjtv);
            // A highlight is set only for the title that equals nvjjj.njfqu and has a mouse
            // highlight other than None.
            if (title == m_viewXY.nvjjj.njfqu && title.m_mouseHighlight != MouseHighlight.None)
            {
                textPrimitive.fppvs = qbuen(title);
            }
            center = qbtxw(textPrimitive, oapfv);
            // The rectangle is centered on the point from qbtxw, with the cached measured size.
            titleRect = new RectangleRD(center.X - title.nvjtv.Width / 2, center.Y - title.nvjtv.Height / 2, title.nvjtv.Width, title.nvjtv.Height);
            // nvjub and nvjue both get a copy with every component truncated to an integer.
            title.nvjub = new RectangleRD((int)titleRect.Location.X, (int)titleRect.Location.Y, (int)titleRect.Size.Width, (int)titleRect.Size.Height);
            title.nvjue = title.nvjub;
            // Auto-placed titles are handed to the locator and not drawn here; the primitives list
            // stays empty.
            if (autoPlace && !title.nvjfy)
            {
                m_viewXY.m_autoLabelLocator.ontgc(new tcxba(textPrimitive));
                return;
            }
            // onthw is called with the title only on the path that draws the title here.
            m_viewXY.m_autoLabelLocator.onthw(title);
            // Shadow primitives enter the list ahead of the text primitive.
            primitives.AddRange(title.m_shadow.ufraw(textPrimitive));
            primitives.Add(textPrimitive);
            qbuej(titleRect, new PointFloat(0.5F, 0.5F), title.m_fill, title.m_bLimitInsideGraphMargins, m_viewXY.nvjlz, title.m_dAngle, title.m_border.m_style, (float)title.m_border.m_dWidth, title.m_border.nvjel, title.m_border.nvjem, false);
            // The current clip is saved so it can be restored once the primitives are rendered.
            RectangleRD previousClip = m_rd.mcrjw();
            if (title.m_bLimitInsideGraphMargins)
            {
                RectangleRD graphArea = m_viewXY.nvjly;
                if (band.m_enumBinding == AxisBinding.YAxis)
                {
                    // Inside margins, Y-bound titles are clipped to the whole graph area and
                    // X-bound ones to clipRect's horizontal span.
                    m_rd.mcroc(graphArea);
                }
                else
                {
                    m_rd.mcroc(new RectangleRD(clipRect.X, graphArea.Y, clipRect.Width, graphArea.Height));
                }
            }
            else if (band.m_enumBinding == AxisBinding.XAxis)
            {
                // X-bound titles not limited to margins keep clipRect's horizontal span but get
                // the full height up to oapch.
                m_rd.mcroc(new RectangleRD(clipRect.X, 0, clipRect.Width, oapch));
            }
            else
            {
                // Y-bound titles not limited to margins get RectangleRD.Empty as their clip.
                m_rd.mcroc(RectangleRD.Empty);
            }
            m_rd.mcriv(primitives, false);
            m_viewXY.nvjlr.AddRange(primitives);
            m_rd.mcroc(previousClip);
            primitives.DisposeAllAndClear();
        }
        #endregion

        #region Other

        /// <summary>
        /// Orders by yvjxd ascending in the shape of Comparison&lt;T&gt;; equal values give 0.
        /// </summary>
        private static int ComparePointsByYAscending(tcwzk first, tcwzk second)
        {
            if (first.yvjxd < second.yvjxd)
            {
                return -1;
            }
            if (first.yvjxd == second.yvjxd)
            {
                return 0;
            }
            return 1;
        }

        /// <summary>
        /// Mirror of the ascending comparer, placing larger yvjxd values first.
        /// </summary>
        private static int ComparePointsByYDescending(tcwzk first, tcwzk second)
        {
            if (first.yvjxd > second.yvjxd)
            {
                return -1;
            }
            if (first.yvjxd == second.yvjxd)
            {
                return 0;
            }
            return 1;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// area, flag and context are passed through unchanged to the chosen bar method.
        /// </summary>
        private void RenderBars(AxisX axisX, RectangleRD area, bool flag, tcxab context = null)
        {
            if (m_viewXY.m_listBarSeries == null || m_viewXY.m_listBarSeries.Count < 1)
            {
                return;
            }

            // Horizontal bars go to qbuhf and vertical to qbuhe; any other orientation value draws
            // no bars.
            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Horizontal)
            {
                qbuhf(axisX, area, flag, context);
                return;
            }

            if (m_viewXY.BarViewOptions.m_orientation == BarsOrientation.Vertical)
            {
                qbuhe(axisX, area, flag, context);
            }
        }
        #endregion
    }
}
