/*
 * Draws the X axes of the XY view, either through the rendering engine or into the free-draw
 * backbuffer, and moves the labels they produce into the view's label list mtxxf. For each of the
 * first mtuzi entries of mtuza, mtvqp builds tick and label objects under a clip rectangle.
 * Sweeping axes are drawn in one pass or split into two clipped regions around the sweep gap, axes
 * with scale ranges get one pass per range, and other axes get a single pass. Per-axis tick lists
 * are drawn and disposed inside the loop, while the shared ticks list is drawn once at the end and
 * then disposed. mtvqo inserts an end-point value label into a label list unless it overlaps a
 * label already there.
 */
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.Titles;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.ChartingMVVM
{
    public sealed partial class LanneRen : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// Draws the X axes using DirectX or the free draw backbuffer.
        /// </summary>
        /// <param name="drawWithDirectX">true to draw with the rendering engine, false to draw into the free draw backbuffer</param>
        private void mtvqn(bool drawWithDirectX = true)
        {
            // In the backbuffer path the clip in force on entry is saved here and put back at the
            // end; the DirectX path saves its clip only after the loop, just before drawing the
            // shared ticks.
            RectangleRD savedClip = RectangleRD.Empty;
            if (drawWithDirectX)
            {
                m_rd.mtten(true);
                m_rd.mtten(false);
            }
            else
            {
                savedClip = mtuzw.mttdu();
            }

            bool alignLabelsMinMax = true;
            bool isMainAxis = false;
            bool labelDecimalsDefined = true;
            // Starts the view's label list empty for this draw; every branch below appends to it
            // with AddRange.
            m_viewXY.mtxxf.Clear();

            // ticks collects tick objects from all axes and is drawn once after the loop, while
            // the two label lists are emptied into mtxxf after each pass.
            List<DisposableObject> ticks = new List<DisposableObject>();
            List<DisposableObject> listViewXYAxes = new List<DisposableObject>();
            List<DisposableObject> listGridStripLineLabels = new List<DisposableObject>();
            // These indices advance only when the axis has the matching title, units or tick style
            // and the source list is non-empty, so each list is consumed in order by the axes that
            // use it, not by axis index.
            int yTitlePosIndex = 0;
            int yUnitsPosIndex = 0;
            int majorTickPosIndex = 0;
            int minorTickPosIndex = 0;

            for (int i = 0; i < mtuzi; i++)
            {
                AxisX axis = mtuza[i];
                float fX = mtuzj[i];
                axis?.muegn(m_viewXY);
                bool aligned = axis.mudgx(m_viewXY);
                if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // Example: min 0, max 100, gap 10 % gives span 100 and dGap 10; a scroll
                    // position of 85 stays in mode 1, while 95 exceeds 90 and switches to mode 2.
                    int iSweepMode = 1; //1..stay, 2..slide
                    double span = axis.m_dMaximum - axis.m_dMinimum;
                    double dGap = axis.m_dSweepingGapPercents * span / 100.0;
                    if (axis.m_dScrollPos > axis.m_dMaximum - dGap)
                        iSweepMode = 2;
                    if (iSweepMode == 1) //full area redrawn
                    {
                        List<DisposableObject> ticks2 = new List<DisposableObject>();
                        //draw scaleBreaks.. discontinuous marker elements and scaleBreaks' Axis data
                        if (drawWithDirectX) m_rd.mttdv(RectangleRD.Empty); else mtuzw.mttdv(mtvaa);
                        // In mode 1 the whole min..max range is drawn in a single pass with the
                        // clip cleared, or set to mtvaa in the backbuffer path.
                        mtvqp(axis, 0, iSweepMode, fX, m_viewXY.mtxxm.Height, i, axis.m_dMinimum, axis.m_dMaximum, labelDecimalsDefined, aligned, alignLabelsMinMax, isMainAxis, true, ref ticks2, ref ticks, ref listViewXYAxes, drawWithDirectX);
                        if (ticks2.Count > 0) { if (drawWithDirectX) m_rd.mttdr(ticks2, false); else mtuzw.mttdr(ticks2); }
                        //draw labels & gridlines & add labels to the list
                        if (0 < listViewXYAxes.Count) { m_viewXY.mtxxf.AddRange(listViewXYAxes); listViewXYAxes.Clear(); }
                        ExtensionsClass.DisposeAllAndClear(ticks2);
                    }
                    else //part of the scaleBreaks area redrawn & part (rest) using slide
                    {
                        // Continuing the example with scroll position 95, dMinFromMax is 95 - 100
                        // + 10 = 5, the value where the first region's pixel boundary is taken.
                        double dMinFromMax = axis.m_dScrollPos - span + dGap;
                        // The sweep gap converted to pixels across the plot width; for example a
                        // width of 800 with margins 50 and 30 gives 720 * 10 / 100 = 72.
                        int gapWidth = MathRoutines.RoundToInt((mturc - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);

                        //scaleBreak1
                        var graphRect = m_viewXY.mtxxm;
                        // On a reversed axis region 1 runs from the graph's left edge to the pixel
                        // of dMinFromMax; otherwise it runs from that pixel to the right margin,
                        // with one extra pixel at the outer end.
                        if (axis.m_bReversed)
                        {
                            axis.mudcp.X = graphRect.X - 1;
                            axis.mudcp.Width = MathRoutines.RoundToInt(axis.mtyav(dMinFromMax, false) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axis.mudcp.X = MathRoutines.RoundToInt(axis.mtyav(dMinFromMax, false));
                            axis.mudcp.Width = mturc - m_viewXY.m_iMarginRight - axis.mudcp.X + 1;
                        }
                        // A region of zero or negative width is skipped, so nothing is drawn for
                        // region 1.
                        if (axis.mudcp.Width > 0)
                        {
                            axis.mudcp.Y = 0;
                            axis.mudcp.Height = mturb;

                            List<DisposableObject> ticks21 = new List<DisposableObject>();
                            if (drawWithDirectX) m_rd.mttdv(axis.mudcp); else mtuzw.mttdv(axis.mudcp);
                            // Region 1 draws the axis's own min..max range clipped to mudcp, and
                            // its labels go into listViewXYAxes.
                            mtvqp(axis, 0, iSweepMode, fX, m_viewXY.mtxxm.Height, i, axis.m_dMinimum, axis.m_dMaximum, labelDecimalsDefined, aligned, alignLabelsMinMax, isMainAxis, true, ref ticks21, ref ticks, ref listViewXYAxes, drawWithDirectX);
                            if (ticks21.Count > 0)
                            {
                                // The clip is widened only for drawing the ticks, into the left
                                // margin when reversed and to the full width otherwise, and mudcp
                                // is then set back because the axis keeps it.
                                int iWidth2 = (int)axis.mudcp.Width;
                                int iX2 = (int)axis.mudcp.X;
                                if (axis.m_bReversed)
                                {
                                    axis.mudcp.Width = m_viewXY.m_iMarginLeft + iWidth2;
                                    axis.mudcp.X = 0;
                                }
                                else
                                    axis.mudcp.Width = mturc - iX2;
                                if (drawWithDirectX)
                                {
                                    m_rd.mttdv(axis.mudcp);
                                    m_rd.mttdr(ticks21, false);
                                }
                                else
                                {
                                    mtuzw.mttdv(axis.mudcp);
                                    mtuzw.mttdr(ticks21);
                                }

                                axis.mudcp.X = iX2;
                                axis.mudcp.Width = iWidth2;
                            }

                            // Only the DirectX path moves these labels into mtxxf here; in the
                            // backbuffer path listViewXYAxes keeps them until it is disposed after
                            // the loop.
                            if (drawWithDirectX) { if (0 < listViewXYAxes.Count) { m_viewXY.mtxxf.AddRange(listViewXYAxes); listViewXYAxes.Clear(); } m_rd.mttdv(RectangleRD.Empty); } else mtuzw.mttdv(RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(ticks21);
                        }

                        //scaleBreak2
                        bool iswidthsamewidth = false;
                        if (axis.m_bReversed)
                        {
                            // Region 2 is bounded by the pixel of scrollPos - span, because it
                            // shows the range shifted by one full span.
                            int iX = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - span, false));
                            axis.mudcq.X = iX;
                            if (iX - gapWidth < graphRect.Left)
                            {
                                axis.mudcq.Width = graphRect.Right - graphRect.Left - gapWidth;
                                iswidthsamewidth = true;
                            }
                            else
                                axis.mudcq.Width = graphRect.Right - iX;
                        }
                        else
                        {
                            int iXR = MathRoutines.RoundToInt(axis.mtyav(axis.m_dScrollPos - span, false));
                            if (iXR + gapWidth > mturc - m_viewXY.m_iMarginRight)
                            {
                                axis.mudcq.Width = mturc - gapWidth - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                iswidthsamewidth = true;
                            }
                            else
                            {
                                axis.mudcq.X = graphRect.X - 1;
                                axis.mudcq.Width = iXR - axis.mudcq.X;
                            }
                        }
                        // As with region 1, a region of zero or negative width is not drawn.
                        if (axis.mudcq.Width > 0)
                        {
                            List<DisposableObject> ticks3 = new List<DisposableObject>();
                            axis.mudcq.Y = 0;
                            axis.mudcq.Height = mturb;
                            axis.mudcs = 0;

                            if (drawWithDirectX) m_rd.mttdv(axis.mudcq); else mtuzw.mttdv(axis.mudcq);
                            // Pass index 1 with the range shifted by span (min + span .. max +
                            // span), so labels continue beyond max, and they are collected in
                            // listGridStripLineLabels.
                            mtvqp(axis, 1, iSweepMode, fX, m_viewXY.mtxxm.Height, i, axis.m_dMinimum + span, axis.m_dMaximum + span, labelDecimalsDefined, aligned, alignLabelsMinMax, isMainAxis, true, ref ticks3, ref ticks, ref listGridStripLineLabels, drawWithDirectX);
                            if (ticks3.Count > 0)
                            {
                                int iWidth3 = (int)axis.mudcq.Width;
                                int iX3 = (int)axis.mudcq.X;
                                // Widening mirrors region 1: to the full width on the right for a
                                // reversed axis, from X = 0 across the left margin otherwise;
                                // afterwards X and Width are set back.
                                if (axis.m_bReversed)
                                {
                                    if (!iswidthsamewidth)
                                        axis.mudcq.Width = mturc - iX3;
                                }
                                else
                                {
                                    if (!iswidthsamewidth)
                                    {
                                        axis.mudcq.X = 0;
                                        axis.mudcq.Width = m_viewXY.m_iMarginLeft + iWidth3;
                                    }
                                }
                                if (drawWithDirectX)
                                {
                                    m_rd.mttdv(axis.mudcq);
                                    m_rd.mttdr(ticks3, false);
                                }
                                else
                                {
                                    mtuzw.mttdv(axis.mudcq);
                                    mtuzw.mttdr(ticks3);
                                }
                                axis.mudcq.X = iX3;
                                axis.mudcq.Width = iWidth3;
                            }

                            // In the DirectX path the region-2 labels are moved into mtxxf here
                            // and the clip is cleared in both paths.
                            if (drawWithDirectX) { if (0 < listGridStripLineLabels.Count) { m_viewXY.mtxxf.AddRange(listGridStripLineLabels); listGridStripLineLabels.Clear(); } m_rd.mttdv(RectangleRD.Empty); } else mtuzw.mttdv(RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(ticks3);
                        }
                    }
                }
                else
                {
                    // Non-sweeping axes use the view's mtxxn rectangle as their stored region.
                    axis.mudcp = m_viewXY.mtxxn;

                    List<DisposableObject> ticks2 = new List<DisposableObject>();
                    if (drawWithDirectX)
                        m_rd.mttdv(RectangleRD.Empty);
                    else mtuzw.mttdv(RectangleRD.Empty);

                    //draw each scaleBreaks.. discontinuous marker elements and scaleBreaks' Axis data -> inside this one, the funct. mtvqp() is being called
                    if (axis.mudcu.mtwxz != null && 0 < axis.mudcu.mtwxz.Count)
                    {
                        // One mtvqp pass per scale range, with mudcr set to the range index before
                        // each call; all passes add to the same ticks2 list.
                        for (int j = 0; j < axis.mudcu.mtwxz.Count; j++)
                        {
                            ScaleRange scaleRange = axis.mudcu.mtwxz[j];
                            axis.mudcr = j;
                            mtvqp(axis, 0, 1, fX, m_viewXY.mtxxm.Height, i, scaleRange.mtsha, scaleRange.mtshb, labelDecimalsDefined, aligned, alignLabelsMinMax, isMainAxis, true, ref ticks2, ref ticks, ref listGridStripLineLabels, drawWithDirectX, scaleRange);
                        }

                        float fNotAlignOffsetStart = 0, fNotAlignOffsetEnd = 0; ScaleBreak scaleBreakOfNotAlignStart = null, scaleBreakOfNotAlignEnd = null;
                        // mudei fills in the start and end scale breaks and their offsets through
                        // ref parameters; only the start break is drawn here, and only when its
                        // style is not NoLine.
                        axis.mudei(ref scaleBreakOfNotAlignStart, ref scaleBreakOfNotAlignEnd, ref fNotAlignOffsetStart, ref fNotAlignOffsetEnd);
                        if (scaleBreakOfNotAlignStart != null && scaleBreakOfNotAlignStart.m_style != BreakLineStyle.NoLine)
                        {
                            if (drawWithDirectX)
                                mtvqr(axis, null, scaleBreakOfNotAlignStart);
                            else
                                mtvvf(axis, null, scaleBreakOfNotAlignStart);
                        }
                    }
                    else //normal
                    {
                        mtvqp(axis, 0, 1, fX, m_viewXY.mtxxm.Height, i, axis.m_dMinimum, axis.m_dMaximum, labelDecimalsDefined, aligned, alignLabelsMinMax, isMainAxis, true, ref ticks2, ref ticks, ref listGridStripLineLabels, drawWithDirectX);
                    }

                    if (drawWithDirectX)
                    {
                        // draw labels & gridlines & add labels to the list
                        if (ticks2.Count > 0)
                        {
                            m_rd.mttdr(ticks2, false);
                        }
                    }
                    else
                    {
                        // The backbuffer clip is cleared again before the collected ticks are
                        // drawn.
                        mtuzw.mttdv(RectangleRD.Empty);
                        if (ticks2.Count > 0)
                        {
                            mtuzw.mttdr(ticks2);
                        }
                    }
                    // Labels from every pass of this axis are moved into mtxxf in both rendering
                    // paths.
                    if (0 < listGridStripLineLabels.Count) { m_viewXY.mtxxf.AddRange(listGridStripLineLabels); listGridStripLineLabels.Clear(); }
                    ExtensionsClass.DisposeAllAndClear(ticks2);
                }
                // When mtuzk is set, the title, units, labels, alignment and tick-style settings
                // are assigned from the stored lists after the axis has been drawn.
                if (mtuzk)
                {
                    if (axis.m_title != null && mtuzd.Count != 0)
                        axis.m_title.m_enumVertAlign = mtuzd[yTitlePosIndex++];
                    if (axis.m_units != null && mtuze.Count != 0)
                        axis.m_units.m_enumVertAlign = mtuze[yUnitsPosIndex++];
                    axis.m_enumLabelsPos = mtuzc[i];
                    axis.m_enumAlignment = mtuzf[i];
                    if (axis.m_majorTickStyle != null && mtuzg.Count != 0)
                        axis.m_majorTickStyle.m_enumAlignment = mtuzg[majorTickPosIndex++];
                    if (axis.m_minorTickStyle != null && mtuzh.Count != 0)
                        axis.m_minorTickStyle.m_enumAlignment = mtuzh[minorTickPosIndex++];
                }
                // In the backbuffer path the axis's free-draw data is released once its drawing is
                // finished.
                if (!drawWithDirectX)
                    axis.FreeDrawData();
            }

            //draw X-Axis
            if (drawWithDirectX)
            {
                // Saves the DirectX clip and clears it so the shared ticks are drawn unclipped,
                // then restores it.
                savedClip = m_rd.mttdu();
                m_rd.mttdv(RectangleRD.Empty);

                if (ticks.Count > 0)
                {
                    m_rd.mttdr(ticks, false);
                }
                m_rd.mttdv(savedClip);
            }
            else
            {
                // The backbuffer draws the shared ticks with the clip set to mtvaa, then restores
                // the clip saved on entry.
                mtuzw.mttdv(mtvaa);
                if (ticks.Count > 0)
                {
                    mtuzw.mttdr(ticks);
                }
                mtuzw.mttdv(savedClip);
            }

            // The tick objects and any labels left in listViewXYAxes are disposed only after all
            // drawing is done.
            foreach (DisposableObject dispObj in ticks)
            {
                dispObj.Dispose();
            }
            foreach (DisposableObject dispObj in listViewXYAxes)
            {
                dispObj.Dispose();
            }
        }

        private void mtvqo(string text, PointFloat pt, DirectXFont Font, ColorRD color, RectangleRD rectSpace, int iLabelsCount, PointFloat[] linePoints, PointFloat[] linePointsToFillArea, double[] dLinePointsValues, List<DisposableObject> listLabels, AxisBase axis, AxisTitle title, Drawer graStripLine, Drawer graBackBuffer)
        {
            // Runs only while listLabels has fewer than three entries, end-point labels are
            // enabled, and both point arrays are non-null and non-empty.
            if (listLabels != null && listLabels.Count < 3) //+max&-min at most
            if (axis.m_bEndPointLabelsVisible && linePointsToFillArea != null && linePointsToFillArea.Length != 0 && dLinePointsValues != null && dLinePointsValues.Length != 0)
            {
                // The index comes from integer division by iLabelsCount, so that value must be
                // non-zero; for example 12 points and 4 labels give index 3.
                int lastIndex = linePointsToFillArea.Length / iLabelsCount;
                int lastIndex1 = dLinePointsValues.Length / iLabelsCount;
                float firstX = linePointsToFillArea[lastIndex].X;
                // Y axes keep the label at the caller's pt.X instead of the fill-area point.
                if (axis is AxisY)
                    firstX = pt.X;
                double val = dLinePointsValues[lastIndex1];
                string unitOrDim = (axis as AxisBase).mucud(val);
                // The value is formatted together with the unit or dimension text returned by
                // mucud for that value.
                string valToText = (axis as AxisBase).FormatAxisValue(val, text, unitOrDim, true);
                DisposableObject label = new DisposableObject(axis.m_majorTickStyle, title, valToText, pt, Font, color, graStripLine, graBackBuffer, axis.m_dLabelsAngle, ref rectSpace);
                RectangleRD rect1 = label.mtsoa;
                // If the label has no stored bounding rectangle, its text is measured with the
                // rendering engine and the font.
                if (rect1.IsEmpty)
                    rect1 = m_rd.mttee(valToText, Font);
                label.mtsnv.X = firstX;
                // The rectangle is centred horizontally on the label's X and placed with its top
                // at the label's Y; existing labels are positioned the same way so the comparison
                // is like for like.
                rect1.X = label.mtsnv.X - (rect1.Width / 2);
                rect1.Y = label.mtsnv.Y;
                bool collision = false;
                foreach (DisposableObject disposableObject in listLabels)
                {
                    RectangleRD rect2 = disposableObject.mtsoa;
                    if (rect2.IsEmpty)
                        rect2 = m_rd.mttee(disposableObject.mtsnq, Font);
                    rect2.X = disposableObject.mtsnv.X - (rect2.Width / 2);
                    rect2.Y = disposableObject.mtsnv.Y;
                    // The first overlap reported by mtsnk stops the search and the new label is
                    // rejected.
                    if (rect1.mtsnk(rect2))
                    {
                        collision = true;
                        break;
                    }
                }
                //add endpoint labels to the list
                if (!collision)
                {
                    // A label with no overlap goes to the front of the list rather than the end.
                    listLabels.Insert(0, label);
                }
            }
        }

    }
}
