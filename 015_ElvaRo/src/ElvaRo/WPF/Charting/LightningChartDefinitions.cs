/*
 * Renders one horizontal X axis of an XY view. It first places the axis line vertically, works out
 * tick extents and the axis active area, then maps each major tick value to a pixel X, collecting
 * tick segments and queuing value labels into the caller's label list while skipping labels that
 * would overlap. After the tick pass it adds end-point labels through the dkamg helper, builds
 * minor ticks, draws alternating grid strips and minor and major grid lines, then the axis bar
 * with its mouse highlight, tick lines, scale nibs and scale-break gaps, and finally queues the
 * title and units text. Each drawing step has a hardware path through m_rd, which reuses draw data
 * cached on the axis where it exists, and a GDI path through m_rdGDI, which builds and disposes
 * its draw data on every call. The two nested structs hold the locals that the end-point label
 * step shares with the main method by ref.
 */
using System;
using System.Collections.Generic;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Views.ViewXY;

namespace ElvaRo.WPF.Charting
{
    public sealed partial class LightningChart
    {
        /// <summary>
        /// Draws one axis for one layer (0 or 1). Layer 1 uses the axis's second visible-range page
        /// and its second set of caches. When segment is given, the drawing is limited to that
        /// scale-break segment's DrawRectangle. Value labels, title labels and rendered titles are
        /// appended to the caller's lists rather than drawn here, so the caller decides when that
        /// text is drawn. The hardware flag picks m_rd or m_rdGDI for every draw call.
        /// </summary>
        private void RenderAxisX(AxisX axis, int layer, int segmentIndex, float graphTop, float graphHeight, int axisIndex, double minimum, double maximum, bool highlightEnabled, bool drawScaleNibs, bool drawAxis, bool drawGrid, bool drawTitles, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> labels, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> titleLabels, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> renderedTitles, bool hardware = true, AxisRange segment = null)
        {
            // The state struct is passed by ref to labelState.rbkly further down, so any label
            // text or width written there is seen back here. Its fields are filled before the
            // visibility check, which costs nothing when the method returns early.
            LightningChart.dkamf state = default;
            state.rbklc = axis;
            state.rbkld = minimum;
            state.rbkle = maximum;
            state.rbkli = drawAxis;
            // An invisible axis returns before any drawing. Its active area, label lists and
            // cached draw data stay as they were.
            if (!axis.m_bVisible)
            {
                return;
            }
            // Paired with the axis.rbqkp call at the very end, which takes a different argument.
            // The invisible-axis return above skips both calls.
            axis.rbqkp(global::tawgm.rbqwg(81262));
            if (hardware)
            {
                // The cull mode is set only for the hardware renderer. The GDI path has no
                // equivalent step.
                m_rd.SetRenderState<Cull>(global::ElvaRo.RenderingDefinitions.RenderState.CullMode, Cull.CounterClockwise);
            }
            AxisLayout axisLayout = m_viewXY.m_axisLayout;
            XAxisAutoPlacement autoPlacement = XAxisAutoPlacement.Off;
            if (axisLayout != null)
            {
                autoPlacement = axisLayout.m_XAxisAutoPlacement;
            }
            // With auto placement off, the axis Y is graphTop plus its percent position of
            // graphHeight, truncated to a whole pixel. Example: graphTop 40, graphHeight 300 and
            // 50% give 190. With any auto placement the axis sits at graphTop.
            float axisY = (int)(autoPlacement == XAxisAutoPlacement.Off ? graphTop + (float)(axis.m_dPositionInPercents / 100d * graphHeight) : graphTop);

            int majorTickLength = 0;
            int minorTickLength = 0;
            int labelTickGap = (int)axis.m_dLabelTickGap;
            // These stay null unless custom ticks fill them or a visible-range page supplies major
            // ticks. When tickValues stays null, the tick count is 0 and the whole label and grid
            // block is skipped.
            double[] tickValues = null;
            bool[] customTickFlags = null;
            double[] customTickLengths = null;
            int[] customTickColors = null;
            double maxCustomTickLength = 0d;
            // UpdateSortedCustomAxisTickList runs before GetCustomTickValues so that the custom tick values collected next see its
            // result.
            if (axis.m_bCustomTicksEnabled && axis.m_bCustomTicksSortPending)
            {
                axis.UpdateSortedCustomAxisTickList();
            }
            if (axis.m_bCustomTicksEnabled)
            {
                // GetCustomTickValues returns the custom tick values for the current range.
                // Through its ref parameters it also fills the per-tick flags, lengths and
                // colours, plus the longest custom tick length.
                tickValues = axis.GetCustomTickValues(state.rbkld, state.rbkle, ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, state.rbkli, ref maxCustomTickLength);
            }
            // With custom ticks, the major tick length is the longest custom tick, so every custom
            // tick fits inside the same extent. An invisible major tick style forces the length to
            // 0 whatever the source. A zero length also means the ticks add nothing to the active
            // area height below.
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_bCustomTicksEnabled)
                {
                    majorTickLength = (int)maxCustomTickLength;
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
            // The minor tick length stays 0 unless the style exists and is visible.
            if (axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
            {
                minorTickLength = axis.m_minorTickStyle.m_iLineLength;
            }

            // Shifts the axis bar relative to axisY. Top alignment moves it up by the full
            // thickness, Center by half, and Bottom leaves it at axisY. Example: thickness 5 gives
            // -5 for Top and -2 for Center, since the half is truncated.
            int alignmentOffset = 0;
            if (axis.m_enumAlignment == AlignmentVertical.Top)
            {
                alignmentOffset = (int)(-axis.m_dAxisThickness);
            }
            else if (axis.m_enumAlignment == AlignmentVertical.Center)
            {
                alignmentOffset = (int)(-axis.m_dAxisThickness / 2d);
            }

            // state.rbklf starts as the full graph width. When a segment is given, it is replaced
            // further down by the segment's width.
            state.rbklf = GetGraphWidth();
            // The active area spans the whole graph width starting at rbjex, even when only one
            // segment is drawn.
            axis.m_rectAxisActiveArea.X = rbjex;
            axis.m_rectAxisActiveArea.Width = state.rbklf;
            if (axis.m_bLabelsVisible)
            {
                // MeasureAxisSize runs only while the maximum label size is still unset (0 or
                // less), so label measurement is not repeated on every frame.
                if (axis.m_fValueLabelMaxSize <= 0f)
                {
                    axis.MeasureAxisSize(axisLayout, axisIndex, state.rbkld, state.rbkle, rbjbe, state.rbklf);
                }
                // Height = thickness + gap on both sides of the labels + tallest label. Example:
                // thickness 3, gap 4, label 12 gives 23. Without labels only the thickness and one
                // gap count. The two Math.Max calls then make sure the area is never shorter than
                // either tick length.
                axis.m_rectAxisActiveArea.Height = (int)(axis.m_dAxisThickness + 2d * axis.m_dLabelTickGap + axis.m_fValueLabelMaxSize);
            }
            else
            {
                axis.m_rectAxisActiveArea.Height = (int)(axis.m_dAxisThickness + axis.m_dLabelTickGap);
            }
            axis.m_rectAxisActiveArea.Height = Math.Max(axis.m_rectAxisActiveArea.Height, majorTickLength);
            axis.m_rectAxisActiveArea.Height = Math.Max(axis.m_rectAxisActiveArea.Height, minorTickLength);

            // Three placements. The default (Far) starts the major ticks at the top edge of the
            // axis bar and extends them downward. Center centres them on the bar's midline. Near
            // ends them at the bar's bottom edge, so they extend upward. Example: axisY 340,
            // offset 0, thickness 3, length 8 gives tops of 340, 337 (340-4+1) and 335 (340-8+3).
            float majorTickTop = axisY + alignmentOffset;
            if (axis.m_majorTickStyle != null)
            {
                if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    majorTickTop = axisY - majorTickLength / 2 + alignmentOffset + (int)(axis.m_dAxisThickness / 2d);
                    axis.m_rectAxisActiveArea.Y = (int)majorTickTop;
                }
                else if (axis.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    majorTickTop = axisY - majorTickLength + alignmentOffset + (int)axis.m_dAxisThickness;
                    // With Near ticks the active area is placed entirely above axisY, extending up
                    // by its full height.
                    axis.m_rectAxisActiveArea.Y = (int)axisY - axis.m_rectAxisActiveArea.Height;
                }
                else
                {
                    axis.m_rectAxisActiveArea.Y = (int)majorTickTop;
                }
            }
            else
            {
                // With no major tick style, majorTickLength is 0. The top therefore stays axisY +
                // alignmentOffset both before and after this step, and the area Y matches it.
                axis.m_rectAxisActiveArea.Y = (int)majorTickTop;
                majorTickTop = axisY - majorTickLength + alignmentOffset;
            }
            float majorTickBottom = majorTickTop + majorTickLength;

            // The label base line defaults to axisY. Near labels sit labelTickGap above the tick
            // tops, and Far labels sit labelTickGap below the tick bottoms.
            state.rbklm = axisY;
            if (axis.m_enumLabelsPos == Alignment.Near)
            {
                state.rbklm = majorTickTop - labelTickGap;
            }
            if (axis.m_enumLabelsPos == Alignment.Far)
            {
                state.rbklm = majorTickBottom + labelTickGap;
            }

            // Minor ticks follow the same Center/Near/Far placement as the major ticks, using
            // their own length. They do not change the active area.
            float minorTickTop = axisY + alignmentOffset;
            if (axis.m_minorTickStyle != null)
            {
                if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    minorTickTop = axisY - minorTickLength / 2 + alignmentOffset + (int)(axis.m_dAxisThickness / 2d);
                }
                else if (axis.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    minorTickTop = axisY - minorTickLength + alignmentOffset + (int)axis.m_dAxisThickness;
                }
            }
            float minorTickBottom = minorTickTop + minorTickLength;

