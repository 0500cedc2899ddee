/*
 * Computes the XY view's four pixel margins and a pixel coordinate for every visible X and Y axis,
 * from the measured axis sizes, the axis layout's auto-placement modes, the chart title, the
 * scroll bars and the legend box spacing. X axes are handled first. Their heights are measured,
 * alignments are adjusted for the placement mode, and the space on each side gives the top and
 * bottom margins and the X axis positions. Those margins are committed before the Y axis pass,
 * which stores and aligns each Y axis, measures widths, and derives the left and right margins and
 * Y positions. It reports whether any margin changed since entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.WPF.BindableCharting.Views.ViewXY;

namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : System.Windows.Controls.ContentControl, System.Windows.IWeakEventListener, IChartNode, IChartNodeInt, System.IDisposable
    {
        /// <summary>
        /// Returns false without touching any layout state when there is no view or an axis list is
        /// empty. Otherwise it returns true exactly when at least one of the four chart margins
        /// differs from its value on entry. The yAxesLayout argument picks how Y axis widths add
        /// up: per segment for Segmented, as a shared maximum for Stacked, and as a running outward
        /// sum for any other value.
        /// </summary>
        private bool StoreAndUpdateViewXYMarginsFromAxes(YAxesLayout yAxesLayout)
        {
            // Without a view there is nothing to measure, so the previous margins, visible-axis
            // lists and position arrays are all left exactly as the last call produced them.
            if (m_viewXY == null) { return false; }
            // At least one X and one Y axis must exist. With an empty list the method exits before
            // the visible-axis lists are cleared, so stale lists and position arrays from the
            // prior call survive.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 ||
                m_viewXY.m_listYAxes.Count < 1) { return false; }

            // Snapshot of the chart-level margins as they were on entry. The final comparison uses
            // it to decide the return value and whether series draw data must be dropped.
            int oldMarginLeft = m_iMarginLeft, oldMarginRight = m_iMarginRight, oldMarginTop = m_iMarginTop,
                oldMarginBottom = m_iMarginBottom;

            // Working results start from the current chart margins. Top and bottom are replaced in
            // both branches of the auto-adjust test below, and left and right are replaced in both
            // branches of the later Y axis test, so the starting values only survive in
            // intermediate use.
            int resultMarginLeft = m_iMarginLeft, resultMarginTop = m_iMarginTop, resultMarginRight = m_iMarginRight, resultMarginBottom = m_iMarginBottom;

            // The view's integer margins are reset from its configured margins. The cast truncates
            // toward zero, so 12.7 becomes 12. The non-auto-adjust branches read these configured
            // values rather than anything computed by an earlier call.
            m_viewXY.m_iMarginLeft = (int)m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginTop = (int)m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginRight = (int)m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginBottom = (int)m_viewXY.m_margins.Bottom;

            // A null layout means default behaviour throughout: a 5 px gap, no margin auto-adjust,
            // X and Y placement Off, and no title auto-alignment.
            AxisLayout axisLayout = m_viewXY.m_axisLayout;
            if (axisLayout != null)
            {
                axisLayout.SetSubNodeOwners(m_viewXY);
            }
            // The gap separates consecutive axes stacked on the same side. For example, three axes
            // on one side add two gaps, so with the default of 5 the stack grows by 10 px beyond
            // the sum of the axis heights.
            float guiXAxisGap = 5f;
            bool autoAdjustMargins = false;
            if (axisLayout != null)
            {
                guiXAxisGap = (float)axisLayout.m_dAutoAdjustAxisGap;
                autoAdjustMargins = axisLayout.m_bAutoAdjustMargins;
            }

            //clear lists and arrays
            m_listVisibleXAxes.Clear();
            // The height list gets exactly one entry per visible axis, so it stays index-aligned
            // with the visible-axis list. The title, units and tick-style lists only get an entry
            // when that sub-object is non-null, so they line up with visible axes only when none
            // of those sub-objects is null.
            m_listXAxisHeight.Clear();
            m_listXAxisOriginalLabelPos.Clear();
            m_listXAxisOriginalTitleVerticalAligns.Clear();
            m_listXAxisOriginalUnitsVerticalAligns.Clear();
            m_listXAxisOriginalVerticalAligns.Clear();
            m_listXAxisOriginalMajorTickStyleAlingments.Clear();
            m_listXAxisOriginalMinorTickStyleAlingments.Clear();

            // The loop index runs over the full axis list, including hidden axes, and that
            // full-list index is what is passed to CalculateAxisHeight, not the position in the
            // visible list.
            int visibleXAxisCount = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            for (int i = 0; i < visibleXAxisCount; i++)
            {
                ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_viewXY.m_listXAxes[i];
                if (xAxis.m_bVisible)
                {
                    m_listVisibleXAxes.Add(xAxis);

                    // Each height is measured against the width between the chart's current left
                    // and right margins. Those margins are still the values from the previous
                    // call, because the left and right margins are only recomputed later in the Y
                    // axis pass.
                    m_listXAxisHeight.Add(
                        xAxis.CalculateAxisHeight(
                        axisLayout, i, xAxis.m_dMinimum, xAxis.m_dMaximum, m_measureString, m_iClientSizeW - m_iMarginLeft - m_iMarginRight, false));
                    // The original label position, title, units, axis and tick alignments are
                    // recorded here, before the placement switch below can overwrite them on the
                    // axis objects.
                    m_listXAxisOriginalLabelPos.Add(xAxis.m_enumLabelsPos);
                    if (xAxis.m_title != null)
                        m_listXAxisOriginalTitleVerticalAligns.Add(xAxis.m_title.m_enumVertAlign);
                    if (xAxis.m_units != null)
                        m_listXAxisOriginalUnitsVerticalAligns.Add(xAxis.m_units.m_enumVertAlign);
                    m_listXAxisOriginalVerticalAligns.Add(xAxis.m_enumAlignment);

                    if (xAxis.m_majorTickStyle != null)
                        m_listXAxisOriginalMajorTickStyleAlingments.Add(xAxis.m_majorTickStyle.m_enumAlignment);
                    if (xAxis.m_minorTickStyle != null)
                        m_listXAxisOriginalMinorTickStyleAlingments.Add(xAxis.m_minorTickStyle.m_enumAlignment);
                }
            }

            // The X position array is reallocated on every call to the visible count. Each
            // placement mode in the second switch assigns every entry.
            this.m_iVisibleXAxisCount = m_listVisibleXAxes.Count;
            this.m_aXAxisPosition = new float[m_iVisibleXAxisCount];

            // These two coordinates are recomputed before the position switch uses them:
            // autoSpaceBottom at the end of the vertical pass, and autoSpaceTop in whichever
            // auto-adjust branch runs.
            float autoSpaceTop = m_viewXY.m_iMarginTop,
                  autoSpaceBottom = m_iClientSizeH - resultMarginBottom - 1;

            if (axisLayout != null && autoAdjustMargins && m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
            {
                // A negative cached size means the title has not been measured yet. The measured
                // text height is stored on the title itself, so later passes reuse it instead of
                // measuring again.
                if (m_title.m_fAxisTitleSize < 0)
                {
                    m_title.m_fAxisTitleSize = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, m_measureString).Height;
                }

                // Title alignment values 0 to 4 reserve the title height plus 4 px at the top.
                // Values 7 to FeatureNumberViewPie3D move the bottom edge up by the same amount.
                // Values 5 and 6 reserve nothing here.
                if (0 <= (int)m_title.m_enumAlign && ((int)m_title.m_enumAlign <= 4))
                {
                    autoSpaceTop = m_title.m_fAxisTitleSize + 4;
                }
                else if (7 <= (int)m_title.m_enumAlign && ((int)m_title.m_enumAlign <= FeatureNumberViewPie3D))
                {
                    autoSpaceBottom = m_iClientSizeH - m_title.m_fAxisTitleSize - 4;
                }
            }

            float xPos = autoSpaceTop;
            float auxPos = 0;
            // The top stack total is reset on every call and only grows in modes that put axes on
            // top. auxPos plays the same role for the bottom stack, or for the overhang in Off
            // mode.
            m_fTotalHeightOfXAxesOnTop = 0;

            bool autoaligments = false;
            XAxisAutoPlacement axisAutoPlacementIn = XAxisAutoPlacement.Off;

            if (axisLayout != null)
            {
                // With a layout present, the restore flag is raised because the placement modes
                // rewrite axis alignments. Off mode then lowers it again unless title
                // auto-alignment is on, since that is the only thing Off mode changes.
                m_bRestoreXAxisProperties = true;
                axisAutoPlacementIn = axisLayout.m_XAxisAutoPlacement;
                autoaligments = axisLayout.m_bXAxisTitleAutoplacement;
            }

            // This first switch only sizes the two stacks and applies side-specific alignments.
            // The second switch further down assigns the coordinates, and it must use the same
            // side assignment per axis.
            switch (axisAutoPlacementIn)
            {
                case XAxisAutoPlacement.Off:
                    {
                        m_bRestoreXAxisProperties = autoaligments;
                        //First do the align part if needed
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            Axes.AxisX xAxis = m_listVisibleXAxes[i];

                            if (autoaligments)
                            {
                                // In Off mode, an axis aligned Top gets its title and units placed
                                // Bottom, and every other alignment gets them placed Top.
                                XAxisTitleAlignmentVertical verticalAlign = XAxisTitleAlignmentVertical.Center;
                                if (xAxis.m_enumAlignment == AlignmentVertical.Top)
                                {
                                    verticalAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                else
                                {
                                    verticalAlign = XAxisTitleAlignmentVertical.Top;
                                }

                                if (xAxis.m_title != null)
                                    xAxis.m_title.m_enumVertAlign = verticalAlign;

                                if (xAxis.m_units != null)
                                    xAxis.m_units.m_enumVertAlign = verticalAlign;
                            }

                            // diff is the distance from the axis, placed at Position percent of
                            // the margin-area height, down to the bottom of that area. auxPos
                            // keeps the largest amount by which an axis height exceeds that
                            // distance. For example, with an area height of 400 and Position 75,
                            // diff is 100, so a 120 px axis overhangs by 20; at Position 100 the
                            // full 120 counts.
                            float diff = m_viewXY.m_rectfMarginArea.Height - ((float)xAxis.Position / 100.0f) * m_viewXY.m_rectfMarginArea.Height;
                            auxPos = Math.Max(auxPos, m_listXAxisHeight[i] - diff);
                        }

                        // The result never falls below the view's m_iLastXAxisLabelHeightMax,
                        // whatever the measured overhang.
                        if (auxPos < m_viewXY.m_iLastXAxisLabelHeightMax) auxPos = m_viewXY.m_iLastXAxisLabelHeightMax;
                    }
                    break;
                // AllBottom: every visible axis goes below the plot, so the space is the sum of
                // the heights plus one gap between each neighbour. With heights 30, 25 and 40 and
                // a gap of 5, that is 95 + 10 = 105.
                case XAxisAutoPlacement.AllBottom:
                    for (int i = 0; i < m_iVisibleXAxisCount; i++)
                    {
                        auxPos += m_listXAxisHeight[i];

                        if (autoaligments)
                        {
                            if (m_listVisibleXAxes[i].m_title != null)
                            {
                                m_listVisibleXAxes[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                            }
                            if (m_listVisibleXAxes[i].m_units != null)
                            {
                                m_listVisibleXAxes[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                            }
                        }
                        // Every bottom-placed axis gets its labels at the Far side. Top-placed
                        // axes in the other modes get Near.
                        m_listVisibleXAxes[i].m_enumLabelsPos = Alignment.Far;
                    }
                    auxPos += (m_iVisibleXAxisCount - 1) * guiXAxisGap;
                    if (auxPos < m_viewXY.m_iLastXAxisLabelHeightMax) auxPos = m_viewXY.m_iLastXAxisLabelHeightMax;
                    break;
                // AllTop: heights and gaps are summed into the top total instead. The axis's own
                // vertical alignment and both tick styles are forced to Top and Near, overwriting
                // the values saved above.
                case XAxisAutoPlacement.AllTop:
                    for (int i = 0; i < m_iVisibleXAxisCount; i++)
                    {
                        m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight[i];

                        ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_listVisibleXAxes[i];
                        if (autoaligments)
                        {
                            if (xAxis.m_title != null)
                            {
                                xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            }
                            if (xAxis.m_units != null)
                            {
                                xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            }
                        }
                        xAxis.m_enumLabelsPos = Alignment.Near;
                        #region FIX align vertical top 
                        xAxis.m_enumAlignment = AlignmentVertical.Top;
                        if (xAxis.m_majorTickStyle != null)
                            xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                        if (xAxis.m_minorTickStyle != null)
                            xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                        #endregion

                    }
                    m_fTotalHeightOfXAxesOnTop += (m_iVisibleXAxisCount - 1) * guiXAxisGap;
                    if (m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax) m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
                    break;
                // BottomThenTop alternates starting at the bottom: visible indices 0, 2, 4 and so
                // on go below, and 1, 3 and so on go above. The counters start at -1, so when the
                // loop ends each one equals that side's axis count minus one, which is also its
                // number of gaps.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool addToYCoordinate = true;
                        int topCounter = -1;
                        int bottomCounter = -1;

                        for (int i = 0; i < m_iVisibleXAxisCount; i++)
                        {
                            if (addToYCoordinate)
                            {
                                bottomCounter++;
                                auxPos += m_listXAxisHeight[i];

                                if (autoaligments)
                                {
                                    if (m_listVisibleXAxes[i].m_title != null)
                                    {
                                        m_listVisibleXAxes[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                    if (m_listVisibleXAxes[i].m_units != null)
                                    {
                                        m_listVisibleXAxes[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                }
                                m_listVisibleXAxes[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                topCounter++;
                                m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight[i];

                                ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_listVisibleXAxes[i];
                                if (autoaligments)
                                {
                                    if (xAxis.m_title != null)
                                    {
                                        xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                    if (xAxis.m_units != null)
                                    {
                                        xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                }
                                xAxis.m_enumLabelsPos = Alignment.Near;
                                #region FIX align vertical top 
                                xAxis.m_enumAlignment = AlignmentVertical.Top;
                                if (xAxis.m_majorTickStyle != null)
                                    xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xAxis.m_minorTickStyle != null)
                                    xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                                #endregion

                            }
                            addToYCoordinate = !addToYCoordinate;
                        }
                        // Gaps are added only when a side has at least two axes. With five axes,
                        // bottom indices 0, 2 and 4 give bottomCounter 2, so two gaps; top indices
                        // 1 and 3 give topCounter 1, so one gap.
                        if (0 < bottomCounter)
                        {
                            auxPos += bottomCounter * guiXAxisGap;
                        }
                        if (0 < topCounter)
                        {
                            m_fTotalHeightOfXAxesOnTop += topCounter * guiXAxisGap;
                        }
                        // A counter of zero or more means that side has at least one axis, so only
                        // occupied sides are raised to the label height floor. An empty side stays
                        // at zero.
                        if (0 <= bottomCounter)
                        {
                            if (auxPos < m_viewXY.m_iLastXAxisLabelHeightMax) auxPos = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }

                        if (0 <= topCounter)
                        {
                            if (m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax) m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }
                    }
                    break;
                case XAxisAutoPlacement.TopThenBottom:
                    {
                        // TopThenBottom is the same alternation with the start flipped: even
                        // visible indices go on top and odd ones at the bottom.
                        bool addToYCoordinate = false;

                        int topCounter = -1;
                        int bottomCounter = -1;

                        for (int i = 0; i < m_iVisibleXAxisCount; i++)
                        {
                            if (addToYCoordinate)
                            {
                                bottomCounter++;
                                auxPos += m_listXAxisHeight[i];

                                if (autoaligments)
                                {
                                    if (m_listVisibleXAxes[i].m_title != null)
                                    {
                                        m_listVisibleXAxes[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                    if (m_listVisibleXAxes[i].m_units != null)
                                    {
                                        m_listVisibleXAxes[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                }
                                m_listVisibleXAxes[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                topCounter++;
                                m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight[i];

                                ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_listVisibleXAxes[i];

                                if (autoaligments)
                                {
                                    if (xAxis.m_title != null)
                                    {
                                        xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                    if (xAxis.m_units != null)
                                    {
                                        xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                }
                                xAxis.m_enumLabelsPos = Alignment.Near;
                                #region FIX align vertical top 
                                xAxis.m_enumAlignment = AlignmentVertical.Top;
                                if (xAxis.m_majorTickStyle != null)
                                    xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xAxis.m_minorTickStyle != null)
                                    xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                                #endregion

                            }
                            addToYCoordinate = !addToYCoordinate;
                        }
                        if (0 < bottomCounter)
                        {
                            auxPos += bottomCounter * guiXAxisGap;
                        }
                        if (0 < topCounter)
                        {
                            m_fTotalHeightOfXAxesOnTop += topCounter * guiXAxisGap;
                        }
                        if (0 <= bottomCounter)
                        {
                            if (auxPos < m_viewXY.m_iLastXAxisLabelHeightMax) auxPos = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }
                        if (0 <= topCounter)
                        {
                            if (m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax) m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }
                    }
                    break;
                // Explicit: each axis chooses its own side. Only the Bottom value goes below the
                // plot, and every other value of the side setting is treated as top.
                case XAxisAutoPlacement.Explicit:
                    {
                        int topCount = -1;
                        int bottomCounter = -1;

                        for (int i = 0; i < m_iVisibleXAxisCount; i++)
                        {
                            if (m_listVisibleXAxes[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom) // bottom
                            {
                                bottomCounter++;
                                auxPos += m_listXAxisHeight[i];

                                if (autoaligments)
                                {
                                    if (m_listVisibleXAxes[i].m_title != null)
                                    {
                                        m_listVisibleXAxes[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                    if (m_listVisibleXAxes[i].m_units != null)
                                    {
                                        m_listVisibleXAxes[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    }
                                }
                                m_listVisibleXAxes[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                topCount++;
                                m_fTotalHeightOfXAxesOnTop += m_listXAxisHeight[i];

                                ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_listVisibleXAxes[i];
                                if (autoaligments)
                                {
                                    if (xAxis.m_title != null)
                                    {
                                        xAxis.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                    if (xAxis.m_units != null)
                                    {
                                        xAxis.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    }
                                }
                                xAxis.m_enumLabelsPos = Alignment.Near;
                                #region FIX align vertical top
                                xAxis.m_enumAlignment = AlignmentVertical.Top;
                                if (xAxis.m_majorTickStyle != null)
                                    xAxis.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (xAxis.m_minorTickStyle != null)
                                    xAxis.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                                #endregion
                            }
                        }
                        if (0 < bottomCounter)
                        {
                            auxPos += bottomCounter * guiXAxisGap;
                        }
                        if (0 < topCount)
                        {
                            m_fTotalHeightOfXAxesOnTop += topCount * guiXAxisGap;
                        }
                        if (0 <= bottomCounter)
                        {
                            if (auxPos < m_viewXY.m_iLastXAxisLabelHeightMax) auxPos = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }
                        if (0 <= topCount)
                        {
                            if (m_fTotalHeightOfXAxesOnTop < m_viewXY.m_iLastXAxisLabelHeightMax) m_fTotalHeightOfXAxesOnTop = m_viewXY.m_iLastXAxisLabelHeightMax;
                        }
                    }
                    break;
            }

            // Auto-adjust derives the top and bottom margins from the stacks, the title, the Y
            // axis end labels, the scroll bars and the legend boxes. Otherwise, the configured
            // margins are used.
            if (autoAdjustMargins)
            {
                float topSpace = 0.0f;
                float titleAxisSize = 0.0f;

                // This test uses less-than-or-equal, unlike the earlier negative-only test, so a
                // cached size of zero is measured again here.
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
                {
                    if (m_title.m_fAxisTitleSize <= 0)
                    {
                        m_title.m_fAxisTitleSize = AxisBase.CalculateSizeOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, m_measureString).Height;
                    }
                    titleAxisSize = m_title.m_fAxisTitleSize;

                    // The title claims top space only when its alignment value is 0 to 4 and its
                    // text is non-empty. The space is its height plus 4 px, while titleAxisSize
                    // keeps the bare height for the legend check below.
                    if (0 <= (int)m_title.m_enumAlign && ((int)m_title.m_enumAlign <= 4) && m_title.m_strTitleText.Length > 0)
                    {
                        topSpace = titleAxisSize + 4;
                    }
                }

                // For AllTop, the top total already includes the gaps and the label height floor
                // applied in the first switch.
                if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                {
                    //There is no need to check for chart title here since there cant be alignment to both sides together with all top.
                    topSpace += m_fTotalHeightOfXAxesOnTop;

                }
                else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom)
                {
                    // For the alternating and explicit modes, only the heights of the top-side
                    // axes are added here, without gaps or floor. The check further down still
                    // raises topSpace to at least the full top total. Off and AllBottom add
                    // nothing at this point.
                    int visXAxisCount = m_iVisibleXAxisCount;
                    for (int i = 0; i < visXAxisCount; i++)
                    {
                        if ((i % 2) == 0)// even index -> top
                        {
                            topSpace += m_listXAxisHeight[i];
                        }
                    }
                }
                else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                {
                    int visXAxisCount = m_iVisibleXAxisCount;
                    for (int i = 0; i < visXAxisCount; i++)
                    {
                        if ((i % 2) == 1)// odd index -> top
                        {
                            topSpace += m_listXAxisHeight[i];
                        }
                    }
                }
                else if (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.Explicit)
                {
                    int visXAxisCount = m_iVisibleXAxisCount;
                    for (int i = 0; i < visXAxisCount; i++)
                    {
                        var xAxis = m_listVisibleXAxes[i];
                        if (xAxis.m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Top) // top
                        {
                            topSpace += m_listXAxisHeight[i];
                        }
                    }
                }

                // With legend auto-spacing, the top must fit the legend's top margin plus the top
                // axes, plus the title height when the title is aligned 0 to 4. For example,
                // legend 20 + axes 30 + title 18 gives a minimum of 68.
                if (0 <= (int)m_title.m_enumAlign && ((int)m_title.m_enumAlign <= 4))
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null)
                    {
                        if (topSpace < m_legendBoxLayoutCalculator.m_fMarginTop + m_fTotalHeightOfXAxesOnTop + titleAxisSize)
                        {
                            topSpace = m_legendBoxLayoutCalculator.m_fMarginTop + m_fTotalHeightOfXAxesOnTop + titleAxisSize;
                        }
                    }
                }
                else if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null && topSpace < m_legendBoxLayoutCalculator.m_fMarginTop + m_fTotalHeightOfXAxesOnTop)
                {
                    topSpace = m_legendBoxLayoutCalculator.m_fMarginTop + m_fTotalHeightOfXAxesOnTop;
                }

                // Whatever the title and legend contributed, the top margin never ends up smaller
                // than the full height of the axes stacked on top.
                if (topSpace < m_fTotalHeightOfXAxesOnTop)
                {
                    topSpace = m_fTotalHeightOfXAxesOnTop;
                }

                resultMarginTop = (int)topSpace;

                //BOTTOM MARGIN
                float maxLabelWidthLeft = 0.0f, maxLabelWidthRight = 0.0f;
                int visAxisCount = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;

                // For each visible Y axis, the labels at its maximum and minimum values are
                // measured. Half of the largest height on each end becomes a lower bound for the
                // top and bottom margins. Despite their names, the two accumulators hold label
                // heights.
                for (int a = 0; a < visAxisCount; a++)
                {
                    ElvaRo.WPF.BindableCharting.Axes.AxisY yAxis = m_viewXY.m_listYAxes[a];
                    if (yAxis.m_bVisible)
                    {
                        // A custom formatter result is preferred. When it is null or empty, the
                        // value is formatted with a time format picked from the visible range if
                        // auto-formatting is on, or with the configured time format otherwise.
                        string maximumLabelString = yAxis.DoFormatLabelValue(yAxis.m_dMaximum);
                        if (maximumLabelString == null || maximumLabelString.Length == 0)
                        {
                            if (yAxis.m_bAutoFormatLabels)
                            {
                                string format = AxisBase.GetTimeFormatByVisibleRange(yAxis.m_dMaximum - yAxis.m_dMinimum);
                                maximumLabelString = yAxis.FormatAxisValue(yAxis.m_dMaximum, format, yAxis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                maximumLabelString = yAxis.FormatAxisValue(yAxis.m_dMaximum, yAxis.m_strLabelsTimeFormat, yAxis.m_strLabelsNumberFormat, true);
                            }
                        }

                        string minimumLabelString = yAxis.DoFormatLabelValue(yAxis.m_dMinimum);
                        if (minimumLabelString == null || minimumLabelString.Length == 0)
                        {
                            if (yAxis.m_bAutoFormatLabels)
                            {
                                string format = AxisBase.GetTimeFormatByVisibleRange(yAxis.m_dMaximum - yAxis.m_dMinimum);
                                minimumLabelString = yAxis.FormatAxisValue(yAxis.m_dMinimum, format, yAxis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                minimumLabelString = yAxis.FormatAxisValue(yAxis.m_dMinimum, yAxis.m_strLabelsTimeFormat, yAxis.m_strLabelsNumberFormat, true);
                            }
                        }

                        SharedFont sharedFont = yAxis.m_labelsFont;
                        // A reversed axis has its minimum at the upper end, so its minimum label
                        // counts toward the top bound. A normal axis has its maximum label there.
                        if (yAxis.m_bReversed)
                        {
                            maxLabelWidthLeft = Math.Max(maxLabelWidthLeft, AxisBase.CalculateSizeOfString(minimumLabelString, sharedFont, yAxis.m_dLabelsAngle, m_measureString).Height);
                            maxLabelWidthRight = Math.Max(maxLabelWidthRight, AxisBase.CalculateSizeOfString(maximumLabelString, sharedFont, yAxis.m_dLabelsAngle, m_measureString).Height);
                        }
                        else
                        {
                            maxLabelWidthLeft = Math.Max(maxLabelWidthLeft, AxisBase.CalculateSizeOfString(maximumLabelString, sharedFont, yAxis.m_dLabelsAngle, m_measureString).Height);
                            maxLabelWidthRight = Math.Max(maxLabelWidthRight, AxisBase.CalculateSizeOfString(minimumLabelString, sharedFont, yAxis.m_dLabelsAngle, m_measureString).Height);
                        }
                    }
                }

                // For example, a 14 px end label at the upper end makes the top margin at least 7,
                // even with nothing stacked on top.
                resultMarginTop = Math.Max(resultMarginTop, (int)(maxLabelWidthLeft / 2.0f));

                // The bottom margin is the larger of the bottom stack, or the Off-mode overhang,
                // and half the lower end label height. It is truncated to whole pixels.
                resultMarginBottom = (int)Math.Max(auxPos, maxLabelWidthRight / 2.0f);

                if (m_listHorizontalScrollBars != null)
                {
                    foreach (var hscrollBar in m_listHorizontalScrollBars)
                    {
                        if (hscrollBar.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
                        {
                            // A below-graph scroll bar needs its Y offset plus its height plus the
                            // border on both sides. For example, offset 4, height 16 and border 1
                            // give 22. An above-graph bar uses the negated offset, and either one
                            // only ever raises the margin.
                            int scrollBotSpace = (int)((hscrollBar.m_offset.Y + hscrollBar.m_size.Height + hscrollBar.m_border.m_dWidth * 2.0f));
                            if (resultMarginBottom < scrollBotSpace) { resultMarginBottom = scrollBotSpace; }
                        }
                        else if (hscrollBar.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
                        {
                            int scrollTopSpace = (int)((-hscrollBar.m_offset.Y + hscrollBar.m_size.Height + hscrollBar.m_border.m_dWidth * 2.0f));
                            if (resultMarginTop < scrollTopSpace) { resultMarginTop = scrollTopSpace; }
                        }
                    }
                }

                // Make sure that the image doesn't overlap with legend lines. If it does, make some additional space below the x axis.
                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null && resultMarginBottom < m_legendBoxLayoutCalculator.m_fMarginBottom + auxPos)
                { resultMarginBottom = (int)(m_legendBoxLayoutCalculator.m_fMarginBottom + auxPos); }

                // Make some economy for chart title (if present).
                if (m_title != null && m_title.m_bVisible && (7 <= (int)m_title.m_enumAlign) && ((int)m_title.m_enumAlign <= FeatureNumberViewPie3D))
                    resultMarginBottom += (int)titleAxisSize;

                // Top axes are stacked upward starting from this coordinate, the larger of the
                // float top space and the integer top margin.
                autoSpaceTop = Math.Max(topSpace, resultMarginTop);
            }
            else
            {
                // Without auto-adjust, the configured view margins, which were reset from the
                // view's margin setting at entry, are used and are only raised to the legend
                // margins when legend auto-spacing is on.
                resultMarginTop = m_viewXY.m_iMarginTop;
                resultMarginBottom = m_viewXY.m_iMarginBottom;

                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxLayoutCalculator != null)
                {
                    if (resultMarginTop < m_legendBoxLayoutCalculator.m_fMarginTop)
                    {
                        resultMarginTop = (int)m_legendBoxLayoutCalculator.m_fMarginTop;
                    }

                    if (resultMarginBottom < m_legendBoxLayoutCalculator.m_fMarginBottom)
                    {
                        resultMarginBottom = (int)m_legendBoxLayoutCalculator.m_fMarginBottom;
                    }
                }
                autoSpaceTop = resultMarginTop;
            }

            // This is the plot's bottom edge. Bottom axes are laid out from here downward, and
            // both this and autoSpaceTop are then consumed as moving cursors.
            autoSpaceBottom = m_iClientSizeH - resultMarginBottom;

            switch (axisAutoPlacementIn)
            {
                // In Off mode every visible axis gets the same coordinate, one pixel below the top
                // space.
                case XAxisAutoPlacement.Off:
                    {
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            m_aXAxisPosition[i] = autoSpaceTop + 1;
                        }
                    }
                    break;
                // AllBottom places each axis at the cursor and then moves it down by that axis's
                // height plus the gap. For example, with a bottom edge of 500, heights 30 and 25,
                // and a gap of 5, the positions are 500 and 535.
                case XAxisAutoPlacement.AllBottom:
                    {
                        xPos = autoSpaceBottom;
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            m_aXAxisPosition[i] = xPos;
                            xPos += m_listXAxisHeight[i] + guiXAxisGap;
                        }
                    }
                    break;
                // AllTop moves upward instead. With a top of 80 and heights 30 then 25, the
                // positions are 80 and then 80 − 35 = 45.
                case XAxisAutoPlacement.AllTop:
                    {
                        xPos = autoSpaceTop;
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            m_aXAxisPosition[i] = xPos;
                            xPos -= m_listXAxisHeight[i] + guiXAxisGap;
                        }
                    }
                    break;
                // The same start-at-bottom alternation as in the sizing switch, so each axis lands
                // on the side whose space was reserved for it. Each side's cursor moves outward by
                // one height plus gap per axis.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool addToYCoordinate = true;
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            if (addToYCoordinate)
                            {
                                m_aXAxisPosition[i] = autoSpaceBottom;
                                autoSpaceBottom += m_listXAxisHeight[i] + guiXAxisGap;
                            }
                            else
                            {
                                m_aXAxisPosition[i] = autoSpaceTop;
                                autoSpaceTop -= m_listXAxisHeight[i] + guiXAxisGap;
                            }
                            addToYCoordinate = !addToYCoordinate;
                        }
                    }
                    break;
                // The alternation here starts on top, matching the TopThenBottom sizing above.
                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool addToYCoordinate = false;
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            if (addToYCoordinate)
                            {
                                m_aXAxisPosition[i] = autoSpaceBottom;
                                autoSpaceBottom += m_listXAxisHeight[i] + guiXAxisGap;
                            }
                            else
                            {
                                m_aXAxisPosition[i] = autoSpaceTop;
                                autoSpaceTop -= m_listXAxisHeight[i] + guiXAxisGap;
                            }
                            addToYCoordinate = !addToYCoordinate;
                        }
                    }
                    break;
                // As in sizing, only the Bottom side value goes below the plot. Any other value
                // advances the top cursor upward.
                case XAxisAutoPlacement.Explicit:
                    {
                        for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                        {
                            if (m_listVisibleXAxes[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                m_aXAxisPosition[i] = autoSpaceBottom;
                                autoSpaceBottom += m_listXAxisHeight[i] + guiXAxisGap;
                            }
                            else
                            {
                                m_aXAxisPosition[i] = autoSpaceTop;
                                autoSpaceTop -= m_listXAxisHeight[i] + guiXAxisGap;
                            }
                        }
                    }
                    break;
            }

            // Top and bottom are committed to both the chart and the view before the Y axis pass.
            // UpdateYAxisTopAndHeight reads the final vertical extent, and when it reports a
            // change the cached series draw data is freed.
            m_iMarginTop = resultMarginTop;
            m_iMarginBottom = resultMarginBottom;
            m_viewXY.m_iMarginTop = resultMarginTop;
            m_viewXY.m_iMarginBottom = resultMarginBottom;

            if (m_viewXY.UpdateYAxisTopAndHeight())
            {
                m_viewXY.FreeAllSeriesDrawData(false);
            }

            bool hasSegments = false;

            //YAxis
            YAxisAutoPlacement yAxisAutoPlacementIn = YAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                yAxisAutoPlacementIn = axisLayout.m_YAxisAutoPlacement;
            }

            //clear lists and arrays
            m_listVisibleYAxes.Clear();
            m_listYAxisWidth.Clear();

            // The left total is chart state that is rebuilt on every call. The right total is
            // local and only feeds the right margin.
            m_fTotalWidthOfYAxesOnLeft = 0.0f;
            float totalWidthOfYAxesOnRight = 0.0f;

            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                for (int i = 0, l = m_viewXY.m_listYAxes.Count; i < l; i++)
                {
                    if (m_viewXY.m_listYAxes[i].m_bVisible) { this.m_listVisibleYAxes.Add(m_viewXY.m_listYAxes[i]); }
                }
            }

            this.m_iVisibleYAxisCount = m_listVisibleYAxes.Count;

            double distToLeft = 0, distToRight = 0;
            m_dictAxisSegments.Clear();


            // Each visible Y axis stores its positioning settings before the alignment updates
            // below change them. The non-auto-adjust branch restores them afterwards.
            foreach (var axis in this.m_listVisibleYAxes)
            {
                axis.StorePositioningSettings();
            }



            ICollection segmentIds = null;
            // Segmented layout groups the visible axes by segment index, in ascending visible
            // order. The left/right alternation counter j restarts in each segment, so
            // LeftThenRight starts on the left in every segment.
            if (yAxesLayout == YAxesLayout.Segmented)
            {
                // When no segments are defined, the dictionary stays empty, so the loop below
                // updates no axis alignment at all.
                hasSegments = axisLayout.m_listYAxisSegments != null && 0 < axisLayout.m_listYAxisSegments.Count;
                if (hasSegments)
                {
                    for (int i = 0; i < m_iVisibleYAxisCount; i++)
                    {
                        int segmentId = m_listVisibleYAxes[i].m_iSegmentIndex;
                        if (!m_dictAxisSegments.ContainsKey(segmentId))
                        {
                            m_dictAxisSegments.Add(segmentId, new List<int>());
                        }
                        m_dictAxisSegments[segmentId].Add(i);
                    }
                }

                segmentIds = m_dictAxisSegments.Keys;
                foreach (int segId in segmentIds)
                {

                    List<int> axisIdsForSegment;
                    m_dictAxisSegments.TryGetValue(segId, out axisIdsForSegment);
                    int axIdsForSegCount = axisIdsForSegment.Count;
                    for (int j = 0; j < axIdsForSegCount; j++)
                    {
                        int axisIdsForSegmentIndex = axisIdsForSegment[j];
                        ElvaRo.WPF.BindableCharting.Axes.AxisY yAxis = m_listVisibleYAxes[axisIdsForSegmentIndex];
                        bool axesOnRight;
                        switch (yAxisAutoPlacementIn)
                        {
                            case YAxisAutoPlacement.AllRight: axesOnRight = true; break;
                            case YAxisAutoPlacement.LeftThenRight: axesOnRight = j % 2 == 1; break;
                            case YAxisAutoPlacement.RightThenLeft: axesOnRight = j % 2 == 0; break;
                            case YAxisAutoPlacement.Explicit: axesOnRight = yAxis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right; break;
                            default: axesOnRight = false; break;
                        }

                        UpdateAxisAlignSettings(yAxis, axisLayout, axesOnRight);
                    }
                }
            }
            else
            {
                // Without segments, the alternation uses the visible index: LeftThenRight sends
                // odd indices right, RightThenLeft sends even ones right, Explicit reads each
                // axis's side, and Off or any other value means left.
                for (int i = 0; i < m_iVisibleYAxisCount; i++)
                {
                    ElvaRo.WPF.BindableCharting.Axes.AxisY yAxis = m_listVisibleYAxes[i];
                    bool axesOnRight;
                    switch (yAxisAutoPlacementIn)
                    {
                        case YAxisAutoPlacement.AllRight: axesOnRight = true; break;
                        case YAxisAutoPlacement.LeftThenRight: axesOnRight = i % 2 == 1; break;
                        case YAxisAutoPlacement.RightThenLeft: axesOnRight = i % 2 == 0; break;
                        case YAxisAutoPlacement.Explicit: axesOnRight = yAxis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right; break;
                        default: axesOnRight = false; break;
                    }

                    UpdateAxisAlignSettings(yAxis, axisLayout, axesOnRight);
                }
            }

            m_bRestoreYAxisProperties = true;


            // These three lists run in parallel. The two leading entries mark the left edge
            // (position 0, width 0) and the right edge (position 1, width 0), so visible Y axis k
            // sits at index k + 2 and the Off-mode extent search sees the client edges as
            // candidates.
            List<double> axisRelPos = new List<double>();
            List<double> axisWidth = new List<double>();
            List<double> axisPos = new List<double>();

            axisRelPos.Add(0);
            axisWidth.Add(0);
            axisPos.Add(0);
            axisRelPos.Add(1);
            axisWidth.Add(0);
            axisPos.Add(1);


            //LEFT AND RIGHT MARGIN
            if (m_viewXY.m_bAutoSpaceLegendBoxes)
            {
                if (resultMarginRight < m_legendBoxLayoutCalculator.m_fMarginRight) { resultMarginRight = (int)m_legendBoxLayoutCalculator.m_fMarginRight; }
                if (resultMarginLeft < m_legendBoxLayoutCalculator.m_fMarginLeft) { resultMarginLeft = (int)m_legendBoxLayoutCalculator.m_fMarginLeft; }
            }

            foreach (var axis in m_listVisibleYAxes)
            {
                // The out value is stored as the share of the axis width lying left of its line.
                // The code takes rel × width as the left part and (1 − rel) × width as the right
                // part.
                axis.m_iLabelsDimensionsOnAxis = axis.CalculateMaxLabelHeight(true);
                double exactAxisWidth = 0;
                float axisWidthTmp = axis.CalculateAxisWidth(axisLayout, m_measureString, out exactAxisWidth);

                axisRelPos.Add(exactAxisWidth);
                axisWidth.Add(axisWidthTmp);
                // The percentage becomes a fraction of the client width, so 0 is the left edge and
                // 100 is the right edge. Fractions below 0.4 are treated as left-side axes further
                // down.
                axisPos.Add(axis.m_dPositionInPercents / 100); //In float pos for smoother drawing

                m_listYAxisWidth.Add(axisWidthTmp);
            }
            // Giving exact pixel positions for the axis while keeping position inside graph as accurate as possible
            {
                double shrinkFactor = 0;
                // Off mode searches every entry, including the sentinels. For each one it finds
                // the leftmost left extent, position × client width − rel × width, and the
                // rightmost right extent, position × client width + (1 − rel) × width. The even
                // steps test the left extent and the odd steps the right extent of entry i / 2.
                if (yAxisAutoPlacementIn == YAxisAutoPlacement.Off)
                {
                    double widthInLeft, minDiff = double.MaxValue; int minDiffLeftInd = -1; double maxDiff = double.MinValue; int maxDiffRightInd = -1;
                    for (int i = 0; i < axisRelPos.Count * 2; i++)
                    {
                        int ind = i / 2;
                        bool inLeft = (i % 2) == 0;
                        var pos = axisPos[ind];
                        var width = axisWidth[ind];
                        var rel = axisRelPos[ind];
                        var sign = -1.0;
                        if (!inLeft)
                        {
                            rel = 1 - rel;
                            sign = 1;
                        }
                        widthInLeft = m_iClientSizeW * pos + rel * width * sign;
                        // Clamping at zero in the comparison means an entry that stays inside the
                        // client area never replaces the left-edge sentinel chosen first. Only an
                        // axis that sticks out to the left does.
                        if (inLeft && Math.Min(widthInLeft, 0) < minDiff)
                        {
                            minDiff = widthInLeft;
                            minDiffLeftInd = ind;
                        }
                        if (!inLeft && Math.Max(widthInLeft, 0) > maxDiff)
                        {
                            maxDiff = widthInLeft;
                            maxDiffRightInd = ind;
                        }
                    }
                    // shrinkFactor is the pixel width left for the span between the two extreme
                    // axes once their outward parts are removed. For one axis at position 0 with
                    // width 60 and rel 1 in a 1000 px client, it gives (1000 − 60 − 0) / (0 + 1) =
                    // 940, then distToLeft = 60 and distToRight = 0.
                    shrinkFactor = (m_iClientSizeW - axisRelPos[minDiffLeftInd] * axisWidth[minDiffLeftInd] - (1 - axisRelPos[maxDiffRightInd]) * axisWidth[maxDiffRightInd]) / (-axisPos[minDiffLeftInd] + axisPos[maxDiffRightInd]);
                    distToLeft = -axisPos[minDiffLeftInd] * shrinkFactor + axisRelPos[minDiffLeftInd] * axisWidth[minDiffLeftInd];
                    distToRight = -(1 - axisPos[maxDiffRightInd]) * shrinkFactor + (1 - axisRelPos[maxDiffRightInd]) * axisWidth[maxDiffRightInd];
                }
                // The Y position array is only reallocated when the visible count changes.
                // Otherwise it is reused and every entry is overwritten below.
                if (m_aYAxisPosition == null || m_aYAxisPosition.Length != m_iVisibleYAxisCount)
                {
                    m_aYAxisPosition = new float[m_iVisibleYAxisCount];
                }

                // This holds each axis's outward offset from the plot edge. It is never written in
                // Off mode, so every axis then sits directly on the left margin line or on the
                // right plot edge.
                var axisPosDataNew = new double[m_listVisibleYAxes.Count];

                // With segments, axes in different segments share columns. The k-th left axis of
                // every segment uses column k, and each column keeps the largest outer and inner
                // width parts among its axes. Right columns keep theirs in the two position
                // arrays, with inner and outer swapped.
                if (hasSegments)
                {
                    var segmentWidthLeft = new double[m_listVisibleYAxes.Count];
                    var segmentWidthRight = new double[m_listVisibleYAxes.Count];
                    var segmentPosLeft = new double[m_listVisibleYAxes.Count];
                    var segmentPosRight = new double[m_listVisibleYAxes.Count];
                    var segmentOffsetLeft = new double[m_listVisibleYAxes.Count];
                    var segmentOffsetRight = new double[m_listVisibleYAxes.Count];

                    foreach (int segId in segmentIds)
                    {
                        if (yAxisAutoPlacementIn != YAxisAutoPlacement.Off)
                        {
                            List<int> axisIdsForSegment;
                            m_dictAxisSegments.TryGetValue(segId, out axisIdsForSegment);
                            double segmentWidth = 0.0; double segmentWidthExact = 0.0; int rightElementCount = 0; int leftElementCount = 0;
                            foreach (var axisIdForSegment in axisIdsForSegment)
                            {
                                // Side is chosen by position, as everywhere below. Left axes
                                // contribute rel × width as the outer part and the remainder as
                                // the inner part, while right axes keep the rel part as inner and
                                // the remainder as outer.
                                int offset = axisIdForSegment + 2;     // legend box left and right axes have indices 0 and 1
                                segmentWidth = axisWidth[offset] * axisRelPos[offset];
                                segmentWidthExact = axisWidth[offset] - segmentWidth;

                                if (axisPos[offset] < 0.4)
                                {
                                    if (segmentWidth > segmentWidthLeft[leftElementCount])
                                    { segmentWidthLeft[leftElementCount] = segmentWidth; }
                                    if (segmentWidthExact > segmentWidthRight[leftElementCount])
                                    { segmentWidthRight[leftElementCount] = segmentWidthExact; }
                                    leftElementCount++;
                                }
                                else
                                {
                                    if (segmentWidth > segmentPosRight[rightElementCount])
                                    { segmentPosRight[rightElementCount] = segmentWidth; }
                                    if (segmentWidthExact > segmentPosLeft[rightElementCount])
                                    { segmentPosLeft[rightElementCount] = segmentWidthExact; }
                                    rightElementCount++;
                                }
                            }
                        }
                    }


                    {
                        double currentDistToLeft = distToLeft;
                        double currentDistToRight = distToRight;
                        if (yAxisAutoPlacementIn != YAxisAutoPlacement.Off)
                        {
                            int leftIndex = 0;
                            int rightIndex = 0;
                            for (int i = 0; i < segmentPosRight.Length; i++)
                            {
                                // Each column's offset is the running width so far, plus that
                                // column's inner part once something is already stacked. The
                                // running width then grows by its outer part. For example, columns
                                // (outer 40, inner 10) and (outer 30, inner 5) give offsets 0 and
                                // 45 and a total of 75.
                                segmentOffsetLeft[leftIndex] = currentDistToLeft + (currentDistToLeft == 0 ? 0 : segmentWidthRight[i]);
                                currentDistToLeft = segmentOffsetLeft[leftIndex++] + segmentWidthLeft[i];

                                segmentOffsetRight[rightIndex] = currentDistToRight + (currentDistToRight == 0 ? 0 : segmentPosRight[i]);
                                currentDistToRight = segmentOffsetRight[rightIndex++] + segmentPosLeft[i];
                            }
                            foreach (var segId in segmentIds)
                            {
                                List<int> axisIdsForSegment;
                                m_dictAxisSegments.TryGetValue((int)segId, out axisIdsForSegment);
                                leftIndex = 0; rightIndex = 0;
                                foreach (var axisIdForSegment in axisIdsForSegment)
                                {
                                    // Each segment's axes are handed the column offsets in order
                                    // per side, so the first left axis of every segment gets
                                    // column 0, the second gets column 1, and so on.
                                    axisPosDataNew[axisIdForSegment] = axisPos[axisIdForSegment + 2] < 0.4 ?
                                        segmentOffsetLeft[leftIndex++] :
                                        segmentOffsetRight[rightIndex++];
                                }
                            }
                        }
                        // After the columns are summed, the running totals become the widths
                        // reserved left and right. In Off mode they keep the values from the
                        // extent search.
                        distToLeft = currentDistToLeft;
                        distToRight = currentDistToRight;
                    }
                }
                else
                {
                    if (yAxisAutoPlacementIn != YAxisAutoPlacement.Off)
                    {
                        distToRight = distToLeft = 0;
                        for (int i = 2; i < axisWidth.Count; i++)
                        {
                            // Stacked layout puts all axes on the same line, so each side only
                            // needs the largest outward part. Position weights this: an axis at 0
                            // adds rel × width to the left, and one at 1 adds (1 − rel) × width to
                            // the right.
                            if (yAxesLayout == YAxesLayout.Stacked)
                            {
                                distToLeft = Math.Max(distToLeft, (1 - axisPos[i]) * axisWidth[i] * axisRelPos[i]);
                                distToRight = Math.Max(distToRight, axisPos[i] * axisWidth[i] * (1 - axisRelPos[i]));
                            }
                            else
                            {
                                // Other layouts stack outward. Each axis's offset is the width
                                // already used on its side plus its own inner part once that side
                                // is non-empty. For example, left axes of width 50 (rel 0.8) and
                                // 40 (rel 0.75) get offsets 0 and 40 + 10 = 50, for a total of 80.
                                axisPosDataNew[i - 2] = distToLeft * (1 - axisPos[i]) + distToRight * axisPos[i] + (distToRight == 0 ? 0 : axisWidth[i] * axisRelPos[i] * axisPos[i]) + (distToLeft == 0 ? 0 : axisWidth[i] * (1 - axisRelPos[i]) * (1 - axisPos[i]));
                                distToLeft += (1 - axisPos[i]) * axisWidth[i] * (distToLeft == 0 ? axisRelPos[i] : 1);
                                distToRight += axisPos[i] * axisWidth[i] * (distToRight == 0 ? 1 - axisRelPos[i] : 1);
                            }
                        }
                    }
                }



                m_fTotalWidthOfYAxesOnLeft = (float)distToLeft;
                // A side that reserves any width is raised to at least m_iLastYAxisLabelWidthMax,
                // while a side with no axes stays at zero.
                if (0 < distToLeft && m_fTotalWidthOfYAxesOnLeft < m_viewXY.m_iLastYAxisLabelWidthMax) { m_fTotalWidthOfYAxesOnLeft = m_viewXY.m_iLastYAxisLabelWidthMax; }

                totalWidthOfYAxesOnRight = (float)distToRight;
                if (0 < distToRight && totalWidthOfYAxesOnRight < m_viewXY.m_iLastYAxisLabelWidthMax) { totalWidthOfYAxesOnRight = m_viewXY.m_iLastYAxisLabelWidthMax; }

                // With auto-adjust, each side's margin is the larger of the Y axis width and half
                // of the widest end label of the X axes. Title, scroll bars and legend boxes then
                // widen it further.
                if (autoAdjustMargins)
                {
                    float maxFirstAxisLabelWidth = m_fTotalWidthOfYAxesOnLeft;
                    float maxLastAxisLabelWidth = totalWidthOfYAxesOnRight;

                    float maxFirstHorAxisLabelWidth = 0f;
                    float maxLastHorAxisLabelWidth = 0f;

                    //Now after Ticks have been updated, get exact size of X axis label widths.. properly this would need an axis height update too but that would require doing clearing and executing the whole method again.
                    for (int i = 0; i < this.m_iVisibleXAxisCount; i++)
                    {
                        ElvaRo.WPF.BindableCharting.Axes.AxisX xAxis = m_listVisibleXAxes[i];
                        if (xAxis.m_bLabelsVisible)
                        {
                            xAxis.m_drawingSettings.PageSettings0.MinStep = double.MinValue;
                            xAxis.m_drawingSettings.PageSettings1.MinStep = double.MinValue;
                            // X axes are measured again against the width left between the Y axis
                            // totals, and the last argument is true here, so their label widths
                            // reflect the final tick layout.
                            xAxis.CalculateAxisHeight(axisLayout, i, xAxis.m_dMinimum, xAxis.m_dMaximum, m_measureString, (int)(m_iClientSizeW - maxFirstAxisLabelWidth - maxLastAxisLabelWidth), true);

                            float currentMinXAxisLabelWidth = 0;
                            float currentMaxXAxisLabelWidth = 0;
                            // The first and last measured label widths are taken as the
                            // minimum-end and maximum-end labels. An axis with no labels
                            // contributes zero to both.
                            if (0 < xAxis.m_listLabelWidths.Count)
                            {
                                currentMinXAxisLabelWidth = xAxis.m_listLabelWidths[0];
                                currentMaxXAxisLabelWidth = xAxis.m_listLabelWidths[xAxis.m_listLabelWidths.Count - 1];
                            }

                            // A reversed X axis shows its maximum at the left, so its last label
                            // counts for the left side and its first for the right side.
                            if (xAxis.m_bReversed)
                            {
                                maxLastHorAxisLabelWidth = Math.Max(maxLastHorAxisLabelWidth, currentMinXAxisLabelWidth);
                                maxFirstHorAxisLabelWidth = Math.Max(maxFirstHorAxisLabelWidth, currentMaxXAxisLabelWidth);
                            }
                            else
                            {
                                maxLastHorAxisLabelWidth = Math.Max(maxLastHorAxisLabelWidth, currentMaxXAxisLabelWidth);
                                maxFirstHorAxisLabelWidth = Math.Max(maxFirstHorAxisLabelWidth, currentMinXAxisLabelWidth);
                            }
                        }
                    }

                    // For example, with no left Y axes and a 50 px first X label, the left margin
                    // becomes 25. With a 60 px left Y stack, it stays 60.
                    if (maxFirstAxisLabelWidth < maxFirstHorAxisLabelWidth / 2.0f)
                    {
                        resultMarginLeft = (int)(maxFirstHorAxisLabelWidth / 2.0f);
                    }
                    else
                    {
                        resultMarginLeft = (int)maxFirstAxisLabelWidth;
                    }

                    if (totalWidthOfYAxesOnRight < maxLastHorAxisLabelWidth / 2.0f)
                    {
                        resultMarginRight = (int)(maxLastHorAxisLabelWidth / 2.0f);
                    }
                    else
                    {
                        resultMarginRight = (int)totalWidthOfYAxesOnRight;
                    }

                    // Only LeftCenter and RightCenter titles take horizontal space. The title's
                    // measured width is written into the same cached size field used above for its
                    // height, unless the title has been dragged, and is added to that side.
                    if (m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.LeftCenter ||
                    m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.RightCenter)
                    {
                        float titleWidth = 0.0f;
                        if (m_title != null && m_title.m_bVisible && !m_title.m_bDraggedByUser)
                        {
                            m_title.m_fAxisTitleSize = AxisX.CalculateWidthOfString(m_title.m_strTitleText, m_title.m_font, m_title.m_dAngle, m_measureString);
                        }
                        titleWidth = m_title.m_fAxisTitleSize;

                        if (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter)
                            resultMarginLeft += (int)titleWidth;
                        else
                            resultMarginRight += (int)titleWidth;

                    }

                    //ScrollBars
                    if (m_listVerticalScrollBars != null)
                    {
                        // Both sides use the X offset plus the bar width plus the border on both
                        // sides. A scroll bar can only widen a margin, never shrink it.
                        foreach (var vscrollBar in m_listVerticalScrollBars)
                        {
                            if (vscrollBar.m_alignment == VerticalScrollBarAlignment.LeftToGraph)
                            {
                                int scrollLeftSpace = (int)(vscrollBar.m_offset.X + vscrollBar.m_size.Width + vscrollBar.m_border.m_dWidth * 2.0f);
                                if (scrollLeftSpace > resultMarginLeft) { resultMarginLeft = scrollLeftSpace; }
                            }
                            else if (vscrollBar.m_alignment == VerticalScrollBarAlignment.RightToGraph)
                            {
                                int scrollRightSpace = (int)(vscrollBar.m_offset.X + vscrollBar.m_size.Width + vscrollBar.m_border.m_dWidth * 2.0f);
                                if (scrollRightSpace > resultMarginRight) { resultMarginRight = scrollRightSpace; }
                            }
                        }
                    }

                    // Make space for the legend boxes on the left and right.
                    if (m_viewXY.m_bAutoSpaceLegendBoxes)
                    {
                        // Under auto-adjust, legend space is added to the computed margin. The
                        // non-auto branch below only uses it as a minimum.
                        resultMarginLeft = resultMarginLeft + (int)m_legendBoxLayoutCalculator.m_fMarginLeft;
                        resultMarginRight = resultMarginRight + (int)m_legendBoxLayoutCalculator.m_fMarginRight;
                    }

                }
                else
                {
                    // Without auto-adjust, the configured view margins apply, raised to the legend
                    // margins when legend auto-spacing is on, and every visible Y axis gets back
                    // the positioning settings stored before alignment.
                    resultMarginLeft = (int)m_viewXY.m_margins.Left;
                    resultMarginRight = (int)m_viewXY.m_margins.Right;
                    if (m_viewXY.m_bAutoSpaceLegendBoxes)
                    {
                        if (resultMarginLeft < m_legendBoxLayoutCalculator.m_fMarginLeft) { resultMarginLeft = (int)m_legendBoxLayoutCalculator.m_fMarginLeft; }
                        if (resultMarginRight < m_legendBoxLayoutCalculator.m_fMarginRight) { resultMarginRight = (int)m_legendBoxLayoutCalculator.m_fMarginRight; }
                    }

                    for (int i = 0; i < m_listVisibleYAxes.Count; i++)
                    {
                        m_listVisibleYAxes[i].RestoreStoredPositioningSettings();
                        // The restore flag is cleared only when at least one visible Y axis was
                        // restored. With no visible axes it stays raised from earlier.
                        m_bRestoreYAxisProperties = false;
                    }
                }

                // Left-side axes, below 0.4, sit at the left margin minus their outward offset,
                // for example 80 − 50 = 30. Other axes sit at the right plot edge plus their
                // offset.
                int itemPosCalc = m_iClientSizeW - resultMarginRight;
                for (int i = 0; i < m_listVisibleYAxes.Count; i++)
                {
                    var axisPosValNew = axisPosDataNew[i];
                    m_aYAxisPosition[i] = (float)(axisPos[i + 2] < 0.4 ? resultMarginLeft - axisPosValNew : itemPosCalc + axisPosValNew);
                }
            }

            // All four results are committed to both the chart and the view. Top and bottom get
            // the same values already written before the Y axis pass.
            m_iMarginLeft = resultMarginLeft;
            m_iMarginTop = resultMarginTop;
            m_iMarginRight = resultMarginRight;
            m_iMarginBottom = resultMarginBottom;

            m_viewXY.m_iMarginLeft = resultMarginLeft;
            m_viewXY.m_iMarginTop = resultMarginTop;
            m_viewXY.m_iMarginBottom = resultMarginBottom;
            m_viewXY.m_iMarginRight = resultMarginRight;

            // A change in any margin compared with the entry snapshot frees all cached series draw
            // data and reports true. An unchanged layout keeps the cached data and returns false.
            if (resultMarginLeft != oldMarginLeft ||
                resultMarginRight != oldMarginRight ||
                resultMarginTop != oldMarginTop ||
                resultMarginBottom != oldMarginBottom)
            {
                m_viewXY.FreeAllSeriesDrawData(false);
                return true;
            }

            return false;
        }
    }
}
