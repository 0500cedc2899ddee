/*
 * Lays out and draws one horizontal X axis of the XY view. It works out the axis Y position, the
 * tick geometry and the label band, then maps each tick value to a pixel X and collects label
 * items with overlap suppression. It also draws alternating grid strips, minor and major grid
 * lines, the axis bar with its mouse highlight, tick lines, scale nibs and a scale break, and
 * finally places the title and units. Label and title items are only appended to the caller's
 * lists here, not drawn. Per-axis device caches, the strip phase anchor and the reusable strip
 * list carry state from one call to the next.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LanneRen : UserControl, IChartNode, IChartNodeInt
    {
        /// <summary>
        /// Draws one X axis for one layer, optionally limited to one segment. The layer value
        /// chooses between the first and second tick caches and device slots, and axisIndex selects
        /// the slot in the per-axis device lists. When segment is not null, the horizontal range is
        /// narrowed to segment.esqoo and drawing is clipped to it. The labels, titleLayouts and
        /// titles lists are only appended to.
        /// </summary>
        private void qbufd(AxisX axis, int layer, int columnIndex, float positionY, float graphHeight, int axisIndex, double minimum, double maximum, bool highlightEnabled, bool drawScaleNibs, bool drawAxis, bool drawGrid, bool drawTitles, ref List<global::tcwui> labels, ref List<global::tcwui> titleLayouts, ref List<global::tcwui> titles, global::tcxab segment = null)
        {
            // The kerxq object carries the range, pixel span, label text and anchor values that
            // its own methods pcjrx, pcjrv and pcjrw use later for end-point labels. It is filled
            // before the visibility check, so an invisible axis returns without touching any
            // output list.
            kerxq state = new kerxq();
            state.hgqfe = axis;
            state.hgqff = minimum;
            state.hgqfg = maximum;
            state.hgqfm = drawAxis;
            if (!axis.m_bVisible)
                return;

            // The Cull render state is set to CounterClockwise through m_rd before anything is
            // drawn.
            m_rd.mcrom<Cull>(global::tcwse.ejare, Cull.CounterClockwise);
            Views.ViewXY.AxisLayout layout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement placement = XAxisAutoPlacement.Off;
            if (layout != null)
            {
                placement = layout.m_XAxisAutoPlacement;
            }

            // With auto placement off, the axis sits at a percentage of the graph height below
            // positionY; for example, positionY 40, 100 percent and height 300 give 340. Otherwise
            // positionY is used as given. Either way the result is truncated to a whole pixel.
            float axisY = (int)(placement == XAxisAutoPlacement.Off ? positionY + (float)(axis.m_dPositionInPercents / 100.0 * graphHeight) : positionY);

            int majorTickLength = 0;
            int minorTickLength = 0;
            int labelTickGap = (int)(axis.m_dLabelTickGap);
            double[] tickValues = null;
            bool[] customTickFlags = null;
            double[] customTickLengths = null;
            int[] customTickColors = null;
            double customTickMaxLength = 0.0;
            // When nvkrm is set, rimyh runs first so that ctlmx works from the axis's current
            // custom tick set.
            if (axis.m_bCustomTicksEnabled && axis.nvkrm)
            {
                axis.rimyh();
            }

            if (axis.m_bCustomTicksEnabled)
            {
                // ctlmx returns the custom tick values and fills the per-tick flags, lengths and
                // colors and the largest length through its ref arguments.
                tickValues = axis.ctlmx(minimum, maximum, ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, drawAxis, ref customTickMaxLength);
            }

            // With custom ticks, the major length is the longest custom tick. A hidden major style
            // forces 0, so it cannot widen the band below.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_bCustomTicksEnabled)
                {
                    majorTickLength = (int)customTickMaxLength;
                }
                else
                {
                    majorTickLength = axis.m_majorTickStyle.m_iLineLength;
                }

                if (!axis.m_majorTickStyle.m_bVisible)
                {
                    majorTickLength = 0;
                }
            }

            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
            {
                minorTickLength = axis.m_minorTickStyle.m_iLineLength;
            }

            // The bar is shifted up by its full thickness for Top and by half for Center; Bottom
            // keeps 0. For example, thickness 7 with Center gives (int)(-3.5) = -3.
            int alignOffset = 0;
            if (axis.m_enumAlignment == AlignmentVertical.Top)
            {
                alignOffset = (int)(-axis.m_dAxisThickness);
            }
            else if (axis.m_enumAlignment == AlignmentVertical.Center)
            {
                alignOffset = (int)(-axis.m_dAxisThickness / 2.0);
            }

            // nvkur is the axis band rectangle. It spans the graph width between the oapjn and
            // oapjp margins, out of the total width oapci.
            axis.nvkur.X = oapjn;
            axis.nvkur.Width = oapci - oapjn - oapjp;
            if (axis.m_bLabelsVisible)
            {
                // With labels shown, the gap is counted twice and the label height nvkrq is added;
                // for example, thickness 5, gap 3 and nvkrq 14 give 25.
                axis.nvkur.Height = (int)(axis.m_dAxisThickness + 2.0 * axis.m_dLabelTickGap + axis.nvkrq);
            }
            else
            {
                axis.nvkur.Height = (int)(axis.m_dAxisThickness + axis.m_dLabelTickGap);
            }

            // The band is never shorter than the longest visible tick.
            axis.nvkur.Height = Math.Max(axis.nvkur.Height, majorTickLength);
            axis.nvkur.Height = Math.Max(axis.nvkur.Height, minorTickLength);
            // The default start (Far alignment) puts major ticks growing downward from the bar's
            // top edge.
            float majorTickStart = axisY + alignOffset;
            if (axis.m_majorTickStyle != null)
            {
                // A Center tick is centered on the middle of the bar. With axisY 300, length 10,
                // offset 0 and thickness 4, it runs from 297 to 307.
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    majorTickStart = axisY - majorTickLength / 2 + alignOffset + (int)(axis.m_dAxisThickness / 2.0);
                    axis.nvkur.Y = (int)majorTickStart;
                }
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    majorTickStart = axisY - majorTickLength + alignOffset + (int)axis.m_dAxisThickness;
                    axis.nvkur.Y = (int)axisY - axis.nvkur.Height;
                }
                else
                {
                    axis.nvkur.Y = (int)majorTickStart;
                }
            }
            else
            {
                // Without a major style the length stays 0, so the start resolves to axisY plus
                // the alignment offset.
                axis.nvkur.Y = (int)majorTickStart;
                majorTickStart = axisY - majorTickLength + alignOffset;
            }

            float majorTickEnd = majorTickStart + majorTickLength;
            // hgqft is the label anchor Y. Center alignment keeps it on axisY, Near puts it one
            // gap above the tick start, and Far puts it one gap below the tick end.
            state.hgqft = axisY;

            if (axis.m_enumLabelsPos == Alignment.Near)
            {
                state.hgqft = majorTickStart - labelTickGap;
            }

            if (axis.m_enumLabelsPos == Alignment.Far)
            {
                state.hgqft = majorTickEnd + labelTickGap;
            }

            // Minor tick placement follows the same Center, Near and Far rules as the major ticks,
            // using the minor length.
            float minorTickStart = axisY + alignOffset;
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    minorTickStart = axisY - minorTickLength / 2 + alignOffset + (int)(axis.m_dAxisThickness / 2.0);
                }
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    minorTickStart = axisY - minorTickLength + alignOffset + (int)axis.m_dAxisThickness;
                }
            }

            float minorTickEnd = minorTickStart + minorTickLength;

            int pointIndex = 0;

            global::tcxaa tickCache;
            string formatString;

            // Layer 0 takes its tick values from list vumsz at index nvktz. Any other layer uses
            // list vumta at index nvkua, and only when that list has entries; otherwise tickValues
            // stays null and no ticks are produced. Custom ticks keep the values from ctlmx.
            if (layer == 0)
            {
                tickCache = axis.nvkuc.vumtb;
                if (!axis.m_bCustomTicksEnabled)
                {
                    tickValues = axis.nvkuc.vumsz[axis.nvktz].oqoiv;
                }
            }
            else
            {
                tickCache = axis.nvkuc.vumtc;
                if (!axis.m_bCustomTicksEnabled && 0 < axis.nvkuc.vumta.Count)
                {
                    tickValues = axis.nvkuc.vumta[axis.nvkua].oqoiv;
                }
            }
            // The format string and hgqfo both come from the cache chosen for this layer.
            formatString = tickCache.wpasc;
            state.hgqfo = tickCache.wpasd;

            // nvkqz, refreshed here from ctlmc(true), sets how far before the first tick the
            // label-overlap edge starts.
            axis.nvkqz = axis.ctlmc(true);

            bool isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
            // hgqfi is the pixel width, hgqfj the left edge and hgqfk the right edge of the
            // drawable span.
            state.hgqfi = oapci - oapjn - oapjp;
            state.hgqfj = oapjn;
            state.hgqfk = oapci - oapjp;

            // A segment moves the left edge to the segment's left. The right edge becomes the
            // smaller of the graph right and the segment right plus 0.5, truncated; for example,
            // graph right 800 and segment right 500.2 give 500. The width is then recomputed.
            if (segment != null)
            {
                state.hgqfj = (int)segment.esqoo.Left;
                state.hgqfk = (int)(state.hgqfk < segment.esqoo.Right ? state.hgqfk : segment.esqoo.Right + 0.5f);
                state.hgqfi = (int)(state.hgqfk - state.hgqfj);
            }

            int tickCount = 0;
            if (tickValues != null)
            {
                tickCount = tickValues.Length;
            }

            // Each tick owns two consecutive points, (x, start) and (x, end), so pointIndex
            // advances by 2 per tick.
            PointFloat[] majorTickPoints = new PointFloat[tickCount * 2];
            state.hgqfs = default(PointFloat);
            state.hgqfu = axis.nvksc;
            state.hgqfv = axis.nvkro;
            state.hgqfw = RectangleRD.Empty;
            state.hgqfp = 0;
            state.hgqfr = 0;
            int labelCount = 0;

            if (formatString != tickCache.wpasc)
            {
                formatString = tickCache.wpasc;
            }

            if (state.hgqfo != tickCache.wpasd)
            {
                state.hgqfo = tickCache.wpasd;
            }

            // qbuff returns the label step used as the modulus in the loop below. It also sets
            // hgqfp and hgqfr, whose ratio turns a character count into an estimated label width.
            int labelStep = qbuff(axis, minimum, maximum, formatString, state.hgqfo, tickValues, tickCount, state.hgqfu, oapfv, ref state.hgqfp, ref state.hgqfr);

            // lastLabelEdge holds the edge of the last accepted label, and the next label must
            // clear it. It starts half of nvkqz before the left side, or past the right side for a
            // reversed axis, so the first label normally passes.
            int lastLabelEdge = -axis.nvkqz / 2;
            if (axis.m_bReversed)
            {
                if (segment != null)
                {
                    lastLabelEdge = (int)(segment.esqoo.Right + axis.nvkqz / 2);
                }
                else
                {
                    lastLabelEdge = oapci + axis.nvkqz / 2;
                }
            }

            // When custom ticks are used without division reduction, every custom label is kept
            // regardless of overlap.
            bool showAllCustomLabels = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;
            // hgqfc is the minimum pixel gap required between neighbouring labels.
            state.hgqfc = 4;
            state.hgqfh = tickCache.wpasf;
            for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
            {
                double tickValue = tickValues[tickIndex];
                // ctlmk maps the tick value to pixel X using the transformed range ends from rimyb
                // and the span edges. The result is rounded into hgqfl and used for both tick
                // points.
                state.hgqfd = (float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), tickValue, state.hgqfh, state.hgqfi, state.hgqfj, state.hgqfk);
                state.hgqfl = MathRoutines.RoundToInt(state.hgqfd);
                majorTickPoints[pointIndex].X = state.hgqfl;
                majorTickPoints[pointIndex].Y = majorTickStart;
                majorTickPoints[pointIndex + 1].X = state.hgqfl;

                // A custom length shortens the tick from its end. For example, major length 10 and
                // custom length 6 move the end up by 4, leaving a 6-pixel tick.
                if (axis.m_bCustomTicksEnabled && customTickLengths.Length != 0)
                {
                    majorTickPoints[pointIndex + 1].Y = majorTickEnd - (majorTickLength - (float)customTickLengths[tickIndex]);
                }
                else
                {
                    majorTickPoints[pointIndex + 1].Y = majorTickEnd;
                }

                // Only ticks inside the visible range get a label. labelCount counts them even
                // when overlap or bounds checks later drop the label, and the end-point logic
                // below relies on that count.
                if (drawAxis && axis.m_bLabelsVisible && minimum <= tickValue && tickValue <= maximum)
                {
                    labelCount++;
                    // Text from rimyl takes precedence; FormatAxisValue is the fallback when rimyl
                    // gives nothing.
                    state.hgqfn = axis.rimyl(tickValue);
                    if (string.IsNullOrEmpty(state.hgqfn))
                    {
                        state.hgqfn = axis.FormatAxisValue(tickValue, state.hgqfo, formatString, true);
                    }

                    if (!string.IsNullOrEmpty(state.hgqfn))
                    {
                        // The hgqfp check avoids dividing by zero. For example, a 4-character
                        // label with hgqfr 40 and hgqfp 5 is estimated at 32 pixels.
                        if (0 < state.hgqfp)
                        {
                            state.hgqfq = (int)((float)state.hgqfn.Length * state.hgqfr / state.hgqfp);
                        }
                        else
                        {
                            state.hgqfq = 0;
                        }

                        // Labels whose estimated width is 0 are skipped and do not move
                        // lastLabelEdge.
                        if (state.hgqfq > 0)
                        {
                            int halfLabelWidth = state.hgqfq / 2;

                            bool showLabel = false;

                            // For custom ticks, the first tick is always shown. Otherwise a label
                            // is shown when its near edge, minus the gap, is beyond lastLabelEdge,
                            // with 1 pixel of tolerance. For example, edge 100, x 130 and half
                            // width 20 give 106 > 99, so it is shown and the edge becomes 150.
                            if (axis.m_bCustomTicksEnabled)
                            {
                                if (showAllCustomLabels || tickIndex == 0)
                                {
                                    showLabel = true;
                                }
                                else if (axis.m_bReversed)
                                {
                                    if (state.hgqfl + halfLabelWidth + state.hgqfc < lastLabelEdge + 1)
                                    {
                                        showLabel = true;
                                    }
                                }
                                else if (lastLabelEdge - 1 < state.hgqfl - halfLabelWidth - state.hgqfc)
                                {
                                    showLabel = true;
                                }

                                // An accepted label moves lastLabelEdge to its far side in the
                                // drawing direction: the left side when reversed, the right side
                                // otherwise.
                                if (showLabel)
                                {
                                    if (axis.m_bReversed)
                                    {
                                        lastLabelEdge = state.hgqfl - halfLabelWidth;
                                    }
                                    else
                                    {
                                        lastLabelEdge = state.hgqfl + halfLabelWidth;
                                    }
                                }
                            }
                            else if (showAllCustomLabels || tickIndex % labelStep == 0 || (tickIndex == tickCount - 1 && labelStep == 1))
                            {
                                if (showAllCustomLabels)
                                {
                                    showLabel = true;
                                    if (axis.m_bReversed)
                                    {
                                        lastLabelEdge = state.hgqfl - halfLabelWidth;
                                    }
                                    else
                                    {
                                        lastLabelEdge = state.hgqfl + halfLabelWidth;
                                    }
                                }
                                else if (axis.m_bReversed)
                                {
                                    if (state.hgqfl + halfLabelWidth + state.hgqfc < lastLabelEdge)
                                    {
                                        showLabel = true;
                                        lastLabelEdge = state.hgqfl - halfLabelWidth;
                                    }
                                }
                                else if (lastLabelEdge < state.hgqfl - halfLabelWidth - state.hgqfc)
                                {
                                    showLabel = true;
                                    lastLabelEdge = state.hgqfl + halfLabelWidth;
                                }
                            }

                            // Labels whose tick lies more than 1 pixel outside the span are
                            // dropped even when accepted. They have already moved lastLabelEdge,
                            // though.
                            if (showLabel
                              && state.hgqfj <= state.hgqfl + 1
                              && state.hgqfl - 1 <= state.hgqfk)
                            {
                                state.hgqfs.X = state.hgqfl;
                                state.hgqfs.Y = MathRoutines.RoundToInt(state.hgqft);
                                if (axis.m_bLabelsVisible)
                                {
                                    // The label item is built from the anchor point, tick style,
                                    // title and label alignment, and appended for later drawing.
                                    // state.hgqfw is passed by reference.
                                    labels.Add(new global::tcwui(axis.m_majorTickStyle, axis.m_title
                                      , state.hgqfn
                                      , state.hgqfs, state.hgqfu, state.hgqfv, global::tcwsy.ucyji, (global::tcwsy)axis.m_enumLabelsPos, axis.m_dLabelsAngle, ref state.hgqfw));
                                }
                            }
                        }
                    }
                }

                pointIndex += 2;
            }

            // A threshold below 0 turns the limit off. Otherwise end-point labels are allowed only
            // while fewer labels were counted than the threshold.
            bool endPointLabelsAllowed = axis.m_iEndPointMajorTickThreshold > -1
              ? labelCount < axis.m_iEndPointMajorTickThreshold
              : true;

            if (drawAxis
              && axis.m_bLabelsVisible
              && axis.m_bEndPointLabelsVisible
              && endPointLabelsAllowed)
            {
                // A label at minimum is offered when no label was counted or the first tick lies
                // above minimum. When labelCount is above 0, tickValues is not null, so indexing
                // it is only reached when it exists. pcjrx receives the first existing label, or
                // index -1 and null when the list is empty, plus pcjrv as its comparison.
                if (labelCount == 0 || minimum < tickValues[0])
                {
                    int firstIndex = labels.Count > 0 ? 0 : -1;
                    global::tcwui firstLabel = firstIndex >= 0 ? labels[firstIndex] : null;

                    state.pcjrx(minimum, firstLabel, firstIndex, new Func<double, double, double, double, bool>(state.pcjrv), ref labels);
                }

                // The same is done for maximum against the last tick, passing the last label in
                // the list and pcjrw as the comparison.
                if (labelCount == 0 || maximum > tickValues[tickValues.Length - 1])
                {
                    int lastIndex = labels.Count - 1;
                    global::tcwui lastLabel = lastIndex >= 0 ? labels[lastIndex] : null;

                    state.pcjrx(maximum, lastLabel, lastIndex, new Func<double, double, double, double, bool>(state.pcjrw), ref labels);
                }
            }

            PointFloat[] minorTickPoints = null;
            double[] minorTickValues = null;
            // Minor positions are computed only when a minor grid or minor ticks are visible and
            // at least one major tick exists.
            if ((axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible)
              || (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible))
            {
                if (tickCount > 0)
                {
                    // Logarithmic axes derive minor ticks from the major points and the log base,
                    // and also return their values. The linear path returns points only, so
                    // minorTickValues stays null.
                    if (isLogarithmic)
                    {
                        minorTickPoints = qbuhs(majorTickPoints, tickValues, true, axis.m_iMinorDivCount
                          , minorTickStart, minorTickEnd, state.hgqfj, state.hgqfk, axis.m_bReversed, axis.m_dLogBase, axis, out minorTickValues);
                    }
                    else
                    {
                        minorTickPoints = qbuhr(tickValues, axis, minimum, maximum, state.hgqfh, state.hgqfi
                          , minorTickStart, minorTickEnd, state.hgqfj, state.hgqfk);
                    }
                }
            }

            // On logarithmic axes showing few labels, qbufc adds labels at minor ticks, using the
            // same anchor Y and the minor values from above.
            if (drawAxis
              && isLogarithmic
              && minorTickPoints != null
              && minorTickPoints.Length != 0
              && labels.Count <= axis.m_iEndPointMajorTickThreshold
              && axis.m_bEndPointLabelsVisible)
            {
                state.hgqfs.Y = state.hgqft;
                qbufc(state.hgqfo, state.hgqfs, state.hgqfu, state.hgqfv, state.hgqfw, 2, majorTickPoints, minorTickPoints, minorTickValues,
                  labels, axis, axis.m_title, global::tcwsy.ucyji, (global::tcwsy)axis.m_enumLabelsPos);
            }

            int pointCount = majorTickPoints.Length;
            // Grid strips are drawn only for the axis that the layout names as the X grid axis,
            // and only when strips are set to X or Both.
            if (layout != null && axisIndex == layout.m_iXGridAxisIndex && drawGrid)
            {
                if (layout.m_axisGridStrips == XYAxisGridStrips.Both || layout.m_axisGridStrips == XYAxisGridStrips.X)
                {
                    if (axis.m_bCustomTicksEnabled)
                    {
                        // Custom ticks are taken in pairs (0 and 1, 2 and 3, and so on), because
                        // the index is advanced a second time inside the loop. A trailing unpaired
                        // tick gets no strip, and fewer than two ticks leave the strip list
                        // untouched.
                        int customTickCount = axis.nvkrk.Count;
                        if (customTickCount > 1)
                        {
                            oapje.Clear();
                            for (int customIndex = 0; customIndex < customTickCount; customIndex++)
                            {
                                CustomAxisTick startTick = axis.nvkrk[customIndex];
                                float startTickX = MathRoutines.RoundToInt((float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), startTick.m_dValue, state.hgqfh, state.hgqfi, state.hgqfj, state.hgqfk));
                                customIndex++;
                                if (customIndex < customTickCount)
                                {
                                    CustomAxisTick endTick = axis.nvkrk[customIndex];
                                    float endTickX = MathRoutines.RoundToInt((float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), endTick.m_dValue, state.hgqfh, state.hgqfi, state.hgqfj, state.hgqfk));
                                    float stripStart = 0f;
                                    float stripEnd = 0f;
                                    bool hasStrip = false;
                                    // If only one tick of a pair is found by hqdqc in tickValues,
                                    // the strip runs from that tick to the pixel of the axis
                                    // maximum or minimum. If neither is found, no strip is made.
                                    bool startShown = global::tcwxo.hqdqc<double>(tickValues, startTick.m_dValue);
                                    bool endShown = global::tcwxo.hqdqc<double>(tickValues, endTick.m_dValue);
                                    if (startShown && endShown)
                                    {
                                        stripStart = startTickX;
                                        stripEnd = endTickX;
                                        hasStrip = true;
                                    }
                                    else if (startShown && !endShown)
                                    {
                                        stripStart = startTickX;
                                        stripEnd = MathRoutines.RoundToInt((float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), axis.m_dMaximum, state.hgqfh, state.hgqfi, state.hgqfj, state.hgqfk));
                                        hasStrip = true;
                                    }
                                    else if (!startShown && endShown)
                                    {
                                        stripStart = MathRoutines.RoundToInt((float)axis.ctlmk(minimum, axis.rimyb(minimum), axis.rimyb(maximum), axis.m_dMinimum, state.hgqfh, state.hgqfi, state.hgqfj, state.hgqfk));
                                        stripEnd = endTickX;
                                        hasStrip = true;
                                    }

                                    if (hasStrip)
                                    {
                                        RectangleRD strip = default(RectangleRD);
                                        // Each strip covers the full plot height, from oapjo down
                                        // to oapch minus oapjq.
                                        strip.Y = oapjo;
                                        strip.Height = oapch - oapjq - oapjo;
                                        strip.Width = Math.Abs(stripStart - stripEnd);
                                        strip.X = Math.Min(stripStart, stripEnd);
                                        oapje.Add(strip);
                                    }
                                }
                            }
                        }
                    }
                    else if (2 < pointCount)
                    {
                        int valueIndex = 0;
                        int valueCount = tickValues.Length;
                        // nvkva is kept on the axis between calls as the strip phase anchor. While
                        // cyjej reports true for it or it is 0, it is reseeded from successive
                        // tick values.
                        while ((ChartTools.cyjej(axis.nvkva) || axis.nvkva == 0.0) && valueIndex < valueCount)
                        {
                            axis.nvkva = tickValues[valueIndex++];
                        }

                        // The period is two tick intervals; for example, ticks 0, 10, 20 give 20.
                        // When the first tick's phase differs from the anchor's phase by more than
                        // one eighth of the period (2.5 here), striping starts one tick later. The
                        // choice then follows the stored phase instead of whichever tick happens
                        // to come first.
                        double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                        int startPoint = 0;
                        if (stripPeriod / 8.0 < Math.Abs(Math.Abs(tickValues[0] % stripPeriod) - Math.Abs(axis.nvkva % stripPeriod)))
                        {
                            axis.nvkva = tickValues[1];
                            startPoint = 2;
                        }
                        else
                        {
                            axis.nvkva = tickValues[0];
                        }

                        RectangleRD strip = default(RectangleRD);
                        strip.Y = oapjo;
                        strip.Height = oapch - oapjq - oapjo;
                        int stripPoint = startPoint;
                        // oapje is cleared before use because it is a shared list filled on every
                        // call.
                        oapje.Clear();

                        float stripLeft = (int)state.hgqfj;
                        float stripRight = (int)state.hgqfk;
                        int stripPointCount = majorTickPoints.Length;
                        // Strip 0 starts with zero width at the second tick, so the first loop
                        // test is made at that point.
                        strip.X = majorTickPoints[2].X;
                        float tickSpacing = Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);
                        float direction = axis.m_bReversed ? -1f : 1f;
                        // Each pass ends a strip at point stripPoint and starts it at the previous
                        // tick, then steps 4 points (two ticks), so every other interval is
                        // filled. Past the array, strips are extrapolated by the tick spacing.
                        // With ticks at 100, 150, 200, 250 and 300 and startPoint 0, the strips
                        // are 50–100, 150–200, 250–300 and then 350–400, until one falls outside
                        // the span.
                        for (; stripLeft <= strip.X + strip.Width
                          && stripRight >= strip.X
                          && stripPoint <= stripPointCount + 2; stripPoint += 4)
                        {
                            float stripEnd = stripPoint < stripPointCount ? majorTickPoints[stripPoint].X : strip.X + (strip.Width + 2f * tickSpacing) * direction;
                            float stripStart = stripPoint < 2 || stripPoint > stripPointCount ? stripEnd - tickSpacing * direction : majorTickPoints[stripPoint - 2].X;

                            strip.Width = Math.Abs(stripEnd - stripStart);
                            strip.X = Math.Min(stripStart, stripEnd);
                            oapje.Add(strip);
                        }
                    }

                    if (0 < oapje.Count)
                    {
                        // Strips are clipped to the segment or to the plot area, drawn with the
                        // nvkvc colors, and then the previous clip is put back.
                        RectangleRD previousClip = m_rd.mcrjw();
                        if (segment != null)
                        {
                            m_rd.mcroc(segment.esqoo);
                        }
                        else
                        {
                            m_rd.mcroc(new RectangleRD(oapjn, oapjo, state.hgqfi, oapch - oapjo - oapjq));
                        }

                        global::tcwpc stripsDevice = m_rd.mcrmy(oapje.ToArray(), axis.nvkvc, axis.nvkvc, global::tcwsx.kvung, 0f, axis.nvkvc);
                        m_rd.mcrje(stripsDevice);
                        m_rd.mcroc(previousClip);
                        global::tcwpc.fdmrp(stripsDevice);
                    }
                }
            }

            if (drawGrid)
            {
                // The minor grid is skipped for custom ticks. Its points are limited by qbuev to
                // the span edges.
                if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible
                  && !axis.m_bCustomTicksEnabled)
                {
                    PointFloat[] minorGridPoints = qbuev(minorTickPoints, state.hgqfj, state.hgqfk);
                    // Layer 0 keeps its minor grid device in nvktr. It is dropped through fdmrr
                    // when ctlmg reports true for this layer, and rebuilt only while it is null.
                    // Layer 1 builds nvktt once. Any other layer draws nvktt as it stands.
                    if (layer == 0)
                    {
                        if (axis.ctlmg(layer))
                        {
                            global::tcwpc.fdmrr(ref axis.nvktr);
                        }

                        if (axis.nvktr == null)
                        {
                            m_rd.mcrmc(global::tcwts.apumd, ref axis.nvktr, qbuht(minorGridPoints, true, axis.m_minorGrid), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_minorGrid.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                        }
                    }
                    else if (layer == 1 && axis.nvktt == null)
                    {
                        m_rd.mcrmc(global::tcwts.apumd, ref axis.nvktt, qbuht(minorGridPoints, true, axis.m_minorGrid), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_minorGrid.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                    }

                    if (layer == 0)
                    {
                        // On layer 0 with a segment, a clip over the segment is applied before
                        // drawing; mcrid after the draw removes it.
                        if (segment != null)
                        {
                            global::tcwpc clip = m_rd.mcrmw(segment.esqoo, 0.0, ColorRD.White);
                            m_rd.mcrim(clip);
                            global::tcwpc.fdmrr(ref clip);
                        }

                        m_rd.mcrje(axis.nvktr);
                    }
                    else
                    {
                        m_rd.mcrje(axis.nvktt);
                    }

                    if (segment != null)
                    {
                        m_rd.mcrid();
                    }
                }

                if (axis.m_majorGrid != null
                  && axis.m_majorGrid.m_bVisible)
                {
                    // The bounds are widened by half a pixel on each side, so grid lines at
                    // rounded edge positions are kept.
                    PointFloat[] majorGridPoints = qbuev(majorTickPoints, state.hgqfj - 0.5f, state.hgqfk + 0.5f);
                    if (layer == 0 && axis.nvkts == null)
                    {
                        // Custom ticks get per-line colors from ctlmy. They are measured against
                        // the segment width when there is a segment, and against the full width
                        // oapci otherwise.
                        if (axis.m_bCustomTicksEnabled)
                        {
                            int[] gridColors = null;
                            if (segment != null)
                            {
                                gridColors = axis.ctlmy(majorGridPoints, customTickColors, customTickFlags, m_viewXY, oapch, (int)segment.esqoo.Width, axis.m_majorGrid);
                            }
                            else
                            {
                                gridColors = axis.ctlmy(majorGridPoints, customTickColors, customTickFlags, m_viewXY, oapch, oapci, axis.m_majorGrid);
                            }

                            m_rd.mcrmc(global::tcwts.apumd, ref axis.nvkts, qbuht(majorGridPoints, true, axis.m_majorGrid), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, 0, global::tcwti.fjdcd, true, false, gridColors);
                        }
                        else
                        {
                            m_rd.mcrmc(global::tcwts.apumd, ref axis.nvkts, qbuht(majorGridPoints, true, axis.m_majorGrid), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_majorGrid.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                        }
                    }
                    else if (layer == 1 && axis.nvktu == null)
                    {
                        m_rd.mcrmc(global::tcwts.apumd, ref axis.nvktu, qbuht(majorGridPoints, true, axis.m_majorGrid), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_majorGrid.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                    }

                    if (layer == 0)
                    {
                        if (segment != null)
                        {
                            global::tcwpc clip = m_rd.mcrmw(segment.esqoo, 0.0, ColorRD.White);
                            m_rd.mcrim(clip);
                            global::tcwpc.fdmrr(ref clip);
                        }

                        m_rd.mcrje(axis.nvkts);
                        if (segment != null)
                        {
                            m_rd.mcrid();
                        }
                    }
                    else
                    {
                        if (segment != null)
                        {
                            global::tcwpc clip = m_rd.mcrmw(segment.esqoo, 0.0, ColorRD.White);
                            m_rd.mcrim(clip);
                            global::tcwpc.fdmrr(ref clip);
                        }

                        m_rd.mcrje(axis.nvktu);
                        if (segment != null)
                        {
                            m_rd.mcrid();
                        }
                    }
                }
            }

            // hgqfl is reset to the left edge before the bar is drawn.
            state.hgqfl = (int)state.hgqfj;
            if (drawAxis)
            {
                RectangleRD axisRect = default(RectangleRD);

                float nibY = 0f;
                // Bottom alignment puts the bar's top, and the nib's top, on axisY. Center centers
                // both on it, and Top places both above it.
                if (axis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisY;
                    nibY = axisRect.Y;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = axisY - (float)axis.m_dAxisThickness / 2f;
                    nibY = axisY - (float)axis.m_scaleNib.m_size.Height / 2f;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = axisY - (float)axis.m_dAxisThickness;
                    nibY = axisY - (float)axis.m_scaleNib.m_size.Height;
                }

                axisRect.Width = state.hgqfi;
                axisRect.Height = (float)axis.m_dAxisThickness;

                // With a segment, the bar starts at the segment's left and is cut at the right
                // edge. A full-height clip over the segment's span stays active through the tick
                // drawing until mcrid below.
                if (segment != null)
                {
                    axisRect.X = segment.esqoo.Left;
                    if (state.hgqfk < axisRect.Right)
                    {
                        axisRect.Width = state.hgqfk - axisRect.Left;
                    }

                    RectangleRD clipRect = segment.esqoo;
                    clipRect.Y = 0f;
                    clipRect.Height = oapch;
                    global::tcwpc clip = m_rd.mcrmw(clipRect, 0.0, ColorRD.White);
                    m_rd.mcrim(clip);
                    global::tcwpc.fdmrr(ref clip);
                }
                else
                {
                    axisRect.X = oapjn;
                }

                // The bar rectangle is stored in nvksx, then filled with nvkrn.
                axis.nvksx = axisRect;
                m_rd.mcriq(axisRect, axis.nvkrn);

                // When the mouse state matches, scrolling is allowed and highlighting is enabled,
                // a rectangle inset 1 pixel is filled with a color that vhurk derives from nvkrn
                // with 50.0. Simple uses White; Blink uses oapbn and also increments oapcf.
                if ((axis.nvkqy == AxisXYBase.uoujd.mkgwl || axis.nvkuq == AxisXYBase.uoujb.fnisj)
                  && axis.m_bAllowMouseScrolling
                  && highlightEnabled)
                {
                    if (axis.m_mouseHighlight == Highlight.Simple)
                    {
                        m_rd.mcriq(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axis.nvkrn.vhurk(ColorRD.White, 50.0));
                    }
                    else if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        oapcf++;
                        m_rd.mcriq(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axis.nvkrn.vhurk(oapbn, 50.0));
                    }
                }

                // Minor tick lines are not drawn for custom ticks.
                if (minorTickPoints != null && minorTickPoints.Length != 0
                  && axis.m_minorTickStyle != null
                  && axis.m_minorTickStyle.m_bVisible
                  && !axis.m_bCustomTicksEnabled)
                {
                    List<global::tcwpc> minorTickDevices;
                    if (layer == 0)
                    {
                        minorTickDevices = axis.nvktn;
                    }
                    else
                    {
                        minorTickDevices = axis.nvktp;
                    }

                    // The per-layer device list is padded with nulls so that axisIndex is a valid
                    // slot.
                    while (minorTickDevices.Count - 1 < axisIndex)
                    {
                        minorTickDevices.Add(null);
                    }

                    // A cached device is rebuilt when it is missing, or on every call that has a
                    // segment, since the segment changes the clipped lines. The old device is
                    // passed to fdmrp before it is replaced.
                    if (minorTickDevices[axisIndex] == null
                      || segment != null)
                    {
                        PointFloat[] minorTickLines = qbuev(minorTickPoints, state.hgqfj, state.hgqfk);

                        if (minorTickDevices[axisIndex] != null)
                        {
                            global::tcwpc.fdmrp(minorTickDevices[axisIndex]);
                        }

                        minorTickDevices[axisIndex] = m_rd.mcrmc(minorTickLines, true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_minorTickStyle.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                    }

                    m_rd.mcrje(minorTickDevices[axisIndex]);
                }

                if (majorTickPoints != null && majorTickPoints.Length != 0
                  && axis.m_majorTickStyle != null
                  && axis.m_majorTickStyle.m_bVisible)
                {
                    List<global::tcwpc> majorTickDevices;
                    global::tcwpc customTickDevice = null;

                    if (layer == 0)
                    {
                        majorTickDevices = axis.nvkto;
                    }
                    else
                    {
                        majorTickDevices = axis.nvktq;
                    }

                    while (majorTickDevices.Count - 1 < axisIndex)
                    {
                        majorTickDevices.Add(null);
                    }

                    if (majorTickDevices[axisIndex] == null)
                    {
                        PointFloat[] majorTickLines = qbuev(majorTickPoints, state.hgqfj, state.hgqfk);

                        // Custom ticks build a device with per-tick colors into a local variable
                        // that is drawn and then handed to hqdpt. It is never stored in the cache.
                        // Regular ticks reuse the cached device per axisIndex.
                        if (axis.m_bCustomTicksEnabled)
                        {
                            m_rd.mcrmc(global::tcwts.apumd, ref customTickDevice, majorTickLines, true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, 0, global::tcwti.fjdcd, true, false, customTickColors);
                        }
                        else
                        {
                            majorTickDevices[axisIndex] = m_rd.mcrmc(majorTickLines, true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_majorTickStyle.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
                        }
                    }

                    if (axis.m_bCustomTicksEnabled)
                    {
                        m_rd.mcrje(customTickDevice);
                        global::tcwxo.hqdpt(customTickDevice);
                    }
                    else
                    {
                        m_rd.mcrje(majorTickDevices[axisIndex]);
                        global::tcwpc.fdmrp(majorTickDevices);
                    }
                }

                // This removes the segment clip set for the bar and ticks.
                if (segment != null)
                {
                    m_rd.mcrid();
                }

                // Nibs are drawn only when the visible range starts or ends on the axis limits.
                // The comparison also accepts either limit shifted by one full range.
                double axisRange = axis.m_dMaximum - axis.m_dMinimum;
                bool atMinimum = minimum == axis.m_dMinimum || minimum == axis.m_dMinimum + axisRange;
                bool atMaximum = maximum == axis.m_dMaximum || maximum == axis.m_dMaximum + axisRange;

                if (drawScaleNibs && (atMinimum || atMaximum))
                {
                    // The near nib sits at the bar's left end and the far nib at its right end,
                    // both at nibY.
                    RectangleRD nearNib = new RectangleRD(axisRect.X, nibY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                    RectangleRD farNib = new RectangleRD(axisRect.X + axisRect.Width - (float)axis.m_scaleNib.m_size.Width, nibY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                    // On a reversed axis the maximum nib goes to the near end and the minimum nib
                    // to the far end. nvksz always holds the maximum nib and nvksy the minimum
                    // nib.
                    if (axis.m_bReversed)
                    {
                        if (atMaximum)
                        {
                            axis.nvksz = nearNib;
                        }

                        if (atMinimum)
                        {
                            axis.nvksy = farNib;
                        }
                    }
                    else
                    {
                        if (atMaximum)
                        {
                            axis.nvksz = farNib;
                        }

                        if (atMinimum)
                        {
                            axis.nvksy = nearNib;
                        }
                    }

                    // The nib's inset interior uses a color that vhurk derives with Black and
                    // 50.0. A hovered nib switches to White for Simple, or to oapbn for Blink,
                    // which also increments oapcf.
                    ColorRD nibInnerColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.Black, 50.0);
                    if (atMaximum)
                    {
                        m_rd.mcriq(axis.nvksz, axis.m_scaleNib.nvjes);
                        if (axis.nvkqy == AxisXYBase.uoujd.mkgwn
                          || axis.nvkuq == AxisXYBase.uoujb.fnisl)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                oapcf++;
                                nibInnerColor = axis.m_scaleNib.nvjes.vhurk(oapbn, 50.0);
                            }
                        }

                        m_rd.mcriq(new RectangleRD(axis.nvksz.X + 1f, axis.nvksz.Y + 1f, axis.nvksz.Width - 2f, axis.nvksz.Height - 2f), nibInnerColor);
                    }

                    if (atMinimum)
                    {
                        m_rd.mcriq(axis.nvksy, axis.m_scaleNib.nvjes);
                        if (axis.nvkqy == AxisXYBase.uoujd.mkgwm
                          || axis.nvkuq == AxisXYBase.uoujb.fnisk)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axis.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                oapcf++;
                                nibInnerColor = axis.m_scaleNib.nvjes.vhurk(oapbn, 50.0);
                            }
                        }

                        m_rd.mcriq(new RectangleRD(axis.nvksy.X + 1f, axis.nvksy.Y + 1f, axis.nvksy.Width - 2f, axis.nvksy.Height - 2f), nibInnerColor);
                    }
                }

                // A scale break is drawn only when ctlmg reports true for this layer, a segment is
                // given and its index esqon is 0 or more. Breaks with the Empty style are skipped.
                if (axis.ctlmg(layer)
                  && segment != null
                  && 0 <= segment.esqon)
                {
                    ScaleBreak scaleBreak = axis.nvkuo[segment.esqon];
                    if (scaleBreak.m_style != ScaleBreakStyle.Empty)
                    {
                        qbufe(axis, segment, scaleBreak);
                    }
                }
            }

            if (drawTitles)
            {
                float titleY = axisY;
                bool titleAutoPlacement = false;
                if (layout != null)
                {
                    titleAutoPlacement = layout.m_bXAxisTitleAutoplacement;
                }

                // tickExtent is how far ticks reach past the bar: the full length for Far, half
                // for Center and 0 for Near. The larger of the major and minor values is used.
                int tickExtent = 0;
                int majorTickExtent = 0;
                int minorTickExtent = 0;
                if (axis.m_majorTickStyle != null
                  && axis.m_majorTickStyle.m_bVisible)
                {
                    if (axis.m_majorTickStyle.Alignment == Alignment.Far)
                    {
                        majorTickExtent = axis.m_majorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_majorTickStyle.Alignment == Alignment.Center)
                    {
                        majorTickExtent = axis.m_majorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        majorTickExtent = 0;
                    }
                }

                if (axis.m_minorTickStyle != null
                  && axis.m_minorTickStyle.m_bVisible)
                {
                    if (axis.m_minorTickStyle.Alignment == Alignment.Far)
                    {
                        minorTickExtent = axis.m_minorTickStyle.m_iLineLength;
                    }
                    else if (axis.m_minorTickStyle.Alignment == Alignment.Center)
                    {
                        minorTickExtent = axis.m_minorTickStyle.m_iLineLength / 2;
                    }
                    else
                    {
                        minorTickExtent = 0;
                    }
                }

                tickExtent = Math.Max(majorTickExtent, minorTickExtent);

                if (axis.m_title != null
                  && axis.m_title.m_bVisible)
                {
                    axis.m_title.nvjub = RectangleRD.Empty;
                    int titleDistance = axis.m_title.m_iDistanceFromAxis;
                    // Auto placement moves the title clear of the ticks, gap, nvkuj and, when
                    // shown, the labels. For example, thickness 3, tickExtent 8, gap 4, nvkuj 2
                    // and nvkrq 14 give an offset of 28.
                    if (titleAutoPlacement)
                    {
                        int titleOffset = (int)(Math.Max(axis.m_dAxisThickness, (double)tickExtent) + axis.m_dLabelTickGap + axis.nvkuj);
                        if (axis.m_bLabelsVisible)
                            titleOffset += (int)axis.nvkrq;

                        if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            // For Top the offset is reduced by nvjud before being added; Bottom
                            // subtracts the full offset.
                            titleY += titleOffset - axis.m_title.nvjud;
                        }
                        else if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= titleOffset;
                        }

                        // The distance is set to 0 only for the qbufg call. It is restored
                        // afterwards, so the user's setting survives the call.
                        axis.m_title.m_iDistanceFromAxis = 0;
                    }

                    // The title size is measured through oapfv only while nvjtv is empty, and
                    // reused after that.
                    if (axis.m_title.nvjtv == RectangleRD.Empty)
                    {
                        axis.m_title.nvjtv = oapfv(axis.m_title.m_strTitleText, axis.m_title.nvjet);
                    }

                    // qbufg builds the title item, with titleLayouts passed by reference, and the
                    // item is added to titles.
                    global::tcwui titleItem = qbufg(axis, axis.m_title, titleY, ref titleLayouts, false);
                    titles.Add(titleItem);

                    axis.m_title.m_iDistanceFromAxis = titleDistance;

                    // When the view's nvjjj.njfqu refers to this title and its highlight is not
                    // None, the item gets a highlight value from qbuen.
                    if (m_viewXY.nvjjj.njfqu == (object)axis.m_title
                      && axis.m_title.m_mouseHighlight != Highlight.None)
                    {
                        titleItem.fppvs = qbuen(axis.m_title);
                    }

                    // The title rectangle is centered on the point from qbtxw and uses the
                    // measured size. Its integer copy goes to nvjub, and qbuej draws the fill and
                    // border at the title's angle.
                    PointFloat titleCenter = qbtxw(titleItem, oapfv);
                    RectangleRD titleRect = new RectangleRD(titleCenter.X - axis.m_title.nvjtv.Width / 2f, titleCenter.Y - axis.m_title.nvjtv.Height / 2f, axis.m_title.nvjtv.Width, axis.m_title.nvjtv.Height);
                    axis.m_title.nvjub = new RectangleRD((int)titleRect.Left, (int)titleRect.Top, (int)titleRect.Width, (int)titleRect.Height);

                    qbuej(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty,
                      axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.nvjel, axis.m_title.m_border.nvjem, false);
                }

                // Units follow the title steps, with these differences: titleY restarts at axisY,
                // the offset uses nvkuk and the truncated thickness, Top adds the offset without
                // subtracting nvjud, and qbufg gets true.
                if (axis.m_units != null
                  && axis.m_units.m_bVisible)
                {
                    axis.m_units.nvjub = RectangleRD.Empty;
                    titleY = axisY;
                    int unitsDistance = axis.m_units.m_iDistanceFromAxis;
                    if (titleAutoPlacement)
                    {
                        int unitsOffset = (int)(Math.Max((int)axis.m_dAxisThickness, tickExtent) + axis.m_dLabelTickGap + axis.nvkuk);
                        if (axis.m_bLabelsVisible)
                            unitsOffset += (int)axis.nvkrq;

                        if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += unitsOffset;
                        }
                        else if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= unitsOffset;
                        }

                        axis.m_units.m_iDistanceFromAxis = 0;
                    }

                    if (axis.m_units.nvjtv == RectangleRD.Empty)
                    {
                        axis.m_units.nvjtv = oapfv(axis.m_units.m_strTitleText,
                          axis.m_units.nvjet);
                    }

                    global::tcwui unitsItem = qbufg(axis, axis.m_units, titleY,
                      ref titleLayouts, true);
                    titles.Add(unitsItem);

                    // The units distance is restored after layout, as was done for the title.
                    axis.m_units.m_iDistanceFromAxis = unitsDistance;
                    if (m_viewXY.nvjjj.njfqu == (object)axis.m_units
                      && axis.m_units.m_mouseHighlight != Highlight.None)
                    {
                        unitsItem.fppvs = qbuen(axis.m_units);
                    }

                    // The units rectangle is centered on the qbtxw point with its measured size.
                    // Its integer copy is stored in nvjub before qbuej draws it.
                    PointFloat unitsCenter = qbtxw(unitsItem, oapfv);
                    RectangleRD unitsRect = new RectangleRD(unitsCenter.X - axis.m_units.nvjtv.Width / 2f, unitsCenter.Y - axis.m_units.nvjtv.Height / 2f, axis.m_units.nvjtv.Width, axis.m_units.nvjtv.Height);
                    axis.m_units.nvjub = new RectangleRD((int)unitsRect.Left, (int)unitsRect.Top,
                      (int)unitsRect.Width, (int)unitsRect.Height);
                    qbuej(unitsRect, new PointFloat(0.5f, 0.5f),
                      axis.m_units.m_fill, false, RectangleRD.Empty,
                      axis.m_units.m_dAngle, axis.m_units.m_border.m_style,
                      (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.nvjel, axis.m_units.m_border.nvjem, false);
                }
            }
        }
    }
}