            string valueFormat;
            // Page 0 settings are used for both layers. They supply the XFactor for value-to-pixel
            // mapping and the MinStep for automatic label formats.
            AxisPageSettings segmentInfo = axis.m_segments.PageSettings0;
            // Without custom ticks, the major ticks come from the visible range at the layer's
            // visible-range index. Layer 1 reads page 1 only when that list has entries; otherwise
            // tickValues stays null and no ticks, labels or grid are drawn for it.
            if (layer == 0)
            {
                if (!axis.m_bCustomTicksEnabled)
                {
                    tickValues = axis.m_segments.ListVisibleRangePage0[axis.m_iVisibleRangeIndex0].MajorTicks;
                }
            }
            else if (!axis.m_bCustomTicksEnabled && 0 < axis.m_segments.ListVisibleRangePage1.Count)
            {
                tickValues = axis.m_segments.ListVisibleRangePage1[axis.m_iVisibleRangeIndex1].MajorTicks;
            }
            valueFormat = axis.rbqls;
            state.rbklk = axis.rbqlt;
            bool isLogarithmic = axis.m_scaleType == ScaleType.Logarithmic;
            // The horizontal drawing span is from rbjex to rbixd minus rbjez. Ticks, labels and
            // grid lines are limited to it.
            state.rbklg = rbjex;
            state.rbklh = rbixd - rbjez;
            // For a segment, the left edge is the segment's left. The right edge is the smaller of
            // the graph's right edge and the segment's right + 0.5, truncated, and the width
            // becomes their difference. Example: graph right 900, segment 300 to 600.2 gives a
            // right edge of 600 and a width of 300.
            if (segment != null)
            {
                state.rbklg = (int)segment.DrawRectangle.Left;
                state.rbklh = (int)(state.rbklh < segment.DrawRectangle.Right ? state.rbklh : segment.DrawRectangle.Right + 0.5f);
                state.rbklf = (int)(state.rbklh - state.rbklg);
            }

            int tickCount = 0;
            if (tickValues != null)
            {
                tickCount = tickValues.Length;
            }
            // Each major tick takes two consecutive points, its top and its bottom. Tick i is
            // therefore at indices 2i and 2i+1, a layout that the strip and grid code below rely
            // on.
            PointFloat[] majorTickPoints = new PointFloat[tickCount * 2];
            bool reversed = axis.m_bReversed;
            PointFloat[] minorTickPoints = null;

            // Everything label- and grid-related needs at least one tick. The axis bar, nibs and
            // titles further down are drawn even when there are none.
            if (tickCount >= 1)
            {
                LightningChart.dkamg labelState = new LightningChart.dkamg();
                labelState.rbkls = default(global::ElvaRo.RenderingDefinitions.PointFloat);
                labelState.rbklt = axis.m_labelsFont;
                labelState.rbklu = axis.m_labelsFontColor;
                labelState.rbklv = RectangleRD.Empty;
                labelState.rbklq = 0;
                labelState.rbklr = 0;
                int labelCount = 0;
                if (valueFormat != axis.rbqls)
                {
                    valueFormat = axis.rbqls;
                }
                if (state.rbklk != axis.rbqlt)
                {
                    state.rbklk = axis.rbqlt;
                }
                // When IsLabelTimeFormat() is true, a missing format is filled into state.rbklk, otherwise
                // into valueFormat. The divider from CalculateAutolabelsFormat is not used here.
                if (axis.IsLabelTimeFormat())
                {
                    if (string.IsNullOrEmpty(state.rbklk))
                    {
                        string format = "";
                        double divider = 1d;
                        axis.CalculateAutolabelsFormat(axis.m_segments.PageSettings0.MinStep, ref format, ref divider, double.NaN);
                        state.rbklk = format;
                    }
                }
                else if (string.IsNullOrEmpty(valueFormat))
                {
                    string format = "";
                    double divider = 1d;
                    axis.CalculateAutolabelsFormat(axis.m_segments.PageSettings0.MinStep, ref format, ref divider, double.NaN);
                    valueFormat = format;
                }
                // CalcLabelInterval returns how many ticks lie between labelled ticks. Through its
                // ref parameters it fills the character count and pixel width of a measured label.
                // Their ratio later estimates any label's width from its length.
                int labelStep = CalcLabelInterval(axis, state.rbkld, state.rbkle, valueFormat, state.rbklk, tickValues, tickCount, labelState.rbklt, rbjbe, ref labelState.rbklq, ref labelState.rbklr);
                // lastLabelEdge tracks the far edge of the most recently accepted label. It starts
                // half of axis.rbqar before the left edge, or past the right edge (or the
                // segment's right) when reversed, so the first candidate label always clears it.
                int lastLabelEdge = -axis.rbqar / 2;
                if (reversed)
                {
                    if (segment != null)
                    {
                        lastLabelEdge = (int)(segment.DrawRectangle.Right + axis.rbqar / 2);
                    }
                    else
                    {
                        lastLabelEdge = rbixd + axis.rbqar / 2;
                    }
                }
                // Every in-range label is shown only when custom ticks are used with division
                // reduction turned off. Otherwise labels are thinned by the overlap tests.
                bool showAllLabels = axis.m_bCustomTicksEnabled && !axis.m_bDivisionReduction;
                // rbkln is the minimum pixel gap required between neighbouring labels in the
                // overlap tests below.
                labelState.rbkln = 4;
                labelState.rbklo = segmentInfo.XFactor;
                int pointIndex = 0;
                // Label widths are measured again whenever the cached list is missing or its count
                // no longer matches the tick count.
                if (axis.m_listLabelWidths == null || axis.m_listLabelWidths.Count != tickCount)
                {
                    axis.MeasureLabelWidths(tickValues, segmentInfo);
                }
                // Half the width of the first label with a positive estimated width is used for
                // every later label. This assumes labels of roughly equal width.
                int halfLabelWidth = 0;
                for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
                {
                    double tickValue = tickValues[tickIndex];
                    // ValueToCoordInSegment maps the value into [left, right] using the
                    // log-clamped range ends and the XFactor. The result is rounded to a whole
                    // pixel, and the same rounded X is used for the tick line and its label.
                    labelState.rbgxl = (float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), tickValue, labelState.rbklo, state.rbklf, state.rbklg, state.rbklh);
                    labelState.rbklp = MathRoutines.RoundToInt(labelState.rbgxl);
                    majorTickPoints[pointIndex].X = labelState.rbklp;
                    majorTickPoints[pointIndex].Y = majorTickTop;
                    majorTickPoints[pointIndex + 1].X = labelState.rbklp;
                    // A custom tick shorter than the longest one is shortened from the bottom.
                    // Example: longest 10, this tick 6, majorTickBottom 350 gives an end point at
                    // 346.
                    if (axis.m_bCustomTicksEnabled && customTickLengths.Length != 0)
                    {
                        majorTickPoints[pointIndex + 1].Y = majorTickBottom - (majorTickLength - (float)customTickLengths[tickIndex]);
                    }
                    else
                    {
                        majorTickPoints[pointIndex + 1].Y = majorTickBottom;
                    }
                    // Labels are considered only when the axis is drawn, labels are visible and
                    // the value lies inside [minimum, maximum] inclusive. labelCount counts these
                    // candidates even when the overlap tests later drop them.
                    if (state.rbkli && axis.m_bLabelsVisible && state.rbkld <= tickValue && tickValue <= state.rbkle)
                    {
                        labelCount++;
                        bool formatted;
                        state.rbklj = axis.FormatAxisValue(tickValue, state.rbklk, valueFormat, out formatted);
                        if (!string.IsNullOrEmpty(state.rbklj))
                        {
                            if (0 < labelState.rbklq)
                            {
                                // The width estimate is the text length times the measured pixels
                                // per character. Example: "12.5" with a 30-pixel, 5-character
                                // sample gives 4*30/5 = 24. With no measured sample (character
                                // count 0) the width is 0 and the label is skipped.
                                state.rbkll = (int)(state.rbklj.Length * (float)labelState.rbklr / labelState.rbklq);
                            }
                            else
                            {
                                state.rbkll = 0;
                            }
                            if (state.rbkll > 0)
                            {
                                if (halfLabelWidth == 0)
                                {
                                    halfLabelWidth = state.rbkll / 2;
                                }
                                bool drawLabel = false;
                                // For custom ticks, the first tick is always labelled. Each later
                                // one is labelled only if it clears the previous accepted label by
                                // the gap; this test is against lastLabelEdge with one pixel of
                                // slack.
                                if (axis.m_bCustomTicksEnabled)
                                {
                                    if (showAllLabels || tickIndex == 0)
                                    {
                                        drawLabel = true;
                                    }
                                    else if (reversed)
                                    {
                                        // On a reversed axis, labels advance leftward, so the
                                        // candidate's right edge plus the gap must lie left of the
                                        // last label's left edge. Example: X 200, half width 12,
                                        // gap 4 passes only when 216 < lastLabelEdge + 1.
                                        if (labelState.rbklp + halfLabelWidth + labelState.rbkln < lastLabelEdge + 1)
                                        {
                                            drawLabel = true;
                                        }
                                    }
                                    else if (lastLabelEdge - 1 < labelState.rbklp - halfLabelWidth - labelState.rbkln)
                                    {
                                        drawLabel = true;
                                    }
                                    // An accepted label moves lastLabelEdge to its own far side:
                                    // its left edge when reversed, its right edge otherwise.
                                    if (drawLabel)
                                    {
                                        if (reversed)
                                        {
                                            lastLabelEdge = labelState.rbklp - halfLabelWidth;
                                        }
                                        else
                                        {
                                            lastLabelEdge = labelState.rbklp + halfLabelWidth;
                                        }
                                    }
                                }
                                else if (showAllLabels || tickIndex % labelStep == 0 || tickIndex == tickCount - 1 && labelStep == 1)
                                {
                                    // Reached only for every labelStep-th tick, or for the last
                                    // tick when labelStep is 1. Example: labelStep 3 tries ticks
                                    // 0, 3, 6, … and each of those must still pass the overlap
                                    // test unless all labels are shown.
                                    if (showAllLabels)
                                    {
                                        drawLabel = true;
                                        if (axis.m_bReversed)
                                        {
                                            lastLabelEdge = labelState.rbklp - halfLabelWidth;
                                        }
                                        else
                                        {
                                            lastLabelEdge = labelState.rbklp + halfLabelWidth;
                                        }
                                    }
                                    else if (axis.m_bReversed)
                                    {
                                        // The same overlap rule as for custom ticks, but with a
                                        // strict comparison and no one-pixel slack.
                                        if (labelState.rbklp + halfLabelWidth + labelState.rbkln < lastLabelEdge)
                                        {
                                            drawLabel = true;
                                            lastLabelEdge = labelState.rbklp - halfLabelWidth;
                                        }
                                    }
                                    else if (lastLabelEdge < labelState.rbklp - halfLabelWidth - labelState.rbkln)
                                    {
                                        drawLabel = true;
                                        lastLabelEdge = labelState.rbklp + halfLabelWidth;
                                    }
                                }
                                // An accepted label is queued only if its X lies within the
                                // drawing span, with one pixel of tolerance on each side. This
                                // keeps segment labels from spilling into neighbouring segments.
                                if (drawLabel && state.rbklg <= labelState.rbklp + 1 && labelState.rbklp - 1 <= state.rbklh)
                                {
                                    labelState.rbkls.X = labelState.rbklp;
                                    labelState.rbkls.Y = MathRoutines.RoundToInt(state.rbklm);
                                    if (axis.m_bLabelsVisible)
                                    {
                                        labels.Add(new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_majorTickStyle, axis.m_title, state.rbklj, labelState.rbkls, labelState.rbklt, labelState.rbklu, global::ElvaRo.RenderingDefinitions.Alignment.Center, (global::ElvaRo.RenderingDefinitions.Alignment)axis.m_enumLabelsPos, axis.m_dLabelsAngle, ref labelState.rbklv));
                                    }
                                }
                            }
                        }
                    }
                    // The point index advances by two on every tick, labelled or not, so the
                    // points stay paired with tickValues.
                    pointIndex += 2;
                }

