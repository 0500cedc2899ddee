/*
 * Draws every visible Y axis of the XY view in one pass. drawGrid enables the grid lines and
 * alternating strips, and drawAxes enables the axis body, ticks, scale nibs, title, units, mini
 * scale and value labels. A palette prescan first finds the largest palette step count, which the
 * palette effect needs. A loop then lays out each axis in turn: its X position, tick extents, tick
 * values and screen points, labels, minor ticks, strips and grid, then the axis visuals. Labels
 * from all axes are gathered into lists and drawn together at the end. Tick and grid geometry is
 * stored back on the axis objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingDefinitions.Tools;
using ElvaRo.WinForms.Charting.Annotations;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.Views.ViewXY.Series;
using ElvaRo.WinForms.Charting.Views.ViewXY.Series.Conditional;
using ElvaRo.WinForms.Charting.Views.ViewXY.Series.ErrorBar;
using LDefs = ElvaRo.RenderingDefinitions;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        /// <summary>
        /// drawGrid and drawAxes act independently. drawGrid gates the strip list reset, the
        /// grid-based skip rule, the strips and the grid lines. drawAxes is copied into
        /// drawContext.vrwlv, which gates everything else that is drawn. Passing both as true does
        /// everything in one call.
        /// </summary>
        private void RenderYAxes(bool drawAxes, bool drawGrid)
        {
            // labelContext is carried through the whole axis loop. Its edfyt list gathers the tick
            // labels of all axes, and they are drawn in one batch after the loop.
            kerxo labelContext = default(kerxo);
            kerxn drawContext;
            // Only vrwlv is set on drawContext. Every later test of "draw axes" reads this field,
            // and the struct is passed by ref to cpseh for the end-point labels.
            drawContext.vrwlv = drawAxes;
            // With no m_rd, no XY view or no Y axis list there is nothing to draw, so the method
            // returns before the try block.
            if (m_rd == null || m_viewXY == null || m_viewXY.m_listYAxes == null)
            {
                return;
            }
            // Any exception thrown while drawing is caught at the end and reported as a warning
            // through qbtwo, so a failing axis ends this call instead of propagating to the
            // caller.
            try
            {
                // Nothing is drawn when there are no Y axes, or when oapch minus the top and
                // bottom margins is negative.
                if ((((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0) <= 0) || (oapch - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0))
                {
                    return;
                }
                if (drawGrid)
                {
                    // oapjf collects strip rectangles. It is emptied only in grid passes, because
                    // strips are built and drawn only when drawGrid is set.
                    oapjf.Clear();
                }
                // mcrjl is called with true and then with false before any axis is handled, so
                // both of its states are applied at the start of every pass.
                m_rd.mcrjl(true);
                m_rd.mcrjl(false);
                // These tick extents are declared outside the axis loop. The major start and end
                // are set on every path for each axis. minorTickStart and minorTickEnd are
                // assigned only when the axis has a minor tick style, and otherwise keep their
                // earlier values.
                string numberFormat;
                string valueFormat = "";
                int majorTickLength = 0;
                int minorTickLength = 0;
                int majorTickStart = 0;
                int majorTickEnd = 0;
                int minorTickStart = 0;
                int minorTickEnd = 0;
                labelContext.edfyr = 0;
                // The custom tick arrays are filled by umqeo through ref parameters. They are
                // shared by all axes in the loop, and their contents are later used for the major
                // grid colors and the custom tick colors.
                bool[] customTickFlags = null;
                double[] customTickLengths = null;
                int[] customTickColors = null;
                double customMajorTickLength = 0.0;
                // Four label lists are kept. edfyt holds tick and end-point labels, titleLabels
                // holds titles and units, miniScaleLabels holds mini scale text, and
                // boundaryLabels is filled by qbufh and later copied into the view's nvjlp list.
                labelContext.edfyt = new List<tcwui>();
                List<tcwui> titleLabels = new List<tcwui>();
                List<tcwui> miniScaleLabels = new List<tcwui>();
                List<tcwui> boundaryLabels = new List<tcwui>();
                int maxPaletteStepCount = 0;
                bool usePalette = false;
                // This prescan looks at every axis in m_listYAxes, not only the visible ones. It
                // records the largest nvjhk count among axes that use a non-empty palette. For
                // example, axes with 3 and 5 palette steps give maxPaletteStepCount 5, and that
                // size is passed to mcrlg for every palette-filled axis.
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axis in m_viewXY.m_listYAxes ?? tcwyt<AxisY>.nknce)
                    {
                        if (!axis.m_bUsePalette || axis.nvkvj == null || axis.nvkvj.m_palette == null || ((axis.nvkvj.m_palette.m_listSteps != null) ? axis.nvkvj.m_palette.m_listSteps.Count : 0) <= 0)
                        {
                            continue;
                        }
                        ValueRangePalette palette = axis.nvkvj.m_palette;
                        // When the palette's step list and nvjhk differ in length, ysrip is called
                        // first, so that nvjhk.Count is read only after the two counts have been
                        // brought together.
                        if (palette.m_listSteps.Count != palette.nvjhk.Count)
                        {
                            palette.ysrip();
                        }
                        if (maxPaletteStepCount < palette.nvjhk.Count)
                        {
                            maxPaletteStepCount = palette.nvjhk.Count;
                        }
                        // This flag only records that some axis uses a palette. It is recomputed
                        // for each axis before the axis body is drawn.
                        usePalette = true;
                    }
                }
                // Without an AxisLayout the defaults apply: no strips, manual placement, layered
                // axes, grid axis index 0 and no title autoplacement.
                AxisLayout axisLayout = m_viewXY.m_axisLayout;
                XYAxisGridStrips gridStrips = XYAxisGridStrips.None;
                YAxisAutoPlacement yAxisAutoPlacement = YAxisAutoPlacement.Off;
                YAxesLayout yAxesLayout = YAxesLayout.Layered;
                int gridAxisIndex = 0;
                bool titleAutoPlacement = false;
                if (axisLayout != null)
                {
                    gridStrips = axisLayout.m_axisGridStrips;
                    yAxisAutoPlacement = axisLayout.m_YAxisAutoPlacement;
                    yAxesLayout = axisLayout.m_YAxesLayout;
                    gridAxisIndex = axisLayout.m_iYGridAxisIndex;
                    titleAutoPlacement = axisLayout.m_bYAxisTitleAutoplacement;
                }
                // The loop walks the oapkd array of oapkf entries, not m_listYAxes. When auto
                // placement is on, oapkg supplies the X position for the same index.
                for (int axisIndex = 0; axisIndex < oapkf; axisIndex++)
                {
                    kerxp axisContext = new kerxp();
                    axisContext.pnvyq = oapkd[axisIndex];
                    // An axis is skipped if it is null or hidden. In a grid pass it is also
                    // skipped when its major grid exists but is hidden and no Y strips are
                    // requested (strips are None or X only). An axis with no major grid object is
                    // not skipped by this rule.
                    if (axisContext.pnvyq == null || !axisContext.pnvyq.m_bVisible || (drawGrid && axisContext.pnvyq.m_majorGrid != null && !axisContext.pnvyq.m_majorGrid.m_bVisible && (gridStrips == XYAxisGridStrips.None || gridStrips == XYAxisGridStrips.X)))
                    {
                        continue;
                    }
                    if (axisContext.pnvyq != null)
                    {
                        // ysrit runs before svnfz, so the scale nib visibility and the values read
                        // below see the state that ysrit leaves.
                        axisContext.pnvyq.ysrit(m_viewXY);
                    }
                    bool scaleNibsVisible = axisContext.pnvyq.svnfz(m_viewXY);
                    labelContext.edfyq = axisContext.pnvyq.m_strLabelsTimeFormat;
                    numberFormat = axisContext.pnvyq.m_strLabelsNumberFormat;
                    // Both tick lengths are reset for each axis. An axis without a major tick
                    // style therefore gets start and end equal to axisX.
                    majorTickLength = 0;
                    minorTickLength = 0;
                    labelContext.edfys = axisContext.pnvyq.nvkro;
                    // The minimum and maximum are captured here for the end-point labels. Later
                    // code reads m_dMinimum and m_dMaximum directly again after the tick values
                    // have been computed.
                    double axisMinimum = axisContext.pnvyq.m_dMinimum;
                    double axisMaximum = axisContext.pnvyq.m_dMaximum;
                    axisContext.pnvys = axisContext.pnvyq.nvksc;
                    axisContext.pnvyr = default(PointFloat);
                    int axisX;
                    // In manual placement, m_dPositionInPercents maps onto the span between the
                    // margins. For example, with a left margin of 50, oapci of 850, a right margin
                    // of 40 and 100 percent, axisX = 50 + round(760) = 810, plus
                    // m_iPositionOffset.
                    if (yAxisAutoPlacement == YAxisAutoPlacement.Off)
                    {
                        axisX = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axisContext.pnvyq.m_dPositionInPercents / 100.0 * (double)(oapci - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + axisContext.pnvyq.m_iPositionOffset;
                    }
                    else
                    {
                        axisX = (int)oapkg[axisIndex];
                    }
                    // axisX is moved so the axis body lies to the left of, centered on, or to the
                    // right of the placement point. Left subtracts the full thickness. Center
                    // subtracts the integer thickness divided by two, so a thickness of 7 shifts
                    // by 3. Right leaves axisX unchanged.
                    if (axisContext.pnvyq.m_enumAlignment == AlignmentHorizontal.Left)
                    {
                        axisX -= (int)axisContext.pnvyq.m_dAxisThickness;
                    }
                    else if (axisContext.pnvyq.m_enumAlignment == AlignmentHorizontal.Center)
                    {
                        axisX -= (int)axisContext.pnvyq.m_dAxisThickness / 2;
                    }
                    // When custom ticks are enabled and nvkrm is set, rimyh runs before umqeo
                    // reads the custom ticks.
                    if (axisContext.pnvyq.m_bCustomTicksEnabled && axisContext.pnvyq.nvkrm)
                    {
                        axisContext.pnvyq.rimyh();
                    }
                    double[] tickValues = null;
                    if (axisContext.pnvyq.m_bCustomTicksEnabled)
                    {
                        // umqeo returns the custom tick values and fills the flag, length and
                        // color arrays and the major tick length. If nvkwc is null, these values
                        // are replaced below by umqek's result.
                        tickValues = axisContext.pnvyq.umqeo(ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, drawContext.vrwlv, ref customMajorTickLength);
                    }
                    // With a hidden major tick style, the length becomes 0, but the alignment
                    // still decides where the label anchor edfyr and the nvkur rectangle start.
                    if (axisContext.pnvyq.m_majorTickStyle != null)
                    {
                        if (axisContext.pnvyq.m_bCustomTicksEnabled)
                        {
                            majorTickLength = (int)customMajorTickLength;
                        }
                        else
                        {
                            majorTickLength = axisContext.pnvyq.m_majorTickStyle.m_iLineLength;
                        }
                        if (!axisContext.pnvyq.m_majorTickStyle.m_bVisible)
                        {
                            majorTickLength = 0;
                        }
                        // Near places the ticks to the left of the axis body and the labels
                        // further left. For example, with axisX 50, length 6, thickness 3 and gap
                        // 4: start is 47, end is 53 and the label anchor is 43. nvkur.X also moves
                        // left by nvkrq when labels are visible.
                        if (axisContext.pnvyq.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                        {
                            majorTickStart = axisX - majorTickLength + (int)axisContext.pnvyq.m_dAxisThickness;
                            labelContext.edfyr = majorTickStart - (int)axisContext.pnvyq.m_dLabelTickGap;
                            majorTickEnd = majorTickStart + majorTickLength;
                            axisContext.pnvyq.nvkur.X = labelContext.edfyr;
                            if (axisContext.pnvyq.m_bLabelsVisible)
                            {
                                axisContext.pnvyq.nvkur.X -= axisContext.pnvyq.nvkrq;
                            }
                        }
                        else if (axisContext.pnvyq.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                        {
                            majorTickStart = axisX;
                            majorTickEnd = axisX + majorTickLength;
                            labelContext.edfyr = majorTickEnd + (int)axisContext.pnvyq.m_dLabelTickGap;
                            axisContext.pnvyq.nvkur.X = majorTickStart;
                        }
                        else
                        {
                            majorTickStart = axisX - majorTickLength / 2 + (int)(axisContext.pnvyq.m_dAxisThickness / 2.0);
                            majorTickEnd = majorTickStart + majorTickLength;
                            labelContext.edfyr = axisX;
                            axisContext.pnvyq.nvkur.X = majorTickStart;
                        }
                    }
                    else
                    {
                        // With no major tick style, majorTickLength is still 0 from the reset
                        // above, so start and end both equal axisX. nvkur is moved left by the gap
                        // plus nvkrq when labels are shown.
                        majorTickStart = axisX;
                        majorTickEnd = majorTickStart + majorTickLength;
                        labelContext.edfyr = axisX;
                        axisContext.pnvyq.nvkur.X = majorTickStart;
                        if (axisContext.pnvyq.m_bLabelsVisible)
                        {
                            axisContext.pnvyq.nvkur.X -= (float)(axisContext.pnvyq.m_dLabelTickGap + axisContext.pnvyq.nvkrq);
                        }
                    }
                    // The nvkur width covers the ticks, gap and label width, and is never narrower
                    // than the axis body. For example, length 6, gap 4, nvkrq 30 and thickness 3
                    // give a width of 40.
                    if (axisContext.pnvyq.m_bLabelsVisible)
                    {
                        axisContext.pnvyq.nvkur.Width = (float)global::System.Math.Max((double)majorTickLength + axisContext.pnvyq.m_dLabelTickGap + (double)axisContext.pnvyq.nvkrq, axisContext.pnvyq.m_dAxisThickness);
                    }
                    else
                    {
                        axisContext.pnvyq.nvkur.Width = (float)global::System.Math.Max((double)majorTickLength, axisContext.pnvyq.m_dAxisThickness);
                    }
                    // Every tick label of this axis uses the same X anchor. Only Y changes per
                    // tick below.
                    axisContext.pnvyr.X = labelContext.edfyr;
                    // Minor tick extents follow the same three alignment rules as the major ticks,
                    // but with the minor style's own line length.
                    if (axisContext.pnvyq.m_minorTickStyle != null)
                    {
                        minorTickLength = axisContext.pnvyq.m_minorTickStyle.m_iLineLength;
                        if (axisContext.pnvyq.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                        {
                            minorTickStart = axisX - minorTickLength + (int)axisContext.pnvyq.m_dAxisThickness;
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                        else if (axisContext.pnvyq.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                        {
                            minorTickStart = axisX;
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                        else
                        {
                            minorTickStart = axisX - minorTickLength / 2 + (int)(axisContext.pnvyq.m_dAxisThickness / 2.0);
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                    }
                    bool isLogarithmic = axisContext.pnvyq.m_scaleType == ScaleType.Logarithmic;
                    float segmentTop = 0f;
                    float segmentHeight = 0f;
                    // The axis's vertical band comes from GetGraphSegmentTopAndHeight. A band
                    // under one pixel tall skips the rest of this axis, including its grid, title,
                    // units and mini scale.
                    axisContext.pnvyq.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    if (segmentHeight < 1f)
                    {
                        continue;
                    }
                    // If either nvkrq or nvkqz is negative, nvkqz is recomputed by umqdw(true). A
                    // negative nvkrq then takes that value.
                    if (axisContext.pnvyq.nvkrq < 0f || axisContext.pnvyq.nvkqz < 0)
                    {
                        axisContext.pnvyq.nvkqz = axisContext.pnvyq.umqdw(true);
                    }
                    if (axisContext.pnvyq.nvkrq < 0f)
                    {
                        axisContext.pnvyq.nvkrq = axisContext.pnvyq.nvkqz;
                    }
                    // Tick values come from one of three sources. If nvkwc is null, umqek computes
                    // them for this band height and can change the format strings through ref. If
                    // nvkwc is set and custom ticks are off, the stored nvkwc values and their
                    // formats are used. If nvkwc is set and custom ticks are on, umqeo's values
                    // are kept.
                    if (axisContext.pnvyq.nvkwc == null)
                    {
                        tickValues = axisContext.pnvyq.umqek(segmentHeight, ref numberFormat, ref labelContext.edfyq, ref valueFormat, oapfv);
                    }
                    else if (!axisContext.pnvyq.m_bCustomTicksEnabled)
                    {
                        tickValues = axisContext.pnvyq.nvkwc;
                        labelContext.edfyq = axisContext.pnvyq.nvkwf;
                        numberFormat = axisContext.pnvyq.nvkwe;
                        valueFormat = axisContext.pnvyq.nvkwd;
                    }
                    // The chosen tick values and formats are stored back on the axis.
                    axisContext.pnvyq.nvkre = tickValues;
                    axisContext.pnvyq.nvkrg = labelContext.edfyq;
                    axisContext.pnvyq.nvkrh = numberFormat;
                    int tickCount = 0;
                    if (tickValues != null)
                    {
                        tickCount = tickValues.Length;
                    }
                    // tickPoints holds two points per tick, so tickCount 5 gives 10 entries.
                    // pointIndex moves by 2 per tick, and qbuet writes the pair for each tick at
                    // that index.
                    PointFloat[] tickPoints = new PointFloat[tickCount * 2];
                    int pointIndex = 0;
                    axisContext.pnvyt = RectangleRD.Empty;
                    axisContext.pnvyq.nvkur.Y = segmentTop;
                    axisContext.pnvyq.nvkur.Height = segmentHeight;
                    // All labels are shown without thinning only when custom ticks are on and
                    // division reduction is off.
                    bool showAllLabels = axisContext.pnvyq.m_bCustomTicksEnabled && !axisContext.pnvyq.m_bDivisionReduction;
                    int labelCount = 0;
                    axisContext.pnvyp = 0;
                    int visibleLabelCount = 0;
                    // qbuew returns the label step used for ordinary ticks. It also sets
                    // labelCount and pnvyp through ref, and pnvyp serves as the minimum spacing
                    // between custom tick labels.
                    int labelStep = qbuew(axisContext.pnvyq, axisContext.pnvyq.m_dMinimum, axisContext.pnvyq.m_dMaximum, numberFormat, labelContext.edfyq, tickValues, tickCount, axisContext.pnvys, oapfv, segmentHeight, ref labelCount, ref axisContext.pnvyp);
                    // int.MaxValue marks that no custom tick label has been placed yet, so the
                    // first label that qualifies is always accepted.
                    int lastLabelY = int.MaxValue;
                    for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
                    {
                        double tickValue = tickValues[tickIndex];
                        // Tick points are produced for every tick value, including values outside
                        // the axis range. Only the labels below are limited to values within the
                        // minimum and maximum.
                        qbuet(majorTickStart, majorTickEnd, customTickLengths, axisContext.pnvyq, segmentTop, segmentHeight, tickPoints, pointIndex, tickValue, tickIndex);
                        if (drawContext.vrwlv && axisContext.pnvyq.m_bLabelsVisible && axisContext.pnvyq.m_dMinimum <= tickValue && tickValue <= axisContext.pnvyq.m_dMaximum)
                        {
                            visibleLabelCount++;
                            // A label text from rimyl takes precedence. FormatAxisValue with the
                            // current time and number formats is used only when rimyl gives null
                            // or an empty string.
                            labelContext.edfyp = axisContext.pnvyq.rimyl(tickValue);
                            if (string.IsNullOrEmpty(labelContext.edfyp))
                            {
                                labelContext.edfyp = axisContext.pnvyq.FormatAxisValue(tickValue, labelContext.edfyq, numberFormat, true);
                            }
                            axisContext.pnvyr.Y = MathRoutines.RoundToInt(tickPoints[pointIndex].Y);
                            bool addLabel = false;
                            if (!string.IsNullOrEmpty(labelContext.edfyp))
                            {
                                // Custom tick labels are thinned by their distance from the last
                                // accepted label. On a normal axis, with lastLabelY 200 and
                                // spacing 15, a label at Y 180 is added because 195 < 200, while Y
                                // 190 is dropped. Reversed axes use the opposite comparison.
                                if (axisContext.pnvyq.m_bCustomTicksEnabled)
                                {
                                    if (showAllLabels || lastLabelY == int.MaxValue)
                                    {
                                        addLabel = true;
                                    }
                                    else if (axisContext.pnvyq.m_bReversed)
                                    {
                                        if (lastLabelY < axisContext.pnvyr.Y - axisContext.pnvyp)
                                        {
                                            addLabel = true;
                                        }
                                    }
                                    else if (axisContext.pnvyr.Y + axisContext.pnvyp < lastLabelY)
                                    {
                                        addLabel = true;
                                    }
                                    if (addLabel)
                                    {
                                        lastLabelY = (int)axisContext.pnvyr.Y;
                                    }
                                }
                                else if (showAllLabels || tickIndex % labelStep == 0 || (tickIndex == tickCount - 1 && labelStep == 1))
                                {
                                    addLabel = true;
                                }
                                if (addLabel)
                                {
                                    // The label alignment defaults to ucyjh and otherwise reuses
                                    // the major tick style's alignment value cast to tcwsy.
                                    tcwsy labelAlignment = tcwsy.ucyjh;
                                    if (axisContext.pnvyq.m_majorTickStyle != null)
                                    {
                                        labelAlignment = (tcwsy)axisContext.pnvyq.m_majorTickStyle.m_enumAlignment;
                                    }
                                    labelContext.edfyt.Add(new tcwui((object)axisContext.pnvyr, null, labelContext.edfyp, axisContext.pnvyr, axisContext.pnvys, labelContext.edfys, labelAlignment, tcwsy.ucyji, axisContext.pnvyq.m_dLabelsAngle, ref axisContext.pnvyt));
                                }
                            }
                        }
                        // pointIndex moves forward even when no label is added, so the next tick
                        // still writes its own pair of points.
                        pointIndex += 2;
                    }
                    // A threshold of -1 or less always allows end-point labels. Otherwise they are
                    // allowed only while fewer labels are visible than the threshold: a threshold
                    // of 3 with 2 visible labels allows them, and with 3 it does not.
                    bool endPointLabelsAllowed = (axisContext.pnvyq.m_iEndPointMajorTickThreshold <= -1) || (visibleLabelCount < axisContext.pnvyq.m_iEndPointMajorTickThreshold);
                    if (drawContext.vrwlv && axisContext.pnvyq.m_bLabelsVisible && axisContext.pnvyq.m_bEndPointLabelsVisible && endPointLabelsAllowed)
                    {
                        // A minimum-value label is considered when no tick label is visible or the
                        // range starts below the first tick. The first collected label, or null
                        // with index -1 when the list is empty, is passed to cpseh with cpsef.
                        if (visibleLabelCount == 0 || axisMinimum < tickValues[0])
                        {
                            int firstLabelIndex = (labelContext.edfyt.Count > 0) ? 0 : (-1);
                            tcwui firstLabel = (firstLabelIndex >= 0) ? labelContext.edfyt[firstLabelIndex] : null;
                            axisContext.cpseh(axisMinimum, firstLabel, firstLabelIndex, axisContext.cpsef, ref drawContext, ref labelContext);
                        }
                        // The maximum-value label works the same way, using the last label in the
                        // shared list and cpseg.
                        if (visibleLabelCount == 0 || axisMaximum > tickValues[tickValues.Length - 1])
                        {
                            int lastLabelIndex = labelContext.edfyt.Count - 1;
                            tcwui lastLabel = (lastLabelIndex >= 0) ? labelContext.edfyt[lastLabelIndex] : null;
                            axisContext.cpseh(axisMaximum, lastLabel, lastLabelIndex, axisContext.cpseg, ref drawContext, ref labelContext);
                        }
                    }
                    // nvkwg is cleared for each axis and rebuilt only when a minor grid or minor
                    // tick style is visible and custom ticks are off. Linear axes use qbuhr.
                    // Logarithmic axes use qbuhs, which also returns the minor tick values.
                    axisContext.pnvyq.nvkwg = null;
                    double[] minorTickValues = null;
                    if ((axisContext.pnvyq.m_minorGrid != null && axisContext.pnvyq.m_minorGrid.m_bVisible) || (axisContext.pnvyq.m_minorTickStyle != null && axisContext.pnvyq.m_minorTickStyle.m_bVisible))
                    {
                        if (!axisContext.pnvyq.m_bCustomTicksEnabled)
                        {
                            if (!isLogarithmic)
                            {
                                axisContext.pnvyq.nvkwg = qbuhr(tickValues, axisContext.pnvyq, axisContext.pnvyq.m_dMinimum, axisContext.pnvyq.m_dMaximum, 1.0, 1.0, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight);
                            }
                            else
                            {
                                axisContext.pnvyq.nvkwg = qbuhs(tickPoints, tickValues, false, axisContext.pnvyq.m_iMinorDivCount, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight, axisContext.pnvyq.m_bReversed, axisContext.pnvyq.m_dLogBase, axisContext.pnvyq, out minorTickValues);
                            }
                        }
                    }
                    // On logarithmic axes, qbufc can add labels at minor ticks when the collected
                    // label count is at or below the end-point threshold. A negative threshold
                    // never passes this test. The label Y is taken from the middle minor point,
                    // index Length / 2.
                    if (drawContext.vrwlv && isLogarithmic && axisContext.pnvyq.nvkwg != null && axisContext.pnvyq.nvkwg.Length != 0 && labelContext.edfyt.Count <= axisContext.pnvyq.m_iEndPointMajorTickThreshold && axisContext.pnvyq.m_bEndPointLabelsVisible)
                    {
                        tcwsy minorLabelAlignment = tcwsy.ucyjh;
                        if (axisContext.pnvyq.m_majorTickStyle != null)
                        {
                            minorLabelAlignment = (tcwsy)axisContext.pnvyq.m_majorTickStyle.m_enumAlignment;
                        }
                        int pointsPerTick = 2;
                        axisContext.pnvyr.Y = axisContext.pnvyq.nvkwg[axisContext.pnvyq.nvkwg.Length / pointsPerTick].Y;
                        qbufc(labelContext.edfyq, axisContext.pnvyr, axisContext.pnvys, labelContext.edfys, axisContext.pnvyt, pointsPerTick, tickPoints, axisContext.pnvyq.nvkwg, minorTickValues, labelContext.edfyt, axisContext.pnvyq, axisContext.pnvyq.m_title, minorLabelAlignment, tcwsy.ucyji);
                    }
                    int tickPointCount = tickPoints.Length;
                    float graphTop = 0f;
                    // The band is read again into graphTop. The clip rectangle spans horizontally
                    // from oapjn to oapci minus oapjp, vertically covers this band, and is then
                    // combined with nvjlz through jowis.
                    axisContext.pnvyq.GetGraphSegmentTopAndHeight(out graphTop, out segmentHeight);
                    RectangleRD clipRect = new RectangleRD((float)oapjn, graphTop, (float)(oapci - oapjn - oapjp), segmentHeight);
                    clipRect.jowis(m_viewXY.nvjlz);
                    if (drawGrid)
                    {
                        // Y strips are drawn for Both or Y strip modes. In a stacked or segmented
                        // layout every axis draws its own strips. In a layered layout only the
                        // axis at m_iYGridAxisIndex does.
                        if ((gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y) && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == gridAxisIndex))
                        {
                            if (axisContext.pnvyq.m_bCustomTicksEnabled)
                            {
                                List<CustomAxisTick> customTicks = axisContext.pnvyq.nvkrj;
                                int customTickCount = customTicks.Count;
                                if (1 < customTickCount)
                                {
                                    // Custom ticks form strips in pairs: (0,1), (2,3), and so on.
                                    // k is advanced twice per pass, so with five ticks the last
                                    // one has no partner and is skipped.
                                    for (int k = 0; k < customTickCount; k++)
                                    {
                                        CustomAxisTick startTick = customTicks[k];
                                        float startTickY = MathRoutines.RoundToInt(axisContext.pnvyq.umqea(startTick.m_dValue, graphTop, segmentHeight));
                                        k++;
                                        if (k >= customTickCount)
                                        {
                                            continue;
                                        }
                                        CustomAxisTick endTick = customTicks[k];
                                        float endTickY = MathRoutines.RoundToInt(axisContext.pnvyq.umqea(endTick.m_dValue, graphTop, segmentHeight));
                                        float stripStart = 0f;
                                        float stripEnd = 0f;
                                        bool addStrip = false;
                                        // Each tick value of the pair is tested with tcwxo.hqdqc
                                        // against the tick values. If both pass, the strip runs
                                        // between them. If only one passes, the other edge is
                                        // replaced by the axis maximum or minimum. If neither
                                        // passes, no strip is added.
                                        if (tcwxo.hqdqc(tickValues, startTick.m_dValue) && tcwxo.hqdqc(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startTickY;
                                            stripEnd = endTickY;
                                            addStrip = true;
                                        }
                                        else if (tcwxo.hqdqc(tickValues, startTick.m_dValue) && !tcwxo.hqdqc(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startTickY;
                                            stripEnd = MathRoutines.RoundToInt(axisContext.pnvyq.umqea(axisContext.pnvyq.m_dMaximum, graphTop, segmentHeight));
                                            addStrip = true;
                                        }
                                        else if (!tcwxo.hqdqc(tickValues, startTick.m_dValue) && tcwxo.hqdqc(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = MathRoutines.RoundToInt(axisContext.pnvyq.umqea(axisContext.pnvyq.m_dMinimum, graphTop, segmentHeight));
                                            stripEnd = endTickY;
                                            addStrip = true;
                                        }
                                        if (addStrip)
                                        {
                                            // Min and Abs make the rectangle valid whichever edge
                                            // is lower on screen, so reversed axes need no
                                            // separate branch.
                                            oapjf.Add(new RectangleRD
                                            {
                                                X = oapjn,
                                                Width = oapci - oapjp - oapjn,
                                                Height = global::System.Math.Abs(stripStart - stripEnd),
                                                Y = global::System.Math.Min(stripStart, stripEnd)
                                            });
                                        }
                                    }
                                }
                            }
                            else if (2 < tickPointCount)
                            {
                                int valueIndex = 0;
                                int valueCount = tickValues.Length;
                                // nvkva is a phase anchor that stays on the axis between calls.
                                // While ChartTools.cyjej reports true for it, or it is zero, it is
                                // seeded from successive tick values.
                                while ((ChartTools.cyjej(axisContext.pnvyq.nvkva) || axisContext.pnvyq.nvkva == 0.0) && valueIndex < valueCount)
                                {
                                    axisContext.pnvyq.nvkva = tickValues[valueIndex++];
                                }
                                // The strip period covers two tick intervals. If the first tick's
                                // remainder against the period differs from the anchor's remainder
                                // by more than an eighth of the period, striping starts at the
                                // second tick. For example, with ticks 0, 10, 20 and an anchor of
                                // 10, the period is 20 and |0 - 10| = 10 > 2.5, so the anchor
                                // becomes 10 and the first index is 2.
                                double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                                int firstStripIndex = 0;
                                if (stripPeriod / 8.0 < global::System.Math.Abs(global::System.Math.Abs(tickValues[0] % stripPeriod) - global::System.Math.Abs(axisContext.pnvyq.nvkva % stripPeriod)))
                                {
                                    axisContext.pnvyq.nvkva = tickValues[1];
                                    firstStripIndex = 2;
                                }
                                else
                                {
                                    axisContext.pnvyq.nvkva = tickValues[0];
                                }
                                RectangleRD strip = new RectangleRD
                                {
                                    X = oapjn,
                                    Y = oapjo,
                                    Width = oapci - oapjp - oapjn
                                };
                                int stripIndex = firstStripIndex;
                                // The list is cleared again here, so it holds only this axis's
                                // regular strips. Strips from earlier axes in this pass were
                                // already drawn at the end of their own iteration.
                                oapjf.Clear();
                                int pointCount = tickPoints.Length;
                                strip.Y = tickPoints[2].Y;
                                // The spacing between points 0 and 2 is one tick interval on
                                // screen. direction is -1 for a normal axis and +1 for a reversed
                                // one, and gives the screen direction in which strips continue
                                // past the last tick.
                                float stripSpacing = global::System.Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
                                float direction = (axisContext.pnvyq.m_bReversed ? 1f : (-1f));
                                // Strips are added while they still overlap the band and the index
                                // stays within two points past the end of the array.
                                while (graphTop <= strip.Y + strip.Height && (segmentHeight + graphTop >= strip.Y && stripIndex <= pointCount + 2))
                                {
                                    float stripTop = 0f;
                                    float stripBottom = 0f;
                                    // Inside the array each strip spans from tick point index-2 to
                                    // index. Before the first tick or past the end, the missing
                                    // edge is moved one spacing along direction. For example, four
                                    // ticks give eight points, and starting at 0 the strips are a
                                    // leading interval before tick 0, ticks 1 to 2, and then an
                                    // extrapolated one.
                                    stripBottom = ((stripIndex < pointCount) ? tickPoints[stripIndex].Y : (strip.Y + (strip.Height + 2f * stripSpacing) * direction));
                                    stripTop = ((stripIndex <= 2 || stripIndex > pointCount) ? (stripBottom - stripSpacing * direction) : tickPoints[stripIndex - 2].Y);
                                    strip.Height = global::System.Math.Abs(stripTop - stripBottom);
                                    strip.Y = global::System.Math.Min(stripBottom, stripTop);
                                    oapjf.Add(strip);
                                    // A step of 4 moves past two ticks, so strips cover every
                                    // other tick interval.
                                    stripIndex += 4;
                                }
                            }
                            if (0 < oapjf.Count)
                            {
                                // The value from mcrjw is saved and passed back to mcroc after
                                // drawing, so the strip clip does not carry over to later drawing.
                                // The strip geometry built by mcrmy with the axis's nvkvc color is
                                // drawn and then handed to tcwpc.fdmrp.
                                RectangleRD previousClip = m_rd.mcrjw();
                                m_rd.mcroc(clipRect);
                                tcwpc stripsGeometry = m_rd.mcrmy(oapjf.ToArray(), axisContext.pnvyq.nvkvc, axisContext.pnvyq.nvkvc, tcwsx.kvung, 0f, axisContext.pnvyq.nvkvc);
                                m_rd.mcrje(stripsGeometry);
                                tcwpc.fdmrp(stripsGeometry);
                                m_rd.mcroc(previousClip);
                            }
                        }
                    }
                    // majorTickLines is built once from the tick points and the band limits, and
                    // both the major grid and the major tick geometry use it.
                    PointFloat[] majorTickLines = qbueu(tickPoints, segmentTop, segmentTop + segmentHeight);
                    if (drawGrid)
                    {
                        RectangleRD previousGridClip = m_rd.mcrjw();
                        m_rd.mcroc(clipRect);
                        if (axisContext.pnvyq.m_minorGrid != null && axisContext.pnvyq.m_minorGrid.m_bVisible && !axisContext.pnvyq.m_bCustomTicksEnabled)
                        {
                            // Grid geometry is built by mcrmc only while the axis field is null,
                            // so a stored geometry is reused in later passes. Custom ticks take
                            // their per-line colors from umqep and pass a color of 0 instead of
                            // the grid line color.
                            if (axisContext.pnvyq.nvjhg == null)
                            {
                                m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvjhg, qbuht(axisContext.pnvyq.nvkwg, false, axisContext.pnvyq.m_minorGrid), true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, axisContext.pnvyq.m_minorGrid.nvjes.vhurj(), tcwti.fjdcd, true, false);
                            }
                            m_rd.mcrje(axisContext.pnvyq.nvjhg);
                        }
                        if (axisContext.pnvyq.m_majorGrid != null && axisContext.pnvyq.m_majorGrid.m_bVisible)
                        {
                            if (axisContext.pnvyq.nvjhh == null)
                            {
                                if (axisContext.pnvyq.m_bCustomTicksEnabled)
                                {
                                    int[] gridLineColors = axisContext.pnvyq.umqep(majorTickLines, customTickColors, customTickFlags, m_viewXY, oapch, oapci, axisContext.pnvyq.m_majorGrid);
                                    m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvjhh, qbuht(majorTickLines, false, axisContext.pnvyq.m_majorGrid), true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, 0, tcwti.fjdcd, true, false, gridLineColors);
                                }
                                else
                                {
                                    m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvjhh, qbuht(majorTickLines, false, axisContext.pnvyq.m_majorGrid), true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, axisContext.pnvyq.m_majorGrid.nvjes.vhurj(), tcwti.fjdcd, true, false);
                                }
                            }
                            m_rd.mcrje(axisContext.pnvyq.nvjhh);
                        }
                        m_rd.mcroc(previousGridClip);
                    }
                    // The axis body, ticks, nibs, title and units are drawn only in passes that
                    // draw axes.
                    if (drawContext.vrwlv)
                    {
                        int axisLineX = axisX;
                        RectangleRD axisRect = default(RectangleRD);
                        float scaleNibX = 0f;
                        // axisLineX undoes the earlier alignment shift. For Left with thickness 4
                        // and axisX 96, axisLineX is 100, the body starts at 96, and a nib 10 wide
                        // starts at 90. Center and Right follow the same pattern with half of the
                        // body or none of it.
                        if (axisContext.pnvyq.m_enumAlignment == AlignmentHorizontal.Left)
                        {
                            axisLineX += (int)axisContext.pnvyq.m_dAxisThickness;
                            axisRect.X = axisLineX - (int)axisContext.pnvyq.m_dAxisThickness;
                            scaleNibX = (float)(axisLineX - axisContext.pnvyq.m_scaleNib.m_size.m_dWidth);
                        }
                        else if (axisContext.pnvyq.m_enumAlignment == AlignmentHorizontal.Center)
                        {
                            axisLineX += (int)axisContext.pnvyq.m_dAxisThickness / 2;
                            axisRect.X = axisLineX - (float)axisContext.pnvyq.m_dAxisThickness / 2f;
                            scaleNibX = axisLineX - (float)(axisContext.pnvyq.m_scaleNib.m_size.m_dWidth / 2.0);
                        }
                        else if (axisContext.pnvyq.m_enumAlignment == AlignmentHorizontal.Right)
                        {
                            axisRect.X = axisLineX;
                            scaleNibX = axisLineX;
                        }
                        axisRect.Width = (float)axisContext.pnvyq.m_dAxisThickness;
                        axisRect.Y = segmentTop;
                        axisRect.Height = segmentHeight;
                        // The body rectangle is stored on the axis in nvksx before it is filled.
                        axisContext.pnvyq.nvksx = axisRect;
                        int paletteStepCount = 0;
                        if (axisContext.pnvyq.nvkvj != null && axisContext.pnvyq.nvkvj.m_palette != null && axisContext.pnvyq.nvkvj.m_palette.m_listSteps != null)
                        {
                            paletteStepCount = axisContext.pnvyq.nvkvj.m_palette.m_listSteps.Count;
                        }
                        // A palette fill is used only when this axis enables it and its palette
                        // has steps. The effect from mcrlg is sized with the largest step count
                        // found in the prescan.
                        usePalette = axisContext.pnvyq.m_bUsePalette && paletteStepCount > 0;
                        if (usePalette)
                        {
                            m_rd.mcrhq(m_rd.mcrlg(LDefs.EffectFlags.MultiColorLineEffect, new int[1] { maxPaletteStepCount }));
                            // If mcrho reports false after the effect is set, the rest of this
                            // axis is skipped: its ticks, nibs, title, units and mini scale. mcrhn
                            // and mcrhm are then not called for it.
                            if (!m_rd.mcrho())
                            {
                                continue;
                            }
                            m_rd.mcrhp(tcxcn.pwimw(17030));
                            qbufx(axisContext.pnvyq, axisContext.pnvyq.nvkvj.m_palette);
                            m_rd.mcrhj();
                            m_rd.mcrhk(0);
                        }
                        m_rd.mcriq(axisRect, axisContext.pnvyq.nvkrn);
                        // A highlighted axis gets an inner rectangle one pixel in from each side,
                        // filled with its color mixed 50 with white for Simple or with oapbn for
                        // Blink. oapcf is incremented each time a Blink color is used.
                        if (axisContext.pnvyq.IsHighlighted())
                        {
                            if (axisContext.pnvyq.m_mouseHighlight == Highlight.Simple)
                            {
                                m_rd.mcriq(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axisContext.pnvyq.nvkrn.vhurk(ColorRD.White, 50.0));
                            }
                            else if (axisContext.pnvyq.m_mouseHighlight == Highlight.Blink)
                            {
                                oapcf++;
                                m_rd.mcriq(new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axisContext.pnvyq.nvkrn.vhurk(oapbn, 50.0));
                            }
                        }
                        if (usePalette)
                        {
                            m_rd.mcrhn();
                            m_rd.mcrhm();
                        }
                        // Minor ticks are drawn only for non-custom axes that have minor points
                        // and a visible minor style. Their geometry in nvkse is built once, while
                        // the field is null.
                        if (axisContext.pnvyq.m_minorTickStyle != null && axisContext.pnvyq.nvkwg != null && axisContext.pnvyq.nvkwg.Length != 0 && axisContext.pnvyq.m_minorTickStyle.m_bVisible && !axisContext.pnvyq.m_bCustomTicksEnabled)
                        {
                            if (axisContext.pnvyq.nvkse == null)
                            {
                                PointFloat[] minorTickLines = qbueu(axisContext.pnvyq.nvkwg, segmentTop, segmentTop + segmentHeight);
                                m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvkse, minorTickLines, true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, axisContext.pnvyq.m_minorTickStyle.nvjes.vhurj(), tcwti.fjdcd, true, false);
                            }
                            m_rd.mcrje(axisContext.pnvyq.nvkse);
                        }
                        if (axisContext.pnvyq.m_majorTickStyle != null && tickPoints != null && tickPointCount > 0 && axisContext.pnvyq.m_majorTickStyle.m_bVisible)
                        {
                            // Unlike the grid, major tick geometry is passed to mcrmc on every
                            // pass. Custom ticks supply per-tick colors from customTickColors.
                            if (axisContext.pnvyq.m_bCustomTicksEnabled)
                            {
                                m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvkvl, majorTickLines, true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, 0, tcwti.fjdcd, true, false, customTickColors);
                            }
                            else
                            {
                                m_rd.mcrmc(tcwts.apumd, ref axisContext.pnvyq.nvkvl, majorTickLines, true, 1f, tcwte.lxdup, 1, tcwtf.qufjx, axisContext.pnvyq.m_majorTickStyle.nvjes.vhurj(), tcwti.fjdcd, true, false);
                            }
                            m_rd.mcrje(axisContext.pnvyq.nvkvl);
                        }
                        if (scaleNibsVisible)
                        {
                            // The two nibs sit at the top and bottom of the band. On a reversed
                            // axis nvksz holds the bottom nib and nvksy the top one; otherwise the
                            // roles swap.
                            RectangleRD topNibRect = new RectangleRD(scaleNibX, segmentTop, (float)axisContext.pnvyq.m_scaleNib.m_size.Width, (float)axisContext.pnvyq.m_scaleNib.m_size.Height);
                            RectangleRD bottomNibRect = new RectangleRD(scaleNibX, (float)(segmentTop + segmentHeight - axisContext.pnvyq.m_scaleNib.m_size.Height), (float)axisContext.pnvyq.m_scaleNib.m_size.Width, (float)axisContext.pnvyq.m_scaleNib.m_size.Height);
                            if (axisContext.pnvyq.m_bReversed)
                            {
                                axisContext.pnvyq.nvksz = bottomNibRect;
                            }
                            else
                            {
                                axisContext.pnvyq.nvksz = topNibRect;
                            }
                            m_rd.mcriq(axisContext.pnvyq.nvksz, axisContext.pnvyq.m_scaleNib.nvjes);
                            // Each nib gets an inner rectangle, darkened by default. It uses the
                            // Simple or Blink highlight color instead when nvkqy or nvkuq match
                            // that nib's value (mkgwn or fnisl for nvksz, mkgwm or fnisk for
                            // nvksy).
                            ColorRD nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(ColorRD.Black, 50.0);
                            if (axisContext.pnvyq.nvkqy == AxisXYBase.uoujd.mkgwn || axisContext.pnvyq.nvkuq == AxisXYBase.uoujb.fnisl)
                            {
                                if (axisContext.pnvyq.m_mouseHighlight == Highlight.Simple)
                                {
                                    nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
                                }
                                else if (axisContext.pnvyq.m_mouseHighlight == Highlight.Blink)
                                {
                                    oapcf++;
                                    nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(oapbn, 50.0);
                                }
                            }
                            m_rd.mcriq(new RectangleRD(axisContext.pnvyq.nvksz.X + 1f, axisContext.pnvyq.nvksz.Y + 1f, axisContext.pnvyq.nvksz.Width - 2f, axisContext.pnvyq.nvksz.Height - 2f), nibColor);
                            if (axisContext.pnvyq.m_bReversed)
                            {
                                axisContext.pnvyq.nvksy = topNibRect;
                            }
                            else
                            {
                                axisContext.pnvyq.nvksy = bottomNibRect;
                            }
                            m_rd.mcriq(axisContext.pnvyq.nvksy, axisContext.pnvyq.m_scaleNib.nvjes);
                            nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(ColorRD.Black, 50.0);
                            if (axisContext.pnvyq.nvkqy == AxisXYBase.uoujd.mkgwm || axisContext.pnvyq.nvkuq == AxisXYBase.uoujb.fnisk)
                            {
                                if (axisContext.pnvyq.m_mouseHighlight == Highlight.Simple)
                                {
                                    nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(ColorRD.White, 50.0);
                                }
                                else if (axisContext.pnvyq.m_mouseHighlight == Highlight.Blink)
                                {
                                    oapcf++;
                                    nibColor = axisContext.pnvyq.m_scaleNib.nvjes.vhurk(oapbn, 50.0);
                                }
                            }
                            m_rd.mcriq(new RectangleRD(axisContext.pnvyq.nvksy.X + 1f, axisContext.pnvyq.nvksy.Y + 1f, axisContext.pnvyq.nvksy.Width - 2f, axisContext.pnvyq.nvksy.Height - 2f), nibColor);
                        }
                        if (axisContext.pnvyq.m_title != null)
                        {
                            // nvjub is reset before the visibility test, so a hidden title leaves
                            // an empty rectangle instead of an old one.
                            axisContext.pnvyq.m_title.nvjub = RectangleRD.Empty;
                        }
                        if (axisContext.pnvyq.m_title != null && axisContext.pnvyq.m_title.m_bVisible)
                        {
                            int titleX = axisX;
                            int titleDistance = axisContext.pnvyq.m_title.m_iDistanceFromAxis;
                            // With autoplacement, the title moves past the ticks, gap and labels.
                            // The tick length is the larger of the visible major tick length and
                            // rimyp for custom ticks. For example, a tick of 6, a gap of 4 and
                            // nvkrq 30 move it 40 left or right of axisX, and Center does not move
                            // it.
                            if (titleAutoPlacement)
                            {
                                YAxisTitleAlignmentHorizontal titleAlignment = axisContext.pnvyq.m_title.m_enumHorizAlign;
                                int tickLength = 0;
                                if (axisContext.pnvyq.m_majorTickStyle != null && axisContext.pnvyq.m_majorTickStyle.m_bVisible)
                                {
                                    tickLength = axisContext.pnvyq.m_majorTickStyle.m_iLineLength;
                                }
                                int customTickLength = 0;
                                if (axisContext.pnvyq.m_bCustomTicksEnabled)
                                {
                                    customTickLength = axisContext.pnvyq.rimyp();
                                    if (tickLength < customTickLength)
                                    {
                                        tickLength = customTickLength;
                                    }
                                }
                                int titleOffset = (int)(tickLength + axisContext.pnvyq.m_dLabelTickGap);
                                if (axisContext.pnvyq.m_bLabelsVisible)
                                {
                                    titleOffset += (int)axisContext.pnvyq.nvkrq;
                                }
                                if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
                                {
                                    titleX += titleOffset;
                                }
                                else if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
                                {
                                    titleX -= titleOffset;
                                }
                                // m_iDistanceFromAxis is set to 0 only while qbufh places the
                                // label, and is restored right after, so the stored setting is not
                                // changed.
                                axisContext.pnvyq.m_title.m_iDistanceFromAxis = 0;
                            }
                            tcwui titleLabel = qbufh(axisContext.pnvyq, axisContext.pnvyq.m_title, titleX, segmentTop, segmentTop + segmentHeight, ref titleLabels, ref boundaryLabels);
                            axisContext.pnvyq.m_title.m_iDistanceFromAxis = titleDistance;
                            PointFloat titleCenter = qbtxw(titleLabel, oapfv);
                            // The title text size is measured with oapfv only while nvjtv is
                            // empty, so the measured size is reused afterwards.
                            if (axisContext.pnvyq.m_title.nvjtv == RectangleRD.Empty)
                            {
                                axisContext.pnvyq.m_title.nvjtv = oapfv(axisContext.pnvyq.m_title.m_strTitleText, axisContext.pnvyq.m_title.nvjet);
                            }
                            RectangleRD titleRect = new RectangleRD(titleCenter.X - axisContext.pnvyq.m_title.nvjtv.Width / 2f, titleCenter.Y - axisContext.pnvyq.m_title.nvjtv.Height / 2f, axisContext.pnvyq.m_title.nvjtv.Width, axisContext.pnvyq.m_title.nvjtv.Height);
                            // nvjub holds the title rectangle truncated to whole pixels. The drawn
                            // rectangle is centered on the point from qbtxw and rotated about its
                            // middle by m_dAngle.
                            axisContext.pnvyq.m_title.nvjub = new RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y, (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);
                            qbuej(titleRect, new PointFloat(0.5f, 0.5f), axisContext.pnvyq.m_title.m_fill, false, RectangleRD.Empty, axisContext.pnvyq.m_title.m_dAngle, axisContext.pnvyq.m_title.m_border.m_style, (float)axisContext.pnvyq.m_title.m_border.m_dWidth, axisContext.pnvyq.m_title.m_border.nvjel, axisContext.pnvyq.m_title.m_border.nvjem, false);
                            // Only the title in m_viewXY.nvjjj.njfqu with a highlight mode other
                            // than None gets fppvs from qbuen.
                            if ((object)axisContext.pnvyq.m_title == m_viewXY.nvjjj.njfqu && axisContext.pnvyq.m_title.m_mouseHighlight != Highlight.None)
                            {
                                titleLabel.fppvs = qbuen(axisContext.pnvyq.m_title);
                            }
                        }
                        if (axisContext.pnvyq.m_units != null)
                        {
                            axisContext.pnvyq.m_units.nvjub = RectangleRD.Empty;
                        }
                        if (axisContext.pnvyq.m_units != null && axisContext.pnvyq.m_units.m_bVisible)
                        {
                            int unitsX = axisX;
                            int unitsDistance = axisContext.pnvyq.m_units.m_iDistanceFromAxis;
                            // The units label uses the same autoplacement as the title, except
                            // that only the visible major tick length counts and 4 more pixels are
                            // added. An offset of 40 therefore moves it 44 pixels.
                            if (titleAutoPlacement)
                            {
                                YAxisTitleAlignmentHorizontal unitsAlignment = axisContext.pnvyq.m_units.m_enumHorizAlign;
                                int unitsTickLength = 0;
                                if (axisContext.pnvyq.m_majorTickStyle != null && axisContext.pnvyq.m_majorTickStyle.m_bVisible)
                                {
                                    unitsTickLength = axisContext.pnvyq.m_majorTickStyle.m_iLineLength;
                                }
                                int unitsOffset = (int)(unitsTickLength + axisContext.pnvyq.m_dLabelTickGap);
                                if (axisContext.pnvyq.m_bLabelsVisible)
                                {
                                    unitsOffset += (int)axisContext.pnvyq.nvkrq;
                                }
                                if (unitsAlignment == YAxisTitleAlignmentHorizontal.Left)
                                {
                                    unitsX -= unitsOffset + 4;
                                }
                                else if (unitsAlignment == YAxisTitleAlignmentHorizontal.Right)
                                {
                                    unitsX += unitsOffset + 4;
                                }
                                axisContext.pnvyq.m_units.m_iDistanceFromAxis = 0;
                            }
                            tcwui unitsLabel = qbufh(axisContext.pnvyq, axisContext.pnvyq.m_units, unitsX, segmentTop, segmentTop + segmentHeight, ref titleLabels, ref boundaryLabels);
                            axisContext.pnvyq.m_units.m_iDistanceFromAxis = unitsDistance;
                            if (axisContext.pnvyq.m_units.nvjtv == RectangleRD.Empty)
                            {
                                axisContext.pnvyq.m_units.nvjtv = oapfv(axisContext.pnvyq.m_units.m_strTitleText, axisContext.pnvyq.m_units.nvjet);
                            }
                            PointFloat unitsCenter = qbtxw(unitsLabel, oapfv);
                            RectangleRD unitsRect = new RectangleRD(unitsCenter.X - axisContext.pnvyq.m_units.nvjtv.Width / 2f, unitsCenter.Y - axisContext.pnvyq.m_units.nvjtv.Height / 2f, axisContext.pnvyq.m_units.nvjtv.Width, axisContext.pnvyq.m_units.nvjtv.Height);
                            axisContext.pnvyq.m_units.nvjub = new RectangleRD((float)(int)unitsRect.Location.X, (float)(int)unitsRect.Location.Y, (float)(int)unitsRect.Size.Width, (float)(int)unitsRect.Size.Height);
                            qbuej(unitsRect, new PointFloat(0.5f, 0.5f), axisContext.pnvyq.m_units.m_fill, false, RectangleRD.Empty, axisContext.pnvyq.m_units.m_dAngle, axisContext.pnvyq.m_units.m_border.m_style, (float)axisContext.pnvyq.m_units.m_border.m_dWidth, axisContext.pnvyq.m_units.m_border.nvjel, axisContext.pnvyq.m_units.m_border.nvjem, false);
                            if ((object)axisContext.pnvyq.m_units == m_viewXY.nvjjj.njfqu && axisContext.pnvyq.m_units.m_mouseHighlight != Highlight.None)
                            {
                                unitsLabel.fppvs = qbuen(axisContext.pnvyq.m_units);
                            }
                        }
                    }
                    // The mini scale is drawn with the clip set to RectangleRD.Empty, and the
                    // saved clip is put back afterwards.
                    if (axisContext.pnvyq.m_miniScale != null && drawContext.vrwlv && axisContext.pnvyq.m_miniScale.m_bVisible)
                    {
                        RectangleRD previousMiniScaleClip = m_rd.mcrjw();
                        m_rd.mcroc(RectangleRD.Empty);
                        int sharedPositionCount = 0;
                        int ownAxisIndex = 0;
                        // In a layered layout, the code counts the other Y axes whose mini scale
                        // has the same horizontal and vertical alignment, and records this axis's
                        // position in m_listYAxes, hidden axes included.
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            for (int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0), l = 0; l < yAxisCount; l++)
                            {
                                if ((object)m_viewXY.m_listYAxes[l] != (object)axisContext.pnvyq)
                                {
                                    if (m_viewXY.m_listYAxes[l].m_miniScale.m_enumHorizAlign == axisContext.pnvyq.m_miniScale.m_enumHorizAlign && m_viewXY.m_listYAxes[l].m_miniScale.m_enumVertAlign == axisContext.pnvyq.m_miniScale.m_enumVertAlign)
                                    {
                                        sharedPositionCount++;
                                    }
                                }
                                else
                                {
                                    ownAxisIndex = l;
                                }
                            }
                        }
                        int miniScaleOffsetX = 0;
                        int miniScaleOffsetY = 0;
                        // Mini scales that share a position are spread out two widths apart. With
                        // a width of 20, two others sharing and an own index of 1: Left gives 40,
                        // Center gives -60 + 40 + 20 = 0, and Right gives 40 - 80 = -40. The Y
                        // offset stays 0.
                        if (sharedPositionCount > 0)
                        {
                            if (axisContext.pnvyq.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                            {
                                miniScaleOffsetX = ownAxisIndex * (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth * 2;
                            }
                            else if (axisContext.pnvyq.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                            {
                                miniScaleOffsetX = -(sharedPositionCount + 1) * (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth * 2 / 2 + ownAxisIndex * (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth * 2 + (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth;
                            }
                            else if (axisContext.pnvyq.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                            {
                                miniScaleOffsetX = ownAxisIndex * (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth * 2 - sharedPositionCount * (int)axisContext.pnvyq.m_miniScale.m_preferredSize.m_dWidth * 2;
                            }
                        }
                        qbuex(axisContext.pnvyq, segmentTop, segmentTop + segmentHeight, miniScaleOffsetX, miniScaleOffsetY, ref miniScaleLabels);
                        m_rd.mcroc(previousMiniScaleClip);
                    }
                }
                // Tick labels from all axes are drawn together with the current clip. The auto
                // label locator then receives all three label lists.
                m_rd.mcriv(labelContext.edfyt, false);
                m_viewXY.m_autoLabelLocator.ontge(labelContext.edfyt);
                m_viewXY.m_autoLabelLocator.ontge(miniScaleLabels);
                m_viewXY.m_autoLabelLocator.ontge(titleLabels);
                // Mini scale and title labels are drawn with the clip set to RectangleRD.Empty,
                // and the previous clip is restored afterwards.
                RectangleRD previousLabelClip = m_rd.mcrjw();
                m_rd.mcroc(RectangleRD.Empty);
                if (miniScaleLabels.Count > 0)
                {
                    m_rd.mcriv(miniScaleLabels, false);
                }
                // nvjlp is emptied on every pass and refilled with the labels that qbufh placed in
                // boundaryLabels during this pass.
                if (m_viewXY.nvjlp != null)
                {
                    m_viewXY.nvjlp.Clear();
                }
                if (titleLabels.Count > 0)
                {
                    m_rd.mcriv(titleLabels, false);
                }
                if (0 < boundaryLabels.Count)
                {
                    m_viewXY.nvjlp.AddRange(boundaryLabels);
                }
                m_rd.mcroc(previousLabelClip);
                // Every label list built in this call is emptied through DisposeAllAndClear once
                // drawing is done.
                ExtensionsClass.DisposeAllAndClear(labelContext.edfyt);
                ExtensionsClass.DisposeAllAndClear(titleLabels);
                ExtensionsClass.DisposeAllAndClear(miniScaleLabels);
                ExtensionsClass.DisposeAllAndClear(boundaryLabels);
            }
            catch (System.Exception exception)
            {
                // The exception text and stack trace are passed to qbtwo with Warning severity,
                // and the method then returns normally.
                qbtwo(MessageSeverity.Warning, MessageType.Unknown, this, exception.ToString(), exception.StackTrace, false, exception);
            }
        }
    }
}
