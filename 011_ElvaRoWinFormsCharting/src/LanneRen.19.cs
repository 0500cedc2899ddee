/*
 * Computes the XY view's four plot-area paddings and the placement of every visible X and Y axis,
 * and returns whether any padding changed. The top/bottom pass measures the visible X axes and
 * arranges them above or below the graph according to the layout's X auto-placement mode. It then
 * derives the top and bottom paddings from the title, the axis stacks, the Y-axis end labels, the
 * scroll bars and the legend boxes, and fills a vertical offset for each X axis. The left/right
 * pass measures the visible Y axes, optionally grouped by segment, adds up their extents on each
 * side, widens for X-axis end labels, side titles, scroll bars and legend boxes, and fills a
 * horizontal position for each Y axis. The padding fields read at entry are the previous results,
 * and the new values are written to both those fields and the view's margin fields.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;


#nullable disable

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    ///  Chart control.
    /// </summary>
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {

        /// <summary>
        /// Returns false at once when there is no XY view or either axis list is null or empty;
        /// otherwise returns true only when at least one of the four paddings differs from its
        /// value on entry, after invalidating the view's margins. yAxesLayout selects how Y axes
        /// are stacked: Segmented groups them by segment index, Stacked overlaps them on each side,
        /// and any other value places them side by side. The method rewrites alignment and
        /// label-position fields on X axes, so a placement chosen here persists on those axis
        /// objects.
        /// </summary>
        private bool CalculateViewXYMargins(YAxesLayout yAxesLayout)
        {
            int i;

            if (m_viewXY == null)
                return false;
            // Only list counts are checked here, not visibility, so a view whose axes are all
            // hidden still goes through the whole pass with zero visible axes.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listYAxes == null || m_viewXY.m_listXAxes.Count < 1 || m_viewXY.m_listYAxes.Count < 1)
                return false;

            // Snapshot of the previous paddings. The final comparison uses it to detect a change,
            // and the X-axis measuring width is taken from the previous left and right paddings.
            int paddingLeftIn = m_paddingLeftIn;
            int paddingRightIn = m_paddingRightIn;
            int paddingTopIn = m_paddingTopIn;
            int paddingBottomIn = m_paddingBottomIn;


            #region calculate margin top/bottom

            // Working copies that become the new paddings; each branch below overwrites or raises
            // them.
            int paddingLeft = m_paddingLeftIn;
            int paddingTop = m_paddingTopIn;
            int paddingRight = m_paddingRightIn;
            int paddingBottom = m_paddingBottomIn;

            // The integer margins start each pass from the configured margins; the fixed-margin
            // branch later reads m_iMarginTop and m_iMarginBottom from here.
            m_viewXY.m_iMarginLeft = m_viewXY.m_margins.Left;
            m_viewXY.m_iMarginTop = m_viewXY.m_margins.Top;
            m_viewXY.m_iMarginRight = m_viewXY.m_margins.Right;
            m_viewXY.m_iMarginBottom = m_viewXY.m_margins.Bottom;

            AxisLayout layout = m_viewXY.m_axisLayout;
            if (layout != null)
                layout.PrepareForLayout(m_viewXY);

            // Without a layout the gap between stacked axes defaults to 5 pixels and automatic
            // margins stay off, so autoMargins being true always implies that layout is not null.
            float axisGap = 5f;
            bool autoMargins = false;

            if (layout != null)
            {
                axisGap = (float)layout.m_dAutoAdjustAxisGap;
                autoMargins = layout.m_bAutoAdjustMargins;
            }

            // These lists are fields reused between calls. The size and label-position lists get
            // exactly one entry per visible X axis and stay index-aligned with m_lstXAxesSorted;
            // the title, units and tick lists get an entry only when that sub-object exists.
            m_lstXAxesSorted.Clear();
            lstXAxisCalculatedSize.Clear();
            lstLabelsPos.Clear();
            m_lstXTitleVertAlign.Clear();
            m_lstXUnitsVertAlign.Clear();
            lstXAxisAlignment.Clear();
            lstXAxisTickMajorAlignment.Clear();
            lstXAxisTickMinorAlignment.Clear();

            int i_countXAxes = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes.Count : 0;
            // Only visible axes are kept, in list order. The index handed to CalculateSize is the
            // axis position in the full list, not in the visible list, and the width offered is
            // the chart width minus the previous left and right paddings.
            for (i = 0; i < i_countXAxes; i++)
            {
                AxisX axis = m_viewXY.m_listXAxes[i];
                if (axis.m_bVisible)
                {
                    m_lstXAxesSorted.Add(axis);
                    lstXAxisCalculatedSize.Add(axis.CalculateSize(layout, i, axis.m_dMinimum, axis.m_dMaximum, m_textMeasurer, m_iChartWidth - paddingLeftIn - paddingRightIn, false));
                    lstLabelsPos.Add(axis.m_enumLabelsPos);
                    if (axis.m_title != null)
                        m_lstXTitleVertAlign.Add(axis.m_title.m_enumVertAlign);
                    if (axis.m_units != null)
                        m_lstXUnitsVertAlign.Add(axis.m_units.m_enumVertAlign);
                    lstXAxisAlignment.Add(axis.m_enumAlignment);
                    if (axis.m_majorTickStyle != null)
                        lstXAxisTickMajorAlignment.Add(axis.m_majorTickStyle.m_enumAlignment);
                    if (axis.m_minorTickStyle != null)
                        lstXAxisTickMinorAlignment.Add(axis.m_minorTickStyle.m_enumAlignment);
                }
            }
            // m_xAxisLeftOffsets is reallocated on every call with one slot per visible X axis and
            // is filled with vertical pixel coordinates at the end of this pass.
            myCountXAxes = m_lstXAxesSorted.Count;
            m_xAxisLeftOffsets = new float[myCountXAxes];


            float topTitleHeight;
            float bottomTitleHeight;
            float maxXAxisSize;

            topTitleHeight = m_viewXY.m_iMarginTop;
            bottomTitleHeight = m_iChartHeight - paddingBottom - 1;
            // The title height is measured only while the cached value is negative and is then
            // kept in m_fTitleHeight for later passes.
            if (layout != null && autoMargins && m_title != null && m_title.m_bVisible && !m_title.m_bDontAutoAdjustMargin)
            {
                if (m_title.m_fTitleHeight < 0)
                {
                    SizeF titleSize = Axes.AxisBase.GetLabelTextSize(m_title.m_strTitleText, m_title.m_fontTitleFont, m_title.m_dAngle, m_textMeasurer);
                    m_title.m_fTitleHeight = titleSize.Height;
                }
                // The range tests rely on the enum order: TopLeft through TopRight are the
                // top-aligned values and BottomLeft through BottomRight the bottom-aligned ones. A
                // 4 pixel spacing is added, so a 20 pixel title gives 24.
                if (ChartTitleAlignment.TopLeft <= m_title.m_enumAlign && m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
                {
                    topTitleHeight = m_title.m_fTitleHeight + 4;
                }
                else if (ChartTitleAlignment.BottomLeft <= m_title.m_enumAlign && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
                {
                    bottomTitleHeight = m_iChartHeight - m_title.m_fTitleHeight - 4;
                }
            }
            // m_fTopXAxesHeight collects the height of the axes placed above the graph, and
            // maxXAxisSize the height of those placed below.
            m_fTopXAxesHeight = 0;
            maxXAxisSize = 0;

            // With a layout, placement starts as on; in Off mode it is then set to the title
            // auto-placement flag.
            bool xTitleAutoPlacement = false;
            XAxisAutoPlacement xAxisAutoPlacement = XAxisAutoPlacement.Off;
            if (layout != null)
            {
                m_bXAxisPlacementOn = true;
                xAxisAutoPlacement = layout.m_XAxisAutoPlacement;
                xTitleAutoPlacement = layout.m_bXAxisTitleAutoplacement;
            }
            switch (xAxisAutoPlacement)
            {
                // In Off mode each axis keeps its own alignment and Position; with title
                // auto-placement on, a top-aligned axis gets its title and units aligned Bottom
                // and any other axis gets them aligned Top.
                case XAxisAutoPlacement.Off:
                    m_bXAxisPlacementOn = xTitleAutoPlacement;
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        AxisX axisSorted = m_lstXAxesSorted[i];
                        float offsetDiff;
                        if (xTitleAutoPlacement)
                        {
                            XAxisTitleAlignmentVertical vert = XAxisTitleAlignmentVertical.Center;
                            if (axisSorted.m_enumAlignment == AlignmentVertical.Top)
                                vert = XAxisTitleAlignmentVertical.Bottom;
                            else
                                vert = XAxisTitleAlignmentVertical.Top;
                            if (axisSorted.m_title != null)
                                axisSorted.m_title.m_enumVertAlign = vert;
                            if (axisSorted.m_units != null)
                                axisSorted.m_units.m_enumVertAlign = vert;
                        }
                        // offsetDiff is the graph height not covered by the axis Position
                        // percentage. For a 400 pixel graph, Position 100 gives 0 and Position 25
                        // gives 300, so a 40 pixel axis at 25 yields 40 - 300 = -260 and reserves
                        // nothing. The bottom reservation is the largest overhang of any axis,
                        // never below zero.
                        offsetDiff = m_viewXY.m_rectangleGraphArea.Height - (float)axisSorted.Position / 100f * (float)m_viewXY.m_rectangleGraphArea.Height;
                        if (offsetDiff != 0)
                            offsetDiff = m_viewXY.m_rectangleGraphArea.Height -
                                               (float)axisSorted.Position / 100f * (float)m_viewXY.m_rectangleGraphArea.Height;
                        maxXAxisSize = Math.Max(maxXAxisSize, lstXAxisCalculatedSize[i] - offsetDiff);
                    }
                    // The configured minimum X-axes size is a floor for the bottom reservation in
                    // every mode that has axes on that side.
                    if (maxXAxisSize < m_viewXY.m_fXAxesMinSize)
                    {
                        maxXAxisSize = m_viewXY.m_fXAxesMinSize;
                    }
                    break;
                // AllBottom stacks every axis below the graph with labels on the far side. For
                // sizes 30, 40 and 20 with a gap of 5, the total is 90 + 2 * 5 = 100.
                case XAxisAutoPlacement.AllBottom:
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        maxXAxisSize = maxXAxisSize + lstXAxisCalculatedSize[i];
                        if (xTitleAutoPlacement)
                        {
                            if (m_lstXAxesSorted[i].m_title != null)
                                m_lstXAxesSorted[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                            if (m_lstXAxesSorted[i].m_units != null)
                                m_lstXAxesSorted[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                        }
                        m_lstXAxesSorted[i].m_enumLabelsPos = Alignment.Far;
                    }
                    // With zero visible axes this adds -gap, and the minimum-size floor below
                    // lifts the result back up.
                    maxXAxisSize = maxXAxisSize + (myCountXAxes - 1) * axisGap;
                    if (maxXAxisSize < m_viewXY.m_fXAxesMinSize)
                    {
                        maxXAxisSize = m_viewXY.m_fXAxesMinSize;
                    }
                    break;
                // AllTop mirrors AllBottom above the graph. It also forces each axis to top
                // alignment and near-side ticks and labels, and those changes stay on the axis
                // objects after this call.
                case XAxisAutoPlacement.AllTop:
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        m_fTopXAxesHeight += lstXAxisCalculatedSize[i];
                        if (xTitleAutoPlacement)
                        {
                            if (m_lstXAxesSorted[i].m_title != null)
                                m_lstXAxesSorted[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                            if (m_lstXAxesSorted[i].m_units != null)
                                m_lstXAxesSorted[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                        }
                        m_lstXAxesSorted[i].m_enumLabelsPos = Alignment.Near;
                        m_lstXAxesSorted[i].m_enumAlignment = AlignmentVertical.Top;
                        if (m_lstXAxesSorted[i].m_majorTickStyle != null)
                            m_lstXAxesSorted[i].m_majorTickStyle.m_enumAlignment = Alignment.Near;
                        if (m_lstXAxesSorted[i].m_minorTickStyle != null)
                            m_lstXAxesSorted[i].m_minorTickStyle.m_enumAlignment = Alignment.Near;
                    }
                    m_fTopXAxesHeight = m_fTopXAxesHeight + (myCountXAxes - 1) * axisGap;
                    if (m_fTopXAxesHeight < m_viewXY.m_fXAxesMinSize)
                    {
                        m_fTopXAxesHeight = m_viewXY.m_fXAxesMinSize;
                    }
                    break;
                // BottomThenTop alternates: positions 0, 2, 4 go below the graph into maxXAxisSize
                // and positions 1, 3 go above it into m_fTopXAxesHeight. The names iTopCount and
                // iBottomCount are used as they stand: iTopCount counts the axes added to
                // maxXAxisSize here.
                case XAxisAutoPlacement.BottomThenTop:
                    #region XAxisAutoPlacement.BottomThenTop
                    {
                        // The counters start at -1, so after the loop each one holds the number of
                        // axes on its side minus one, which is the number of gaps between them. A
                        // value of -1 means that side is empty.
                        int iBottomCount = -1;
                        int iTopCount = -1;
                        bool bBottomPlacement = true;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            if (bBottomPlacement)
                            {
                                iTopCount++;
                                maxXAxisSize += lstXAxisCalculatedSize[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (m_lstXAxesSorted[i].m_title != null)
                                        m_lstXAxesSorted[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (m_lstXAxesSorted[i].m_units != null)
                                        m_lstXAxesSorted[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }
                                m_lstXAxesSorted[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                iBottomCount++;
                                m_fTopXAxesHeight += lstXAxisCalculatedSize[i];
                                AxisX axisSorted = m_lstXAxesSorted[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (axisSorted.m_title != null)
                                        axisSorted.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axisSorted.m_units != null)
                                        axisSorted.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                axisSorted.m_enumLabelsPos = Alignment.Near;
                                axisSorted.m_enumAlignment = AlignmentVertical.Top;
                                if (axisSorted.m_majorTickStyle != null)
                                    axisSorted.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axisSorted.m_minorTickStyle != null)
                                    axisSorted.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            bBottomPlacement = !bBottomPlacement;
                        }
                        // Example with sizes 30, 40, 20 and a gap of 5: below is 30 + 20 + 1 * 5 =
                        // 55, and above is 40 with no gap because iBottomCount is 0.
                        if (0 < iTopCount)
                        {
                            maxXAxisSize += iTopCount * axisGap;
                        }

                        if (0 < iBottomCount)
                        {
                            m_fTopXAxesHeight += iBottomCount * axisGap;
                        }
                        // The minimum size is enforced only on a side that holds at least one
                        // axis, so an empty side stays at zero height.
                        if (0 <= iTopCount && maxXAxisSize < m_viewXY.m_fXAxesMinSize)
                        {
                            maxXAxisSize = m_viewXY.m_fXAxesMinSize;
                        }
                        if (0 <= iBottomCount && m_fTopXAxesHeight < m_viewXY.m_fXAxesMinSize)
                        {
                            m_fTopXAxesHeight = m_viewXY.m_fXAxesMinSize;
                        }
                    }
                    break;
                    #endregion
                // TopThenBottom is the mirror image: positions 0, 2, 4 go above the graph and
                // positions 1, 3 go below it. The accumulation, gap counting and minimum-size
                // rules are the same as in BottomThenTop.
                case XAxisAutoPlacement.TopThenBottom:
                    #region XAxisAutoPlacement.TopThenBottom
                    {
                        int iBottomCount = -1;
                        int iTopCount = -1;
                        bool bBottomPlacement = false;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            if (bBottomPlacement)
                            {
                                iTopCount++;
                                maxXAxisSize += lstXAxisCalculatedSize[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (m_lstXAxesSorted[i].m_title != null)
                                        m_lstXAxesSorted[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (m_lstXAxesSorted[i].m_units != null)
                                        m_lstXAxesSorted[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }
                                m_lstXAxesSorted[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                iBottomCount++;
                                m_fTopXAxesHeight += lstXAxisCalculatedSize[i];
                                AxisX axisSorted = m_lstXAxesSorted[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (axisSorted.m_title != null)
                                        axisSorted.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axisSorted.m_units != null)
                                        axisSorted.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                axisSorted.m_enumLabelsPos = Alignment.Near;
                                axisSorted.m_enumAlignment = AlignmentVertical.Top;
                                if (axisSorted.m_majorTickStyle != null)
                                    axisSorted.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axisSorted.m_minorTickStyle != null)
                                    axisSorted.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                            bBottomPlacement = !bBottomPlacement;
                        }
                        if (0 < iTopCount)
                        {
                            maxXAxisSize += iTopCount * axisGap;
                        }

                        if (0 < iBottomCount)
                        {
                            m_fTopXAxesHeight += iBottomCount * axisGap;
                        }
                        if (0 <= iTopCount && maxXAxisSize < m_viewXY.m_fXAxesMinSize)
                        {
                            maxXAxisSize = m_viewXY.m_fXAxesMinSize;
                        }
                        if (0 <= iBottomCount && m_fTopXAxesHeight < m_viewXY.m_fXAxesMinSize)
                        {
                            m_fTopXAxesHeight = m_viewXY.m_fXAxesMinSize;
                        }
                    }
                    break;
                    #endregion
                // Explicit uses each axis's own side setting. Only Bottom places an axis below the
                // graph; every other value places it above.
                case XAxisAutoPlacement.Explicit:
                    #region XAxisAutoPlacement.Explicit
                    {
                        int iBottomCount = -1;
                        int iTopCount = -1;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            if (m_lstXAxesSorted[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                iBottomCount++;
                                maxXAxisSize += lstXAxisCalculatedSize[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (m_lstXAxesSorted[i].m_title != null)
                                        m_lstXAxesSorted[i].m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                    if (m_lstXAxesSorted[i].m_units != null)
                                        m_lstXAxesSorted[i].m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Top;
                                }
                                m_lstXAxesSorted[i].m_enumLabelsPos = Alignment.Far;
                            }
                            else
                            {
                                iTopCount++;
                                m_fTopXAxesHeight += lstXAxisCalculatedSize[i];
                                AxisX axisSorted = m_lstXAxesSorted[i];
                                if (xTitleAutoPlacement)
                                {
                                    if (axisSorted.m_title != null)
                                        axisSorted.m_title.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                    if (axisSorted.m_units != null)
                                        axisSorted.m_units.m_enumVertAlign = XAxisTitleAlignmentVertical.Bottom;
                                }
                                axisSorted.m_enumLabelsPos = Alignment.Near;
                                axisSorted.m_enumAlignment = AlignmentVertical.Top;
                                if (axisSorted.m_majorTickStyle != null)
                                    axisSorted.m_majorTickStyle.m_enumAlignment = Alignment.Near;
                                if (axisSorted.m_minorTickStyle != null)
                                    axisSorted.m_minorTickStyle.m_enumAlignment = Alignment.Near;
                            }
                        }
                        // Here iBottomCount and iTopCount match the sides they are named after,
                        // and each holds its axis count minus one, which is the number of gaps on
                        // that side.
                        if (0 < iBottomCount)
                        {
                            maxXAxisSize += iBottomCount * axisGap;
                        }

                        if (0 < iTopCount)
                        {
                            m_fTopXAxesHeight += iTopCount * axisGap;
                        }
                        if (0 <= iBottomCount && maxXAxisSize < m_viewXY.m_fXAxesMinSize)
                        {
                            maxXAxisSize = m_viewXY.m_fXAxesMinSize;
                        }
                        if (0 <= iTopCount && m_fTopXAxesHeight < m_viewXY.m_fXAxesMinSize)
                        {
                            m_fTopXAxesHeight = m_viewXY.m_fXAxesMinSize;
                        }
                        break;
                    }
                    #endregion
            }

            // Automatic margins rebuild the top padding from scratch in yTemp_0 and replace the
            // bottom padding; they do not start from the configured margins.
            if (autoMargins)
            {
                float yTemp_0 = 0;
                float topTitle_Height = 0;
                if (m_title != null && m_title.m_bVisible && !m_title.m_bDontAutoAdjustMargin)
                {
                    // Unlike the check above, a cached height of exactly 0 is also remeasured
                    // here. topTitle_Height stays 0 when the title is hidden or excluded from
                    // margin adjustment.
                    if (m_title.m_fTitleHeight <= 0)
                    {
                        SizeF titleSize = Axes.AxisBase.GetLabelTextSize(m_title.m_strTitleText, m_title.m_fontTitleFont, m_title.m_dAngle, m_textMeasurer);
                        m_title.m_fTitleHeight = titleSize.Height;
                    }
                    topTitle_Height = m_title.m_fTitleHeight;
                    // Space for the title plus the 4 pixel spacing is reserved at the top only for
                    // a top-aligned title with non-empty text.
                    if (ChartTitleAlignment.TopLeft <= m_title.m_enumAlign && m_title.m_enumAlign <= ChartTitleAlignment.TopRight && m_title.m_strTitleText.Length > 0)
                    {
                        yTemp_0 = topTitle_Height + 4;
                    }
                }

                #region X Axis placements
                // AllTop adds the whole top stack, including gaps and the minimum-size floor. The
                // alternating and explicit modes add only the raw sizes of their top-side axes,
                // without gaps.
                if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop)
                {
                    yTemp_0 = yTemp_0 + m_fTopXAxesHeight;
                }
                else if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom)
                {
                    for (int xa = 0; xa < myCountXAxes; xa++)
                    {
                        // In TopThenBottom the even positions are the ones placed above the graph.
                        if (xa % 2 == 0)
                        {
                            yTemp_0 = yTemp_0 + lstXAxisCalculatedSize[xa];
                        }
                    }
                }
                else if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop)
                {
                    for (int xa = 0; xa < myCountXAxes; xa++)
                    {
                        // In BottomThenTop the odd positions are the ones placed above the graph.
                        if (xa % 2 == 1)
                        {
                            yTemp_0 = yTemp_0 + lstXAxisCalculatedSize[xa];
                        }
                    }
                }
                else if (layout.m_XAxisAutoPlacement == XAxisAutoPlacement.Explicit)
                {
                    for (int xa = 0; xa < myCountXAxes; xa++)
                    {
                        if (m_lstXAxesSorted[xa].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Top)
                        {
                            yTemp_0 = yTemp_0 + lstXAxisCalculatedSize[xa];
                        }
                    }
                }

                // When legend boxes are auto-spaced, the top padding is at least the legend's top
                // space plus the top axis stack, plus the title height when the title is
                // top-aligned.
                if (m_title != null && ChartTitleAlignment.TopLeft <= m_title.m_enumAlign && m_title.m_enumAlign <= ChartTitleAlignment.TopRight)
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null && yTemp_0 < m_legendBoxMargins.axis_Top + m_fTopXAxesHeight + topTitle_Height)
                    {
                        yTemp_0 = m_legendBoxMargins.axis_Top + m_fTopXAxesHeight + topTitle_Height;
                    }
                }
                else
                {
                    if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null && yTemp_0 < m_legendBoxMargins.axis_Top + m_fTopXAxesHeight)
                    {
                        yTemp_0 = m_legendBoxMargins.axis_Top + m_fTopXAxesHeight;
                    }
                }

                // The top padding is never less than the top axis stack itself.
                if (yTemp_0 < m_fTopXAxesHeight)
                {
                    yTemp_0 = m_fTopXAxesHeight;
                }

                paddingTop = (int)yTemp_0;

                // Each visible Y axis contributes the text heights of its formatted minimum and
                // maximum labels; only half of the tallest one is reserved at each end, as applied
                // below.
                float xTempTop_0 = 0;
                float xTempBottom_0 = 0;
                int axis_count = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes.Count : 0;
                for (i = 0; i < axis_count; i++)
                {
                    AxisY axis = m_viewXY.m_listYAxes[i];
                    if (axis.m_bVisible)
                    {
                        // Custom label text takes precedence; a null or empty result falls back to
                        // normal formatting, with an automatic format string derived from the axis
                        // range when auto-formatting is on.
                        string dummy = axis.FormatAxisValueFromLabelsCustom(axis.m_dMaximum);
                        string max_sample;
                        if ((dummy == null || dummy.Length == 0))
                        {
                            if (axis.m_bAutoFormatLabels == true)
                            {
                                string format = Axes.AxisBase.CalculateFormatString(axis.m_dMaximum - axis.m_dMinimum);
                                max_sample = axis.FormatAxisValue(axis.m_dMaximum, format, axis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                max_sample = axis.FormatAxisValue(axis.m_dMaximum, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, true);
                            }
                        }
                        else
                        {
                            max_sample = dummy;
                        }

                        dummy = axis.FormatAxisValueFromLabelsCustom(axis.m_dMinimum);
                        string min_sample;
                        if (dummy == null || dummy.Length == 0)
                        {
                            if (axis.m_bAutoFormatLabels == true)
                            {
                                string format = Axes.AxisBase.CalculateFormatString(axis.m_dMaximum - axis.m_dMinimum);
                                min_sample = axis.FormatAxisValue(axis.m_dMinimum, format, axis.m_strLabelsNumberFormat, true);
                            }
                            else
                            {
                                min_sample = axis.FormatAxisValue(axis.m_dMinimum, axis.m_strLabelsTimeFormat, axis.m_strLabelsNumberFormat, true);
                            }
                        }
                        else
                        {
                            min_sample = dummy;
                        }
                        var f = axis.m_fontLabelsFont;
                        // On a reversed axis the minimum value is drawn at the top, so the two
                        // samples swap ends.
                        if (axis.m_bReversed)
                        {
                            xTempTop_0 = Math.Max(xTempTop_0, Axes.AxisBase.GetLabelTextSize(min_sample, f, axis.m_dLabelsAngle, m_textMeasurer).Height);
                            xTempBottom_0 = Math.Max(xTempBottom_0, Axes.AxisBase.GetLabelTextSize(max_sample, f, axis.m_dLabelsAngle, m_textMeasurer).Height);
                        }
                        else
                        {
                            xTempTop_0 = Math.Max(xTempTop_0, Axes.AxisBase.GetLabelTextSize(max_sample, f, axis.m_dLabelsAngle, m_textMeasurer).Height);
                            xTempBottom_0 = Math.Max(xTempBottom_0, Axes.AxisBase.GetLabelTextSize(min_sample, f, axis.m_dLabelsAngle, m_textMeasurer).Height);
                        }
                    }
                }

                // Example: the tallest top-end label is 14 pixels high, so the top padding becomes
                // at least 7.
                paddingTop = Math.Max(paddingTop, (int)(xTempTop_0 / 2));
                // The bottom padding is replaced, not raised, by the larger of the bottom axis
                // stack and half the tallest bottom-end label.
                paddingBottom = (int)Math.Max(maxXAxisSize, xTempBottom_0 / 2);
                #endregion

                #region Add Scrollbar Margin
                if (m_listHorizontalScrollBars != null)
                {
                    foreach (HorizontalScrollBar hScrollBar in m_listHorizontalScrollBars)
                    {
                        // A scroll bar below the graph needs its offset plus its height plus a
                        // border on both sides. For offset.Y 10, height 16 and border 1 that is
                        // 28. Above the graph the offset is negated, so a negative offset.Y moves
                        // the bar away from the graph.
                        if (hScrollBar.m_alignment == HorizontalScrollBarAlignment.BelowGraph)
                        {
                            int temp = (int)(hScrollBar.m_offset.Y + hScrollBar.m_size.Height + (hScrollBar.m_border.m_dWidth * 2));
                            if (paddingBottom < temp)
                                paddingBottom = temp;
                        }
                        else if (hScrollBar.m_alignment == HorizontalScrollBarAlignment.AboveGraph)
                        {
                            int temp = (int)(-hScrollBar.m_offset.Y + hScrollBar.m_size.Height + (hScrollBar.m_border.m_dWidth * 2));
                            if (paddingTop < temp)
                                paddingTop = temp;
                        }
                    }
                }

                // Auto-spaced legend boxes raise the bottom padding to the legend's bottom space
                // plus the bottom axis stack.
                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null && paddingBottom < m_legendBoxMargins.axis_Bottom + maxXAxisSize)
                {
                    paddingBottom = (int)(m_legendBoxMargins.axis_Bottom + maxXAxisSize);
                }


                #endregion

                #region VerticalBackMargin calculation
                // A bottom-aligned visible title adds its height on top of everything else; this
                // is zero if the title is excluded from margin adjustment.
                if (m_title != null && m_title.m_bVisible && ChartTitleAlignment.BottomLeft <= m_title.m_enumAlign && m_title.m_enumAlign <= ChartTitleAlignment.BottomRight)
                {
                    paddingBottom = paddingBottom + (int)topTitle_Height;
                }

                #endregion

                // topTitleHeight becomes the graph's top edge, from which the top-side X axes are
                // stacked upward.
                topTitleHeight = Math.Max(yTemp_0, (float)paddingTop);
            }
            else
            {
                // With fixed margins the configured top and bottom margins are used, raised only
                // as far as the legend boxes need.
                paddingTop = m_viewXY.m_iMarginTop;
                paddingBottom = m_viewXY.m_iMarginBottom;

                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null)
                {
                    if (paddingTop < m_legendBoxMargins.axis_Top)
                        paddingTop = (int)m_legendBoxMargins.axis_Top;
                    if (paddingBottom < m_legendBoxMargins.axis_Bottom)
                        paddingBottom = (int)m_legendBoxMargins.axis_Bottom;
                }
                topTitleHeight = paddingTop;

            }
            // bottomTitleHeight becomes the graph's bottom edge, from which the bottom-side X axes
            // are stacked downward.
            bottomTitleHeight = m_iChartHeight - paddingBottom;

            float xAxisOffset;
            switch (xAxisAutoPlacement)
            {
                // In Off mode every axis gets the same offset, one pixel below the graph's top
                // edge.
                case XAxisAutoPlacement.Off:
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        m_xAxisLeftOffsets[i] = topTitleHeight + 1;
                    }
                    break;
                // AllBottom example: bottom edge 500, sizes 30 and 40, gap 5 give offsets 500 and
                // 535.
                case XAxisAutoPlacement.AllBottom:
                    xAxisOffset = bottomTitleHeight;
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        m_xAxisLeftOffsets[i] = xAxisOffset;
                        xAxisOffset = xAxisOffset + lstXAxisCalculatedSize[i] + axisGap;
                    }
                    break;

                // AllTop subtracts, so axes move upward from the top edge. A top edge of 60 with
                // sizes 30 and 40 and a gap of 5 gives offsets 60 and 25.
                case XAxisAutoPlacement.AllTop:
                    xAxisOffset = topTitleHeight;
                    for (i = 0; i < myCountXAxes; i++)
                    {
                        m_xAxisLeftOffsets[i] = xAxisOffset;
                        xAxisOffset = xAxisOffset - (lstXAxisCalculatedSize[i] + axisGap);
                    }
                    break;
                // The alternating cases keep two running counters, one moving down from the bottom
                // edge and one moving up from the top edge, and use the same side choice as the
                // sizing loop above.
                case XAxisAutoPlacement.BottomThenTop:
                    {
                        bool bBottomPlacement = true;
                        float fBottomCounter = bottomTitleHeight;
                        float fTopCounter = topTitleHeight;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            if (bBottomPlacement)
                            {
                                m_xAxisLeftOffsets[i] = fBottomCounter;
                                fBottomCounter = fBottomCounter + lstXAxisCalculatedSize[i] + axisGap;
                            }
                            else
                            {
                                m_xAxisLeftOffsets[i] = fTopCounter;
                                fTopCounter = fTopCounter - (lstXAxisCalculatedSize[i] + axisGap);
                            }
                            bBottomPlacement = !bBottomPlacement;
                        }
                        break;
                    }
                case XAxisAutoPlacement.TopThenBottom:
                    {
                        bool bBottomPlacement = false;
                        float fBottomCounter = bottomTitleHeight;
                        float fTopCounter = topTitleHeight;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            if (bBottomPlacement)
                            {
                                m_xAxisLeftOffsets[i] = fBottomCounter;
                                fBottomCounter = fBottomCounter + lstXAxisCalculatedSize[i] + axisGap;
                            }
                            else
                            {
                                m_xAxisLeftOffsets[i] = fTopCounter;
                                fTopCounter = fTopCounter - (lstXAxisCalculatedSize[i] + axisGap);
                            }
                            bBottomPlacement = !bBottomPlacement;
                        }
                        break;
                    }
                case XAxisAutoPlacement.Explicit:
                    {
                        float fBottomCounter = bottomTitleHeight;
                        float fTopCounter = topTitleHeight;
                        for (i = 0; i < myCountXAxes; i++)
                        {
                            // Explicit uses the same per-axis side test as in the sizing switch,
                            // so offsets and reserved heights agree.
                            if (m_lstXAxesSorted[i].m_eExplicitAutoPlacementSide == XAxisExplicitAutoPlacementSide.Bottom)
                            {
                                m_xAxisLeftOffsets[i] = fBottomCounter;
                                fBottomCounter = fBottomCounter + lstXAxisCalculatedSize[i] + axisGap;
                            }
                            else
                            {
                                m_xAxisLeftOffsets[i] = fTopCounter;
                                fTopCounter = fTopCounter - (lstXAxisCalculatedSize[i] + axisGap);
                            }
                        }
                        break;
                    }
            }

            // Top and bottom are stored before the left/right pass. If the view reports that a
            // complete repaint is needed, its margins are invalidated at once rather than only
            // after the final comparison.
            m_paddingTopIn = paddingTop;
            m_paddingBottomIn = paddingBottom;
            m_viewXY.m_iMarginTop = paddingTop;
            m_viewXY.m_iMarginBottom = paddingBottom;

            if (m_viewXY.IsCompleteRepaintRequired())
                m_viewXY.InvalidateMargins(false);
            #endregion

            #region calculate margin left/right
            bool isSegmented = false;
            YAxisAutoPlacement yAxisAutoPlacement = YAxisAutoPlacement.Off;
            if (layout != null)
            {
                yAxisAutoPlacement = layout.m_YAxisAutoPlacement;
            }
            // The left/right pass works on its own visible Y axis list; positions and sizes below
            // are indexed by position in this list.
            m_lstYAxesVisible.Clear();
            m_lstYAxisSizes.Clear();

            m_fLeftYAxesSize = 0;
            float rightYAxesSize = 0;

            // init axes
            if (m_viewXY != null && m_viewXY.m_listYAxes != null)
            {
                for (int ix = m_viewXY.m_listYAxes.Count, n = 0; n < ix; n++)
                {
                    if (m_viewXY.m_listYAxes[n].m_bVisible)
                        m_lstYAxesVisible.Add(m_viewXY.m_listYAxes[n]);
                }
            }

            myCountYAxes = m_lstYAxesVisible.Count;

            double leftExtent = 0, rightExtent = 0;

            // Each visible Y axis has its layout state reset before measuring. The fixed-margin
            // branch restores it later, while the automatic branch leaves the new state in place.
            m_dictYAxisSegments.Clear();
            foreach (AxisY axis in m_lstYAxesVisible)
            {
                axis.ResetLayoutState();
            }
            Dictionary<int, List<int>>.KeyCollection keys = null;
            // isSegmented is true only when the layout defines segments. The dictionary maps each
            // segment index to the positions of its axes in m_lstYAxesVisible. When it stays
            // empty, the loop over its keys does nothing and no axis is passed to
            // SegmentedRelativeGuide.
            if (yAxesLayout == YAxesLayout.Segmented)
            {
                isSegmented = layout.m_listYAxisSegments != null && layout.m_listYAxisSegments.Count > 0;
                if (isSegmented)
                {
                    for (i = 0; i < myCountYAxes; ++i)
                    {
                        int nSegment = m_lstYAxesVisible[i].m_iSegmentIndex;
                        if (!m_dictYAxisSegments.ContainsKey(nSegment))
                        {
                            m_dictYAxisSegments.Add(nSegment, new List<int>());
                        }
                        m_dictYAxisSegments[nSegment].Add(i);
                    }
                }

                keys = m_dictYAxisSegments.Keys;

                foreach (int nSegment in keys)
                {
                    List<int> axesIndices;
                    m_dictYAxisSegments.TryGetValue(nSegment, out axesIndices);
                    for (int ax = axesIndices.Count, iA = 0; iA < ax; ++iA)
                    {
                        int iIx = axesIndices[iA];
                        AxisY axis = m_lstYAxesVisible[iIx];
                        // The side rule: AllRight puts every axis on the right, LeftThenRight puts
                        // odd indexes there, RightThenLeft even indexes, and Explicit uses each
                        // axis's own setting. In segmented mode the index counts within the
                        // segment; otherwise it counts over all visible axes.
                        bool bRight = (yAxisAutoPlacement == YAxisAutoPlacement.AllRight || (yAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight && iA % 2 == 1) || (yAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft && iA % 2 == 0) || (yAxisAutoPlacement == YAxisAutoPlacement.Explicit && axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right));
                        SegmentedRelativeGuide(axis, layout, bRight);
                    }
                }
            }

            else
            {
                for (i = 0; i < myCountYAxes; ++i)
                {
                    AxisY axis = m_lstYAxesVisible[i];
                    bool right = (yAxisAutoPlacement == YAxisAutoPlacement.AllRight || (yAxisAutoPlacement == YAxisAutoPlacement.LeftThenRight && i % 2 == 1) || (yAxisAutoPlacement == YAxisAutoPlacement.RightThenLeft && i % 2 == 0) || (yAxisAutoPlacement == YAxisAutoPlacement.Explicit && axis.m_eExplicitAutoPlacementSide == YAxisExplicitAutoPlacementSide.Right));
                    SegmentedRelativeGuide(axis, layout, right);
                }
            }

            // The pending flag stays set unless the fixed-margin branch restores the axis states.
            m_bYAxesLayoutPending = true;

            // These three parallel lists start with two sentinel entries, one at position 0 and
            // one at position 1, both with size 0, so visible axis k lives at index k + 2. The
            // entries hold the fraction returned by CalculateSizeX, the measured size, and the
            // axis position as a fraction of 1.
            List<double> lst_yAxisRelPercents = new List<double>();
            List<double> lst_yAxisRelSize = new List<double>();
            List<double> lst_yAxisRelPercentsWithPos = new List<double>();

            lst_yAxisRelPercents.Add(0);
            lst_yAxisRelSize.Add(0);
            lst_yAxisRelPercentsWithPos.Add(0);
            lst_yAxisRelPercents.Add(1);
            lst_yAxisRelSize.Add(0);
            lst_yAxisRelPercentsWithPos.Add(1);

            foreach (AxisY axis in m_lstYAxesVisible)
            {
                // The old-style size is stored on the axis before the new measurement replaces it
                // in the lists.
                axis.m_fPreviousSize = axis.CalculateSizeOld(true);
                double minOrMax;
                float size = axis.CalculateSizeX(layout, m_textMeasurer, out minOrMax);
                lst_yAxisRelPercents.Add(minOrMax);
                lst_yAxisRelSize.Add(size);
                lst_yAxisRelPercentsWithPos.Add(axis.m_dPositionInPercents / 100);
                m_lstYAxisSizes.Add(size);
            }

            // With placement Off, each entry gives a left candidate, width * pos - frac * size,
            // and a right candidate, width * pos + (1 - frac) * size. The sentinels give 0 and the
            // chart width, so the leftmost candidate below 0 and the rightmost above the width
            // win, and otherwise the sentinels do.
            if (yAxisAutoPlacement == YAxisAutoPlacement.Off)
            {
                double available_size = m_iChartWidth;
                double rel_PosPercent;
                double left_size = double.MaxValue;
                int left_size_number = -1;
                double right_size = double.MinValue;
                int right_size_number = -1;

                // Even j tests entry j / 2 as a left candidate and odd j tests it as a right
                // candidate.
                for (int j = 0; j < lst_yAxisRelPercents.Count * 2; ++j)
                {
                    int counter = j / 2;
                    bool even = (j % 2 == 0);
                    double percent2 = lst_yAxisRelPercentsWithPos[counter];
                    double size = lst_yAxisRelSize[counter];
                    double maxPercent = lst_yAxisRelPercents[counter];
                    double premultiplier = -1;
                    if (!even)
                    {
                        maxPercent = 1 - maxPercent;
                        premultiplier = 1;
                    }
                    rel_PosPercent = available_size * percent2 + maxPercent * size * premultiplier;
                    if (even && Math.Min(rel_PosPercent, 0) < left_size) // only values < 0 are for left axes
                    {
                        left_size = rel_PosPercent;
                        left_size_number = counter;
                    }
                    if (!even && Math.Max(rel_PosPercent, 0) > right_size) // only values > 0 are for right axes
                    {
                        right_size = rel_PosPercent;
                        right_size_number = counter;
                    }
                }
                // This solves for the pixel span between the chosen left and right positions.
                // Example: width 800, left axis at position 0 with frac 1 and size 50, right
                // sentinel at position 1: (800 - 50 - 0) / (1 - 0) = 750, so leftExtent is 0 * 750
                // + 1 * 50 = 50 and rightExtent is 0.
                double rel_PosPercentPixels = (available_size - lst_yAxisRelPercents[left_size_number] * lst_yAxisRelSize[left_size_number] - (1 - lst_yAxisRelPercents[right_size_number]) * lst_yAxisRelSize[right_size_number]) / (-lst_yAxisRelPercentsWithPos[left_size_number] + lst_yAxisRelPercentsWithPos[right_size_number]);
                leftExtent = -lst_yAxisRelPercentsWithPos[left_size_number] * rel_PosPercentPixels + lst_yAxisRelPercents[left_size_number] * lst_yAxisRelSize[left_size_number];
                rightExtent = -(1 - lst_yAxisRelPercentsWithPos[right_size_number]) * rel_PosPercentPixels + (1 - lst_yAxisRelPercents[right_size_number]) * lst_yAxisRelSize[right_size_number];
            }

            // The positions array is reused and reallocated only when the number of visible Y axes
            // changes.
            if (myYAxesPositions == null || myYAxesPositions.Length != myCountYAxes)
                myYAxesPositions = new float[myCountYAxes];

            // data1 holds, for each visible Y axis, its outward distance from the padded edge on
            // its side; it stays zero for every axis in Off mode and in Stacked mode.
            double[] data1 = new double[m_lstYAxesVisible.Count];
            // Segmented placement treats the n-th left axis of every segment as one shared slot,
            // and likewise on the right. Each slot keeps the largest inner part, size * frac, and
            // the largest remaining part seen across all segments.
            if (isSegmented)
            {
                double[] lftSum = new double[m_lstYAxesVisible.Count];
                double[] lftGap = new double[m_lstYAxesVisible.Count];
                double[] rgtGap = new double[m_lstYAxesVisible.Count];
                double[] rgtSum = new double[m_lstYAxesVisible.Count];
                double[] dataR = new double[m_lstYAxesVisible.Count];
                double[] dataL = new double[m_lstYAxesVisible.Count];

                foreach (int nSegment in keys)
                {
                    if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
                    {
                        List<int> axesIndices;
                        m_dictYAxisSegments.TryGetValue(nSegment, out axesIndices);
                        double psum = 0;
                        double gap = 0;
                        int lind = 0;
                        int rind = 0;
                        foreach (int i1 in axesIndices)
                        {
                            int i2 = i1 + 2;
                            psum = lst_yAxisRelSize[i2] * lst_yAxisRelPercents[i2];
                            gap = lst_yAxisRelSize[i2] - psum;
                            // Axes whose position fraction is below 0.4 count as left-side axes,
                            // and the same threshold is used for the final positions.
                            if (lst_yAxisRelPercentsWithPos[i2] < 0.4)
                            {
                                if (psum > lftSum[lind]) lftSum[lind] = psum;
                                if (gap > lftGap[lind]) lftGap[lind] = gap;
                                ++lind;
                            }
                            else
                            {
                                if (psum > rgtSum[rind]) rgtSum[rind] = psum;
                                if (gap > rgtGap[rind]) rgtGap[rind] = gap;
                                ++rind;
                            }
                        }
                    }
                }

                // The slots are laid out outward from the edge. Left example: slot 0 with inner
                // part 30 and rest 10, slot 1 with inner part 20 and rest 5: slot 0 sits at 0 and
                // the sum becomes 30; slot 1 sits at 30 + 5 = 35 and the sum becomes 55. Slots
                // left empty add nothing.
                double leftSum = leftExtent;
                double rightSum = rightExtent;
                if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
                {
                    int lind = 0, rind = 0;
                    for (i = 0; i < rgtSum.Length; ++i)
                    {
                        dataL[lind] = leftSum + (leftSum == 0 ? 0.0 : lftGap[i]);
                        leftSum = dataL[lind++] + lftSum[i];
                        dataR[rind] = rightSum + (rightSum == 0 ? 0.0 : rgtSum[i]);
                        rightSum = dataR[rind++] + rgtGap[i];
                    }
                    // Each axis then takes the offset of its slot on its own side, counted in the
                    // same order as when the slots were filled.
                    foreach (int nSegment in keys)
                    {
                        List<int> axesIndices;
                        m_dictYAxisSegments.TryGetValue(nSegment, out axesIndices);
                        lind = rind = 0;
                        foreach (int i1 in axesIndices)
                            data1[i1] = lst_yAxisRelPercentsWithPos[i1 + 2] < 0.4 ? dataL[lind++] : dataR[rind++];
                    }
                }
                // In Off mode the segmented branch leaves the extents computed by the Off solver
                // unchanged.
                leftExtent = leftSum;
                rightExtent = rightSum;
            }
            else if (yAxisAutoPlacement != YAxisAutoPlacement.Off)
            {
                // Without segments, extents are rebuilt from zero and the two sentinel entries are
                // skipped.
                rightExtent = leftExtent = 0;
                for (int i1 = 2; i1 < lst_yAxisRelSize.Count; i1++)
                {
                    if (yAxesLayout == YAxesLayout.Stacked)
                    {
                        // Stacked: every axis on a side shares the edge, so each extent is the
                        // largest single contribution, where position 0 counts toward the left and
                        // position 1 toward the right.
                        leftExtent = Math.Max(leftExtent, (1.0 - lst_yAxisRelPercentsWithPos[i1]) * lst_yAxisRelSize[i1] * lst_yAxisRelPercents[i1]);
                        rightExtent = Math.Max(rightExtent, lst_yAxisRelPercentsWithPos[i1] * lst_yAxisRelSize[i1] * (1.0 - lst_yAxisRelPercents[i1]));
                    }
                    else
                    {
                        // Side by side: each axis is placed at the current extent of its side, and
                        // the extent then grows by the axis size. Left example with sizes 40 and
                        // 50 and fractions 0.75 and 0.6: the first axis sits at 0 and the extent
                        // becomes 30; the second sits at 30 + 50 * 0.4 = 50 and the extent becomes
                        // 80.
                        data1[i1 - 2] = leftExtent * (1.0 - lst_yAxisRelPercentsWithPos[i1]) + rightExtent * lst_yAxisRelPercentsWithPos[i1] + (rightExtent == 0 ? 0.0 :
                                        lst_yAxisRelSize[i1] * lst_yAxisRelPercents[i1] * lst_yAxisRelPercentsWithPos[i1]) + (leftExtent == 0 ? 0.0 :
                                        lst_yAxisRelSize[i1] * (1.0 - lst_yAxisRelPercents[i1]) * (1.0 - lst_yAxisRelPercentsWithPos[i1]));
                        leftExtent += (1.0 - lst_yAxisRelPercentsWithPos[i1]) * lst_yAxisRelSize[i1] * (leftExtent == 0 ? lst_yAxisRelPercents[i1] : 1.0);
                        rightExtent += lst_yAxisRelPercentsWithPos[i1] * lst_yAxisRelSize[i1] * (rightExtent == 0 ? 1.0 - lst_yAxisRelPercents[i1] : 1.0);
                    }
                }
            }

            // The minimum Y-axes size applies only to a side whose extent is positive, so an empty
            // side stays at zero.
            m_fLeftYAxesSize = (float)leftExtent;
            if (0 < leftExtent && m_fLeftYAxesSize < m_viewXY.m_fYAxesMinSize)
            {
                m_fLeftYAxesSize = m_viewXY.m_fYAxesMinSize;
            }
            rightYAxesSize = (float)rightExtent;
            if (0 < rightExtent && rightYAxesSize < m_viewXY.m_fYAxesMinSize)
            {
                rightYAxesSize = m_viewXY.m_fYAxesMinSize;
            }

            #region Calculate Enough Margin Space
            // With automatic margins the X axes are measured again against the width left after
            // the Y axes, with the final flag now true, and their cached extents are reset
            // beforehand. The first and last label coordinates give the overhang at each end.
            if (layout != null && autoMargins)
            {
                float yPosLeftMax = m_fLeftYAxesSize;
                float yPosRightMax = rightYAxesSize;
                float xAxes_Left = 0;
                float xAxes_Right = 0;
                for (i = 0; i < myCountXAxes; i++)
                {
                    AxisX axis = m_lstXAxesSorted[i];
                    if (axis.m_bLabelsVisible)
                    {
                        axis.m_axisGraphicsBuffered.axisLeft.m_dCachedExtent = double.MinValue;
                        axis.m_axisGraphicsBuffered.axisRight.m_dCachedExtent = double.MinValue;
                        axis.CalculateSize(layout, i, axis.m_dMinimum, axis.m_dMaximum, m_textMeasurer, (int)(m_iChartWidth - yPosLeftMax - yPosRightMax), true);
                        float left = 0;
                        float right = 0;
                        if (0 < axis.m_lstYLabelsCoordinates.Count)
                        {
                            left = axis.m_lstYLabelsCoordinates[0];
                            right = axis.m_lstYLabelsCoordinates[axis.m_lstYLabelsCoordinates.Count - 1];
                        }
                        // A reversed X axis has its first label on the right, so the two ends
                        // swap.
                        if (axis.m_bReversed)
                        {
                            xAxes_Right = Math.Max(xAxes_Right, left);
                            xAxes_Left = Math.Max(xAxes_Left, right);
                        }
                        else
                        {
                            xAxes_Right = Math.Max(xAxes_Right, right);
                            xAxes_Left = Math.Max(xAxes_Left, left);
                        }
                    }
                }

                // The larger of the Y-axis extent and half the X-axis end overhang wins. Example:
                // a Y extent of 40 and an overhang of 100 give a left padding of 50.
                if (yPosLeftMax < xAxes_Left / 2)
                {
                    paddingLeft = (int)(xAxes_Left / 2);
                }
                else
                    paddingLeft = (int)yPosLeftMax;

                if (yPosRightMax < xAxes_Right / 2)
                {
                    paddingRight = (int)(xAxes_Right / 2);
                }
                else
                    paddingRight = (int)yPosRightMax;

                // A title centred on the left or right side adds its height to that side's
                // padding; the height is measured again unless the title is excluded from margin
                // adjustment.
                if (layout != null && autoMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.LeftCenter ||
                     layout != null && autoMargins && m_title != null && m_title.m_bVisible && m_title.m_enumAlign == ChartTitleAlignment.RightCenter)
                {
                    float topTitle_Height = 0;
                    if (m_title != null && m_title.m_bVisible && !m_title.m_bDontAutoAdjustMargin)
                    {
                        m_title.m_fTitleHeight = AxisX.GetTextHeight(m_title.m_strTitleText, m_title.m_fontTitleFont, m_title.m_dAngle, m_textMeasurer);
                    }
                    topTitle_Height = m_title.m_fTitleHeight;
                    if (m_title.m_enumAlign == ChartTitleAlignment.LeftCenter)
                    {
                        paddingLeft = paddingLeft + (int)topTitle_Height;
                    }
                    else if (m_title.m_enumAlign == ChartTitleAlignment.RightCenter)
                    {
                        paddingRight = paddingRight + (int)topTitle_Height;
                    }
                }

                if (m_listVerticalScrollBars != null)
                {
                    foreach (VerticalScrollBar vScrollBar in m_listVerticalScrollBars)
                    {
                        // Vertical scroll bars on either side need their X offset plus their width
                        // plus a border on both sides, and they raise that side's padding to at
                        // least this.
                        if (vScrollBar.m_alignment == VerticalScrollBarAlignment.LeftToGraph)
                        {
                            int temp = (int)(vScrollBar.m_offset.X + vScrollBar.m_size.Width + (vScrollBar.m_border.m_dWidth * 2));
                            if (temp > paddingLeft)
                                paddingLeft = temp;
                        }
                        else if (vScrollBar.m_alignment == VerticalScrollBarAlignment.RightToGraph)
                        {
                            int temp = (int)(vScrollBar.m_offset.X + vScrollBar.m_size.Width + (vScrollBar.m_border.m_dWidth * 2));
                            if (temp > paddingRight)
                                paddingRight = temp;
                        }
                    }
                }

                // In automatic mode the legend space is added on top of the axis space, whereas
                // the fixed branch below only raises the margin to it.
                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null)
                {
                    paddingLeft += (int)m_legendBoxMargins.axis_Left;
                    paddingRight += (int)m_legendBoxMargins.axis_Right;
                }
            }
            #endregion

            else
            {
                // Fixed margins use the configured left and right margins, raised for the legend
                // boxes, and each visible axis gets its layout state restored.
                paddingLeft = m_viewXY.m_margins.Left;
                paddingRight = m_viewXY.m_margins.Right;
                if (m_viewXY.m_bAutoSpaceLegendBoxes && m_legendBoxMargins != null)
                {
                    if (paddingLeft < (int)m_legendBoxMargins.axis_Left)
                    {
                        paddingLeft = (int)m_legendBoxMargins.axis_Left;
                    }
                    if (paddingRight < (int)m_legendBoxMargins.axis_Right)
                    {
                        paddingRight = (int)m_legendBoxMargins.axis_Right;
                    }
                }

                for (int index = 0; index < m_lstYAxesVisible.Count; ++index)
                {
                    m_lstYAxesVisible[index].RestoreLayoutState();
                    m_bYAxesLayoutPending = false;
                }
            }

            #region We finally have all widths/heights and just need to position axes...
            // Final horizontal positions: a left axis sits data1 pixels left of the left padding
            // and a right axis data1 pixels right of the right padding edge. Example: left padding
            // 80 and data1 50 give x = 30.
            double paddedEnd = m_iChartWidth - paddingRight;

            for (int iY = 0; iY < m_lstYAxesVisible.Count; iY++)
            {
                double val = data1[iY];
                myYAxesPositions[iY] = (float)(lst_yAxisRelPercentsWithPos[iY + 2] < 0.4 ? paddingLeft - val : paddedEnd + val);
            }

            // Both the control's padding fields and the view's margin fields receive the same
            // final values, so the next call starts from these.
            m_paddingLeftIn = paddingLeft;
            m_paddingTopIn = paddingTop;
            m_paddingRightIn = paddingRight;
            m_paddingBottomIn = paddingBottom;

            m_viewXY.m_iMarginLeft = paddingLeft;
            m_viewXY.m_iMarginTop = paddingTop;
            m_viewXY.m_iMarginBottom = paddingBottom;
            m_viewXY.m_iMarginRight = paddingRight;

            // Only a change compared with the values on entry invalidates the margins and reports
            // true.
            if (paddingLeft != paddingLeftIn || paddingRight != paddingRightIn || paddingTop != paddingTopIn || paddingBottom != paddingBottomIn)
            {
                m_viewXY.InvalidateMargins(false);
                return true;
            }
            return false;
            #endregion

            #endregion
        }
    }
}
