/*
 * Draws the X axes of the XY view and adds end-point labels to tick label lists. DrawXAxes walks
 * rbjfb by index, pairs each axis with a position from rbjfk, and renders it through either the
 * rendering engine m_rd or the GDI+ device m_rdGDI, setting a clip rectangle around each
 * RenderAxisX call. A sweeping axis whose scroll position has entered the gap is drawn in two
 * passes, each bounded by a range rectangle stored on the axis. Other axes are drawn once per
 * visible segment. Text is gathered into batch lists and drawn after the ticks, and title entries
 * are copied into the view's moused-title list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Titles;

namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        // Rendering
        internal IRenderingEngine m_rd;

        // Title
        internal ElvaRo.WPF.Charting.Titles.ChartTitle m_title;

        // Chart views
        internal ElvaRo.WPF.Charting.Views.ViewXY.ViewXY m_viewXY;
        #region DrawXAxes

        /// <summary>
        /// Draws every X axis of the XY view, through the rendering engine or, with
        /// useRenderingEngine false, through the off-screen device m_rdGDI. Labels that have no
        /// clipping of their own are collected in commonLabels and drawn once after all axes, so no
        /// axis clip rectangle cuts them.
        /// </summary>
        private void DrawXAxes(bool useRenderingEngine = true)
        {
            // On the GDI path this keeps the clip rectangle found on entry so the last step can
            // restore it; on the engine path it is overwritten near the end with the clip current
            // at that moment.
            RectangleRD savedClip = RectangleRD.Empty;
            if (useRenderingEngine)
            {
                m_rd.EnableAntiAlias(true);
                m_rd.EnableAntiAlias(false);
            }
            else
            {
                savedClip = m_rdGDI.GetClipRect();
            }
            // These three flags go unchanged into every RenderAxisX call below, in the order
            // settingC, settingA, settingB.
            bool settingA = true;
            bool settingB = false;
            bool settingC = true;
            // The moused-title list is rebuilt on each draw, so clearing it first keeps entries
            // from earlier draws out of it.
            m_viewXY.m_listMousedXAxisTitles.Clear();
            // commonLabels is shared by all axes and all passes and is drawn once after the loop.
            // primaryLabels and secondaryLabels collect title entries that are later copied into
            // the moused-title list.
            var commonLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            var primaryLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            var secondaryLabels = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
            int titleIndex = 0;
            int unitsIndex = 0;
            int majorTickIndex = 0;
            int minorTickIndex = 0;
            // rbjfb and rbjfk are read in parallel by axisIndex, so both must hold at least rbjfj
            // entries.
            for (int axisIndex = 0; axisIndex < rbjfj; axisIndex++)
            {
                AxisX axisX = rbjfb[axisIndex];
                float axisPosition = rbjfk[axisIndex];
                if (axisX != null)
                {
                    axisX.SetNewParent(m_viewXY);
                }
                // Computed once per axis and passed to every pass and segment of that axis.
                bool axisState = axisX.AllowMouseScaling(m_viewXY);
                if (axisX.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // Two passes are needed once the scroll position is inside the sweeping gap at
                    // the top of the range. For example, with minimum 0, maximum 100 and a 10
                    // percent gap, gap is 10; a scroll position of 95 exceeds 90, so passCount
                    // becomes 2, while 85 keeps one pass.
                    int passCount = 1;
                    double range = axisX.m_dMaximum - axisX.m_dMinimum;
                    double gap = axisX.m_dSweepingGapPercents * range / 100.0;
                    if (axisX.m_dScrollPos > axisX.m_dMaximum - gap)
                    {
                        passCount = 2;
                    }
                    // In the single pass the engine draws with no clip, while the GDI device is
                    // clipped to rbjgb.
                    if (passCount == 1)
                    {
                        var drawItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                        if (useRenderingEngine)
                        {
                            m_rd.SetClipRect(RectangleRD.Empty);
                        }
                        else
                        {
                            m_rdGDI.SetClipRect(rbjgb);
                        }
                        RenderAxisX(axisX, 0, passCount, axisPosition, m_viewXY.rbluo.Height, axisIndex, axisX.m_dMinimum,
                            axisX.m_dMaximum, settingC, axisState, settingA, settingB, true, ref drawItems, ref commonLabels, ref primaryLabels, useRenderingEngine);
                        if (drawItems.Count > 0)
                        {
                            if (useRenderingEngine)
                            {
                                m_rd.DrawRotatedStringBatch(drawItems, false);
                            }
                            else
                            {
                                m_rdGDI.DrawRotatedStringBatch(drawItems);
                            }
                        }
                        if (0 < primaryLabels.Count)
                        {
                            m_viewXY.m_listMousedXAxisTitles.AddRange(primaryLabels);
                        }
                        // The batch items are drawn by this point, so they are disposed and the
                        // local list is emptied.
                        global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(drawItems);
                    }
                    else
                    {
                        // In the example above (range 100, gap 10, scroll position 95), gapStart
                        // is 95 - 100 + 10 = 5. The primary range begins or ends at this value's
                        // pixel.
                        double gapStart = axisX.m_dScrollPos - range + gap;

                        // The gap converted to pixels across the width between the margins. With
                        // rbixd 800, margins 50 and 30 and a 10 percent gap: (800 - 80) * 10 / 100
                        // = 72 pixels.
                        int gapPixels = MathRoutines.RoundToInt((rbixd - m_viewXY.m_iMarginLeft -
                                                            m_viewXY.m_iMarginRight) *
                                                           axisX.m_dSweepingGapPercents / 100.0);
                        RectangleRD graphArea = m_viewXY.rbluo;
                        // When reversed, the primary rectangle starts one pixel left of the graph
                        // area and extends to the gapStart pixel minus the left margin. Otherwise
                        // it starts at the gapStart pixel and runs to the right plot edge, and the
                        // +1 keeps the last pixel column inside the clip.
                        if (axisX.m_bReversed)
                        {
                            axisX.m_rectPrimaryRange.X = graphArea.X - 1f;
                            axisX.m_rectPrimaryRange.Width =
                                MathRoutines.RoundToInt(axisX.ValueToCoordPx(gapStart) - m_viewXY.m_iMarginLeft);
                        }
                        else
                        {
                            axisX.m_rectPrimaryRange.X = MathRoutines.RoundToInt(axisX.ValueToCoordPx(gapStart));
                            axisX.m_rectPrimaryRange.Width = rbixd - m_viewXY.m_iMarginRight - axisX.m_rectPrimaryRange.X + 1.0f;
                        }

                        // A width of zero or less skips the whole first pass, including its title
                        // entries.
                        if (axisX.m_rectPrimaryRange.Width > 0f)
                        {
                            // The rectangle spans rbixc vertically from the top, so only the
                            // horizontal extent clips the axis drawing.
                            axisX.m_rectPrimaryRange.Y = 0f;
                            axisX.m_rectPrimaryRange.Height = rbixc;
                            var firstPassItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            if (useRenderingEngine)
                            {
                                m_rd.SetClipRect(axisX.m_rectPrimaryRange);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(axisX.m_rectPrimaryRange);
                            }
                            // The first pass renders the axis over its own minimum to maximum,
                            // clipped to the primary rectangle set just above.
                            RenderAxisX(axisX, 0, passCount, axisPosition, m_viewXY.rbluo.Height, axisIndex, axisX.m_dMinimum,
                                axisX.m_dMaximum, settingC, axisState, settingA, settingB, true, ref firstPassItems, ref commonLabels,
                                ref primaryLabels, useRenderingEngine);
                            if (firstPassItems.Count > 0)
                            {
                                // Ticks stay clipped to the primary range, but the text clip is
                                // widened so labels at the range edge can spill into the margin.
                                // Reversed widens leftward to X 0; otherwise the rectangle widens
                                // rightward to rbixd.
                                int savedWidth = (int)axisX.m_rectPrimaryRange.Width;
                                int savedX = (int)axisX.m_rectPrimaryRange.X;
                                if (axisX.m_bReversed)
                                {
                                    axisX.m_rectPrimaryRange.Width = m_viewXY.m_iMarginLeft + savedWidth;
                                    axisX.m_rectPrimaryRange.X = 0f;
                                }
                                else
                                {
                                    axisX.m_rectPrimaryRange.Width = rbixd - savedX;
                                }
                                if (useRenderingEngine)
                                {
                                    m_rd.SetClipRect(axisX.m_rectPrimaryRange);
                                    m_rd.DrawRotatedStringBatch(firstPassItems, false);
                                }
                                else
                                {
                                    m_rdGDI.SetClipRect(axisX.m_rectPrimaryRange);
                                    m_rdGDI.DrawRotatedStringBatch(firstPassItems);
                                }
                                // The axis rectangle is put back to the tick range, because the
                                // widened values were only for drawing text.
                                axisX.m_rectPrimaryRange.X = savedX;
                                axisX.m_rectPrimaryRange.Width = savedWidth;
                            }
                            // In this branch, primary title entries reach the moused-title list
                            // only on the engine path.
                            if (useRenderingEngine)
                            {
                                if (0 < primaryLabels.Count)
                                {
                                    m_viewXY.m_listMousedXAxisTitles.AddRange(primaryLabels);
                                }
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(RectangleRD.Empty);
                            }
                            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(firstPassItems);
                        }

                        // clipped records that the secondary range was cut to leave room for the
                        // gap. In that case the text clip is not widened later.
                        bool clipped = false;
                        if (axisX.m_bReversed)
                        {
                            // Reversed: the secondary range starts at the pixel of scroll position
                            // minus range (-5 in the example). If moving left by the gap would
                            // pass the graph's left edge, the width becomes the graph width less
                            // the gap.
                            int startX = MathRoutines.RoundToInt(axisX.ValueToCoordPx(axisX.m_dScrollPos - range));
                            axisX.m_rectSecondaryRange.X = startX;
                            if (startX - gapPixels < graphArea.Left)
                            {
                                axisX.m_rectSecondaryRange.Width = graphArea.Right - graphArea.Left - gapPixels;
                                clipped = true;
                            }
                            else
                            {
                                axisX.m_rectSecondaryRange.Width = graphArea.Right - startX;
                            }
                        }
                        else
                        {
                            // Not reversed: the secondary range ends at the pixel of scroll
                            // position minus range. If that end plus the gap would pass the right
                            // plot edge, the width becomes the full inner width less the gap and X
                            // is left as it was.
                            int endX = MathRoutines.RoundToInt(axisX.ValueToCoordPx(axisX.m_dScrollPos - range));
                            if (endX + gapPixels > rbixd - m_viewXY.m_iMarginRight)
                            {
                                axisX.m_rectSecondaryRange.Width = rbixd - gapPixels - m_viewXY.m_iMarginLeft - m_viewXY.m_iMarginRight;
                                clipped = true;
                            }
                            else
                            {
                                axisX.m_rectSecondaryRange.X = graphArea.X - 1f;
                                axisX.m_rectSecondaryRange.Width = endX - axisX.m_rectSecondaryRange.X;
                            }
                        }
                        if (axisX.m_rectSecondaryRange.Width > 0f)
                        {
                            var secondPassItems = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                            axisX.m_rectSecondaryRange.Y = 0f;
                            axisX.m_rectSecondaryRange.Height = rbixc;
                            // The second-pass visible range index is reset before rendering pass
                            // 1.
                            axisX.m_iVisibleRangeIndex1 = 0;
                            if (useRenderingEngine)
                            {
                                m_rd.SetClipRect(axisX.m_rectSecondaryRange);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(axisX.m_rectSecondaryRange);
                            }
                            // The second pass renders values shifted up by one full range. With
                            // minimum 0 and maximum 100 it draws 100 to 200 inside the secondary
                            // rectangle, and its title entries go to secondaryLabels.
                            RenderAxisX(axisX, 1, passCount, axisPosition, m_viewXY.rbluo.Height, axisIndex,
                                axisX.m_dMinimum + range, axisX.m_dMaximum + range, settingC, axisState, settingA, settingB,
                                true, ref secondPassItems, ref commonLabels, ref secondaryLabels, useRenderingEngine);
                            if (secondPassItems.Count > 0)
                            {
                                int savedWidth = (int)axisX.m_rectSecondaryRange.Width;
                                int savedX = (int)axisX.m_rectSecondaryRange.X;
                                // Text clip widening mirrors the first pass: reversed extends
                                // right to rbixd, otherwise it extends left to X 0. Widening is
                                // skipped when the range was clipped for the gap.
                                if (axisX.m_bReversed)
                                {
                                    if (!clipped)
                                    {
                                        axisX.m_rectSecondaryRange.Width = rbixd - savedX;
                                    }
                                }
                                else if (!clipped)
                                {
                                    axisX.m_rectSecondaryRange.X = 0f;
                                    axisX.m_rectSecondaryRange.Width = m_viewXY.m_iMarginLeft + savedWidth;
                                }
                                if (useRenderingEngine)
                                {
                                    m_rd.SetClipRect(axisX.m_rectSecondaryRange);
                                    m_rd.DrawRotatedStringBatch(secondPassItems, false);
                                }
                                else
                                {
                                    m_rdGDI.SetClipRect(axisX.m_rectSecondaryRange);
                                    m_rdGDI.DrawRotatedStringBatch(secondPassItems);
                                }
                                axisX.m_rectSecondaryRange.X = savedX;
                                axisX.m_rectSecondaryRange.Width = savedWidth;
                            }
                            if (useRenderingEngine)
                            {
                                if (0 < secondaryLabels.Count)
                                {
                                    m_viewXY.m_listMousedXAxisTitles.AddRange(secondaryLabels);
                                }
                                m_rd.SetClipRect(RectangleRD.Empty);
                            }
                            else
                            {
                                m_rdGDI.SetClipRect(RectangleRD.Empty);
                            }
                            global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(secondPassItems);
                        }
                    }
                }
                else
                {
                    // Non-sweeping axes take the view's rblup rectangle as their primary range and
                    // render with no clip.
                    axisX.m_rectPrimaryRange = m_viewXY.rblup;
                    var items = new List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem>();
                    if (useRenderingEngine)
                    {
                        m_rd.SetClipRect(RectangleRD.Empty);
                    }
                    else
                    {
                        m_rdGDI.SetClipRect(RectangleRD.Empty);
                    }
                    // With visible segments, RenderAxisX runs once per segment over that segment's
                    // limits. The segment index is written to m_iVisibleRangeIndex0 before each
                    // call, and all segments share one item list.
                    if (axisX.m_segments.ListVisibleRangePage0 != null && 0 < axisX.m_segments.ListVisibleRangePage0.Count)
                    {
                        for (int segmentIndex = 0; segmentIndex < axisX.m_segments.ListVisibleRangePage0.Count; segmentIndex++)
                        {
                            var segment = axisX.m_segments.ListVisibleRangePage0[segmentIndex];
                            axisX.m_iVisibleRangeIndex0 = segmentIndex;
                            RenderAxisX(axisX, 0, 1, axisPosition, m_viewXY.rbluo.Height, axisIndex, segment.Minimum, segment.Maximum,
                                settingC, axisState, settingA, settingB, true, ref items, ref commonLabels, ref secondaryLabels, useRenderingEngine,
                                segment);
                        }
                        float breakPos1 = 0f;
                        float breakPos2 = 0f;
                        ScaleBreak firstBreak = null;
                        ScaleBreak secondBreak = null;
                        // Of the two break gaps returned, only the first is drawn here, and only
                        // when its style is not None. The engine path and the GDI path each use
                        // their own gap routine.
                        axisX.GetVisibleBreakGaps(ref firstBreak, ref secondBreak, ref breakPos1, ref breakPos2);
                        if (firstBreak != null && firstBreak.m_style != AxisRangeGapStyle.None)
                        {
                            if (useRenderingEngine)
                            {
                                RenderScaleBreakGapX(axisX, null, firstBreak);
                            }
                            else
                            {
                                DrawXAxisGapGDI(axisX, null, firstBreak);
                            }
                        }
                    }
                    else
                    {
                        // Without segments, the axis is rendered once over its full minimum to
                        // maximum.
                        RenderAxisX(axisX, 0, 1, axisPosition, m_viewXY.rbluo.Height, axisIndex, axisX.m_dMinimum,
                            axisX.m_dMaximum, settingC, axisState, settingA, settingB, true, ref items, ref commonLabels,
                            ref secondaryLabels, useRenderingEngine);
                    }
                    if (useRenderingEngine)
                    {
                        if (items.Count > 0)
                        {
                            m_rd.DrawRotatedStringBatch(items, false);
                        }
                    }
                    else
                    {
                        // The GDI path clears its clip again before drawing the text batch.
                        m_rdGDI.SetClipRect(RectangleRD.Empty);
                        if (items.Count > 0)
                        {
                            m_rdGDI.DrawRotatedStringBatch(items);
                        }
                    }
                    // In this branch, title entries gathered into secondaryLabels are copied on
                    // both paths.
                    if (0 < secondaryLabels.Count)
                    {
                        m_viewXY.m_listMousedXAxisTitles.AddRange(secondaryLabels);
                    }
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(items);
                }
                // When rbjfl is set, alignments are written back to the axis from the rbjf lists
                // after it is drawn. The title, units and tick lists use their own counters, which
                // advance only for axes that have that element. Those lists therefore need one
                // entry per such axis rather than one per axis.
                if (rbjfl)
                {
                    if (axisX.m_title != null && rbjfe.Count != 0)
                    {
                        axisX.m_title.m_enumVertAlign = rbjfe[titleIndex++];
                    }
                    if (axisX.m_units != null && rbjff.Count != 0)
                    {
                        axisX.m_units.m_enumVertAlign = rbjff[unitsIndex++];
                    }
                    // These two lists are indexed directly by axisIndex, so each must have at
                    // least rbjfj entries whenever rbjfl is true.
                    axisX.m_enumLabelsPos = rbjfd[axisIndex];
                    axisX.m_enumAlignment = rbjfg[axisIndex];
                    if (axisX.m_majorTickStyle != null && rbjfh.Count != 0)
                    {
                        axisX.m_majorTickStyle.m_enumAlignment = rbjfh[majorTickIndex++];
                    }
                    if (axisX.m_minorTickStyle != null && rbjfi.Count != 0)
                    {
                        axisX.m_minorTickStyle.m_enumAlignment = rbjfi[minorTickIndex++];
                    }
                }
                // The axis's draw data is released after drawing only on the GDI path.
                if (!useRenderingEngine)
                {
                    axisX.FreeDrawData();
                }
            }
            // Shared labels are drawn last, after every axis clip is gone: with no clip on the
            // engine, or with the rbjgb clip on GDI. The clip in place before this step is then
            // restored.
            if (useRenderingEngine)
            {
                savedClip = m_rd.GetClipRect();
                m_rd.SetClipRect(RectangleRD.Empty);
                if (commonLabels.Count > 0)
                {
                    m_rd.DrawRotatedStringBatch(commonLabels, false);
                }
                m_rd.SetClipRect(savedClip);
            }
            else
            {
                m_rdGDI.SetClipRect(rbjgb);
                if (commonLabels.Count > 0)
                {
                    m_rdGDI.DrawRotatedStringBatch(commonLabels);
                }
                m_rdGDI.SetClipRect(savedClip);
            }
            // The shared and primary label items are disposed after drawing.
            foreach (var item in commonLabels)
            {
                item.Dispose();
            }
            foreach (var item in primaryLabels)
            {
                item.Dispose();
            }
        }
        #endregion

        #region AddMinorTickText
        /// <summary>
        /// Inserts one end-point label taken from the tick arrays at index Length / divisor. For
        /// example, with divisor 2 and seven ticks the index is 3. The label is added only if it
        /// does not overlap any label already in the list. A new label goes to the front, so it is
        /// drawn before the existing ones.
        /// </summary>
        private void AddMinorTickText(string valueFormat, PointFloat position, global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD color, RectangleRD bounds, int divisor, PointFloat[] points, PointFloat[] tickPoints, double[] tickValues, List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels, AxisBase axis, AxisTitle title, global::ElvaRo.RenderingDefinitions.Alignment firstStyle, global::ElvaRo.RenderingDefinitions.Alignment secondStyle)
        {
            // Nothing is added unless the list exists and holds fewer than three labels, end-point
            // labels are enabled on the axis, and both tick arrays are non-empty.
            if (labels != null && labels.Count < 3 && axis.m_bEndPointLabelsVisible && tickPoints != null && tickPoints.Length != 0 && tickValues != null && tickValues.Length != 0)
            {
                int pointIndex = tickPoints.Length / divisor;
                int valueIndex = tickValues.Length / divisor;
                float labelX = tickPoints[pointIndex].X;
                // For a Y axis the label keeps the X of the given position instead of the tick's
                // X.
                if (axis is AxisY)
                {
                    labelX = position.X;
                }

                double value = tickValues[valueIndex];
                string text = axis.GetAxisEndPointLabelFormat(value);
                string formatted = axis.FormatAxisValue(value, valueFormat, text);
                // The value is formatted through the axis's end-point format. When the batch item
                // has no measured rectangle, the text is measured with the rendering engine.
                var label = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_majorTickStyle, title, formatted, position.ToRenderingType(), font, color, firstStyle, secondStyle, axis.m_dLabelsAngle, ref bounds);
                var labelRect = label.m_rectFTextMeasured;
                if (labelRect.IsEmpty)
                {
                    labelRect = m_rd.MeasureString(formatted, font);
                }
                label.m_pnLocation.X = labelX;
                // Rectangles for the overlap test are centered horizontally on the label location
                // and start at its Y. Each existing label is placed the same way and measured on
                // demand when needed.
                labelRect.X = label.m_pnLocation.X - labelRect.Width / 2f;
                labelRect.Y = label.m_pnLocation.Y;
                bool overlaps = false;
                foreach (var existing in labels)
                {
                    var existingRect = existing.m_rectFTextMeasured;
                    if (existingRect.IsEmpty)
                    {
                        existingRect = m_rd.MeasureString(existing.m_strText, font);
                    }
                    existingRect.X = existing.m_pnLocation.X - existingRect.Width / 2f;
                    existingRect.Y = existing.m_pnLocation.Y;
                    if (labelRect.IntersectsWith(existingRect))
                    {
                        overlaps = true;
                        break;
                    }
                }
                if (!overlaps)
                {
                    // Index 0 puts the new label ahead of the labels already present.
                    labels.Insert(0, label);
                }
            }
        }
        #endregion

        // AxisX count and positions
        [NonSerialized]
        int rbjfj = 0;
        /// <summary>
        /// Holds one float per axis slot, read by axisIndex in DrawXAxes as that axis's position
        /// argument to RenderAxisX.
        /// </summary>
        [NonSerialized]
        float[] rbjfk;
        /// <summary>
        /// The GDI+ device that DrawXAxes draws through when useRenderingEngine is false.
        /// </summary>
        [NonSerialized]
        internal global::ElvaRo.RenderingEngines.Gdi.RenderDeviceGDIPlus m_rdGDI;
        /// <summary>
        /// The clip rectangle the GDI path uses for single-pass sweeping axes and for the shared
        /// labels.
        /// </summary>
        [NonSerialized]
        private ElvaRo.RenderingDefinitions.RectangleRD rbjgb;
        /// <summary>
        /// Used as the height of the sweeping range rectangles, measured from Y 0.
        /// </summary>
        [NonSerialized]
        internal int rbixc;
        /// <summary>
        /// Used as the right pixel bound: the right plot edge is rbixd minus the right margin, and
        /// widened text clips extend to rbixd itself.
        /// </summary>
        [NonSerialized]
        internal int rbixd;

        // Axes
        [NonSerialized]
        AxisXList rbjfb;

        // Custom Axes Properties
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.Alignment> rbjfd;
        /// <summary>
        /// Read in order by a counter, once for each axis that has a title, when rbjfl is set.
        /// </summary>
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.XAxisTitleAlignmentVertical> rbjfe;
        /// <summary>
        /// Read in order by a counter, once for each axis that has a units element, when rbjfl is
        /// set.
        /// </summary>
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.XAxisTitleAlignmentVertical> rbjff;
        /// <summary>
        /// Indexed by axisIndex to set each axis's alignment when rbjfl is set.
        /// </summary>
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.AlignmentVertical> rbjfg;
        /// <summary>
        /// Read in order by a counter, once for each axis with a major tick style, when rbjfl is
        /// set.
        /// </summary>
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.Alignment> rbjfh;
        /// <summary>
        /// Read in order by a counter, once for each axis with a minor tick style, when rbjfl is
        /// set.
        /// </summary>
        [NonSerialized]
        System.Collections.Generic.List<ElvaRo.WPF.Charting.Alignment> rbjfi;
        /// <summary>
        /// When true, DrawXAxes writes the alignments from the lists above back onto each axis
        /// after drawing it.
        /// </summary>
        [NonSerialized]
        bool rbjfl;
    }
}