                // A threshold of -1 or below disables the limit. Otherwise end-point labels appear
                // only while fewer candidate labels than the threshold were found. Example:
                // threshold 3 with 2 labels allows them.
                bool endPointLabelsAllowed = axis.m_iEndPointMajorTickThreshold > -1 ? labelCount < axis.m_iEndPointMajorTickThreshold : true;
                if ((state.rbkli && axis.m_bLabelsVisible && axis.m_bEndPointLabelsVisible) & endPointLabelsAllowed)
                {
                    // A minimum end-point label is tried when no tick label was in range or the
                    // range minimum lies before the first tick. The first entry of the label list
                    // is passed as its neighbour, together with rbklw as the ordering test.
                    if (labelCount == 0 || state.rbkld < tickValues[0])
                    {
                        int firstIndex = labels.Count > 0 ? 0 : -1;
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem firstLabel = firstIndex >= 0 ? labels[firstIndex] : null;
                        labelState.rbkly(state.rbkld, firstLabel, firstIndex, new Func<double, double, double, double, bool>(labelState.rbklw), ref labels, ref state);
                    }
                    // The maximum end-point label mirrors this: it is tried when the range maximum
                    // lies beyond the last tick, with the list's last entry as its neighbour and
                    // rbklx as the test.
                    if (labelCount == 0 || state.rbkle > tickValues[tickValues.Length - 1])
                    {
                        int lastIndex = labels.Count - 1;
                        global::ElvaRo.RenderingDefinitions.BatchTextDrawItem lastLabel = lastIndex >= 0 ? labels[lastIndex] : null;
                        labelState.rbkly(state.rbkle, lastLabel, lastIndex, new Func<double, double, double, double, bool>(labelState.rbklx), ref labels, ref state);
                    }
                }

