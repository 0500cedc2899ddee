/*
 * Updates chart layout state for an XY view and draws one X axis's plot area.
 * UpdateAxesAndSeriesState walks the X and Y axis lists, series, annotations, cursors and event
 * markers; it counts what is visible, stores the counts on the view for the next call, and raises
 * the caller's change flags. UpdateMargins then resets margins from the view's configured margins,
 * sizes the graph area and reruns margin calculation when counts or margins moved. RenderXAxisArea
 * sets clip rectangles for an X axis, in two passes when it auto-scrolls past its sweeping gap,
 * and hands each segment list to RenderXAxisSegments or RenderXAxisAnnotations. Those two
 * overwrite the left/right axis widths and margins per segment and put the backed-up values back
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// The ref flags are only ever ORed or set to true here, never cleared, so a caller can
        /// accumulate them across steps. All four out values are assigned on every path, with
        /// YAxesLayout.Layered and false as the defaults when the view has no axis layout.
        /// </summary>
        private void UpdateAxesAndSeriesState(ref bool bLogarithmicAxis, ref bool bAxisChanged, int iOldVisibleXAxisCount, int iOldVisibleYAxisCount,
            out YAxesLayout yAxesLayout, out AxisLayout axisLayout, out bool bAutoAdjustMargins, out bool bAutoAdjustState)
        {
            // The visible X axis counter is reset before counting and stays 0 when the view has no
            // X axis list.
            mtuzi = 0;
            bAxisChanged |= m_viewXY.mtxxa;
            axisLayout = m_viewXY.m_axisLayout;
            yAxesLayout = YAxesLayout.Layered;
            if (axisLayout != null)
            {
                yAxesLayout = axisLayout.m_YAxesLayout;
            }
            if (m_viewXY.m_listXAxes != null)
            {
                // Check for each X axis, if it is visible
                foreach (AxisX axisX in m_viewXY.m_listXAxes)
                {
                    // A null entry in the X axis list is skipped.
                    if (axisX == null)
                    {
                        continue;
                    }
                    // muegn runs on every non-null axis, visible or not, before its visibility and
                    // scale type are read.
                    axisX.muegn(m_viewXY);
                    if (axisX.m_bVisible)
                    {
                        bLogarithmicAxis |= axisX.m_scaleType == ScaleType.Logarithmic;
                        // Only visible axes are counted and can mark the chart as logarithmic.
                        mtuzi++;
                    }

                    // Any earlier contents of muddg are disposed before the field is replaced with
                    // a fresh mudeh result taken over the full double range.
                    if (axisX.muddg != null)
                    {
                        axisX.muddg.DisposeAllAndClear();
                    }

                    axisX.muddg = axisX.mudeh(double.MinValue, double.MaxValue, out var _, out _,
                        true);

                    if (axisX.mudde != null)
                    {
                        axisX.mudde.Clear();
                    }

                    // mucsu is called on every non-null X axis, so its side effects happen even
                    // once bAxisChanged is already true.
                    bAxisChanged |= axisX.mucsu();
                }

                // Comparing against the caller's count from the previous pass: e.g. 2 visible X
                // axes before and 1 now sets mtxxb on the view.
                if (mtuzi != iOldVisibleXAxisCount)
                {
                    m_viewXY.mtxxb = true;
                }
            }
            // Check for each Y axis, if it is visible
            mtuzo = 0;
            // mtuzm is refilled with the visible Y axes in list order, and mtuzo ends equal to its
            // count; RefreshVisibleYAxes and UpdateMargins rely on that pairing.
            mtuzm.Clear();
            if (m_viewXY.m_listYAxes != null)
            {
                // Check for each Y axis, if it is visible
                foreach (AxisY axisY in m_viewXY.m_listYAxes)
                {
                    if (axisY != null)
                    {
                        axisY.muegn(m_viewXY);
                        if (axisY.m_bVisible)
                        {
                            mtuzm.Add(axisY);
                            bLogarithmicAxis |= axisY.m_scaleType == ScaleType.Logarithmic;
                            mtuzo++;
                            // && binds tighter than ||, and m_bVisible is already true inside this
                            // branch, so the flag is raised when mucsu returns true or when mucrn
                            // is null.
                            bAxisChanged |= axisY.mucsu() || axisY.m_bVisible && axisY.mucrn == null;
                        }
                    }
                }

                Dictionary<int, List<int>>.KeyCollection series = null;
                // mtvoo runs only after the visible Y axes have been collected and only when a Y
                // axis list exists.
                mtvoo(yAxesLayout, axisLayout, ref series);

                if (mtuzo != iOldVisibleYAxisCount)
                {
                    m_viewXY.mtxxb = true;
                }
            }
            // disable zoom aspect ratio when log axis is used
            if (bLogarithmicAxis && m_viewXY.m_zoomPanOptions != null && m_viewXY.m_zoomPanOptions.m_aspectRatio != null
                && m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio != ViewAspectRatio.Off)
            {
                // Both the backing field and the dependency property are switched off;
                // SetCurrentValue changes the effective value without removing a binding set on
                // AspectRatioProperty.
                m_viewXY.m_zoomPanOptions.m_aspectRatio.m_aspectRatio = ViewAspectRatio.Off;
                m_viewXY.m_zoomPanOptions.m_aspectRatio.SetCurrentValue(AspectRatioOptions.AspectRatioProperty,
                    ViewAspectRatio.Off);
            }

            // Counts the series that are visible now, across the full list from GetAll2DSeries.
            int nOldNumOfVisibleSeries = 0;
            IList<SeriesBaseXY> series2d = m_viewXY.GetAll2DSeries();
            var count = series2d.Count;

            foreach (SeriesBaseXY serie in series2d)
            {
                if (serie.m_bVisible)
                {
                    nOldNumOfVisibleSeries++;
                }

                if (serie is PointLineSeriesBase point)
                {
                    // Point/line series record their event marker count, 0 when they have no
                    // marker list.
                    point.muajr = point.m_listSeriesEventMarkers != null ? point.m_listSeriesEventMarkers.Count : 0;
                }
            }

            // True when either the total series count or the visible count differs from the stored
            // one: e.g. stored 3 total and 2 visible, now 3 and 3, gives true.
            bool bNumberOfVisibleSeriesChanged =
                m_viewXY.mtxwk != count ||
                m_viewXY.m_iCountVisibleSeries != nOldNumOfVisibleSeries;

            // Stored here so the next call compares against this pass.
            m_viewXY.mtxwk = count;
            m_viewXY.m_iCountVisibleSeries = nOldNumOfVisibleSeries;

            // Check whether visible series have been changed
            if ((m_viewXY.mtxxq != null) && (m_viewXY.mtxxq.Count == series2d.Count))
            {
                // When the previous list has the same length, entries are compared by reference in
                // order, stopping at the first mismatch; a reordered list of 3 series counts as a
                // change even though no count moved.
                bool bExit = false;

                for (int i = 0;
                     (i < m_viewXY.mtxxq.Count) && !bExit;
                     i++)
                {
                    if (m_viewXY.mtxxq[i] != series2d[i])
                    {
                        bNumberOfVisibleSeriesChanged = true;
                        bExit = true;
                    }
                }
            }

            // The list reference itself is kept for the next pass's comparison.
            m_viewXY.mtxxq = series2d;

            // muehg runs when the mttnp flag is set on mtxng or the series set changed.
            if (m_viewXY.mtxng.HasFlag(jjkrt.mttnp) ||
                bNumberOfVisibleSeriesChanged)
            {
                m_viewXY.muehg();
            }

            // Annotation, cursor and chart event marker counts are stored, 0 for any list that is
            // null.
            m_viewXY.mtxwl = m_viewXY.m_listAnnotations != null
                ? m_viewXY.m_listAnnotations.Count
                : 0;
            m_viewXY.mtxxw = m_viewXY.m_listCursors != null
                ? m_viewXY.m_listCursors.Count
                : 0;
            m_viewXY.mtxxv = m_viewXY.m_listChartEventMarkers != null
                ? m_viewXY.m_listChartEventMarkers.Count
                : 0;

            // The title size is computed only for a visible title without mtwmu set, and only
            // while its stored Width is below zero; otherwise the earlier size is kept.
            if (m_title != null && m_title.m_bVisible && !m_title.mtwmu)
            {
                if (m_title.mtznu.Width < 0.0)
                {
                    m_title.mtznu = AxisBase.mucuh(m_title.m_strTitleText, m_title.mtsaa, m_title.m_dAngle, mtuvd);
                }
            }

            // bChange collects the reasons for calling mttkt(false), so it runs at most once
            // however many checks fire.
            bool bChange = false;

            // Check if changed
            int iYAxisCount =
                m_viewXY.m_listYAxes != null
                    ? m_viewXY.m_listYAxes.Count
                    : 0;
            // This counts every entry in the Y axis list, null or invisible ones included, unlike
            // mtuzo.
            if (m_viewXY.mtxxr != iYAxisCount)
            {
                m_viewXY.mtxxr = iYAxisCount;
                bChange = true;
                bAxisChanged = true;
            }

            int iXAxisCount =
                m_viewXY.m_listXAxes != null
                    ? m_viewXY.m_listXAxes.Count
                    : 0;
            if (m_viewXY.mtxxs != iXAxisCount)
            {
                m_viewXY.mtxxs = iXAxisCount;
                bChange = true;
                bAxisChanged = true;
            }

            // mtyby returning true counts as an axis change.
            if (m_viewXY.mtyby())
            {
                bChange = true;
                bAxisChanged = true;
            }
            // Toggling the data cursor's visibility in either direction counts as an axis change.
            if (m_viewXY.mtxyj != m_viewXY.m_dataCursor.m_bVisible)
            {
                m_viewXY.mtxyj = m_viewXY.m_dataCursor.m_bVisible;
                bChange = true;
                bAxisChanged = true;
            }
            if (bChange)
            {
                mttkt(false);
            }

            mtvog();
            bAutoAdjustMargins = false;
            bAutoAdjustState = false;
            // Without an axis layout both auto-adjust outputs stay false.
            if (axisLayout != null)
            {
                axisLayout.muegn(m_viewXY);
                bAutoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
                bAutoAdjustState = axisLayout.mtxrq;
            }
            // Also flags a change when either visible axis count moved or when the layout's
            // m_bAutoAdjustMargins disagrees with its mtxrq value.
            bAxisChanged |= (iOldVisibleXAxisCount != mtuzi) || (iOldVisibleYAxisCount != mtuzo) || (bAutoAdjustState != bAutoAdjustMargins);

            // With the data cursor visible, a change is also flagged when mtxyi is below mtxyg,
            // mtxyh is below mtxyf, the bottom margin is below mtxyh or the left margin is below
            // mtxyi.
            if (m_viewXY.m_dataCursor.m_bVisible)
            {
                bAxisChanged |= (m_viewXY.mtxyi < m_viewXY.mtxyg
                          || m_viewXY.mtxyh < m_viewXY.mtxyf
                          || m_viewXY.m_iMarginBottom < m_viewXY.mtxyh
                          || m_viewXY.m_iMarginLeft < m_viewXY.mtxyi);
            }
        }

        /// <summary>
        /// Order matters: old margins are saved, then reset to configured values, the graph area is
        /// sized, each visible Y axis runs mudjb, segments are validated, margins are recalculated,
        /// and the area is sized again with the new width. Expects mtuzm and mtuzo from
        /// UpdateAxesAndSeriesState.
        /// </summary>
        private void UpdateMargins(int iOldVisibleXAxisCount, int iOldVisibleYAxisCount,
            YAxesLayout yAxesLayout, AxisLayout axisLayout, bool bAutoAdjustMargins, bool bAutoAdjustState)
        {
            // Backup old margins
            int iOldLeftMargin =
                     m_viewXY.m_iMarginLeft;
            int iOldRightMargin =
                     m_viewXY.m_iMarginRight;
            int iOldTopMargin =
                     m_viewXY.m_iMarginTop;
            int iOldBottomMargin =
                     m_viewXY.m_iMarginBottom;

            // Set initial margins
            m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
            // Like the left margin above, each configured margin is truncated toward zero by the
            // int cast, e.g. 12.9 becomes 12.
            m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

            // Left and right axis total widths are saved into mturn and mturo before layout
            // changes them.
            mturn = mtuyw; // Backup left axis total width
            mturo = mtuyy; // Backup right axis total width

            if (m_viewXY.XAxes.Count > 0)
            {
                m_viewXY.XAxes[0].mudes("922");
            }

            // The first sizing pass uses the width from the current axis widths: mturc minus mtuyw
            // minus mtuyy.
            m_viewXY.mtybw(GetGraphAreaWidth(), mtuvd, true);
            if (m_viewXY.XAxes.Count > 0)
            {
                m_viewXY.XAxes[0].mudes("980");
            }
            // Only the Y axes collected as visible in UpdateAxesAndSeriesState get mudjb.
            foreach (AxisY axisY in mtuzm)
            {
                axisY.mudjb();
            }
            m_viewXY.mtybx(mtuvd);
            // Segment info is read into mtxxk before mtybt and read again after it, so later code
            // works from the state after mtybt ran.
            m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
            int iError = m_viewXY.mtybt();
            // mtybt returns a negative value when all is in order; any index of 0 or more aborts
            // layout, e.g. a result of 2 gives the message "intervalIndex : 2".
            if (iError >= 0)
            {
                throw new ChartException(this, MessageType.InvalidSegmentForYAxis,
                    "intervalIndex : " + iError, false);
            }

            m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();

            GetGraphAreaWidth();
            RecalculateMarginsIfChanged(iOldVisibleXAxisCount, iOldVisibleYAxisCount, iOldLeftMargin, iOldRightMargin,
                iOldTopMargin, iOldBottomMargin, bAutoAdjustState);

            // The width is taken again after margin recalculation and mtybw runs a second time
            // with it.
            int iWidth = GetGraphAreaWidth();
            m_viewXY.mtybw(iWidth, mtuvd, true);
            // The view's m_axisLayout must be non-null here, as it is read without the check
            // UpdateAxesAndSeriesState uses. The last argument is mturb minus mtuyz.
            mtvok((float)m_viewXY.m_axisLayout.m_dAutoAdjustAxisGap,
                m_viewXY.m_axisLayout.m_XAxisAutoPlacement, mtuyx, mturb - mtuyz);

            if (m_viewXY.XAxes.Count > 0)
            {
                m_viewXY.XAxes[0].mudes("1920");
            }
        }

        /// <summary>
        ///     Width of graph area in pixels
        /// </summary>
        internal int GetGraphAreaWidth()
        {
            // E.g. mturc 800 with axis widths 60 and 40 gives 700; nothing clamps the result, so
            // it can be zero or negative.
            return mturc - mtuyw - mtuyy;
        }

        /// <summary>
        /// iDrag 1 means one pass over axisX.mudcu.mtwxz; iDrag 2 means a sweeping two-pass draw
        /// where mudcp holds the region of pass 0 and mudcq the region of pass 1 (mtwya). Without
        /// auto-scroll the area comes from mtvob. The clip is cleared at the end on every path.
        /// </summary>
        private void RenderXAxisArea(bool bBehind, bool bBehindAxes, int iLayer, AxisX axisX,
            bool bAutoScroll, bool bAnnotationsOnly = false)
        {
            int iDrag = 1;
            if (bAutoScroll)
            {
                // Autoscroll
                double dVisibleRange = axisX.m_dMaximum - axisX.m_dMinimum;
                // The sweeping gap in axis units: range 0..100 at 10 percent gives 10, so a
                // ScrollPos above 90 switches to two passes.
                double dGap = axisX.m_dSweepingGapPercents * dVisibleRange
                                / 100.0;

                if (axisX.m_dScrollPos > axisX.m_dMaximum - dGap)
                {
                    iDrag = 2; // Scrolling
                }

                if (iDrag == 1)
                {
                    // In single-pass mode the axis area is simply the view's mtxxn rectangle.
                    axisX.mudcp = m_viewXY.mtxxn;

                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;

                    // A valid grid segment index limits the clip vertically to that segment's top
                    // and bottom, keeping the area's horizontal extent; any other index clips to
                    // the whole area.
                    if ((iGridSegmentIndex >= 0) && (iGridSegmentIndex < m_viewXY.mtxxk.SegmentCount))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(
                            axisX.mudcp.Left,
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex],
                            axisX.mudcp.Width,
                            m_viewXY.mtxxk.SegmentBottoms[iGridSegmentIndex] -
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex]);
                        m_rd.mttdv(rectangle);
                    }
                    else
                    {
                        m_rd.mttdv(axisX.mudcp);
                    }

                    // bAnnotationsOnly draws only annotations; otherwise the segments are
                    // rendered.
                    if (bAnnotationsOnly)
                    {
                        RenderXAxisAnnotations(axisX, 0, 1, axisX.mudcu.mtwxz, false, false);
                    }
                    else
                    {
                        RenderXAxisSegments(0, 1, bBehind, bBehindAxes, iLayer, axisX, axisX.mudcu.mtwxz);
                    }
                }
                else
                {
                    // Start of the pass-0 region in axis units: ScrollPos 95, range 100, gap 10
                    // gives 5, turned into a pixel X by mtyav and rounded.
                    double m_dScrollPos_m_dVisibleRangeInAxisValues_dGap = axisX.m_dScrollPos - dVisibleRange + dGap;
                    axisX.mudcp.X = MathRoutines.RoundToInt(axisX.mtyav(m_dScrollPos_m_dVisibleRangeInAxisValues_dGap, false, null));
                    axisX.mudcp.Y = m_viewXY.mtxxn.Y;
                    axisX.mudcp.Height = m_viewXY.mtxxn.Height;
                    // Pass 0 reaches from that X to one pixel short of the right margin edge.
                    axisX.mudcp.Width = mturc - m_viewXY.m_iMarginRight - axisX.mudcp.X - 1f;
                    // A reversed axis mirrors this: the region starts at the graph's left edge and
                    // ends one pixel before the computed X.
                    if (axisX.m_bReversed)
                    {
                        float fOldX = m_viewXY.mtxxn.X;
                        axisX.mudcp.X = fOldX;
                        axisX.mudcp.Width = MathRoutines.RoundToInt(axisX.mtyav(m_dScrollPos_m_dVisibleRangeInAxisValues_dGap, false, null)) - fOldX - 1f;
                    }

                    axisX.mudcp.Y = m_viewXY.mtxxn.Y;
                    axisX.mudcp.Height = m_viewXY.mtxxn.Height;

                    // Second pass on ScrollPos
                    ElvaRo.RenderingDefinitions.RectangleRD graphArea = m_viewXY.mtxxn;
                    // The gap in pixels across the plot width: mturc 800 with margins 60 and 40 at
                    // 10 percent gives 70.
                    int iWidthInPixels = MathRoutines.RoundToInt((mturc
                                                                     - m_viewXY.m_iMarginLeft
                                                                     - m_viewXY.m_iMarginRight)
                                                                    * axisX.m_dSweepingGapPercents / 100.0);
                    if (axisX.m_bReversed)
                    {
                        // Reverse mode
                        int iOldX = MathRoutines.RoundToInt(axisX.mtyav(
                            axisX.m_dScrollPos - dVisibleRange, false, null));
                        axisX.mudcq.X = iOldX;
                        if ((iOldX - iWidthInPixels) < graphArea.Left)
                        {
                            axisX.mudcq.Width = graphArea.Right - graphArea.Left - iWidthInPixels;
                        }
                        else
                        {
                            axisX.mudcq.Width = graphArea.Right - iOldX;
                        }
                    }
                    else
                    {
                        // Normal mode
                        int iOldX = MathRoutines.RoundToInt(axisX.mtyav(
                            axisX.m_dScrollPos - dVisibleRange, false, null));
                        axisX.mudcq.X = graphArea.X;
                        if ((iOldX + iWidthInPixels) > mturc - m_viewXY.m_iMarginRight)
                        {
                            axisX.mudcq.X += (iOldX + iWidthInPixels) - (mturc - m_viewXY.m_iMarginRight);
                        }

                        axisX.mudcq.Width = iOldX - axisX.mudcq.X;
                    }

                    axisX.mudcq.Y = graphArea.Y;
                    axisX.mudcq.Height = graphArea.Height;

                    int iGridSegmentIndex = axisX.m_iGridSegmentIndex;

                    if ((iGridSegmentIndex >= 0) && (iGridSegmentIndex < m_viewXY.mtxxk.SegmentCount))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(
                            axisX.mudcp.Left,
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex],
                            axisX.mudcp.Width,
                            m_viewXY.mtxxk.SegmentBottoms[iGridSegmentIndex] -
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex]);
                        m_rd.mttdv(
                            rectangle);
                    }
                    else
                    {
                        m_rd.mttdv(axisX.mudcp);
                    }

                    // Pass 0 will record its segment indices in mudcr, starting from 0.
                    axisX.mudcr = 0;
                    // A pass-0 region with no width gets only annotations; when not
                    // annotations-only, they are the ones marked to render behind axes.
                    if (bAnnotationsOnly || (axisX.mudcp.Width <= 0))
                    {
                        RenderXAxisAnnotations(axisX, 0, 2, axisX.mudcu.mtwxz, false, !bAnnotationsOnly);
                    }
                    else
                    {
                        RenderXAxisSegments(0, 2, bBehind, bBehindAxes, iLayer, axisX, axisX.mudcu.mtwxz);
                    }

                    // After pass 0, mudcp is stretched to the full height mturb.
                    axisX.mudcp.Y = 0;
                    axisX.mudcp.Height = mturb;

                    // The clip is cleared between the two passes.
                    m_rd.mttdv(
                    ElvaRo.RenderingDefinitions.RectangleRD.Empty);

                    iGridSegmentIndex = axisX.m_iGridSegmentIndex;
                    if ((iGridSegmentIndex >= 0) && (iGridSegmentIndex < m_viewXY.mtxxk.SegmentCount))
                    {
                        ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(
                            axisX.mudcq.Left,
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex],
                            axisX.mudcq.Width,
                            m_viewXY.mtxxk.SegmentBottoms[iGridSegmentIndex] -
                            m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex]);
                        m_rd.mttdv(
                            rectangle);
                    }
                    else if (axisX.mudcq.Width > 0)
                    {
                        m_rd.mttdv(axisX.mudcq);
                    }

                    // Pass 1 follows the same rule as pass 0, using its own mudcq width and the
                    // mtwya segment list.
                    if (bAnnotationsOnly || (axisX.mudcq.Width <= 0))
                    {
                        RenderXAxisAnnotations(axisX, 1, 2, axisX.mudcu.mtwya, false, !bAnnotationsOnly);
                    }
                    else if (axisX.mudcq.Width > 0)
                    {
                        RenderXAxisSegments(1, 2, bBehind, bBehindAxes, iLayer, axisX, axisX.mudcu.mtwya);
                    }
                    // After pass 1, mudcq is stretched to the full height mturb.
                    axisX.mudcq.Height = mturb;

                    m_rd.mttdv(
                     ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                }
            }
            else
            {
                // !xAxis.AutoScroll
                axisX.mudcp = mtvob(axisX);

                // Without auto-scroll, mtvob supplies the area and the same grid-segment clipping
                // rule applies.
                int iGridSegmentIndex = axisX.m_iGridSegmentIndex;

                if ((iGridSegmentIndex >= 0) && (iGridSegmentIndex < m_viewXY.mtxxk.SegmentCount))
                {
                    ElvaRo.RenderingDefinitions.RectangleRD rectangle = new ElvaRo.RenderingDefinitions.RectangleRD(
                        axisX.mudcp.Left, m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex], axisX.mudcp.Width,
                        m_viewXY.mtxxk.SegmentBottoms[iGridSegmentIndex] -
                        m_viewXY.mtxxk.SegmentTops[iGridSegmentIndex]);

                    m_rd.mttdv(rectangle);
                }
                else
                {
                    m_rd.mttdv(axisX.mudcp);
                }

                // Drawing happens only when the pass-0 segment list has entries; axis widths and
                // margins are saved and put back around the call.
                if (axisX.mudcu.mtwxz is { Count: > 0 })
                {
                    int iBackupLeftAxesWidth = mtuyw;
                    int iBackupRightAxesWidth = mtuyy;
                    int iBackupMarginLeft = m_viewXY.m_iMarginLeft;
                    int iBackupMarginRight = m_viewXY.m_iMarginRight;

                    if (bAnnotationsOnly)
                    {
                        RenderXAxisAnnotations(axisX, 0, 1, axisX.mudcu.mtwxz, false, false);
                    }
                    else
                    {
                        RenderXAxisSegments(0, 1, bBehind, bBehindAxes, iLayer, axisX, axisX.mudcu.mtwxz);
                    }
                    mtuyw = iBackupLeftAxesWidth;
                    mtuyy = iBackupRightAxesWidth;
                    m_viewXY.m_iMarginLeft = iBackupMarginLeft;
                    m_viewXY.m_iMarginRight = iBackupMarginRight;
                }
            }
            m_rd.mttdv(
           ElvaRo.RenderingDefinitions.RectangleRD.Empty);
        }

        /// <summary>
        /// For each segment, margins and axis widths are set to the segment's edges and a clip is
        /// chosen; then every visible annotation whose behind flags match is drawn through mtvsj.
        /// Widths, margins and the earlier clip rectangle are restored at the end. An empty or null
        /// list does nothing.
        /// </summary>
        private void RenderXAxisAnnotations(AxisX axisX, int iPass, int iPassCount, List<jjkut> segments,
            bool bBehind, bool bBehindAxes)
        {
            if (segments != null && segments.Count > 0)
            {
                int iBackupLeftAxesWidth = mtuyw;
                int iBackupRightAxesWidth = mtuyy;
                int iBackupMarginLeft = m_viewXY.m_iMarginLeft;
                int iBackupMarginRight = m_viewXY.m_iMarginRight;
                ElvaRo.RenderingDefinitions.RectangleRD oldClipRectangle = m_rd.mttdu();
                // mudds for this pass decides whether the clip follows each segment or the whole
                // pass region.
                bool bSegmented = axisX.mudds(iPass);
                for (int i = 0; i < segments.Count; i++)
                {
                    jjkut segment = segments[i];
                    // E.g. segment Left 60 and Right 740 with mturc 800 set the left width and
                    // margin to 60 and the right ones to 60.
                    mtuyw = m_viewXY.m_iMarginLeft = (int)segment.mtwyo.Left;
                    mtuyy = m_viewXY.m_iMarginRight = (int)(mturc - segment.mtwyo.Right);
                    ElvaRo.RenderingDefinitions.RectangleRD clipRectangle;
                    // Pass 0 records the segment index in mudcr; pass 1 records it in mudcs.
                    if (iPass == 0)
                    {
                        axisX.mudcr = i;
                        if (bSegmented)
                        {
                            // A segmented clip takes the segment's X and width with the vertical
                            // extent of mudcp, in either pass.
                            clipRectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.mtwyo.X,
                                (int)axisX.mudcp.Y, (int)segment.mtwyo.Width, (int)axisX.mudcp.Height);
                        }
                        else
                        {
                            clipRectangle = axisX.mudcp;
                        }
                    }
                    else
                    {
                        axisX.mudcs = i;
                        if (bSegmented)
                        {
                            clipRectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.mtwyo.X,
                                (int)axisX.mudcp.Y, (int)segment.mtwyo.Width, (int)axisX.mudcp.Height);
                        }
                        else
                        {
                            clipRectangle = axisX.mudcq;
                        }
                    }

                    // The list entry is replaced by mtvnw's result after the clip rectangle was
                    // built from the list entry.
                    segment = mtvnw(iPass, axisX, i);
                    IList<AnnotationXY> annotations = m_viewXY.m_listAnnotations;
                    if (annotations != null)
                    {
                        foreach (AnnotationXY annotation in annotations)
                        {
                            if (annotation.m_bVisible && annotation.m_bBehind == bBehind
                                && annotation.m_bRenderBehindAxes == bBehindAxes)
                            {
                                if (annotation.mtwmv != null)
                                {
                                    // An annotation bound to an axis is drawn only in its own
                                    // axis's call, using that axis's range and the segment.
                                    if (annotation.mtwmv == axisX)
                                    {
                                        mtvsj(annotation.mtwmv.m_dMinimum, annotation.mtwmv.m_dMaximum, iPass, iPassCount,
                                            clipRectangle, annotation, segment);
                                    }
                                }
                                else
                                {
                                    // An unbound annotation uses the first X axis's range with no
                                    // segment, so that axis must exist.
                                    mtvsj(m_viewXY.m_listXAxes[0].m_dMinimum, m_viewXY.m_listXAxes[0].m_dMaximum, iPass,
                                        iPassCount, clipRectangle, annotation, null);
                                }

                                // mtuyk collects each drawn annotation once; the Contains check is
                                // a linear search.
                                if (!mtuyk.Contains(annotation))
                                {
                                    mtuyk.Add(annotation);
                                }
                            }
                        }
                    }
                }
                mtuyw = iBackupLeftAxesWidth;
                mtuyy = iBackupRightAxesWidth;
                m_viewXY.m_iMarginLeft = iBackupMarginLeft;
                m_viewXY.m_iMarginRight = iBackupMarginRight;
                m_rd.mttdv(oldClipRectangle);
            }
        }

        /// <summary>
        /// Runs only while mtuzq is set and clears it before working, so a second call does nothing
        /// until it is set again. Calls mudjc on the first mtuzo entries of mtuzm.
        /// </summary>
        private void RefreshVisibleYAxes()
        {
            if (mtuzq)
            {
                mtuzq = false;
                for (int i = 0; i < mtuzo; i++)
                {
                    mtuzm[i].mudjc();
                }
            }
        }

        private void RecalculateMarginsIfChanged(int iOldVisibleXAxisCount, int iOldVisibleYAxisCount, int iOldLeftMargin,
            int iOldRightMargin, int iOldTopMargin, int iOldBottomMargin, bool bAutoAdjustState)
        {
            // mtvoh runs first, so the comparisons below see the margins it produced.
            mtvoh(bAutoAdjustState);
            // Any change in a visible axis count or in one of the four margins against the saved
            // values triggers the recalculation.
            if (mtuzi != iOldVisibleXAxisCount
                || mtuzo != iOldVisibleYAxisCount
                || iOldLeftMargin != m_viewXY.m_iMarginLeft
                || iOldTopMargin != m_viewXY.m_iMarginTop
                || iOldRightMargin != m_viewXY.m_iMarginRight
                || iOldBottomMargin != m_viewXY.m_iMarginBottom)
            {
                m_viewXY.mtvef();
                mtuqg = true;
                // The width passed here comes from the old margins: mturc 800 with old margins 60
                // and 40 gives 700.
                m_viewXY.mtybw(mturc - iOldLeftMargin - iOldRightMargin, mtuvd, true);
            }

            // mtuqg may already be set before this method and is not reset here. The second mtvoh
            // is bracketed by segment info reads so mtxxk matches it.
            if (mtuqg)
            {
                m_viewXY.mtvef();
                m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
                mtvoh(bAutoAdjustState);
                m_viewXY.mtxxk = m_viewXY.GetGraphSegmentInfo();
            }
        }

        /// <summary>
        /// Same segment loop as RenderXAxisAnnotations, but each segment is handed to mtvnv. Widths
        /// and margins are restored afterwards; the clip rectangle is not.
        /// </summary>
        private void RenderXAxisSegments(int iPass, int iPassCount, bool bBehind, bool bBehindAxes, int iLayer,
            AxisX axisX, List<jjkut> segments)
        {
            if (segments != null && segments.Count > 0)
            {
                int iBackupLeftAxesWidth = mtuyw;
                int iBackupRightAxesWidth = mtuyy;
                int iBackupMarginLeft = m_viewXY.m_iMarginLeft;
                int iBackupMarginRight = m_viewXY.m_iMarginRight;
                bool bSegmented = false;
                if (axisX.mudds(iPass))
                {
                    // mtxxt is true only while mtvef and mtveg run for a segmented pass.
                    m_viewXY.mtxxt = true;
                    mtvef();
                    mtveg();
                    m_viewXY.mtxxt = false;
                    bSegmented = true;
                }
                else
                {
                    // A non-segmented pass calls mtybe instead; mtybv runs in both cases before
                    // the loop.
                    m_viewXY.mtybe();
                }

                m_viewXY.mtybv();
                for (int i = 0; i < segments.Count; i++)
                {
                    jjkut segment = segments[i];
                    mtuyw = m_viewXY.m_iMarginLeft = (int)segment.mtwyo.Left;
                    mtuyy = m_viewXY.m_iMarginRight = (int)(mturc - segment.mtwyo.Right);
                    ElvaRo.RenderingDefinitions.RectangleRD clipRectangle;
                    if (iPass == 0)
                    {
                        axisX.mudcr = i;
                        if (bSegmented)
                        {
                            clipRectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.mtwyo.X,
                                (int)axisX.mudcp.Y, (int)segment.mtwyo.Width, (int)axisX.mudcp.Height);
                        }
                        else
                        {
                            clipRectangle = axisX.mudcp;
                        }
                    }
                    else
                    {
                        axisX.mudcs = i;
                        if (bSegmented)
                        {
                            clipRectangle = new ElvaRo.RenderingDefinitions.RectangleRD((int)segment.mtwyo.X,
                                (int)axisX.mudcp.Y, (int)segment.mtwyo.Width, (int)axisX.mudcp.Height);
                        }
                        else
                        {
                            clipRectangle = axisX.mudcq;
                        }
                    }

                    // mtsha is passed in both the first and third segment positions.
                    mtvnv(iPass, iPassCount, bBehind, bBehindAxes, iLayer, segment.mtsha, segment.mtshb, segment.mtsha,
                        clipRectangle, axisX, i);
                }
                mtuyw = iBackupLeftAxesWidth;
                mtuyy = iBackupRightAxesWidth;
                m_viewXY.m_iMarginLeft = iBackupMarginLeft;
                m_viewXY.m_iMarginRight = iBackupMarginRight;
            }
        }
    }
}
