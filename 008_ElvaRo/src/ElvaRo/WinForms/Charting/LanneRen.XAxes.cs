/*
 * Draws every X axis of the XY view, either through the rendering engine m_rd or, when
 * useRenderingEngine is false, through lmtlq. RenderXAxes walks the axes in lmtkt and sets a clip
 * rectangle for each pass. It calls RenderXAxis, which fills batch lists of text items. It then
 * draws each batch and copies the collected rectangles into m_viewXY.m_listMousedXAxisTitles. An
 * axis in Sweeping scroll mode can be split into a left and a right background, each drawn under
 * its own clip. Other axes are drawn once, or once per scale-break segment. AddEndPointLabel puts
 * an end-point value label at the front of a label list unless it would overlap a label already
 * there.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Xml.Serialization;

using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.TypeConverters;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws all X axes in one pass, switching between m_rd and lmtlq at each drawing step
        /// according to useRenderingEngine. Clip state is set before each RenderXAxis call and
        /// reset after it, so a later axis does not inherit an earlier clip.
        /// </summary>
        void RenderXAxes(bool useRenderingEngine = true)
        {
            // In the lmtlq path, the bounds read here from lmtlq.dyckz() are put back as the clip
            // after the final batch. The engine path overwrites this value with m_rd.GetClipRect()
            // near the end.
            ElvaRo.RenderingDefinitions.RectangleRD renderingBounds = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
            if (useRenderingEngine)
            {
                m_rd.EnableAntiAlias(true);
                m_rd.EnableAntiAlias(false);
            }
            else
            {
                renderingBounds = lmtlq.dyckz();
            }
            bool bFirstAxisX = true;
            bool bNextXAxisPositionRight = false;
            bool bIsFirstAxis = true;
            // m_listMousedXAxisTitles is rebuilt on every pass, so rectangles from an earlier pass do not carry
            // over.
            m_viewXY.m_listMousedXAxisTitles.Clear();
            // aXLScissorRects gathers items from every axis and is drawn once after the loop. The
            // two sweeping lists keep the items of the left and right backgrounds apart.
            List<BatchTextDrawItem> aXLScissorRects = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> leftSweepingBackgroundScissorRects = new List<BatchTextDrawItem>();
            List<BatchTextDrawItem> rightSweepingBackgroundScissorRects = new List<BatchTextDrawItem>();
            // These four counters advance only for axes that have a title, units or tick style. As
            // a result, the lmtkw, lmtkx, lmtkz and lmtla lists are read in order over those axes,
            // not by axis index.
            int titleIndex = 0;
            int unitsIndex = 0;
            int majorIndex = 0;
            int minorIndex = 0;
            // lmtlb sets the loop count. lmtkt and lmtlc are read at index i, so both must hold at
            // least lmtlb entries.
            for (int i = 0; i < lmtlb; i++)
            {
                AxisX axisX = lmtkt[i];
                float axisXScreenMargin = lmtlc[i];
                if (null != axisX)
                {
                    axisX.ChangeParentChartNode(m_viewXY);
                }
                bool bIsAXLVisible = axisX.AllowMouseScaling(m_viewXY);
                // In sweeping mode, visible chooses the layout. A value of 1 means the scroll
                // position has not reached the gap before the maximum, so one plain pass is
                // enough. A value of 2 means it has, and the axis is drawn as two backgrounds.
                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    int visible = 1;
                    double timeRange = axisX.m_dMaximum - axisX.m_dMinimum;
                    // sweepingGap is a share of the value range. For example, with minimum 0,
                    // maximum 10 and 5 percent, timeRange is 10 and sweepingGap is 0.5.
                    double sweepingGap = axisX.m_dSweepingGapPercents * timeRange / 100.0;
                    // Continuing the example, a scroll position of 9.7 exceeds 10 minus 0.5, which
                    // is 9.5, so visible becomes 2. A scroll position of 9.4 keeps visible at 1.
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - sweepingGap)
                    {
                        visible = 2;
                    }
                    if (visible == 1)
                    {
                        List<BatchTextDrawItem> ls_rd_list = new List<BatchTextDrawItem>();
                        if (useRenderingEngine)
                        {
                            m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                        }
                        else
                        {
                            lmtlq.dycla(lmtlu);
                        }
                        // The single sweeping pass renders the full minimum-to-maximum range and
                        // collects items into leftSweepingBackgroundScissorRects.
                        RenderXAxis(axisX, 0, visible, axisXScreenMargin, m_viewXY.natrb.Height, i, axisX.m_dMinimum, axisX.m_dMaximum, bIsFirstAxis, bIsAXLVisible, bFirstAxisX, bNextXAxisPositionRight, true, ref ls_rd_list, ref aXLScissorRects, ref leftSweepingBackgroundScissorRects, useRenderingEngine, null);
                        if (ls_rd_list.Count > 0)
                        {
                            if (useRenderingEngine)
                            {
                                m_rd.DrawRotatedStringBatch(ls_rd_list, false);
                            }
                            else
                            {
                                lmtlq.dyckv(ls_rd_list);
                            }
                        }
                        // Unlike the two-background branch below, this copy into the moused titles
                        // runs on both the engine path and the lmtlq path.
                        if (0 < leftSweepingBackgroundScissorRects.Count)
                        {
                            m_viewXY.m_listMousedXAxisTitles.AddRange(leftSweepingBackgroundScissorRects);
                        }
                        ls_rd_list.DisposeAllAndClear<BatchTextDrawItem>();
                    }
                    else
                    {
                        // minimum is the value where the left background starts. In the example,
                        // 9.7 minus 10 plus 0.5 gives 0.2.
                        double minimum = axisX.m_dScrollPos - timeRange + sweepingGap;
                        // The gap is turned into pixels across the width between the margins. For
                        // example, with lmtct 800, margins 50 and 30, and a 5 percent gap, the
                        // offset is 720 times 5 over 100, which is 36.
                        int sweepingBackgroundOffsetX = MathRoutines.RoundToInt((double)(lmtct - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axisX.m_dSweepingGapPercents / 100.0);
                        ElvaRo.RenderingDefinitions.RectangleRD axlBackgroundRD = m_viewXY.natrb;
                        // A reversed axis keeps the left background from the left plot edge up to
                        // the position xqrne gives for minimum. A normal axis runs it from that
                        // position to the right plot edge, with one extra pixel.
                        if (axisX.m_bReversed)
                        {
                            axisX.navbl.X = axlBackgroundRD.X - 1;
                            axisX.navbl.Width = MathRoutines.RoundToInt(axisX.xqrne(minimum, false, null) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axisX.navbl.X = MathRoutines.RoundToInt(axisX.xqrne(minimum, false, null));
                            axisX.navbl.Width = lmtct - m_viewXY.m_iMarginRight - axisX.navbl.X + 1;
                        }
                        // A width of zero or less skips the left background entirely.
                        if (axisX.navbl.Width > 0)
                        {
                            axisX.navbl.Y = 0;
                            axisX.navbl.Height = lmtcs;
                            // Left background
                            List<BatchTextDrawItem> ls_rd_list = new List<BatchTextDrawItem>();
                            if (useRenderingEngine)
                            {
                                m_rd.SetClipRect(axisX.navbl);
                            }
                            else
                            {
                                lmtlq.dycla(axisX.navbl);
                            }
                            RenderXAxis(axisX, 0, visible, axisXScreenMargin, m_viewXY.natrb.Height, i, axisX.m_dMinimum, axisX.m_dMaximum, bIsFirstAxis, bIsAXLVisible, bFirstAxisX, bNextXAxisPositionRight, true, ref ls_rd_list, ref aXLScissorRects, ref leftSweepingBackgroundScissorRects, useRenderingEngine, null);
                            if (ls_rd_list.Count > 0)
                            {
                                // Before the text batch is drawn, the clip is briefly widened so
                                // labels can reach past the plot edge. A reversed axis extends it
                                // to the control's left edge. A normal axis extends it to the
                                // control's right edge, lmtct. The saved X and width restore navbl
                                // afterwards.
                                int width2;
                                int x2;
                                {
                                    width2 = (int)axisX.navbl.Width;
                                    x2 = (int)axisX.navbl.X;
                                }
                                if (axisX.m_bReversed)
                                {
                                    axisX.navbl.Width = m_viewXY.m_iMarginLeft + width2;
                                    axisX.navbl.X = 0;
                                }
                                else
                                {
                                    axisX.navbl.Width = lmtct - x2;
                                }
                                if (useRenderingEngine)
                                {
                                    m_rd.SetClipRect(axisX.navbl);
                                    m_rd.DrawRotatedStringBatch(ls_rd_list, false);
                                }
                                else
                                {
                                    lmtlq.dycla(axisX.navbl);
                                    lmtlq.dyckv(ls_rd_list);
                                }
                                // Restoring navbl keeps it at the plot-area extent for any later
                                // use, rather than the widened text clip.
                                axisX.navbl.X = x2;
                                axisX.navbl.Width = width2;
                            }
                            // Only the rendering-engine path copies the collected scissor
                            // rectangles into m_listMousedXAxisTitles.
                            if (useRenderingEngine)
                            {
                                if (0 < leftSweepingBackgroundScissorRects.Count)
                                {
                                    m_viewXY.m_listMousedXAxisTitles.AddRange(leftSweepingBackgroundScissorRects);
                                }
                                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            }
                            else
                            {
                                lmtlq.dycla(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            }
                            ls_rd_list.DisposeAllAndClear<BatchTextDrawItem>();
                        }
                        // cannotIncreaseBkgWidth records that the right background had to be
                        // clamped. When it is set, the text clip below is not widened beyond that
                        // clamp.
                        bool cannotIncreaseBkgWidth = false;
                        if (axisX.m_bReversed)
                        {
                            // For the right background, x is the position xqrne gives for the
                            // scroll position minus one full range.
                            int x = MathRoutines.RoundToInt(axisX.xqrne(axisX.m_dScrollPos - timeRange, false, null));
                            axisX.navbm.X = x;
                            // On a reversed axis, when x minus the pixel gap would fall left of
                            // the plot, the width is cut to the plot width minus the gap.
                            // Otherwise the background runs from x to the plot's right side.
                            if (x - sweepingBackgroundOffsetX < axlBackgroundRD.Left)
                            {
                                axisX.navbm.Width = axlBackgroundRD.Right - axlBackgroundRD.Left - sweepingBackgroundOffsetX;
                                cannotIncreaseBkgWidth = true;
                            }
                            else
                            {
                                axisX.navbm.Width = axlBackgroundRD.Right - x;
                            }
                        }
                        else
                        {
                            int x = MathRoutines.RoundToInt(axisX.xqrne(axisX.m_dScrollPos - timeRange, false, null));
                            // On a normal axis, when x plus the pixel gap would pass the right
                            // margin, the width is cut to the inner width minus the gap. Otherwise
                            // the background runs from the left plot edge to x.
                            if (x + sweepingBackgroundOffsetX > lmtct - m_viewXY.m_iMarginRight)
                            {
                                axisX.navbm.Width = lmtct - sweepingBackgroundOffsetX - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                cannotIncreaseBkgWidth = true;
                            }
                            else
                            {
                                axisX.navbm.X = axlBackgroundRD.X - 1;
                                axisX.navbm.Width = x - axisX.navbm.X;
                            }
                        }
                        // The right background draws the axis with the range shifted by one
                        // timeRange. In the example, 0 to 10 becomes 10 to 20, and the result is
                        // collected in rightSweepingBackgroundScissorRects.
                        if (axisX.navbm.Width > 0)
                        {
                            // Right background
                            List<BatchTextDrawItem> ls_rd_list = new List<BatchTextDrawItem>();
                            axisX.navbm.Y = 0;
                            axisX.navbm.Height = lmtcs;
                            // navbo is set to zero before this pass. The left pass passes 0 as its
                            // second RenderXAxis argument, and this pass passes 1.
                            axisX.navbo = 0;
                            if (useRenderingEngine)
                            {
                                m_rd.SetClipRect(axisX.navbm);
                            }
                            else
                            {
                                lmtlq.dycla(axisX.navbm);
                            }
                            RenderXAxis(axisX, 1, visible, axisXScreenMargin, m_viewXY.natrb.Height, i, axisX.m_dMinimum + timeRange, axisX.m_dMaximum + timeRange, bIsFirstAxis, bIsAXLVisible, bFirstAxisX, bNextXAxisPositionRight, true, ref ls_rd_list, ref aXLScissorRects, ref rightSweepingBackgroundScissorRects, useRenderingEngine, null);
                            if (ls_rd_list.Count > 0)
                            {
                                int width2;
                                int x2;
                                {
                                    width2 = (int)axisX.navbm.Width;
                                    x2 = (int)axisX.navbm.X;
                                }
                                // The text clip is widened in the opposite direction from the left
                                // background. A reversed axis extends to lmtct, and a normal axis
                                // extends to X zero plus the left margin. Either way, this happens
                                // only when the width was not clamped.
                                if (axisX.m_bReversed)
                                {
                                    if (!cannotIncreaseBkgWidth)
                                    {
                                        axisX.navbm.Width = lmtct - x2;
                                    }
                                }
                                else
                                {
                                    if (!cannotIncreaseBkgWidth)
                                    {
                                        axisX.navbm.X = 0;
                                        axisX.navbm.Width = m_viewXY.m_iMarginLeft + width2;
                                    }
                                }
                                if (useRenderingEngine)
                                {
                                    m_rd.SetClipRect(axisX.navbm);
                                    m_rd.DrawRotatedStringBatch(ls_rd_list, false);
                                }
                                else
                                {
                                    lmtlq.dycla(axisX.navbm);
                                    lmtlq.dyckv(ls_rd_list);
                                }
                                // The saved extent is put back into navbm after the batch is
                                // drawn.
                                axisX.navbm.X = x2;
                                axisX.navbm.Width = width2;
                            }
                            if (useRenderingEngine)
                            {
                                if (0 < rightSweepingBackgroundScissorRects.Count)
                                {
                                    m_viewXY.m_listMousedXAxisTitles.AddRange(rightSweepingBackgroundScissorRects);
                                }
                                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            }
                            else
                            {
                                lmtlq.dycla(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            }
                            ls_rd_list.DisposeAllAndClear<BatchTextDrawItem>();
                        }
                    }
                }
                else
                {
                    //Normal mode
                    axisX.navbl = m_viewXY.natrc;
                    // Normal mode first points navbl at m_viewXY.natrc. All text from this axis
                    // goes into one batch, drawn after its passes.
                    List<BatchTextDrawItem> ls_rd_list = new List<BatchTextDrawItem>();
                    ElvaRo.RenderingDefinitions.RectangleRD rendBound = ElvaRo.RenderingDefinitions.RectangleRD.Empty;
                    if (useRenderingEngine)
                    {
                        m_rd.SetClipRect(rendBound);
                    }
                    else
                    {
                        lmtlq.dycla(rendBound);
                    }
                    ElvaRo.WinForms.Charting.Axes.ScaleBreak firstBreak = null;
                    ElvaRo.WinForms.Charting.Axes.ScaleBreak secondBreak = null;
                    // When navbq.yxkhn holds segments, each segment is rendered with its own oqoio
                    // to oqoip range. navbn is set to the segment index before each call. All
                    // segments add to the same text batch.
                    if (axisX.navbq.yxkhn != null && 0 < axisX.navbq.yxkhn.Count)
                    {
                        for (int s = 0; s < axisX.navbq.yxkhn.Count; s++)
                        {
                            axisX.navbn = s;
                            RenderXAxis(axisX, 0, 1, axisXScreenMargin, m_viewXY.natrb.Height, i, axisX.navbq.yxkhn[s].oqoio, axisX.navbq.yxkhn[s].oqoip, bIsFirstAxis, bIsAXLVisible, bFirstAxisX, bNextXAxisPositionRight, true, ref ls_rd_list, ref aXLScissorRects, ref rightSweepingBackgroundScissorRects, useRenderingEngine, axisX.navbq.yxkhn[s]);
                        }
                        float firstPosition = 0.0f;
                        float secondPosition = 0.0f;
                        // CalculateExtraScaleBreaks fills in the break references. Only firstBreak
                        // is drawn, and only when its style is not None. DrawScaleBreakX is used
                        // on the engine path and DrawScaleBreakGapGdi on the lmtlq path.
                        axisX.CalculateExtraScaleBreaks(ref firstBreak, ref secondBreak, ref firstPosition, ref secondPosition);
                        if (null != firstBreak)
                        {
                            if (AxisRangeGapStyle.None != firstBreak.m_style)
                            {
                                if (useRenderingEngine)
                                {
                                    DrawScaleBreakX(axisX, null, firstBreak);
                                }
                                else
                                {
                                    DrawScaleBreakGapGdi(axisX, null, firstBreak);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Without segments, the axis is rendered once over m_dMinimum to
                        // m_dMaximum.
                        RenderXAxis(axisX, 0, 1, axisXScreenMargin, m_viewXY.natrb.Height, i, axisX.m_dMinimum, axisX.m_dMaximum, bIsFirstAxis, bIsAXLVisible, bFirstAxisX, bNextXAxisPositionRight, true, ref ls_rd_list, ref aXLScissorRects, ref rightSweepingBackgroundScissorRects, useRenderingEngine, null);
                    }
                    if (useRenderingEngine)
                    {
                        if (ls_rd_list.Count > 0)
                        {
                            m_rd.DrawRotatedStringBatch(ls_rd_list, false);
                        }
                    }
                    else
                    {
                        // The lmtlq path sets the clip again before drawing the batch. The engine
                        // path relies on the clip set before RenderXAxis.
                        lmtlq.dycla(rendBound);
                        if (ls_rd_list.Count > 0)
                        {
                            lmtlq.dyckv(ls_rd_list);
                        }
                    }
                    // In normal mode, rightSweepingBackgroundScissorRects is used as the
                    // collecting list for the moused titles.
                    if (0 < rightSweepingBackgroundScissorRects.Count)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(rightSweepingBackgroundScissorRects);
                    }
                    ls_rd_list.DisposeAllAndClear<BatchTextDrawItem>();
                }

                // When lmtld is set, each axis gets its alignments back from stored lists. Title,
                // units and tick alignments use the running counters and apply only if their list
                // is non-empty. Label position and alignment are read from lmtkv and lmtky at
                // index i.
                if (lmtld)
                {
                    if (null != axisX.m_title)
                    {
                        if (lmtkw.Count != 0)
                        {
                            axisX.m_title.m_enumVertAlign = lmtkw[titleIndex++];
                        }
                    }
                    if (null != axisX.m_units)
                    {
                        if (lmtkx.Count != 0)
                        {
                            axisX.m_units.m_enumVertAlign = lmtkx[unitsIndex++];
                        }
                    }
                    axisX.m_enumLabelsPos = lmtkv[i];
                    axisX.m_enumAlignment = lmtky[i];
                    if (null != axisX.m_majorTickStyle)
                    {
                        if (lmtkz.Count != 0)
                        {
                            axisX.m_majorTickStyle.m_enumAlignment = lmtkz[majorIndex++];
                        }
                    }
                    if (null != axisX.m_minorTickStyle)
                    {
                        if (lmtla.Count != 0)
                        {
                            axisX.m_minorTickStyle.m_enumAlignment = lmtla[minorIndex++];
                        }
                    }
                }
                // FreeDrawData is called after each axis only on the lmtlq path.
                if (!useRenderingEngine)
                {
                    axisX.FreeDrawData();
                }
            }
            // The aXL items of all axes are drawn last, with the clip reset. The clip in force
            // before this batch is then restored: on the engine path it is read from m_rd, and on
            // the lmtlq path it is the one saved at the start.
            if (useRenderingEngine)
            {
                renderingBounds = m_rd.GetClipRect();
                m_rd.SetClipRect(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                if (0 < aXLScissorRects.Count)
                {
                    m_rd.DrawRotatedStringBatch(aXLScissorRects, false);
                }
                m_rd.SetClipRect(renderingBounds);
            }
            else
            {
                lmtlq.dycla(lmtlu);
                if (0 < aXLScissorRects.Count)
                {
                    lmtlq.dyckv(aXLScissorRects);
                }
                lmtlq.dycla(renderingBounds);
            }
            // The aXL list and the left sweeping list are disposed here. Batch lists built inside
            // the loop are cleared there with DisposeAllAndClear.
            foreach (BatchTextDrawItem item in aXLScissorRects)
            {
                item.Dispose();
            }
            foreach (BatchTextDrawItem item in leftSweepingBackgroundScissorRects)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Adds at most one end-point label and only works on the passed labels list. The label is
        /// placed at a tick's X position and sized with its measured rectangle.
        /// </summary>
        void AddEndPointLabel(string format, ElvaRo.RenderingDefinitions.PointFloat location, SharedFont textPosition, ElvaRo.RenderingDefinitions.ColorRD color, ElvaRo.RenderingDefinitions.RectangleRD bounds, int stepCount, ElvaRo.RenderingDefinitions.PointFloat[] linePoints, ElvaRo.RenderingDefinitions.PointFloat[] tickPoints, double[] values, List<BatchTextDrawItem> labels, ElvaRo.WinForms.Charting.Axes.AxisBase axis, ElvaRo.WinForms.Charting.Titles.AxisTitle title, ElvaRo.RenderingDefinitions.Alignment backColor, ElvaRo.RenderingDefinitions.Alignment borderColor)
        {
            // The label is considered only while the list holds fewer than 3 items, the axis shows
            // end-point labels, and both tickPoints and values are non-empty.
            if (labels != null &&
                labels.Count < 3 &&
                axis.m_bEndPointLabelsVisible &&
                tickPoints != null && tickPoints.Length != 0 &&
                values != null && values.Length != 0)
            {
                // stepCount divides both array lengths, so a stepCount of zero throws on integer
                // division. For example, 10 tick points and 5 values with stepCount 5 give tick
                // index 2 and value index 1.
                int yArrayStep = tickPoints.Length / stepCount;
                int valArrayStep = values.Length / stepCount;
                float majorTickLocationX = tickPoints[yArrayStep].X;
                // For an AxisY, the label keeps the X of location instead of the tick's X.
                if (axis is AxisY)
                {
                    majorTickLocationX = location.X;
                }
                double first = values[valArrayStep];
                string valueText = axis.GetAxisEndPointLabelFormat(first);
                string labelText = axis.FormatAxisValue(first, format, valueText, true);
                // The text is built from the value at valArrayStep. GetAxisEndPointLabelFormat and
                // FormatAxisValue produce it from format.
                BatchTextDrawItem label = new BatchTextDrawItem(axis.m_majorTickStyle, title, labelText, location, textPosition, color, backColor, borderColor, axis.m_dLabelsAngle, ref bounds);
                ElvaRo.RenderingDefinitions.RectangleRD labelRect = label.m_rectFTextMeasured;
                // When the label has no measured rectangle, lmtgt measures the text with
                // textPosition.
                if (labelRect.IsEmpty)
                {
                    labelRect = lmtgt(labelText, textPosition);
                }
                label.m_pnLocation.X = majorTickLocationX;
                // The rectangle is centred horizontally on the tick X, with its top at the label's
                // Y. For example, width 40 at X 100 gives a left edge of 80.
                labelRect.X = label.m_pnLocation.X - labelRect.Width / 2f;
                labelRect.Y = label.m_pnLocation.Y;
                bool overlapping = false;
                // Check if end point label overlaps an existing label
                foreach (BatchTextDrawItem existing in labels)
                {
                    // Each existing label's rectangle is rebuilt the same way, centred on its own
                    // location, so both rectangles are compared on equal terms.
                    ElvaRo.RenderingDefinitions.RectangleRD existingRect = existing.m_rectFTextMeasured;
                    if (existingRect.IsEmpty)
                    {
                        existingRect = lmtgt(existing.m_strText, textPosition);
                    }
                    existingRect.X = existing.m_pnLocation.X - existingRect.Width / 2f;
                    existingRect.Y = existing.m_pnLocation.Y;
                    if (labelRect.IntersectsWith(existingRect))
                    {
                        overlapping = true;
                        break;
                    }
                }
                // A label with no overlap is inserted at index 0, ahead of the existing labels. An
                // overlapping label is not added.
                if (!overlapping)
                {
                    labels.Insert(0, label);
                }
            }
        }
    }
}