                double[] logMinorValues = null;
                // Minor tick points are built when either the minor grid or the minor ticks are
                // visible, because both are drawn from the same point array.
                if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible || axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible)
                {
                    if (tickCount > 0)
                    {
                        if (isLogarithmic)
                        {
                            // On a log axis, the minor ticks are derived from the pixel
                            // coordinates of the major ticks and the log base. The minor values
                            // are also returned so that minor labels can be written below.
                            minorTickPoints = MakeMinorTicksFromMajorTickCoordsLog(majorTickPoints.ToRenderingType(), tickValues, true, axis.m_iMinorDivCount, (float)minorTickTop, (float)minorTickBottom, state.rbklg, state.rbklh, reversed, axis.m_dLogBase, axis, out logMinorValues).ToChartType();
                        }
                        else
                        {
                            // On a linear axis, the minor ticks are derived from the major tick
                            // values, using the same range, XFactor and edges as the major ticks.
                            minorTickPoints = MakeMinorTicksFromMajorTickValuesLinear(tickValues, axis, state.rbkld, state.rbkle, labelState.rbklo, state.rbklf, (float)minorTickTop, (float)minorTickBottom, state.rbklg, state.rbklh).ToChartType();
                        }
                    }
                }
                // Text for log minor ticks is added only when the axis is drawn on a log scale,
                // minor points exist, the label list holds no more entries than the end-point
                // threshold, and end-point labels are visible.
                if (state.rbkli & isLogarithmic && minorTickPoints != null && minorTickPoints.Length != 0 && labels.Count <= axis.m_iEndPointMajorTickThreshold && axis.m_bEndPointLabelsVisible)
                {
                    labelState.rbkls.Y = state.rbklm;
                    AddMinorTickText(state.rbklk, labelState.rbkls.ToChartType(), labelState.rbklt, labelState.rbklu, labelState.rbklv, 2, majorTickPoints, minorTickPoints, logMinorValues, labels, axis, axis.m_title, global::ElvaRo.RenderingDefinitions.Alignment.Center, (global::ElvaRo.RenderingDefinitions.Alignment)axis.m_enumLabelsPos);
                }

                int majorPointCount = majorTickPoints.Length;
                // Alternating grid strips belong only to the layout's grid axis and only when the
                // grid is drawn. The layout's strip setting must also include X.
                if ((axisLayout != null && axisIndex == axisLayout.m_iXGridAxisIndex) & drawGrid)
                {
                    if (axisLayout.m_axisGridStrips == XYAxisGridStrips.Both || axisLayout.m_axisGridStrips == XYAxisGridStrips.X)
                    {
                        if (axis.m_bCustomTicksEnabled)
                        {
                            // Custom ticks form strips from consecutive pairs (0-1, 2-3, …); a
                            // last unpaired tick gets none. If both ends are visible tick values,
                            // the strip spans them. If only the start is visible, it runs to the
                            // axis maximum; if only the end is, it runs from the axis minimum.
                            // Example: 10, 20, 30, 40, 50 gives strips 10-20 and 30-40.
                            int customTickCount = axis.m_listSortedCustomAxisTicks.Count;
                            if (customTickCount > 1)
                            {
                                // rbjeo is a shared rectangle list, cleared before each refill so
                                // that strips from an earlier axis or frame are not drawn again.
                                rbjeo.Clear();
                                for (int customIndex = 0; customIndex < customTickCount; customIndex++)
                                {
                                    CustomAxisTick startTick = axis.m_listSortedCustomAxisTicks[customIndex];
                                    float startX = MathRoutines.RoundToInt((float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), startTick.m_dValue, labelState.rbklo, state.rbklf, state.rbklg, state.rbklh));
                                    // The index is advanced here and again by the loop, so each
                                    // pass takes one pair of ticks.
                                    customIndex++;
                                    if (customIndex < customTickCount)
                                    {
                                        CustomAxisTick endTick = axis.m_listSortedCustomAxisTicks[customIndex];
                                        float endX = MathRoutines.RoundToInt((float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), endTick.m_dValue, labelState.rbklo, state.rbklf, state.rbklg, state.rbklh));
                                        float stripStart = 0f;
                                        float stripEnd = 0f;
                                        bool hasStrip = false;
                                        if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, startTick.m_dValue) && global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startX;
                                            stripEnd = endX;
                                            hasStrip = true;
                                        }
                                        else if (global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, startTick.m_dValue) && !global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startX;
                                            stripEnd = MathRoutines.RoundToInt((float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), axis.m_dMaximum, labelState.rbklo, state.rbklf, state.rbklg, state.rbklh));
                                            hasStrip = true;
                                        }
                                        else if (!global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, startTick.m_dValue) && global::ElvaRo.Common.InternalExtensions.InternalExtensions.Contains<double>(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = MathRoutines.RoundToInt((float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), axis.m_dMinimum, labelState.rbklo, state.rbklf, state.rbklg, state.rbklh));
                                            stripEnd = endX;
                                            hasStrip = true;
                                        }
                                        if (hasStrip)
                                        {
                                            RectangleRD strip = default(RectangleRD);
                                            // Strips span vertically from rbjey down to rbixc
                                            // minus rbjfa, which is the same vertical extent used
                                            // for the strip clip rectangle below.
                                            strip.Y = rbjey;
                                            strip.Height = rbixc - rbjfa - rbjey;
                                            strip.Width = Math.Abs(stripStart - stripEnd);
                                            strip.X = Math.Min(stripStart, stripEnd);
                                            rbjeo.Add(strip);
                                        }
                                    }
                                }
                            }
                        }
                        else if (2 < majorPointCount)
                        {
                            // This branch needs more than two points, meaning at least two ticks,
                            // because the stripe period and the spacing come from the first two
                            // ticks.
                            int valueIndex = 0;
                            int valueCount = tickValues.Length;
                            // m_dGridFillStartValue is replaced by successive tick values for as long as it is 0
                            // or ChartTools.rbimf is true for it. The phase test below therefore
                            // always compares against a real tick value when there is one.
                            while ((ChartTools.IsNaN(axis.m_dGridFillStartValue) || axis.m_dGridFillStartValue == 0d) && valueIndex < valueCount)
                            {
                                axis.m_dGridFillStartValue = tickValues[valueIndex++];
                            }
                            double stripPeriod = (tickValues[1] - tickValues[0]) * 2d;
                            int startPoint = 0;
                            // Stripe phase check. The stripe period is two tick intervals, and
                            // axis.m_dGridFillStartValue holds the tick that a shaded stripe starts from, kept on
                            // the axis between calls. If the first tick's remainder within the
                            // period differs from m_dGridFillStartValue's remainder by more than period/8, the
                            // first tick is off phase and striping starts one tick later. Example:
                            // ticks 20, 30, 40 give a period of 20. With m_dGridFillStartValue = 10 the remainders
                            // 0 and 10 differ by more than 2.5, so m_dGridFillStartValue becomes 30 and startPoint
                            // becomes 2. The period/8 margin absorbs rounding in the % results.
                            if (stripPeriod / 8d < Math.Abs(Math.Abs(tickValues[0] % stripPeriod) - Math.Abs(axis.m_dGridFillStartValue % stripPeriod)))
                            {
                                axis.m_dGridFillStartValue = tickValues[1];
                                startPoint = 2;
                            }
                            else
                            {
                                axis.m_dGridFillStartValue = tickValues[0];
                            }
                            RectangleRD strip = default(RectangleRD);
                            strip.Y = rbjey;
                            strip.Height = rbixc - rbjfa - rbjey;
                            int point = startPoint;
                            rbjeo.Clear();
                            float left = (int)state.rbklg;
                            float right = (int)state.rbklh;
                            int pointCount = majorTickPoints.Length;
                            // The strip starts as a zero-width rectangle at the second tick, which
                            // feeds the first loop test. tickSpacing is the pixel distance between
                            // the first two ticks, and direction flips the extrapolation on
                            // reversed axes.
                            strip.X = majorTickPoints[2].X;
                            float tickSpacing = Math.Abs(majorTickPoints[0].X - majorTickPoints[2].X);
                            float direction = reversed ? -1f : 1f;
                            // Each pass steps four points, that is two ticks, and adds the strip
                            // that ends at the current tick. Past the last tick, strips are
                            // extrapolated from the previous one. Example: ticks at X 100, 150,
                            // 200, 250 (8 points), start 0: strips 50-100, 150-200, then point 8
                            // gives 250-300. Point 12 exceeds pointCount+2 and stops the loop. The
                            // loop also stops once a strip leaves [left, right].
                            for (; left <= strip.X + strip.Width && (right >= strip.X && point <= pointCount + 2); point += 4)
                            {
                                float stripStart = 0f;
                                float stripEnd = 0f;
                                // A point past the array ends its strip two spacings beyond the
                                // previous strip's far side. Below index 2, or past the array, the
                                // start is one spacing back from the end instead of the previous
                                // tick.
                                stripEnd = point < pointCount ? majorTickPoints[point].X : strip.X + (strip.Width + 2f * tickSpacing) * direction;
                                stripStart = point < 2 || point > pointCount ? stripEnd - tickSpacing * direction : majorTickPoints[point - 2].X;
                                strip.Width = Math.Abs(stripEnd - stripStart);
                                strip.X = Math.Min(stripStart, stripEnd);
                                rbjeo.Add(strip);
                            }
                        }
                        // Strips are clipped to the segment or to the plot rectangle, drawn in the
                        // grid colour, and then the earlier clip rectangle is restored, so later
                        // drawing is not affected.
                        if (0 < rbjeo.Count)
                        {
                            if (hardware)
                            {
                                RectangleRD previousClip = m_rd.GetClipRect();
                                if (segment != null)
                                {
                                    m_rd.SetClipRect(segment.DrawRectangle);
                                }
                                else
                                {
                                    m_rd.SetClipRect(new RectangleRD((float)rbjex, (float)rbjey, (float)state.rbklf, (float)(rbixc - rbjey - rbjfa)));
                                }
                                global::ElvaRo.RenderingEngine.DrawData strips = m_rd.MakeRectListDrawData(rbjeo.ToArray(), axis.m_colorGrid, axis.m_colorGrid, global::ElvaRo.RenderingDefinitions.Direction.None, 0f, axis.m_colorGrid);
                                m_rd.DrawWithDrawData(strips);
                                m_rd.SetClipRect(previousClip);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(strips);
                            }
                            else
                            {
                                RectangleRD previousClip = m_rdGDI.GetClipRect();
                                if (segment != null)
                                {
                                    m_rdGDI.SetClipRect(segment.DrawRectangle);
                                }
                                else
                                {
                                    m_rdGDI.SetClipRect(new RectangleRD((float)rbjex, (float)rbjey, (float)state.rbklf, (float)(rbixc - rbjey - rbjfa)));
                                }
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi strips = m_rdGDI.MakeRectListDrawData(rbjeo.ToArray(), axis.m_colorGrid, axis.m_colorGrid, global::ElvaRo.RenderingDefinitions.Direction.None, 0f, axis.m_colorGrid);
                                m_rdGDI.DrawWithDrawData(strips, true);
                                m_rdGDI.SetClipRect(previousClip);
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(strips);
                            }
                        }
                    }
                }

                if (drawGrid)
                {
                    // The minor grid is skipped for custom ticks. Its points are limited to the
                    // drawing span first, and LimitPointsX drops or trims lines outside it.
                    if (axis.m_minorGrid != null && axis.m_minorGrid.m_bVisible && !axis.m_bCustomTicksEnabled)
                    {
                        PointFloat[] minorGridPoints = LimitPointsX(minorTickPoints, state.rbklg, state.rbklh);
                        if (layer == 0)
                        {
                            // When scale breaks fall in range, the cached layer-0 minor grid is
                            // discarded so it is rebuilt for this segment's geometry. Without
                            // that, one segment's grid would be reused for the others.
                            if (axis.HasScaleBreaksInRange(layer))
                            {
                                global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref axis.m_ddMinorGrid0);
                            }
                            if (hardware)
                            {
                                // The hardware minor grid is built once and kept on the axis.
                                // Later calls only redraw it, so it is rebuilt only after the
                                // cache has been cleared.
                                if (axis.m_ddMinorGrid0 == null)
                                {
                                    m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_ddMinorGrid0, GenerateSolidGridLinesData(minorGridPoints.ToRenderingType(), true, axis.m_minorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePatternDense(axis.m_minorGrid.m_enumPattern), axis.m_minorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
                                }
                                // For a segment, the segment rectangle is written to the stencil
                                // so the grid is clipped to it. The stencil is switched off after
                                // the layer branches.
                                if (segment != null)
                                {
                                    global::ElvaRo.RenderingEngine.DrawData clip = m_rd.MakeRectangleRotatedDrawData(segment.DrawRectangle, 0d, ColorRD.White);
                                    m_rd.DrawDataAsStencil(clip);
                                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clip);
                                }
                                m_rd.DrawWithDrawData(axis.m_ddMinorGrid0);
                            }
                            else
                            {
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi minorGrid = m_rdGDI.MakeLineDrawData(GenerateSolidGridLinesData(minorGridPoints.ToRenderingType(), true, axis.m_minorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(axis.m_minorGrid.m_enumPattern), axis.m_minorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                if (segment != null)
                                {
                                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clip = m_rdGDI.MakeRectangle(segment.DrawRectangle, 0d, ColorRD.White, ColorRD.White, 0d);
                                    m_rdGDI.DrawDataAsStencil(clip);
                                    m_rdGDI.ApplyStencil();
                                    clip.Dispose();
                                }
                                m_rdGDI.DrawWithDrawData(minorGrid, true);
                                minorGrid.Dispose();
                            }
                        }
                        else if (layer == 1)
                        {
                            // Layer 1 has its own minor-grid cache. It gets no scale-break reset
                            // and no stencil clip in this branch.
                            if (hardware)
                            {
                                if (axis.m_ddMinorGrid1 == null)
                                {
                                    m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_ddMinorGrid1, GenerateSolidGridLinesData(minorGridPoints.ToRenderingType(), true, axis.m_minorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePatternDense(axis.m_minorGrid.m_enumPattern), axis.m_minorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
                                }
                                m_rd.DrawWithDrawData(axis.m_ddMinorGrid1);
                            }
                            else
                            {
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi minorGrid = m_rdGDI.MakeLineDrawData(GenerateSolidGridLinesData(minorGridPoints.ToRenderingType(), true, axis.m_minorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePattern(axis.m_minorGrid.m_enumPattern), axis.m_minorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                m_rdGDI.DrawWithDrawData(minorGrid, true);
                                minorGrid.Dispose();
                            }
                        }
                        if (segment != null)
                        {
                            if (hardware)
                            {
                                m_rd.DisableStencil();
                            }
                            else
                            {
                                m_rdGDI.DisableStencil();
                            }
                        }
                    }
                    if (axis.m_majorGrid != null && axis.m_majorGrid.m_bVisible)
                    {
                        // Major grid points are limited half a pixel wider than the minor grid's
                        // limits, so ticks whose rounded X sits just at an edge are kept.
                        PointFloat[] majorGridPoints = LimitPointsX(majorTickPoints, state.rbklg - 0.5f, state.rbklh + 0.5f);
                        if (layer == 0)
                        {
                            if (hardware)
                            {
                                if (axis.m_ddMajorGrid0 == null)
                                {
                                    // With custom ticks, each grid line gets its own colour from
                                    // GetGridLineColors, so 0 is passed as the single line colour.
                                    // For a segment, that call is given the segment's width
                                    // instead of rbixd.
                                    if (axis.m_bCustomTicksEnabled)
                                    {
                                        int[] gridColors = null;
                                        if (segment != null)
                                        {
                                            gridColors = axis.GetGridLineColors(majorGridPoints, customTickColors, customTickFlags, m_viewXY, rbixc, (int)segment.DrawRectangle.Width, axis.m_majorGrid);
                                        }
                                        else
                                        {
                                            gridColors = axis.GetGridLineColors(majorGridPoints, customTickColors, customTickFlags, m_viewXY, rbixc, rbixd, axis.m_majorGrid);
                                        }
                                        m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_ddMajorGrid0, GenerateSolidGridLinesData(majorGridPoints.ToRenderingType(), true, axis.m_majorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePatternDense(axis.m_majorGrid.m_enumPattern), axis.m_majorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, 0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, gridColors);
                                    }
                                    else
                                    {
                                        m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_ddMajorGrid0, GenerateSolidGridLinesData(majorGridPoints.ToRenderingType(), true, axis.m_majorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePatternDense(axis.m_majorGrid.m_enumPattern), axis.m_majorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_majorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                                    }
                                }
                                if (segment != null)
                                {
                                    global::ElvaRo.RenderingEngine.DrawData clip = m_rd.MakeRectangleRotatedDrawData(segment.DrawRectangle, 0d, ColorRD.White);
                                    m_rd.DrawDataAsStencil(clip);
                                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clip);
                                }
                                m_rd.DrawWithDrawData(axis.m_ddMajorGrid0);
                                if (segment != null)
                                {
                                    m_rd.DisableStencil();
                                }
                            }
                            else
                            {
                                // The GDI path builds a temporary LineStyle from the major grid
                                // settings and disposes it after drawing. Its points go through
                                // ExtendLinesToGraphArea first.
                                LineStyle gridLineStyle = new LineStyle(null);
                                gridLineStyle.m_enumAntiAliasing = LineAntialias.None;
                                gridLineStyle.m_color = axis.m_majorGrid.m_color;
                                gridLineStyle.m_enumPattern = axis.m_majorGrid.m_enumPattern;
                                gridLineStyle.m_iPatternScale = axis.m_majorGrid.m_iPatternScale;
                                gridLineStyle.m_dWidth = 1d;
                                global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi majorGrid;
                                if (axis.m_bCustomTicksEnabled)
                                {
                                    int[] gridColors = axis.GetGridLineColors(majorTickPoints, customTickColors, customTickFlags, m_viewXY, rbixc, rbixd, axis.m_majorGrid);
                                    majorGrid = m_rdGDI.MakeCustomLineDrawData(ExtendLinesToGraphArea(majorGridPoints, true).ToRenderingType(), true, gridLineStyle, false, gridColors);
                                }
                                else
                                {
                                    majorGrid = m_rdGDI.MakeLineDrawData(ExtendLinesToGraphArea(majorGridPoints, true).ToRenderingType(), true, gridLineStyle, false);
                                }
                                if (segment != null)
                                {
                                    global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clip = m_rdGDI.MakeRectangle(segment.DrawRectangle, 0d, ColorRD.White, ColorRD.White, 0d);
                                    // The GDI stencil is cleared before the segment clip is drawn
                                    // into it, so a clip left from an earlier step does not
                                    // combine with this one.
                                    m_rdGDI.ClearStencil();
                                    m_rdGDI.DrawDataAsStencil(clip);
                                    m_rdGDI.ApplyStencil();
                                    clip.Dispose();
                                }
                                m_rdGDI.DrawWithDrawData(majorGrid, true);
                                if (segment != null)
                                {
                                    m_rdGDI.DisableStencil();
                                }
                                gridLineStyle.Dispose();
                                majorGrid.Dispose();
                            }
                        }
                        else if (layer == 1)
                        {
                            if (hardware)
                            {
                                if (axis.m_ddMajorGrid1 == null)
                                {
                                    m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref axis.m_ddMajorGrid1, GenerateSolidGridLinesData(majorGridPoints.ToRenderingType(), true, axis.m_majorGrid), true, 1f, global::ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDLinePatternDense(axis.m_majorGrid.m_enumPattern), axis.m_majorGrid.m_iPatternScale, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_majorGrid.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, true);
                                }
                                if (segment != null)
                                {
                                    global::ElvaRo.RenderingEngine.DrawData clip = m_rd.MakeRectangleRotatedDrawData(segment.DrawRectangle, 0d, ColorRD.White);
                                    m_rd.DrawDataAsStencil(clip);
                                    global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clip);
                                }
                                m_rd.DrawWithDrawData(axis.m_ddMajorGrid1);
                                if (segment != null)
                                {
                                    m_rd.DisableStencil();
                                }
                            }
                        }
                    }
                }
                labelState.rbklp = (int)state.rbklg;
            }

            // The axis bar, tick lines, nibs and scale-break gap are drawn only when drawAxis is
            // set. Labels were already gated on the same flag.
            if (state.rbkli)
            {
                RectangleRD axisRect = default(RectangleRD);
                float nibY = 0f;
                // The bar and the nibs are placed from axisY by alignment. Bottom hangs them below
                // axisY, Center centres them on it, and Top puts them above it. Example: thickness
                // 4, nib height 10, axisY 340 with Center gives bar Y 338 and nib Y 335.
                if (axis.m_enumAlignment == AlignmentVertical.Bottom)
                {
                    axisRect.Y = axisY;
                    nibY = axisRect.Y;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Center)
                {
                    axisRect.Y = (float)axisY - (float)axis.m_dAxisThickness / 2f;
                    nibY = (float)axisY - (float)axis.m_scaleNib.m_size.Height / 2f;
                }
                else if (axis.m_enumAlignment == AlignmentVertical.Top)
                {
                    axisRect.Y = (float)axisY - (float)axis.m_dAxisThickness;
                    nibY = (float)axisY - (float)axis.m_scaleNib.m_size.Height;
                }
                axisRect.Width = state.rbklf;
                axisRect.Height = (float)axis.m_dAxisThickness;
                // For a segment, the bar starts at the segment's left and is cut at the right
                // edge. A stencil covering the segment's horizontal span, from 0 to rbixc, clips
                // the bar, ticks, nibs and gap until the stencil is disabled after the tick
                // drawing.
                if (segment != null)
                {
                    axisRect.X = segment.DrawRectangle.Left;
                    if (state.rbklh < axisRect.Right)
                    {
                        axisRect.Width = state.rbklh - axisRect.Left;
                    }
                    RectangleRD clipRect = segment.DrawRectangle;
                    clipRect.Y = 0f;
                    clipRect.Height = rbixc;
                    if (hardware)
                    {
                        global::ElvaRo.RenderingEngine.DrawData clip = m_rd.MakeRectangleRotatedDrawData(clipRect, 0d, ColorRD.White);
                        m_rd.DrawDataAsStencil(clip);
                        global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref clip);
                    }
                    else
                    {
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi clip = m_rdGDI.MakeRectangle(clipRect, 0d, ColorRD.White, ColorRD.White, 0d);
                        m_rdGDI.DrawDataAsStencil(clip);
                        m_rdGDI.ApplyStencil();
                        clip.Dispose();
                    }
                }
                else
                {
                    axisRect.X = rbjex;
                }
                // The bar rectangle is stored on the axis as m_rectAxisLine.
                axis.m_rectAxisLine = axisRect;
                if (hardware)
                {
                    m_rd.DrawRect(axisRect, axis.m_axisColor);
                }
                else
                {
                    m_rdGDI.DrawRect(axisRect, axis.m_axisColor);
                }
                // The highlight is drawn while the axis is being dragged or the pointer overlaps
                // its line, mouse scrolling is allowed and highlighting is enabled. It fills the
                // bar inset by one pixel. Simple blends halfway to white; Blink blends toward
                // rbiwi and increments rbixa. Only the hardware renderer draws it.
                if (((axis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingAxis || axis.m_eOverlapState == AxisXYBase.OverlapState.RectLine) && axis.m_bAllowMouseScrolling) & highlightEnabled)
                {
                    if (axis.m_mouseHighlight == Highlight.Simple)
                    {
                        if (hardware)
                        {
                            m_rd.DrawRect(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axis.m_axisColor.CalculateGradient(ColorRD.White, 50d));
                        }
                    }
                    else if (axis.m_mouseHighlight == Highlight.Blink)
                    {
                        if (hardware)
                        {
                            rbixa++;
                            m_rd.DrawRect(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axis.m_axisColor.CalculateGradient(rbiwi, 50d));
                        }
                    }
                }

                // Minor tick lines are not drawn for custom ticks. On hardware they are cached per
                // axis index, in m_listDrawData1 for layer 0 and m_listDrawData3 for layer 1.
                if (minorTickPoints != null && minorTickPoints.Length != 0 && axis.m_minorTickStyle != null && axis.m_minorTickStyle.m_bVisible && !axis.m_bCustomTicksEnabled)
                {
                    if (hardware)
                    {
                        List<global::ElvaRo.RenderingEngine.DrawData> minorTickCache = layer == 0 ? axis.m_listDrawData1 : axis.m_listDrawData3;
                        // The cache list is padded with nulls until axisIndex is a valid index.
                        while (minorTickCache.Count - 1 < axisIndex)
                        {
                            minorTickCache.Add(null);
                        }
                        // A cached entry is reused only without a segment. With a segment, it is
                        // disposed and rebuilt every call, so each segment's tick edges apply.
                        if (minorTickCache[axisIndex] == null || segment != null)
                        {
                            PointFloat[] minorPoints = LimitPointsX(minorTickPoints, state.rbklg, state.rbklh);
                            if (minorTickCache[axisIndex] != null)
                            {
                                global::ElvaRo.RenderingEngine.DrawData.Dispose(minorTickCache[axisIndex]);
                            }
                            minorTickCache[axisIndex] = m_rd.MakeLineDrawData(minorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorTickStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                        }
                        m_rd.DrawWithDrawData(minorTickCache[axisIndex]);
                    }
                    else
                    {
                        PointFloat[] minorPoints = LimitPointsX(minorTickPoints, state.rbklg, state.rbklh);
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi minorTicks = m_rdGDI.MakeLineDrawData(minorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_minorTickStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                        m_rdGDI.DrawWithDrawData(minorTicks, true);
                        minorTicks.Dispose();
                    }
                }

                if (majorTickPoints != null && majorTickPoints.Length != 0 && axis.m_majorTickStyle != null && axis.m_majorTickStyle.m_bVisible)
                {
                    if (hardware)
                    {
                        global::ElvaRo.RenderingEngine.DrawData customMajorTicks = null;
                        // Major ticks use m_listDrawData2 or m_listDrawData4 per layer. Custom
                        // ticks are built into a local with per-tick colours and disposed right
                        // after drawing, so they are never cached.
                        List<global::ElvaRo.RenderingEngine.DrawData> majorTickCache = layer == 0 ? axis.m_listDrawData2 : axis.m_listDrawData4;
                        while (majorTickCache.Count - 1 < axisIndex)
                        {
                            majorTickCache.Add(null);
                        }
                        if (majorTickCache[axisIndex] == null)
                        {
                            PointFloat[] majorPoints = LimitPointsX(majorTickPoints, state.rbklg, state.rbklh);
                            if (axis.m_bCustomTicksEnabled)
                            {
                                m_rd.MakeLineDrawData(global::ElvaRo.RenderingDefinitions.LineDrawDataType.Undefined, ref customMajorTicks, majorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, 0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, customTickColors);
                            }
                            else
                            {
                                majorTickCache[axisIndex] = m_rd.MakeLineDrawData(majorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_majorTickStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                            }
                        }
                        if (axis.m_bCustomTicksEnabled)
                        {
                            m_rd.DrawWithDrawData(customMajorTicks);
                            global::ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(customMajorTicks);
                        }
                        else
                        {
                            m_rd.DrawWithDrawData(majorTickCache[axisIndex]);
                            global::ElvaRo.RenderingEngine.DrawData.Dispose(majorTickCache);
                        }
                    }
                    else
                    {
                        LineStyle tickLineStyle = new LineStyle(null);
                        tickLineStyle.m_enumAntiAliasing = LineAntialias.None;
                        tickLineStyle.m_color = axis.m_majorTickStyle.m_color;
                        tickLineStyle.m_enumPattern = LinePattern.Solid;
                        tickLineStyle.m_iPatternScale = 1;
                        tickLineStyle.m_dWidth = 1d;
                        global::ElvaRo.RenderingEngines.Gdi.DrawDataGdi majorTicks = null;
                        // The GDI major ticks are limited to the full graph span rather than the
                        // segment edges; the stencil set above does the segment clipping.
                        PointFloat[] majorPoints = LimitPointsX(majorTickPoints, rbjex, rbixd - rbjez);
                        if (axis.m_bCustomTicksEnabled)
                        {
                            m_rdGDI.MakeLineDrawData(majorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, 0, global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false, customTickColors, ref majorTicks);
                        }
                        else
                        {
                            majorTicks = m_rdGDI.MakeLineDrawData(majorPoints.ToRenderingType(), true, 1f, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, axis.m_majorTickStyle.m_color.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Rounded, true, false);
                        }
                        m_rdGDI.DrawWithDrawData(majorTicks, true);
                        tickLineStyle.Dispose();
                        if (majorTicks != null)
                        {
                            majorTicks.Dispose();
                        }
                    }
                }
                // Switches off the segment stencil set before the bar was drawn, so later drawing
                // is not clipped to this segment.
                if (segment != null)
                {
                    if (hardware)
                    {
                        m_rd.DisableStencil();
                    }
                    else
                    {
                        m_rdGDI.DisableStencil();
                    }
                }

                // An end counts as reached when the range end equals the axis end, or the axis end
                // plus the axis range. Example: axis 0 to 10 gives atMinimum for a range minimum
                // of 0 or 10, and atMaximum for a range maximum of 10 or 20.
                double range = axis.m_dMaximum - axis.m_dMinimum;
                bool atMinimum = state.rbkld == axis.m_dMinimum || state.rbkld == axis.m_dMinimum + range;
                bool atMaximum = state.rbkle == axis.m_dMaximum || state.rbkle == axis.m_dMaximum + range;
                // Nibs are drawn only when requested and at least one end is reached. Both nib
                // rectangles are computed, but only the reached ends are stored and drawn.
                if (drawScaleNibs && atMinimum | atMaximum)
                {
                    RectangleRD leftNib = new RectangleRD(axisRect.X, nibY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                    RectangleRD rightNib = new RectangleRD(axisRect.X + axisRect.Width - (float)axis.m_scaleNib.m_size.Width, nibY, (float)axis.m_scaleNib.m_size.Width, (float)axis.m_scaleNib.m_size.Height);
                    // On a reversed axis the maximum nib sits at the left end of the bar and the
                    // minimum nib at the right.
                    if (reversed)
                    {
                        if (atMaximum)
                        {
                            axis.m_rectScaleNibMax = leftNib;
                        }
                        if (atMinimum)
                        {
                            axis.m_rectScaleNibMin = rightNib;
                        }
                    }
                    else
                    {
                        if (atMaximum)
                        {
                            axis.m_rectScaleNibMax = rightNib;
                        }
                        if (atMinimum)
                        {
                            axis.m_rectScaleNibMin = leftNib;
                        }
                    }
                    // Each nib is drawn as an outer rectangle in the nib colour plus an inner
                    // rectangle inset by one pixel. The inner colour defaults to the nib colour
                    // blended halfway toward black.
                    ColorRD nibInnerColor = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.Black, 50d);
                    if (atMaximum)
                    {
                        if (hardware)
                        {
                            m_rd.DrawRect(axis.m_rectScaleNibMax, axis.m_scaleNib.m_colorRD);
                        }
                        else
                        {
                            m_rdGDI.DrawRect(axis.m_rectScaleNibMax, axis.m_scaleNib.m_colorRD);
                        }
                        // While the nib is being dragged or hovered, the inner colour switches to
                        // a highlight: halfway to white for Simple, or toward rbiwi for Blink,
                        // which also increments rbixa.
                        if (axis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib || axis.m_eOverlapState == AxisXYBase.OverlapState.NibMax)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50d);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                rbixa++;
                                nibInnerColor = axis.m_scaleNib.m_colorRD.CalculateGradient(rbiwi, 50d);
                            }
                        }
                        if (hardware)
                        {
                            m_rd.DrawRect(new RectangleRD(axis.m_rectScaleNibMax.X + 1f, axis.m_rectScaleNibMax.Y + 1f, axis.m_rectScaleNibMax.Width - 2f, axis.m_rectScaleNibMax.Height - 2f), nibInnerColor);
                        }
                        else
                        {
                            m_rdGDI.DrawRect(new RectangleRD(axis.m_rectScaleNibMax.X + 1f, axis.m_rectScaleNibMax.Y + 1f, axis.m_rectScaleNibMax.Width - 2f, axis.m_rectScaleNibMax.Height - 2f), nibInnerColor);
                        }
                    }
                    if (atMinimum)
                    {
                        if (hardware)
                        {
                            m_rd.DrawRect(axis.m_rectScaleNibMin, axis.m_scaleNib.m_colorRD);
                        }
                        else
                        {
                            m_rdGDI.DrawRect(axis.m_rectScaleNibMin, axis.m_scaleNib.m_colorRD);
                        }
                        if (axis.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib || axis.m_eOverlapState == AxisXYBase.OverlapState.NibMin)
                        {
                            if (axis.m_mouseHighlight == Highlight.Simple)
                            {
                                nibInnerColor = axis.m_scaleNib.m_colorRD.CalculateGradient(ColorRD.White, 50d);
                            }
                            else if (axis.m_mouseHighlight == Highlight.Blink)
                            {
                                rbixa++;
                                nibInnerColor = axis.m_scaleNib.m_colorRD.CalculateGradient(rbiwi, 50d);
                            }
                        }
                        if (hardware)
                        {
                            m_rd.DrawRect(new RectangleRD(axis.m_rectScaleNibMin.X + 1f, axis.m_rectScaleNibMin.Y + 1f, axis.m_rectScaleNibMin.Width - 2f, axis.m_rectScaleNibMin.Height - 2f), nibInnerColor);
                        }
                        else
                        {
                            m_rdGDI.DrawRect(new RectangleRD(axis.m_rectScaleNibMin.X + 1f, axis.m_rectScaleNibMin.Y + 1f, axis.m_rectScaleNibMin.Width - 2f, axis.m_rectScaleNibMin.Height - 2f), nibInnerColor);
                        }
                    }
                }

                // The scale-break gap is drawn only for a segment that belongs to a break (index 0
                // or above) and whose break style is not None. Hardware and GDI use separate
                // drawing routines.
                if (axis.HasScaleBreaksInRange(layer) && segment != null && 0 <= segment.ScaleBreakIndex)
                {
                    ScaleBreak scaleBreak = axis.m_listScaleBreaks[segment.ScaleBreakIndex];
                    if (scaleBreak.m_style != AxisRangeGapStyle.None)
                    {
                        if (hardware)
                        {
                            RenderScaleBreakGapX(axis, segment, scaleBreak);
                        }
                        else
                        {
                            DrawXAxisGapGDI(axis, segment, scaleBreak);
                        }
                    }
                }
            }

            // Titles are queued after all axis geometry, so their placement can use the tick
            // extents and label sizes computed above.
            if (drawTitles)
            {
                float titleY = axisY;
                bool titleAutoPlacement = false;
                if (axisLayout != null)
                {
                    titleAutoPlacement = axisLayout.m_bXAxisTitleAutoplacement;
                }
                if (axis.m_title != null && axis.m_title.m_bVisible)
                {
                    axis.m_title.m_rectDraw = RectangleRD.Empty;
                    // During auto placement, the title's distance from the axis is zeroed so that
                    // only the computed offset positions it. The saved value is restored right
                    // after the label is created.
                    int savedDistance = axis.m_title.m_iDistanceFromAxis;
                    if (titleAutoPlacement)
                    {
                        // The title is above the axis for AllTop, for even axis indexes under
                        // TopThenBottom, and for odd ones under BottomThenTop. Example:
                        // TopThenBottom puts axes 0 and 2 on top and axis 1 below.
                        bool onTop = axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.AllTop
                            || (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.TopThenBottom && axisIndex % 2 == 0)
                            || (axisLayout.m_XAxisAutoPlacement == XAxisAutoPlacement.BottomThenTop && axisIndex % 2 == 1);
                        int majorTickExtent = GetTickLength(axis, axis.m_majorTickStyle, onTop, true);
                        int minorTickExtent = GetTickLength(axis, axis.m_minorTickStyle, onTop, false);
                        // Title offset is the largest of the thickness, the major extent and the
                        // minor extent + 2, plus m_fTitleHeight, the label gap and the label height.
                        // Example: max(3, 8, 6) + 5 = 13, then + 4 + 12 = 29.
                        int offset = (int)(Math.Max(Math.Max(axis.m_dAxisThickness, (double)majorTickExtent), (double)(minorTickExtent + 2)) + axis.m_fTitleHeight);
                        // tickExtent keeps the offset before the label gap and label height are
                        // added. It is used only in the test below, which compares it with the
                        // minor extent.
                        int tickExtent = offset;
                        offset += (int)axis.m_dLabelTickGap;
                        float originalY = titleY;
                        if (axis.m_bLabelsVisible)
                        {
                            offset += (int)axis.m_fValueLabelMaxSize;
                        }
                        // Top title alignment moves the title down by the offset, and Bottom
                        // alignment moves it up by the offset.
                        if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += offset;
                        }
                        else if (axis.m_title.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= offset;
                        }
                        axis.m_title.m_iDistanceFromAxis = 0;
                        // When the title is on top and the minor tick extent exceeds tickExtent,
                        // the title Y is recomputed from the original Y: minorTickExtent plus
                        // m_fTitleHeight above it.
                        if (onTop && tickExtent < minorTickExtent)
                        {
                            titleY = originalY - minorTickExtent - axis.m_fTitleHeight;
                        }
                        if (!hardware)
                        {
                            // The GDI renderer moves the title two more pixels away from the axis:
                            // up when it is on top, down otherwise.
                            titleY += onTop ? -2 : 2;
                        }
                    }
                    // The title text is measured only while m_rectTextMeasured is Empty, so that
                    // cached measurement is reused until it is reset to Empty.
                    if (axis.m_title.m_rectTextMeasured == RectangleRD.Empty)
                    {
                        axis.m_title.m_rectTextMeasured = rbjbe(axis.m_title.m_strTitleText, axis.m_title.m_font);
                    }
                    // CreateTitleAxisXIfNeeded builds the title label, and the title labels list
                    // is passed by ref. On hardware the label is also recorded in renderedTitles.
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem titleLabel = CreateTitleAxisXIfNeeded(axis, axis.m_title, titleY, ref titleLabels, hardware, false);
                    if (hardware)
                    {
                        renderedTitles.Add(titleLabel);
                    }
                    axis.m_title.m_iDistanceFromAxis = savedDistance;
                    // While the pointer is over a title that has highlighting, its colour comes
                    // from rbjwa.
                    if (m_viewXY.mibMouseOn.Item == axis.m_title && axis.m_title.m_mouseHighlight != Highlight.None)
                    {
                        titleLabel.m_color = rbjwa(axis.m_title);
                    }
                    // The title's background rectangle is centred on the point that rbjol returns,
                    // with the measured text size. m_rectDraw stores it truncated to whole pixels.
                    PointFloat titleCenter = rbjol(titleLabel, rbjbe).ToChartType();
                    RectangleRD titleRect = new RectangleRD(titleCenter.X - axis.m_title.m_rectTextMeasured.Width / 2f, titleCenter.Y - axis.m_title.m_rectTextMeasured.Height / 2f, axis.m_title.m_rectTextMeasured.Width, axis.m_title.m_rectTextMeasured.Height);
                    axis.m_title.m_rectDraw = new RectangleRD((float)(int)titleRect.Left, (float)(int)titleRect.Top, (float)(int)titleRect.Width, (float)(int)titleRect.Height);
                    // Fill and border are drawn behind the text, with FillShape on hardware and
                    // RenderBorderedFill on GDI. Both use the title's angle and a centre pivot of
                    // (0.5, 0.5).
                    if (hardware)
                    {
                        FillShape(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2, false);
                    }
                    else
                    {
                        RenderBorderedFill(titleRect, new PointFloat(0.5f, 0.5f), axis.m_title.m_fill, false, RectangleRD.Empty, axis.m_title.m_dAngle, axis.m_title.m_border.m_style, (float)axis.m_title.m_border.m_dWidth, axis.m_title.m_border.m_color1, axis.m_title.m_border.m_color2);
                    }
                }
                if (axis.m_units != null && axis.m_units.m_bVisible)
                {
                    axis.m_units.m_rectDraw = RectangleRD.Empty;
                    // Units placement restarts from axisY, so adjustments made for the title do
                    // not carry over.
                    titleY = axisY;
                    int savedDistance = axis.m_units.m_iDistanceFromAxis;
                    if (titleAutoPlacement)
                    {
                        // The units offset uses only the thickness and the major tick length,
                        // ignoring minor ticks, plus the gap and m_fUnitsHeight.
                        int offset = (int)(Math.Max((int)axis.m_dAxisThickness, majorTickLength) + axis.m_dLabelTickGap + axis.m_fUnitsHeight);
                        if (axis.m_bLabelsVisible)
                        {
                            offset += (int)axis.m_fValueLabelMaxSize;
                        }
                        if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Top)
                        {
                            titleY += offset;
                        }
                        else if (axis.m_units.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
                        {
                            titleY -= offset;
                        }
                        axis.m_units.m_iDistanceFromAxis = 0;
                    }
                    // As with the title, the units text is measured once and the measurement is
                    // cached on the units object.
                    if (axis.m_units.m_rectTextMeasured == RectangleRD.Empty)
                    {
                        axis.m_units.m_rectTextMeasured = rbjbe(axis.m_units.m_strTitleText, axis.m_units.m_font);
                    }
                    // Same as the title, but the final argument is true for units. Here the
                    // highlight recolour below is applied only on hardware.
                    global::ElvaRo.RenderingDefinitions.BatchTextDrawItem unitsLabel = CreateTitleAxisXIfNeeded(axis, axis.m_units, titleY, ref titleLabels, hardware, true);
                    if (hardware)
                    {
                        renderedTitles.Add(unitsLabel);
                    }
                    axis.m_units.m_iDistanceFromAxis = savedDistance;
                    if (hardware && m_viewXY.mibMouseOn.Item == (object)axis.m_units && axis.m_units.m_mouseHighlight != Highlight.None)
                    {
                        unitsLabel.m_color = rbjwa(axis.m_units);
                    }
                    // The units background rectangle is centred on the point that rbjol returns,
                    // and its truncated copy is stored in m_rectDraw.
                    PointFloat unitsCenter = rbjol(unitsLabel, rbjbe).ToChartType();
                    RectangleRD unitsRect = new RectangleRD(unitsCenter.X - axis.m_units.m_rectTextMeasured.Width / 2f, unitsCenter.Y - axis.m_units.m_rectTextMeasured.Height / 2f, axis.m_units.m_rectTextMeasured.Width, axis.m_units.m_rectTextMeasured.Height);
                    axis.m_units.m_rectDraw = new RectangleRD((float)(int)unitsRect.Left, (float)(int)unitsRect.Top, (float)(int)unitsRect.Width, (float)(int)unitsRect.Height);
                    if (hardware)
                    {
                        FillShape(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2, false);
                    }
                    else
                    {
                        RenderBorderedFill(unitsRect, new PointFloat(0.5f, 0.5f), axis.m_units.m_fill, false, RectangleRD.Empty, axis.m_units.m_dAngle, axis.m_units.m_border.m_style, (float)axis.m_units.m_border.m_dWidth, axis.m_units.m_border.m_color1, axis.m_units.m_border.m_color2);
                    }
                }
            }
            axis.rbqkp(global::tawgm.rbqwg(81178));
        }

        // RenderAxisX's label-pass state: the locals its end-point label step (rbkly) reads and writes,
        // typed as RenderAxisX uses them.
        internal struct dkamf
        {
            internal AxisX rbklc;    // axis
            internal double rbkld;   // range minimum
            internal double rbkle;   // range maximum
            internal int rbklf;      // graph (segment) width
            internal float rbklg;    // left edge
            internal float rbklh;    // right edge
            internal bool rbkli;     // draw ticks and axis
            internal string rbklj;   // label text
            internal string rbklk;   // time format
            internal int rbkll;      // estimated label width
            internal float rbklm;    // label base Y
        }

        /// <summary>
        /// Label-loop state for RenderAxisX. rbkly runs on this instance, so label positions it
        /// computes stay here, and the width ratio rbklr/rbklq is shared with the main label loop.
        /// </summary>
        internal struct dkamg
        {
            internal int rbkln;      // label gap
            internal double rbklo;   // X factor
            internal int rbklp;      // label X, whole pixel
            internal float rbgxl;    // label X
            internal int rbklq;      // length of the last measured label in characters
            internal int rbklr;      // its width in pixels
            internal global::ElvaRo.RenderingDefinitions.PointFloat rbkls;   // label location
            internal global::ElvaRo.RenderingDefinitions.SharedFont rbklt;   // label font
            internal global::ElvaRo.RenderingDefinitions.ColorRD rbklu;      // label colour
            internal global::ElvaRo.RenderingDefinitions.RectangleRD rbklv;  // measured rectangle

            // The overlap tests handed to rbkly: the minimum's label must lie before
            // the first tick label, the maximum's after the last.
            internal bool rbklw(double v, double v0, double v1, double v2) { return v > v0; }
            internal bool rbklx(double v, double v0, double v1, double v2) { return v < v0; }

            // End-point label at endPointValue, on RenderAxisX's names.
            internal void rbkly(double endPointValue, global::ElvaRo.RenderingDefinitions.BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex, Func<double, double, double, double, bool> doValuesOverlap, ref List<global::ElvaRo.RenderingDefinitions.BatchTextDrawItem> listBatchAxisLabels, ref dkamf state)
            {
                // The end-point value is mapped to a pixel exactly as tick values are in the main
                // loop, then rounded for the label position.
                AxisX axis = state.rbklc;
                rbgxl = (float)axis.ValueToCoordInSegment(state.rbkld, axis.LogClamp(state.rbkld), axis.LogClamp(state.rbkle), endPointValue, rbklo, state.rbklf, state.rbklg, state.rbklh);
                rbklp = MathRoutines.RoundToInt(rbgxl);
                if (state.rbkli && axis.m_bLabelsVisible)
                {
                    // DoFormatLabelValue is tried first. When it yields nothing, the value is
                    // formatted with the axis's end-point format and the time format kept in
                    // state.
                    state.rbklj = axis.DoFormatLabelValue(endPointValue);
                    if (string.IsNullOrEmpty(state.rbklj))
                    {
                        string formatString = axis.GetAxisEndPointLabelFormat(endPointValue);
                        state.rbklj = axis.FormatAxisValue(endPointValue, state.rbklk, formatString, true);
                    }
                    if (!string.IsNullOrEmpty(state.rbklj))
                    {
                        if (0 < rbklq)
                            state.rbkll = (int)(state.rbklj.Length * (float)rbklr / rbklq);
                        else
                            state.rbkll = 0;
                        // The same width estimate and edge tolerance as the main loop apply. There
                        // is no label-step or lastLabelEdge test for end-point labels.
                        if (0 < state.rbkll && state.rbklg <= (rbklp + 1f) && (rbklp - 1f) <= state.rbklh)
                        {
                            rbkls.X = rbklp;
                            rbkls.Y = MathRoutines.RoundToInt(state.rbklm);
                            var item = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(axis.m_majorTickStyle, axis.m_title, state.rbklj, rbkls, rbklt, rbklu, global::ElvaRo.RenderingDefinitions.Alignment.Center, (global::ElvaRo.RenderingDefinitions.Alignment)axis.m_enumLabelsPos, axis.m_dLabelsAngle, ref rbklv);
                            // Without a neighbouring label, the end-point label is simply appended
                            // to the list.
                            if (nearestVisibleMajorTick == null)
                            {
                                listBatchAxisLabels.Add(item);
                            }
                            else
                            {
                                // The neighbour's width is estimated from its text length using
                                // the same pixels-per-character ratio.
                                int neighbourWidth = (int)(nearestVisibleMajorTick.m_strText.Length * (float)rbklr / rbklq);
                                // If the ordering test is true, the end-point label replaces the
                                // neighbour only when the axis prefers end-point labels; otherwise
                                // it is dropped. Example with rbklw: end label at X 100 and first
                                // label at 140 is false, so the end label is kept.
                                if (doValuesOverlap(rbklp, state.rbkll, nearestVisibleMajorTick.m_pnLocation.X, neighbourWidth))
                                {
                                    if (axis.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                        listBatchAxisLabels[iNearestVisibleMajorTickIndex] = item;
                                }
                                else
                                {
                                    // A kept end-point label is inserted at the front of the list,
                                    // whether it is the minimum or the maximum.
                                    listBatchAxisLabels.Insert(0, item);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
