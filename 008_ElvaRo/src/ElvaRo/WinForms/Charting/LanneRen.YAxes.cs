// The chart's Y-axis pass RenderYAxes(drawAxes, drawGrid, useRenderingEngine) and its helpers GetYLabelsStep (label step), RenderYAxisMiniScale (mini scale), in declaration order ibiwa..DrawStaticXGridMajor; the
// tick segment FillLinePoints and the in-segment filter GetFilteredLinePointsY are built and called here. The engine's mini scale works on the MiniScale cache
// m_dOld*/m_strOldViewport*, as the GDI counterpart DrawYAxisMiniScale does. Names as at the same statements of the X-axis counterpart RenderXAxis (LightningChart.XAxisDrawing). The
// third argument selects the engine (true) or the GDI device lmtlq (false) step by step, as RenderXAxes/RenderXAxis do. YAxisDrawItem is the per-axis label state.
// Main names: the Y axes = lmtlf/lmtlh/lmtli, the measure delegate = lmtgt; AxisY's four draw data (minor/major grid, minor/major ticks) =
// lastGapTextRendererInstance/gridTextRenderer/gridTextRendererFontHash/m_renderData and its minor tick points = customTickSymbol (m_ddMinorGrid..m_aMinorTickPoints);
// the created major grid and its formats = m_aTickValuesMajor0/navcq/navcr/strSelectedAutoFormat (what CalculateMajorAxisLabels caches); the label height =
// CalculateAxisGap(true).Item2 (CalculateMaxLabelHeight, same cache test); custom tick values = GetCustomTickValues; the palette series = PaletteSeries_, its shader =
// SetPaletteParameters; title labels = CreateYAxisTitleItem, their frames = DrawRect(..., bUseGDI), their centre = ibimb, highlight colour = ibivs; log minor
// ticks/labels = MakeMinorTicksFromMajorTickCoordsLog/AddEndPointLabel, linear = CreateMinorTickPoints; grid dashes = GenerateDashedGridLinesData; the message =
// ReportChartMessage; the hit lists = m_listMousedYAxisTitles and the label locator's AddNonMovableItems; the mini scale's view span =
// ViewXY.ValueCoordTransformationByLength.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using LDefs = ElvaRo.RenderingDefinitions;
using DrawDataGdi = ElvaRo.RenderingEngines.Gdi.DrawDataGdi;
using MessageSeverity = ElvaRo.WPF.BindableCharting.MessageSeverity;

namespace ElvaRo.WinForms.Charting
{
    public sealed partial class LightningChart : UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        private void RenderYAxes(bool drawAxes, bool drawGrid, bool useRenderingEngine)
        {
            string labelText = null;
            string timeFormat = null;
            int labelX = 0;
            ColorRD labelColor = ColorRD.Black;
            List<BatchTextDrawItem> labels = null;
            // Nothing is drawn without a renderer (the engine, or lmtlq for GDI), a view or a Y axis list.
            if ((useRenderingEngine ? m_rd == null : lmtlq == null) || m_viewXY == null || m_viewXY.m_listYAxes == null)
            {
                return;
            }
            try
            {
                // Returns when there are no Y axes or lmtcs minus both margins is negative.
                // Example: 300 - 20 - 30 = 250 proceeds; 0 also proceeds.
                if ((((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0) <= 0) || (lmtcs - m_viewXY.m_iMarginBottom - m_viewXY.m_iMarginTop < 0))
                {
                    return;
                }
                // Bands for the grid pass start from an empty list.
                if (drawGrid)
                {
                    m_listGridFillRectsY.Clear();
                }
                if (useRenderingEngine)
                {
                    m_rd.EnableAntiAlias(true);
                    m_rd.EnableAntiAlias(false);
                }
                string numberFormat;
                string valueFormat = "";
                int majorTickLength = 0;
                int minorTickLength = 0;
                int majorTickStart = 0;
                int majorTickEnd = 0;
                int minorTickStart = 0;
                int minorTickEnd = 0;
                labelX = 0;
                bool[] customTickFlags = null;
                double[] customTickLengths = null;
                int[] customTickColors = null;
                double customMajorTickLength = 0.0;
                labels = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> titleLabels = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> miniScaleLabels = new List<BatchTextDrawItem>();
                List<BatchTextDrawItem> boundaryLabels = new List<BatchTextDrawItem>();
                int maxPaletteStepCount = 0;
                bool usePalette = false;
                // The first scan finds the largest palette step count among axes that use a
                // palette, for the multi-colour effect below. UpdateStepsActual runs when m_listSteps and
                // m_listSortedScaledPaletteSteps differ in count, so m_listSortedScaledPaletteSteps is in step before its count is read.
                if (m_viewXY.m_listYAxes != null)
                {
                    foreach (AxisY axis in m_viewXY.m_listYAxes ?? Enumerable.Empty<AxisY>())
                    {
                        if (!axis.m_bUsePalette || axis.PaletteSeries_ == null || axis.PaletteSeries_.m_palette == null || ((axis.PaletteSeries_.m_palette.m_listSteps != null) ? axis.PaletteSeries_.m_palette.m_listSteps.Count : 0) <= 0)
                        {
                            continue;
                        }
                        ValueRangePalette palette = axis.PaletteSeries_.m_palette;
                        if (palette.m_listSteps.Count != palette.m_listSortedScaledPaletteSteps.Count)
                        {
                            palette.UpdateStepsActual();
                        }
                        if (maxPaletteStepCount < palette.m_listSortedScaledPaletteSteps.Count)
                        {
                            maxPaletteStepCount = palette.m_listSortedScaledPaletteSteps.Count;
                        }
                        usePalette = true;
                    }
                }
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
                for (int axisIndex = 0; axisIndex < lmtlh; axisIndex++)
                {
                    YAxisDrawItem axisContext = new YAxisDrawItem();
                    axisContext.axisY = lmtlf[axisIndex];
                    // Hidden axes are skipped. On the grid pass, so is an axis whose major grid is
                    // hidden when Y bands are not requested.
                    if (axisContext.axisY == null || !axisContext.axisY.m_bVisible || (drawGrid && axisContext.axisY.m_majorGrid != null && !axisContext.axisY.m_majorGrid.m_bVisible && (gridStrips == XYAxisGridStrips.None || gridStrips == XYAxisGridStrips.X)))
                    {
                        continue;
                    }
                    if (axisContext.axisY != null)
                    {
                        axisContext.axisY.ChangeParentChartNode(m_viewXY);
                    }
                    bool scaleNibsVisible = axisContext.axisY.AllowMouseScaling(m_viewXY);
                    timeFormat = axisContext.axisY.m_strLabelsTimeFormat;
                    numberFormat = axisContext.axisY.m_strLabelsNumberFormat;
                    majorTickLength = 0;
                    minorTickLength = 0;
                    labelColor = axisContext.axisY.m_labelsFontColor;
                    axisContext.colorLabels = labelColor;
                    double axisMinimum = axisContext.axisY.m_dMinimum;
                    double axisMaximum = axisContext.axisY.m_dMaximum;
                    axisContext.font = axisContext.axisY.m_labelsFont;
                    axisContext.labelLocation = default(ElvaRo.RenderingDefinitions.PointFloat);
                    int axisX;
                    if (yAxisAutoPlacement == YAxisAutoPlacement.Off)
                    {
                        // Manual placement is a percentage of the width between the margins plus a
                        // pixel offset. Example: lmtct 1000, margins 60 and 40, 25% gives 60 +
                        // round(225) = 285, before the offset.
                        axisX = m_viewXY.m_iMarginLeft + MathRoutines.RoundToInt(axisContext.axisY.m_dPositionInPercents / 100.0 * (double)(lmtct - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft)) + axisContext.axisY.m_iPositionOffset;
                    }
                    else
                    {
                        axisX = (int)lmtli[axisIndex];
                    }
                    // Moves axisX to the left edge of the axis body. The int cast comes before the
                    // halving, so a thickness of 5.0 shifts by 2.
                    if (axisContext.axisY.m_enumAlignment == AlignmentHorizontal.Left)
                    {
                        axisX -= (int)axisContext.axisY.m_dAxisThickness;
                    }
                    else if (axisContext.axisY.m_enumAlignment == AlignmentHorizontal.Center)
                    {
                        axisX -= (int)axisContext.axisY.m_dAxisThickness / 2;
                    }
                    if (axisContext.axisY.m_bCustomTicksEnabled && axisContext.axisY.m_bCustomTicksSortPending)
                    {
                        axisContext.axisY.UpdateSortedCustomAxisTickList();
                    }
                    double[] tickValues = null;
                    if (axisContext.axisY.m_bCustomTicksEnabled)
                    {
                        tickValues = axisContext.axisY.GetCustomTickValues(ref customTickFlags, ref customTickLengths, ref customTickColors, drawGrid, drawAxes, ref customMajorTickLength);
                    }
                    if (axisContext.axisY.m_majorTickStyle != null)
                    {
                        if (axisContext.axisY.m_bCustomTicksEnabled)
                        {
                            majorTickLength = (int)customMajorTickLength;
                        }
                        else
                        {
                            majorTickLength = axisContext.axisY.m_majorTickStyle.m_iLineLength;
                        }
                        // A hidden major tick reserves no room in placement or in the width of
                        // m_rectAxisActiveArea.
                        if (!axisContext.axisY.m_majorTickStyle.m_bVisible)
                        {
                            majorTickLength = 0;
                        }
                        // Near: ticks end at the right edge of the axis body and extend left, and
                        // the label anchor sits the tick gap further left. Example: axisX 100,
                        // thickness 3, length 6 and gap 4 give ticks 97..103 and label X 93.
                        if (axisContext.axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                        {
                            majorTickStart = axisX - majorTickLength + (int)axisContext.axisY.m_dAxisThickness;
                            labelX = majorTickStart - (int)axisContext.axisY.m_dLabelTickGap;
                            majorTickEnd = majorTickStart + majorTickLength;
                            axisContext.axisY.m_rectAxisActiveArea.X = labelX;
                            if (axisContext.axisY.m_bLabelsVisible)
                            {
                                axisContext.axisY.m_rectAxisActiveArea.X -= axisContext.axisY.m_fValueLabelMaxSize;
                            }
                        }
                        else if (axisContext.axisY.m_majorTickStyle.m_enumAlignment == Alignment.Far)
                        {
                            majorTickStart = axisX;
                            majorTickEnd = axisX + majorTickLength;
                            labelX = majorTickEnd + (int)axisContext.axisY.m_dLabelTickGap;
                            axisContext.axisY.m_rectAxisActiveArea.X = majorTickStart;
                        }
                        else
                        {
                            majorTickStart = axisX - majorTickLength / 2 + (int)(axisContext.axisY.m_dAxisThickness / 2.0);
                            majorTickEnd = majorTickStart + majorTickLength;
                            labelX = axisX;
                            axisContext.axisY.m_rectAxisActiveArea.X = majorTickStart;
                        }
                    }
                    else
                    {
                        majorTickStart = axisX;
                        majorTickEnd = majorTickStart + majorTickLength;
                        labelX = axisX;
                        axisContext.axisY.m_rectAxisActiveArea.X = majorTickStart;
                        if (axisContext.axisY.m_bLabelsVisible)
                        {
                            axisContext.axisY.m_rectAxisActiveArea.X -= (float)(axisContext.axisY.m_dLabelTickGap + axisContext.axisY.m_fValueLabelMaxSize);
                        }
                    }
                    if (axisContext.axisY.m_bLabelsVisible)
                    {
                        // m_rectAxisActiveArea is never narrower than the axis thickness. Example: tick 6, gap 4
                        // and m_fValueLabelMaxSize 30 give 40.
                        axisContext.axisY.m_rectAxisActiveArea.Width = (float)System.Math.Max(majorTickLength + axisContext.axisY.m_dLabelTickGap + axisContext.axisY.m_fValueLabelMaxSize, axisContext.axisY.m_dAxisThickness);
                    }
                    else
                    {
                        axisContext.axisY.m_rectAxisActiveArea.Width = (float)System.Math.Max(majorTickLength, axisContext.axisY.m_dAxisThickness);
                    }
                    axisContext.labelLocation.X = labelX;
                    if (axisContext.axisY.m_minorTickStyle != null)
                    {
                        minorTickLength = axisContext.axisY.m_minorTickStyle.m_iLineLength;
                        if (axisContext.axisY.m_minorTickStyle.m_enumAlignment == Alignment.Near)
                        {
                            minorTickStart = axisX - minorTickLength + (int)axisContext.axisY.m_dAxisThickness;
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                        else if (axisContext.axisY.m_minorTickStyle.m_enumAlignment == Alignment.Far)
                        {
                            minorTickStart = axisX;
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                        else
                        {
                            minorTickStart = axisX - minorTickLength / 2 + (int)(axisContext.axisY.m_dAxisThickness / 2.0);
                            minorTickEnd = minorTickStart + minorTickLength;
                        }
                    }
                    bool isLogarithmic = axisContext.axisY.m_scaleType == ScaleType.Logarithmic;
                    float segmentTop = 0f;
                    float segmentHeight = 0f;
                    axisContext.axisY.GetGraphSegmentTopAndHeight(out segmentTop, out segmentHeight);
                    // A segment under one pixel tall skips the axis in both passes.
                    if (segmentHeight < 1f)
                    {
                        continue;
                    }
                    // A negative m_fValueLabelMaxSize or m_iLabelsDimensionsOnAxis means not yet computed. m_iLabelsDimensionsOnAxis is measured first,
                    // and m_fValueLabelMaxSize takes it only when still negative.
                    if (axisContext.axisY.m_fValueLabelMaxSize < 0f || axisContext.axisY.m_iLabelsDimensionsOnAxis < 0)
                    {
                        axisContext.axisY.m_iLabelsDimensionsOnAxis = axisContext.axisY.CalculateAxisGap(true).Item2;
                    }
                    if (axisContext.axisY.m_fValueLabelMaxSize < 0f)
                    {
                        axisContext.axisY.m_fValueLabelMaxSize = axisContext.axisY.m_iLabelsDimensionsOnAxis;
                    }
                    // CalculateMajorAxisLabels runs whenever m_aTickValuesMajor0 is null, even with custom ticks, and replaces the
                    // values GetCustomTickValues returned. Otherwise, without custom ticks, the cached m_aTickValuesMajor0 and
                    // its formats are reused.
                    if (axisContext.axisY.m_aTickValuesMajor0 == null)
                    {
                        tickValues = axisContext.axisY.CalculateMajorAxisLabels(segmentHeight, ref numberFormat, ref timeFormat, ref valueFormat, lmtgt);
                    }
                    else if (!axisContext.axisY.m_bCustomTicksEnabled)
                    {
                        tickValues = axisContext.axisY.m_aTickValuesMajor0;
                        timeFormat = axisContext.axisY.navcr;
                        numberFormat = axisContext.axisY.navcq;
                        valueFormat = axisContext.axisY.strSelectedAutoFormat;
                    }
                    axisContext.axisY.m_aTickValuesMajor0 = tickValues;
                    axisContext.axisY.m_strTimeFormat = timeFormat;
                    axisContext.axisY.m_strTickTextFormat = numberFormat;
                    int tickCount = 0;
                    if (tickValues != null)
                    {
                        tickCount = tickValues.Length;
                    }
                    // Two points per tick, written by FillLinePoints at pointIndex and pointIndex+1.
                    // pointIndex advances by 2 for every tick, labelled or not.
                    ElvaRo.RenderingDefinitions.PointFloat[] tickPoints = new ElvaRo.RenderingDefinitions.PointFloat[tickCount * 2];
                    int pointIndex = 0;
                    axisContext.rectUnknownDim = RectangleRD.Empty;
                    axisContext.axisY.m_rectAxisActiveArea.Y = segmentTop;
                    axisContext.axisY.m_rectAxisActiveArea.Height = segmentHeight;
                    bool showAllLabels = axisContext.axisY.m_bCustomTicksEnabled && !axisContext.axisY.m_bDivisionReduction;
                    int labelCount = 0;
                    axisContext.iHeightOfLastLabelInPixels = 0;
                    int visibleLabelCount = 0;
                    int labelStep = GetYLabelsStep(axisContext.axisY, axisContext.axisY.m_dMinimum, axisContext.axisY.m_dMaximum, numberFormat, timeFormat, tickValues, tickCount, axisContext.font, lmtgt, segmentHeight, ref labelCount, ref axisContext.iHeightOfLastLabelInPixels);
                    int lastLabelY = int.MaxValue;
                    for (int tickIndex = 0; tickIndex < tickCount; tickIndex++)
                    {
                        double tickValue = tickValues[tickIndex];
                        FillLinePoints(majorTickStart, majorTickEnd, customTickLengths, axisContext.axisY, segmentTop, segmentHeight, tickPoints, pointIndex, tickValue, tickIndex);
                        // Labels are only made on the axes pass, for ticks within [minimum,
                        // maximum] inclusive. Out-of-range ticks still get tick points.
                        // visibleLabelCount counts in-range ticks, not labels kept.
                        if (drawAxes && axisContext.axisY.m_bLabelsVisible && axisContext.axisY.m_dMinimum <= tickValue && tickValue <= axisContext.axisY.m_dMaximum)
                        {
                            visibleLabelCount++;
                            // Text from DoFormatLabelValue takes precedence; the formatted value is the
                            // fallback. An empty result adds no label.
                            labelText = axisContext.axisY.DoFormatLabelValue(tickValue);
                            if (string.IsNullOrEmpty(labelText))
                            {
                                labelText = axisContext.axisY.FormatAxisValue(tickValue, timeFormat, numberFormat, true);
                            }
                            axisContext.labelLocation.Y = MathRoutines.RoundToInt(tickPoints[pointIndex].Y);
                            bool addLabel = false;
                            if (!string.IsNullOrEmpty(labelText))
                            {
                                // Custom-tick labels are thinned by pixel distance. The first
                                // label is always kept. Each later label must be more than pnvyp
                                // pixels past the last accepted one, in the direction the
                                // iteration moves on screen. Example (not reversed): with the last
                                // label at 200 and pnvyp 15, Y 184 passes because 184 + 15 < 200,
                                // while 186 does not.
                                if (axisContext.axisY.m_bCustomTicksEnabled)
                                {
                                    if (showAllLabels || lastLabelY == int.MaxValue)
                                    {
                                        addLabel = true;
                                    }
                                    else if (axisContext.axisY.m_bReversed)
                                    {
                                        if (lastLabelY < axisContext.labelLocation.Y - axisContext.iHeightOfLastLabelInPixels)
                                        {
                                            addLabel = true;
                                        }
                                    }
                                    else if (axisContext.labelLocation.Y + axisContext.iHeightOfLastLabelInPixels < lastLabelY)
                                    {
                                        addLabel = true;
                                    }
                                    if (addLabel)
                                    {
                                        lastLabelY = (int)axisContext.labelLocation.Y;
                                    }
                                }
                                else if (showAllLabels || tickIndex % labelStep == 0 || (tickIndex == tickCount - 1 && labelStep == 1))
                                {
                                    addLabel = true;
                                }
                                if (addLabel)
                                {
                                    RenderingDefinitions.Alignment labelAlignment = RenderingDefinitions.Alignment.Near;
                                    if (axisContext.axisY.m_majorTickStyle != null)
                                    {
                                        // This cast relies on Alignment and RenderingDefinitions.Alignment sharing numeric
                                        // values.
                                        labelAlignment = (RenderingDefinitions.Alignment)axisContext.axisY.m_majorTickStyle.m_enumAlignment;
                                    }
                                    labels.Add(new BatchTextDrawItem(axisContext.labelLocation, null, labelText, axisContext.labelLocation, axisContext.font, labelColor, labelAlignment, RenderingDefinitions.Alignment.Center, axisContext.axisY.m_dLabelsAngle, ref axisContext.rectUnknownDim));
                                }
                            }
                        }
                        pointIndex += 2;
                    }
                    // A threshold of -1 or less always allows end-point labels. Otherwise they
                    // appear only while fewer in-range ticks than the threshold were found; with a
                    // threshold of 3, 2 visible ticks allow them.
                    bool endPointLabelsAllowed = (axisContext.axisY.m_iEndPointMajorTickThreshold <= -1) || (visibleLabelCount < axisContext.axisY.m_iEndPointMajorTickThreshold);
                    if (drawAxes && axisContext.axisY.m_bLabelsVisible && axisContext.axisY.m_bEndPointLabelsVisible && endPointLabelsAllowed)
                    {
                        // The short-circuit keeps tickValues[0] from being read when nothing was
                        // labelled, which also covers a null tickValues. The minimum gets an
                        // end-point label when no in-range tick was labelled, or when it lies
                        // below the first tick.
                        if (visibleLabelCount == 0 || axisMinimum < tickValues[0])
                        {
                            int firstLabelIndex = (labels.Count > 0) ? 0 : (-1);
                            BatchTextDrawItem firstLabel = (firstLabelIndex >= 0) ? labels[firstLabelIndex] : null;
                            axisContext.DrawEndLabel(axisMinimum, firstLabel, firstLabelIndex, (val, y) => val < y, ref axisContext, ref labels);
                        }
                        if (visibleLabelCount == 0 || axisMaximum > tickValues[tickValues.Length - 1])
                        {
                            int lastLabelIndex = labels.Count - 1;
                            BatchTextDrawItem lastLabel = (lastLabelIndex >= 0) ? labels[lastLabelIndex] : null;
                            axisContext.DrawEndLabel(axisMaximum, lastLabel, lastLabelIndex, (val, y) => val > y, ref axisContext, ref labels);
                        }
                    }
                    axisContext.axisY.customTickSymbol = null;
                    double[] minorTickValues = null;
                    if ((axisContext.axisY.m_minorGrid != null && axisContext.axisY.m_minorGrid.m_bVisible) || (axisContext.axisY.m_minorTickStyle != null && axisContext.axisY.m_minorTickStyle.m_bVisible))
                    {
                        if (!axisContext.axisY.m_bCustomTicksEnabled)
                        {
                            if (!isLogarithmic)
                            {
                                axisContext.axisY.customTickSymbol = CreateMinorTickPoints(tickValues, axisContext.axisY, axisContext.axisY.m_dMinimum, axisContext.axisY.m_dMaximum, 1.0, 1.0, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight);
                            }
                            else
                            {
                                axisContext.axisY.customTickSymbol = MakeMinorTicksFromMajorTickCoordsLog(tickPoints, tickValues, false, axisContext.axisY.m_iMinorDivCount, minorTickStart, minorTickEnd, segmentTop, segmentTop + segmentHeight, axisContext.axisY.m_bReversed, axisContext.axisY.m_dLogBase, axisContext.axisY, out minorTickValues);
                            }
                        }
                    }
                    // Adds labels at logarithmic minor ticks when few major labels exist. A
                    // threshold of -1 or less can never be reached by a count, so this never
                    // happens with such a threshold. The reference Y is the middle entry of customTickSymbol,
                    // whose points come in pairs.
                    if (drawAxes && isLogarithmic && axisContext.axisY.customTickSymbol != null && axisContext.axisY.customTickSymbol.Length != 0 && labels.Count <= axisContext.axisY.m_iEndPointMajorTickThreshold && axisContext.axisY.m_bEndPointLabelsVisible)
                    {
                        RenderingDefinitions.Alignment minorLabelAlignment = RenderingDefinitions.Alignment.Near;
                        if (axisContext.axisY.m_majorTickStyle != null)
                        {
                            minorLabelAlignment = (RenderingDefinitions.Alignment)axisContext.axisY.m_majorTickStyle.m_enumAlignment;
                        }
                        int pointsPerTick = 2;
                        axisContext.labelLocation.Y = axisContext.axisY.customTickSymbol[axisContext.axisY.customTickSymbol.Length / pointsPerTick].Y;
                        AddEndPointLabel(timeFormat, axisContext.labelLocation, axisContext.font, labelColor, axisContext.rectUnknownDim, pointsPerTick, tickPoints, axisContext.axisY.customTickSymbol, minorTickValues, labels, axisContext.axisY, axisContext.axisY.m_title, minorLabelAlignment, RenderingDefinitions.Alignment.Center);
                    }
                    int tickPointCount = tickPoints.Length;
                    float graphTop = 0f;
                    axisContext.axisY.GetGraphSegmentTopAndHeight(out graphTop, out segmentHeight);
                    RectangleRD clipRect = new RectangleRD((float)lmtkp, graphTop, (float)(lmtct - lmtkp - lmtkr), segmentHeight);
                    clipRect.Intersect(m_viewXY.natrc);
                    if (drawGrid)
                    {
                        // Stacked and Segmented layouts band every axis. Layered banding comes
                        // only from the axis at gridAxisIndex, so overlaid axes do not paint bands
                        // on top of each other.
                        if ((gridStrips == XYAxisGridStrips.Both || gridStrips == XYAxisGridStrips.Y) && (yAxesLayout == YAxesLayout.Stacked || yAxesLayout == YAxesLayout.Segmented || axisIndex == gridAxisIndex))
                        {
                            if (axisContext.axisY.m_bCustomTicksEnabled)
                            {
                                List<CustomAxisTick> customTicks = axisContext.axisY.m_listSortedCustomAxisTicks;
                                int customTickCount = customTicks.Count;
                                if (1 < customTickCount)
                                {
                                    // Custom ticks are taken in pairs (0,1), (2,3), and so on, and
                                    // each pair gives one band. A trailing odd tick gives none.
                                    // When ChartExtensions.ContainsValue accepts only the start value, the band runs
                                    // to the axis maximum. When it accepts only the end value, the
                                    // band runs from the minimum. When it accepts neither, no band
                                    // is added.
                                    for (int k = 0; k < customTickCount; k++)
                                    {
                                        CustomAxisTick startTick = customTicks[k];
                                        float startTickY = MathRoutines.RoundToInt(axisContext.axisY.GetValueToCoordinatesConversionResult(startTick.m_dValue, graphTop, segmentHeight));
                                        k++;
                                        if (k >= customTickCount)
                                        {
                                            continue;
                                        }
                                        CustomAxisTick endTick = customTicks[k];
                                        float endTickY = MathRoutines.RoundToInt(axisContext.axisY.GetValueToCoordinatesConversionResult(endTick.m_dValue, graphTop, segmentHeight));
                                        float stripStart = 0f;
                                        float stripEnd = 0f;
                                        bool addStrip = false;
                                        if (ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startTickY;
                                            stripEnd = endTickY;
                                            addStrip = true;
                                        }
                                        else if (ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && !ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = startTickY;
                                            stripEnd = MathRoutines.RoundToInt(axisContext.axisY.GetValueToCoordinatesConversionResult(axisContext.axisY.m_dMaximum, graphTop, segmentHeight));
                                            addStrip = true;
                                        }
                                        else if (!ChartExtensions.ContainsValue(tickValues, startTick.m_dValue) && ChartExtensions.ContainsValue(tickValues, endTick.m_dValue))
                                        {
                                            stripStart = MathRoutines.RoundToInt(axisContext.axisY.GetValueToCoordinatesConversionResult(axisContext.axisY.m_dMinimum, graphTop, segmentHeight));
                                            stripEnd = endTickY;
                                            addStrip = true;
                                        }
                                        if (addStrip)
                                        {
                                            m_listGridFillRectsY.Add(new RectangleRD
                                            {
                                                X = lmtkp,
                                                Width = lmtct - lmtkr - lmtkp,
                                                Height = System.Math.Abs(stripStart - stripEnd),
                                                Y = System.Math.Min(stripStart, stripEnd)
                                            });
                                        }
                                    }
                                }
                            }
                            else if (2 < tickPointCount)
                            {
                                int valueIndex = 0;
                                int valueCount = tickValues.Length;
                                // Fills m_dGridFillStartValue with the next tick value while ChartTools.IsNaN
                                // rejects it or it is 0. If every tick is rejected, the last one
                                // examined stays.
                                while ((ChartTools.IsNaN(axisContext.axisY.m_dGridFillStartValue) || axisContext.axisY.m_dGridFillStartValue == 0.0) && valueIndex < valueCount)
                                {
                                    axisContext.axisY.m_dGridFillStartValue = tickValues[valueIndex++];
                                }
                                // The band pattern repeats every two tick intervals. The stored
                                // anchor m_dGridFillStartValue keeps the bands tied to the same values as the
                                // range moves. If the first tick's phase within the period differs
                                // from the anchor's by more than an eighth of the period, banding
                                // starts at tick 1 (point index 2) instead of tick 0. Example:
                                // ticks 0, 10, 20 give a period of 20. With an anchor of 10, |0 -
                                // 10| = 10 > 2.5, so banding starts at tick 1 and the anchor
                                // becomes 10.
                                double stripPeriod = (tickValues[1] - tickValues[0]) * 2.0;
                                int firstStripIndex = 0;
                                if (stripPeriod / 8.0 < System.Math.Abs(System.Math.Abs(tickValues[0] % stripPeriod) - System.Math.Abs(axisContext.axisY.m_dGridFillStartValue % stripPeriod)))
                                {
                                    axisContext.axisY.m_dGridFillStartValue = tickValues[1];
                                    firstStripIndex = 2;
                                }
                                else
                                {
                                    axisContext.axisY.m_dGridFillStartValue = tickValues[0];
                                }
                                RectangleRD strip = new RectangleRD
                                {
                                    X = lmtkp,
                                    Y = lmtkq,
                                    Width = lmtct - lmtkr - lmtkp
                                };
                                int stripIndex = firstStripIndex;
                                // Bands are drawn for this axis straight after being built, so the
                                // list starts empty here.
                                m_listGridFillRectsY.Clear();
                                int pointCount = tickPoints.Length;
                                strip.Y = tickPoints[2].Y;
                                float stripSpacing = System.Math.Abs(tickPoints[0].Y - tickPoints[2].Y);
                                float direction = (axisContext.axisY.m_bReversed ? 1f : (-1f));
                                // Each pass fills the interval between the tick points at
                                // stripIndex-2 and stripIndex, then skips 4 points (two ticks), so
                                // every other interval gets a band. Past the last tick, or before
                                // the first, the band is extrapolated using the spacing of the
                                // first two ticks. The direction is upward when not reversed and
                                // downward when reversed. The loop stops once a band leaves the
                                // segment or the index passes pointCount + 2.
                                while (graphTop <= strip.Y + strip.Height && (segmentHeight + graphTop >= strip.Y && stripIndex <= pointCount + 2))
                                {
                                    float stripTop = 0f;
                                    float stripBottom = 0f;
                                    stripBottom = ((stripIndex < pointCount) ? tickPoints[stripIndex].Y : (strip.Y + (strip.Height + 2f * stripSpacing) * direction));
                                    stripTop = ((stripIndex <= 2 || stripIndex > pointCount) ? (stripBottom - stripSpacing * direction) : tickPoints[stripIndex - 2].Y);
                                    strip.Height = System.Math.Abs(stripTop - stripBottom);
                                    strip.Y = System.Math.Min(stripBottom, stripTop);
                                    m_listGridFillRectsY.Add(strip);
                                    stripIndex += 4;
                                }
                            }
                            if (0 < m_listGridFillRectsY.Count)
                            {
                                // The previous clip is restored after drawing. The band geometry
                                // is released at once, unlike grid and tick geometry, which is
                                // kept on the axis.
                                RectangleRD previousClip = GetClipYAxes(useRenderingEngine);
                                SetClipYAxes(useRenderingEngine, clipRect);
                                if (useRenderingEngine)
                                {
                                    DrawData stripsGeometry = m_rd.MakeRectListDrawData(m_listGridFillRectsY.ToArray(), axisContext.axisY.m_colorGrid, axisContext.axisY.m_colorGrid, RenderingDefinitions.Direction.None, 0f, axisContext.axisY.m_colorGrid);
                                    m_rd.DrawWithDrawData(stripsGeometry);
                                    DrawData.Dispose(stripsGeometry);
                                }
                                else
                                {
                                    lmtlq.dyckj(lmtlq.dyclj(m_listGridFillRectsY.ToArray(), axisContext.axisY.m_colorGrid, axisContext.axisY.m_colorGrid, Direction.None, 0f, axisContext.axisY.m_colorGrid), true);
                                }
                                SetClipYAxes(useRenderingEngine, previousClip);
                            }
                        }
                    }
                    ElvaRo.RenderingDefinitions.PointFloat[] majorTickLines = GetFilteredLinePointsY(tickPoints, segmentTop, segmentTop + segmentHeight);
                    if (drawGrid)
                    {
                        RectangleRD previousGridClip = GetClipYAxes(useRenderingEngine);
                        SetClipYAxes(useRenderingEngine, clipRect);
                        if (axisContext.axisY.m_minorGrid != null && axisContext.axisY.m_minorGrid.m_bVisible && !axisContext.axisY.m_bCustomTicksEnabled)
                        {
                            // Built only while lastGapTextRendererInstance is null and reused on later calls; gridTextRenderer
                            // below works the same way.
                            DrawLinesYAxes(useRenderingEngine, false, ref axisContext.axisY.lastGapTextRendererInstance, GenerateDashedGridLinesData(axisContext.axisY.customTickSymbol, false, axisContext.axisY.m_minorGrid), axisContext.axisY.m_minorGrid.m_color.ToArgb(), null);
                        }
                        if (axisContext.axisY.m_majorGrid != null && axisContext.axisY.m_majorGrid.m_bVisible)
                        {
                            if (axisContext.axisY.gridTextRenderer == null || !useRenderingEngine)
                            {
                                if (axisContext.axisY.m_bCustomTicksEnabled)
                                {
                                    // With custom ticks, each grid line gets its own colour from
                                    // GetGridLineColors.
                                    int[] gridLineColors = axisContext.axisY.GetGridLineColors(majorTickLines, customTickColors, customTickFlags, m_viewXY, lmtcs, lmtct, axisContext.axisY.m_majorGrid);
                                    DrawLinesYAxes(useRenderingEngine, false, ref axisContext.axisY.gridTextRenderer, GenerateDashedGridLinesData(majorTickLines, false, axisContext.axisY.m_majorGrid), 0, gridLineColors);
                                }
                                else
                                {
                                    DrawLinesYAxes(useRenderingEngine, false, ref axisContext.axisY.gridTextRenderer, GenerateDashedGridLinesData(majorTickLines, false, axisContext.axisY.m_majorGrid), axisContext.axisY.m_majorGrid.m_color.ToArgb(), null);
                                }
                            }
                            else
                            {
                                m_rd.DrawWithDrawData(axisContext.axisY.gridTextRenderer);
                            }
                        }
                        SetClipYAxes(useRenderingEngine, previousGridClip);
                    }
                    if (drawAxes)
                    {
                        // For Left, axisLineX returns to the unshifted position, so axisRect
                        // starts at axisX. For Center with thickness 5, axisLineX is axisX + 2 and
                        // the rectangle starts half a pixel left of axisX.
                        int axisLineX = axisX;
                        RectangleRD axisRect = default(RectangleRD);
                        float scaleNibX = 0f;
                        if (axisContext.axisY.m_enumAlignment == AlignmentHorizontal.Left)
                        {
                            axisLineX += (int)axisContext.axisY.m_dAxisThickness;
                            axisRect.X = axisLineX - (int)axisContext.axisY.m_dAxisThickness;
                            scaleNibX = (float)(axisLineX - axisContext.axisY.m_scaleNib.m_size.m_dWidth);
                        }
                        else if (axisContext.axisY.m_enumAlignment == AlignmentHorizontal.Center)
                        {
                            axisLineX += (int)axisContext.axisY.m_dAxisThickness / 2;
                            axisRect.X = axisLineX - (float)axisContext.axisY.m_dAxisThickness / 2f;
                            scaleNibX = axisLineX - (float)(axisContext.axisY.m_scaleNib.m_size.m_dWidth / 2.0);
                        }
                        else if (axisContext.axisY.m_enumAlignment == AlignmentHorizontal.Right)
                        {
                            axisRect.X = axisLineX;
                            scaleNibX = axisLineX;
                        }
                        axisRect.Width = (float)axisContext.axisY.m_dAxisThickness;
                        axisRect.Y = segmentTop;
                        axisRect.Height = segmentHeight;
                        axisContext.axisY.m_rectAxisLine = axisRect;
                        int paletteStepCount = 0;
                        if (axisContext.axisY.PaletteSeries_ != null && axisContext.axisY.PaletteSeries_.m_palette != null && axisContext.axisY.PaletteSeries_.m_palette.m_listSteps != null)
                        {
                            paletteStepCount = axisContext.axisY.PaletteSeries_.m_palette.m_listSteps.Count;
                        }
                        // Recomputed per axis; the value from the first scan only decided whether
                        // any palette exists.
                        usePalette = axisContext.axisY.m_bUsePalette && paletteStepCount > 0;
                        if (usePalette && useRenderingEngine)
                        {
                            // The effect is sized for the largest palette found in the first scan,
                            // so one size fits every axis. If CurrentEffectLoaded reports failure, this axis
                            // skips the rest of its drawing: ticks, nibs, title, units and mini
                            // scale.
                            m_rd.CurrentEffectSet(m_rd.LoadEffect(LDefs.EffectFlags.MultiColorLineEffect, new int[1] { maxPaletteStepCount }));
                            if (!m_rd.CurrentEffectLoaded())
                            {
                                continue;
                            }
                            m_rd.CurrentEffectSetTechnique(gtbbp.ljpln(17030));
                            SetPaletteParameters(axisContext.axisY, axisContext.axisY.PaletteSeries_.m_palette);
                            m_rd.CurrentEffectBegin();
                            m_rd.CurrentEffectBeginPass(0);
                        }
                        FillRectYAxes(useRenderingEngine, axisRect, axisContext.axisY.m_axisColor);
                        // The highlight is a 1-pixel inset, mixed 50% toward white for Simple or
                        // toward lmtby for Blink. Each Blink draw increments lmtcq.
                        if (axisContext.axisY.IsHighlighted())
                        {
                            if (axisContext.axisY.m_mouseHighlight == Highlight.Simple)
                            {
                                FillRectYAxes(useRenderingEngine, new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axisContext.axisY.m_axisColor.CalculateGradient(ColorRD.White, 50.0));
                            }
                            else if (axisContext.axisY.m_mouseHighlight == Highlight.Blink)
                            {
                                lmtcq++;
                                FillRectYAxes(useRenderingEngine, new RectangleRD(axisRect.X + 1f, axisRect.Y + 1f, axisRect.Width - 2f, axisRect.Height - 2f), axisContext.axisY.m_axisColor.CalculateGradient(lmtby, 50.0));
                            }
                        }
                        if (usePalette && useRenderingEngine)
                        {
                            m_rd.CurrentEffectEndPass();
                            m_rd.CurrentEffectEnd();
                        }
                        if (axisContext.axisY.m_minorTickStyle != null && axisContext.axisY.customTickSymbol != null && axisContext.axisY.customTickSymbol.Length != 0 && axisContext.axisY.m_minorTickStyle.m_bVisible && !axisContext.axisY.m_bCustomTicksEnabled)
                        {
                            if (axisContext.axisY.gridTextRendererFontHash == null || !useRenderingEngine)
                            {
                                ElvaRo.RenderingDefinitions.PointFloat[] minorTickLines = GetFilteredLinePointsY(axisContext.axisY.customTickSymbol, segmentTop, segmentTop + segmentHeight);
                                DrawLinesYAxes(useRenderingEngine, false, ref axisContext.axisY.gridTextRendererFontHash, minorTickLines, axisContext.axisY.m_minorTickStyle.natja.ToArgb(), null);
                            }
                            else
                            {
                                m_rd.DrawWithDrawData(axisContext.axisY.gridTextRendererFontHash);
                            }
                        }
                        // Major tick geometry is rebuilt on every axes pass into m_renderData, with
                        // per-tick colours when custom ticks are on.
                        if (axisContext.axisY.m_majorTickStyle != null && tickPoints != null && tickPointCount > 0 && axisContext.axisY.m_majorTickStyle.m_bVisible)
                        {
                            if (axisContext.axisY.m_bCustomTicksEnabled)
                            {
                                DrawLinesYAxes(useRenderingEngine, true, ref axisContext.axisY.m_renderData, majorTickLines, 0, customTickColors);
                            }
                            else
                            {
                                DrawLinesYAxes(useRenderingEngine, true, ref axisContext.axisY.m_renderData, majorTickLines, axisContext.axisY.m_majorTickStyle.natja.ToArgb(), null);
                            }
                        }
                        if (scaleNibsVisible)
                        {
                            RectangleRD topNibRect = new RectangleRD(scaleNibX, segmentTop, (float)axisContext.axisY.m_scaleNib.m_size.Width, (float)axisContext.axisY.m_scaleNib.m_size.Height);
                            RectangleRD bottomNibRect = new RectangleRD(scaleNibX, (float)(segmentTop + segmentHeight - axisContext.axisY.m_scaleNib.m_size.Height), (float)axisContext.axisY.m_scaleNib.m_size.Width, (float)axisContext.axisY.m_scaleNib.m_size.Height);
                            // m_rectScaleNibMax takes the top nib when not reversed and the bottom nib when
                            // reversed; m_rectScaleNibMin takes the other. Each nib gets its own highlight
                            // condition below.
                            if (axisContext.axisY.m_bReversed)
                            {
                                axisContext.axisY.m_rectScaleNibMax = bottomNibRect;
                            }
                            else
                            {
                                axisContext.axisY.m_rectScaleNibMax = topNibRect;
                            }
                            FillRectYAxes(useRenderingEngine, axisContext.axisY.m_rectScaleNibMax, axisContext.axisY.m_scaleNib.natja);
                            ColorRD nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(ColorRD.Black, 50.0);
                            if (axisContext.axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMaxNib || axisContext.axisY.m_eOverlapState == AxisXYBase.OverlapState.NibMax)
                            {
                                if (axisContext.axisY.m_mouseHighlight == Highlight.Simple)
                                {
                                    nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(ColorRD.White, 50.0);
                                }
                                else if (axisContext.axisY.m_mouseHighlight == Highlight.Blink)
                                {
                                    lmtcq++;
                                    nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(lmtby, 50.0);
                                }
                            }
                            FillRectYAxes(useRenderingEngine, new RectangleRD(axisContext.axisY.m_rectScaleNibMax.X + 1f, axisContext.axisY.m_rectScaleNibMax.Y + 1f, axisContext.axisY.m_rectScaleNibMax.Width - 2f, axisContext.axisY.m_rectScaleNibMax.Height - 2f), nibColor);
                            if (axisContext.axisY.m_bReversed)
                            {
                                axisContext.axisY.m_rectScaleNibMin = topNibRect;
                            }
                            else
                            {
                                axisContext.axisY.m_rectScaleNibMin = bottomNibRect;
                            }
                            FillRectYAxes(useRenderingEngine, axisContext.axisY.m_rectScaleNibMin, axisContext.axisY.m_scaleNib.natja);
                            nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(ColorRD.Black, 50.0);
                            if (axisContext.axisY.m_enumMouseActionState == AxisXYBase.AxisAction.DraggingMinNib || axisContext.axisY.m_eOverlapState == AxisXYBase.OverlapState.NibMin)
                            {
                                if (axisContext.axisY.m_mouseHighlight == Highlight.Simple)
                                {
                                    nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(ColorRD.White, 50.0);
                                }
                                else if (axisContext.axisY.m_mouseHighlight == Highlight.Blink)
                                {
                                    lmtcq++;
                                    nibColor = axisContext.axisY.m_scaleNib.natja.CalculateGradient(lmtby, 50.0);
                                }
                            }
                            FillRectYAxes(useRenderingEngine, new RectangleRD(axisContext.axisY.m_rectScaleNibMin.X + 1f, axisContext.axisY.m_rectScaleNibMin.Y + 1f, axisContext.axisY.m_rectScaleNibMin.Width - 2f, axisContext.axisY.m_rectScaleNibMin.Height - 2f), nibColor);
                        }
                        // Bounds are reset on every axes pass, so a hidden title keeps empty
                        // bounds.
                        if (axisContext.axisY.m_title != null)
                        {
                            axisContext.axisY.m_title.m_rectDraw = RectangleRD.Empty;
                        }
                        if (axisContext.axisY.m_title != null && axisContext.axisY.m_title.m_bVisible)
                        {
                            int titleX = axisX;
                            int titleDistance = axisContext.axisY.m_title.m_iDistanceFromAxis;
                            // Auto placement puts the title beyond the ticks, gap and m_fValueLabelMaxSize.
                            // Example: 6 + 4 + 30 = 40 pixels right or left. m_iDistanceFromAxis
                            // is zeroed only for the CreateYAxisTitleItem call and restored straight after.
                            if (titleAutoPlacement)
                            {
                                YAxisTitleAlignmentHorizontal titleAlignment = axisContext.axisY.m_title.m_enumHorizAlign;
                                int tickLength = 0;
                                if (axisContext.axisY.m_majorTickStyle != null && axisContext.axisY.m_majorTickStyle.m_bVisible)
                                {
                                    tickLength = axisContext.axisY.m_majorTickStyle.m_iLineLength;
                                }
                                int customTickLength = 0;
                                if (axisContext.axisY.m_bCustomTicksEnabled)
                                {
                                    // The larger of the major tick length and GetCustomAxisMaxTickLength counts, so
                                    // long custom ticks push the title out.
                                    customTickLength = axisContext.axisY.GetCustomAxisMaxTickLength();
                                    if (tickLength < customTickLength)
                                    {
                                        tickLength = customTickLength;
                                    }
                                }
                                int titleOffset = (int)(tickLength + axisContext.axisY.m_dLabelTickGap);
                                if (axisContext.axisY.m_bLabelsVisible)
                                {
                                    titleOffset += (int)axisContext.axisY.m_fValueLabelMaxSize;
                                }
                                if (titleAlignment == YAxisTitleAlignmentHorizontal.Right)
                                {
                                    titleX += titleOffset;
                                }
                                else if (titleAlignment == YAxisTitleAlignmentHorizontal.Left)
                                {
                                    titleX -= titleOffset;
                                }
                                axisContext.axisY.m_title.m_iDistanceFromAxis = 0;
                            }
                            BatchTextDrawItem titleLabel = CreateYAxisTitleItem(axisContext.axisY, axisContext.axisY.m_title, titleX, segmentTop, segmentTop + segmentHeight, ref titleLabels, ref boundaryLabels, useRenderingEngine);
                            axisContext.axisY.m_title.m_iDistanceFromAxis = titleDistance;
                            ElvaRo.RenderingDefinitions.PointFloat titleCenter = ibimb(titleLabel, lmtgt);
                            // Text size is measured once through lmtgt and cached in m_rectText until
                            // it is emptied.
                            if (axisContext.axisY.m_title.m_rectText == RectangleRD.Empty)
                            {
                                axisContext.axisY.m_title.m_rectText = lmtgt(axisContext.axisY.m_title.m_strTitleText, axisContext.axisY.m_title.m_font);
                            }
                            RectangleRD titleRect = new RectangleRD(titleCenter.X - axisContext.axisY.m_title.m_rectText.Width / 2f, titleCenter.Y - axisContext.axisY.m_title.m_rectText.Height / 2f, axisContext.axisY.m_title.m_rectText.Width, axisContext.axisY.m_title.m_rectText.Height);
                            // Stored bounds are truncated toward zero to whole pixels.
                            axisContext.axisY.m_title.m_rectDraw = new RectangleRD((float)(int)titleRect.Location.X, (float)(int)titleRect.Location.Y, (float)(int)titleRect.Size.Width, (float)(int)titleRect.Size.Height);
                            DrawRect(titleRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisContext.axisY.m_title.m_fill, false, RectangleRD.Empty, axisContext.axisY.m_title.m_dAngle, axisContext.axisY.m_title.m_border.m_style, (float)axisContext.axisY.m_title.m_border.m_dWidth, axisContext.axisY.m_title.m_border.m_color1, axisContext.axisY.m_title.m_border.m_color2, false, !useRenderingEngine);
                            // Highlight applies only to the title held in m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem.
                            if (axisContext.axisY.m_title == m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && axisContext.axisY.m_title.m_mouseHighlight != Highlight.None)
                            {
                                titleLabel.m_color = ibivs(axisContext.axisY.m_title);
                            }
                        }
                        if (axisContext.axisY.m_units != null)
                        {
                            axisContext.axisY.m_units.m_rectDraw = RectangleRD.Empty;
                        }
                        if (axisContext.axisY.m_units != null && axisContext.axisY.m_units.m_bVisible)
                        {
                            int unitsX = axisX;
                            int unitsDistance = axisContext.axisY.m_units.m_iDistanceFromAxis;
                            // Same as the title, but it leaves a further 4 pixels and ignores
                            // custom tick length.
                            if (titleAutoPlacement)
                            {
                                YAxisTitleAlignmentHorizontal unitsAlignment = axisContext.axisY.m_units.m_enumHorizAlign;
                                int unitsTickLength = 0;
                                if (axisContext.axisY.m_majorTickStyle != null && axisContext.axisY.m_majorTickStyle.m_bVisible)
                                {
                                    unitsTickLength = axisContext.axisY.m_majorTickStyle.m_iLineLength;
                                }
                                int unitsOffset = (int)(unitsTickLength + axisContext.axisY.m_dLabelTickGap);
                                if (axisContext.axisY.m_bLabelsVisible)
                                {
                                    unitsOffset += (int)axisContext.axisY.m_fValueLabelMaxSize;
                                }
                                if (unitsAlignment == YAxisTitleAlignmentHorizontal.Left)
                                {
                                    unitsX -= unitsOffset + 4;
                                }
                                else if (unitsAlignment == YAxisTitleAlignmentHorizontal.Right)
                                {
                                    unitsX += unitsOffset + 4;
                                }
                                axisContext.axisY.m_units.m_iDistanceFromAxis = 0;
                            }
                            BatchTextDrawItem unitsLabel = CreateYAxisTitleItem(axisContext.axisY, axisContext.axisY.m_units, unitsX, segmentTop, segmentTop + segmentHeight, ref titleLabels, ref boundaryLabels, useRenderingEngine);
                            axisContext.axisY.m_units.m_iDistanceFromAxis = unitsDistance;
                            if (axisContext.axisY.m_units.m_rectText == RectangleRD.Empty)
                            {
                                axisContext.axisY.m_units.m_rectText = lmtgt(axisContext.axisY.m_units.m_strTitleText, axisContext.axisY.m_units.m_font);
                            }
                            ElvaRo.RenderingDefinitions.PointFloat unitsCenter = ibimb(unitsLabel, lmtgt);
                            RectangleRD unitsRect = new RectangleRD(unitsCenter.X - axisContext.axisY.m_units.m_rectText.Width / 2f, unitsCenter.Y - axisContext.axisY.m_units.m_rectText.Height / 2f, axisContext.axisY.m_units.m_rectText.Width, axisContext.axisY.m_units.m_rectText.Height);
                            axisContext.axisY.m_units.m_rectDraw = new RectangleRD((float)(int)unitsRect.Location.X, (float)(int)unitsRect.Location.Y, (float)(int)unitsRect.Size.Width, (float)(int)unitsRect.Size.Height);
                            DrawRect(unitsRect, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisContext.axisY.m_units.m_fill, false, RectangleRD.Empty, axisContext.axisY.m_units.m_dAngle, axisContext.axisY.m_units.m_border.m_style, (float)axisContext.axisY.m_units.m_border.m_dWidth, axisContext.axisY.m_units.m_border.m_color1, axisContext.axisY.m_units.m_border.m_color2, false, !useRenderingEngine);
                            if (axisContext.axisY.m_units == m_viewXY.m_mibMouseButtonDownMovedOrButtonClickedOverGraph.HighlightedItem && axisContext.axisY.m_units.m_mouseHighlight != Highlight.None)
                            {
                                unitsLabel.m_color = ibivs(axisContext.axisY.m_units);
                            }
                        }
                    }
                    if (axisContext.axisY.m_miniScale != null && drawAxes && axisContext.axisY.m_miniScale.m_bVisible)
                    {
                        // Clipping is turned off while the mini scale draws, then restored.
                        RectangleRD previousMiniScaleClip = GetClipYAxes(useRenderingEngine);
                        SetClipYAxes(useRenderingEngine, RectangleRD.Empty);
                        int sharedPositionCount = 0;
                        int ownAxisIndex = 0;
                        // Offsets are only computed for the Layered layout. Other layouts keep
                        // both offsets at 0, and the Y offset is never changed here.
                        if (yAxesLayout == YAxesLayout.Layered)
                        {
                            for (int yAxisCount = ((m_viewXY.m_listYAxes != null) ? m_viewXY.m_listYAxes.Count : 0), l = 0; l < yAxisCount; l++)
                            {
                                if (m_viewXY.m_listYAxes[l] != axisContext.axisY)
                                {
                                    if (m_viewXY.m_listYAxes[l].m_miniScale.m_enumHorizAlign == axisContext.axisY.m_miniScale.m_enumHorizAlign && m_viewXY.m_listYAxes[l].m_miniScale.m_enumVertAlign == axisContext.axisY.m_miniScale.m_enumVertAlign)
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
                        if (sharedPositionCount > 0)
                        {
                            if (axisContext.axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
                            {
                                miniScaleOffsetX = ownAxisIndex * (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth * 2;
                            }
                            else if (axisContext.axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
                            {
                                // Mini scales sharing a corner are spread at a pitch of twice the
                                // preferred width. Example: width 20 (pitch 40), two other axes
                                // sharing, own index 1. Left gives 40. Center gives -(3*20*2)/2 +
                                // 40 + 20 = 0. Right gives 40 - 80 = -40. ownAxisIndex is the
                                // position in the whole Y axis list.
                                miniScaleOffsetX = -(sharedPositionCount + 1) * (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth * 2 / 2 + ownAxisIndex * (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth * 2 + (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth;
                            }
                            else if (axisContext.axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
                            {
                                miniScaleOffsetX = ownAxisIndex * (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth * 2 - sharedPositionCount * (int)axisContext.axisY.m_miniScale.m_preferredSize.m_dWidth * 2;
                            }
                        }
                        // The engine's mini scale is RenderYAxisMiniScale; the GDI device's is DrawYAxisMiniScale (LightningChart.TitlesAndBackground).
                        if (useRenderingEngine)
                        {
                            RenderYAxisMiniScale(axisContext.axisY, segmentTop, segmentTop + segmentHeight, miniScaleOffsetX, miniScaleOffsetY, ref miniScaleLabels);
                        }
                        else
                        {
                            DrawYAxisMiniScale(axisContext.axisY, segmentTop, segmentTop + segmentHeight, miniScaleOffsetX, miniScaleOffsetY, ref miniScaleLabels);
                        }
                        SetClipYAxes(useRenderingEngine, previousMiniScaleClip);
                    }
                }
                // Tick labels from all axes are drawn together after the loop, under the current
                // clip. Mini scale and title labels follow with clipping off.
                DrawTextsYAxes(useRenderingEngine, labels);
                m_viewXY.m_autoLabelLocator.AddNonMovableItems(labels);
                m_viewXY.m_autoLabelLocator.AddNonMovableItems(miniScaleLabels);
                m_viewXY.m_autoLabelLocator.AddNonMovableItems(titleLabels);
                RectangleRD previousLabelClip = GetClipYAxes(useRenderingEngine);
                SetClipYAxes(useRenderingEngine, RectangleRD.Empty);
                if (miniScaleLabels.Count > 0)
                {
                    DrawTextsYAxes(useRenderingEngine, miniScaleLabels);
                }
                // m_listMousedYAxisTitles is rebuilt from the boundary labels of this pass.
                if (m_viewXY.m_listMousedYAxisTitles != null)
                {
                    m_viewXY.m_listMousedYAxisTitles.Clear();
                }
                if (titleLabels.Count > 0)
                {
                    DrawTextsYAxes(useRenderingEngine, titleLabels);
                }
                if (0 < boundaryLabels.Count)
                {
                    m_viewXY.m_listMousedYAxisTitles.AddRange(boundaryLabels);
                }
                SetClipYAxes(useRenderingEngine, previousLabelClip);
                // All label lists are disposed here and must not be used after this point.
                ExtensionsClass.DisposeAllAndClear(labels);
                ExtensionsClass.DisposeAllAndClear(titleLabels);
                ExtensionsClass.DisposeAllAndClear(miniScaleLabels);
                ExtensionsClass.DisposeAllAndClear(boundaryLabels);
            }
            catch (System.Exception exception)
            {
                // Any failure is reported as a warning and not rethrown, so the rest of this pass
                // is abandoned.
                ReportChartMessage(MessageSeverity.Warning, MessageType.Unknown, this, exception.ToString(), exception.StackTrace, false, exception);
            }
        }

        private int GetYLabelsStep(AxisBase axis, double minimum, double maximum, string formatSecondary, string formatPrimary, double[] tickValues, int tickCount, SharedFont font, LightningChart.dgjsu measureText, float availableSpace, ref int maxTextLength, ref int maxLabelExtent)
        {
            int step = 1;
            double value;
            // The extent is seeded from the formatted maximum and minimum. This way labels at the
            // range ends count even when they are not among the tick values.
            string text = axis.FormatAxisValue(maximum, formatPrimary, formatSecondary, true);
            bool limitLabels = true;
            // The label size is projected on this vertical unit vector after rotation by
            // m_dLabelsAngle.
            SharpDX.Vector2 direction = new SharpDX.Vector2(0f, 1f);
            if (!string.IsNullOrEmpty(text))
            {
                maxTextLength = text.Length;
                maxLabelExtent = (int)System.Math.Ceiling((double)Tools3D.MaxProjectedExtent(lmtgt.Invoke(text, font), axis.m_dLabelsAngle, direction));
            }
            text = axis.FormatAxisValue(minimum, formatPrimary, formatSecondary, true);
            if (!string.IsNullOrEmpty(text))
            {
                int extent = System.Math.Max(maxLabelExtent, (int)System.Math.Ceiling((double)Tools3D.MaxProjectedExtent(lmtgt.Invoke(text, font), axis.m_dLabelsAngle, direction)));
                if (maxLabelExtent < extent)
                {
                    maxLabelExtent = extent;
                }
                int length = text.Length;
                if (maxTextLength < length)
                {
                    maxTextLength = length;
                }
            }
            // Only the first tickCount entries of tickValues are read. Empty texts change neither
            // maximum.
            for (int i = 0; i < tickCount; i++)
            {
                value = tickValues[i];
                text = axis.FormatAxisValue(value, formatPrimary, formatSecondary, true);
                if (!string.IsNullOrEmpty(text))
                {
                    if (maxTextLength < text.Length)
                    {
                        maxTextLength = text.Length;
                    }
                    int tickExtent = (int)System.Math.Ceiling((double)Tools3D.MaxProjectedExtent(measureText.Invoke(text, font), axis.m_dLabelsAngle, direction));
                    if (maxLabelExtent < tickExtent)
                    {
                        maxLabelExtent = tickExtent;
                    }
                }
            }
            if (limitLabels)
            {
                // Integer division. The +2 lets a run of labels fill the space exactly, e.g. 100
                // px with 34 px labels gives 102 / 34 = 3. maxLabelExtent must be non-zero here.
                int fitCount = ((int)availableSpace + 2) / maxLabelExtent;
                if (fitCount < 1)
                {
                    fitCount = 1;
                }
                if (fitCount < tickCount)
                {
                    // Every step-th label is kept. With 10 ticks and room for 3, step is 10 / 3 +
                    // 1 = 4, so labels 0, 4 and 8 remain. With room for all ticks, step stays 1.
                    step = tickCount / fitCount + 1;
                }
            }
            return step;
        }

        private void RenderYAxisMiniScale(AxisY axisY, float graphTop, float graphBottom, int offsetX, int offsetY, ref List<BatchTextDrawItem> labels)
        {
            // The mini scale needs the first X axis; with none, nothing is drawn or added to
            // labels.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
            {
                return;
            }
            var xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            axisY.m_miniScale.m_dOldMinX = m_viewXY.ValueCoordTransformationByLength(xAxis,
                (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            axisY.m_miniScale.m_dOldMaxX = m_viewXY.ValueCoordTransformationByLength(axisY, 0,
  (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
            // Made positive so the rounded range and the height ratio below are not negative.
            if (axisY.m_miniScale.m_dOldMaxX < 0d)
            {
                axisY.m_miniScale.m_dOldMaxX = -axisY.m_miniScale.m_dOldMaxX;
            }
            axisY.m_miniScale.m_dOldMinY = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dOldMinX, out axisY.m_miniScale.m_strOldViewportX, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
            axisY.m_miniScale.m_dOldMaxY = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dOldMaxX, out axisY.m_miniScale.m_strOldViewportY, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Allow2 | ScaleMultipleFlags.Allow5);
            // The preferred width is scaled by the ratio of the returned range to the raw one. For
            // example, 5 / 7.3 * 100 px ≈ 68 px. The height is computed the same way.
            int scaleWidth = (int)System.Math.Round(axisY.m_miniScale.m_dOldMinY / axisY.m_miniScale.m_dOldMinX * axisY.m_miniScale.m_preferredSize.m_dWidth);
            int scaleHeight = (int)System.Math.Round(axisY.m_miniScale.m_dOldMaxY / axisY.m_miniScale.m_dOldMaxX * axisY.m_miniScale.m_preferredSize.m_dHeight);
            // m_dOldMinX is not forced positive above, so the width may come out negative and is
            // mirrored here.
            if (scaleWidth < 0)
            {
                scaleWidth = -scaleWidth;
            }
            if (scaleHeight < 0)
            {
                scaleHeight = -scaleHeight;
            }
            int scaleLeft = 0;
            float scaleTop = 0f;
            // scaleLeft stays 0 when the alignment matches none of the cases. Center uses integer
            // halves.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                scaleLeft = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                scaleLeft = (m_viewXY.m_iMarginLeft + lmtct - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.m_iX - scaleWidth / 2;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
            {
                scaleLeft = lmtct - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.m_iX - scaleWidth;
            }
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
            {
                scaleTop = graphTop + axisY.m_miniScale.m_offset.m_iY;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
            {
                scaleTop = (graphTop + graphBottom) / 2f + (float)axisY.m_miniScale.m_offset.m_iY - (float)(scaleHeight / 2);
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
            {
                scaleTop = graphBottom + axisY.m_miniScale.m_offset.m_iY - scaleHeight;
            }
            // Offsets are applied after alignment, so they shift the scale in every alignment
            // mode.
            scaleLeft += offsetX;
            scaleTop += offsetY;
            xAxis.CoordToValuePx(scaleLeft, out axisY.m_miniScale.m_dOldCenterPixelCoordX, false);
            axisY.CoordToValue(scaleTop, out axisY.m_miniScale.m_dOldCenterPixelCoordY);
            int lineWidth = 1;
            int capLength = 2;
            // The caps stick out capLength on each side of the bar. A thickness of 6 gives a 10 px
            // cap.
            int capSize = axisY.m_miniScale.m_iThickness + 2 * capLength;
            if (axisY.m_miniScale.m_bShowY)
            {
                // On a logarithmic axis only a message is raised and the Y part is skipped. The X
                // part is still considered.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    ReportChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                        this, "Mini scale will only work when axis is linear", "", false, null);
                }
                else
                {
                    // The bar starts below the top cap line. In Center direction it also stops
                    // above the bottom cap line.
                    int barHeight = scaleHeight - lineWidth;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        barHeight -= lineWidth;
                    }
                    m_rd.DrawRect(
                        new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft, scaleTop + lineWidth,
                        axisY.m_miniScale.m_iThickness, barHeight), axisY.m_miniScale.m_c);
                    // The top cap is centred on the bar. With thickness 6 and capSize 10, it
                    // starts 2 px left of scaleLeft.
                    m_rd.DrawRect(
                        new ElvaRo.RenderingDefinitions.RectangleRD(
                        scaleLeft - capSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop,
                        capSize, lineWidth), axisY.m_miniScale.m_c);
                    // When the X bar joins at the bottom, only the stub left of the Y bar is
                    // drawn. Otherwise the full cap is used.
                    int bottomCapWidth = capLength;
                    if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
                    {
                        bottomCapWidth = capSize;
                    }
                    m_rd.DrawRect(
                        new ElvaRo.RenderingDefinitions.RectangleRD(
                        scaleLeft - capSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop + scaleHeight - lineWidth,
                        bottomCapWidth, lineWidth), axisY.m_miniScale.m_c);
                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The value is formatted with the format string returned alongside it,
                        // followed by the axis units title.
                        string text = axisY.m_miniScale.m_dOldMaxY.ToString(axisY.m_miniScale.m_strOldViewportY) + " " + axisY.m_units.m_strTitleText;
                        Alignment alignment_text = Alignment.Center;
                        Alignment alignment_align = Alignment.Near;
                        int labelX = scaleLeft - axisY.m_miniScale.m_labelY.m_iDistance;
                        float labelY = 0f;
                        // The label sits left of the scale. Its text alignment is the opposite of
                        // the requested side, so the text faces the bar.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            alignment_text = Alignment.Far;
                            labelY = scaleTop;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            alignment_text = Alignment.Center;
                            labelY = scaleTop + (float)(scaleHeight / 2);
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            alignment_text = Alignment.Near;
                            labelY = scaleTop + scaleHeight;
                        }
                        var font = axisY.m_miniScale.m_labelY.m_font;
                        var label = new BatchTextDrawItem(axisY.m_miniScale.m_labelY,
                            null,
                            text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font,
                            axisY.m_miniScale.m_labelY.m_color, (RenderingDefinitions.Alignment)alignment_align, (RenderingDefinitions.Alignment)alignment_text, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.m_rectText);
                        // Shadows go into the list before the label they belong to.
                        var shadows = axisY.m_miniScale.m_labelY.m_shadow.CreateShadowStackItems(label);
                        labels.AddRange(shadows);
                        labels.Add(label);
                        // The measured size is stored only after the label is built. The
                        // background rectangle below uses this fresh size.
                        axisY.m_miniScale.m_labelY.m_rectText = lmtgt.Invoke(text, font);
                        ElvaRo.RenderingDefinitions.PointFloat point = ibimb(label, lmtgt);
                        // The background rectangle is centred on the point returned for the label.
                        ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - axisY.m_miniScale.m_labelY.m_rectText.Width / 2f, point.Y - axisY.m_miniScale.m_labelY.m_rectText.Height / 2f, axisY.m_miniScale.m_labelY.m_rectText.Width, axisY.m_miniScale.m_labelY.m_rectText.Height);
                        DrawRect(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.m_color1, axisY.m_miniScale.m_labelY.m_border.m_color2, false);
                    }
                }
            }
            if (axisY.m_miniScale.m_bShowX)
            {
                if (xAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    ReportChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                        this, "Mini scale will only work when axis is linear", "", false, null);
                }
                else
                {
                    float barY = scaleTop;
                    bool drawLeftCap = true;
                    // In Center direction with the Y bar shown, the X bar runs through the
                    // vertical middle. The Y bar then replaces the left cap. Down puts it at the
                    // bottom, and anything else at the top.
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                    {
                        barY = scaleTop + (float)(scaleHeight / 2) - (float)(axisY.m_miniScale.m_iThickness / 2);
                        drawLeftCap = false;
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Down)
                    {
                        barY = scaleTop + scaleHeight - axisY.m_miniScale.m_iThickness;
                    }
                    // The bar starts right of the Y bar and leaves one line for the right cap.
                    int barWidth = scaleWidth - axisY.m_miniScale.m_iThickness - lineWidth;
                    int barX = scaleLeft + axisY.m_miniScale.m_iThickness;
                    float leftCapY = scaleTop + scaleHeight;
                    int leftCapHeight = capLength;
                    // Without a Y bar, the bar sits between two cap lines, and the left cap is
                    // full size and centred on it.
                    if (!axisY.m_miniScale.m_bShowY)
                    {
                        barX = scaleLeft + lineWidth;
                        barWidth = scaleWidth - 2 * lineWidth;
                        leftCapY = barY - (float)(capSize / 2) + (float)(axisY.m_miniScale.m_iThickness / 2);
                        leftCapHeight = capSize;
                    }
                    m_rd.DrawRect(
                        new ElvaRo.RenderingDefinitions.RectangleRD(barX, barY,
                        barWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.m_c);
                    if (drawLeftCap)
                    {
                        m_rd.DrawRect(
                            new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft, leftCapY,
                            lineWidth, leftCapHeight), axisY.m_miniScale.m_c);
                    }
                    // The right cap is always full size and centred on the bar.
                    m_rd.DrawRect(
                        new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft + scaleWidth - lineWidth,
                        barY - (float)(capSize / 2) + (float)(axisY.m_miniScale.m_iThickness / 2),
                        lineWidth, capSize), axisY.m_miniScale.m_c);
                    if (axisY.m_miniScale.m_labelX.m_bVisible)
                    {
                        string text = axisY.m_miniScale.m_dOldMinY.ToString(axisY.m_miniScale.m_strOldViewportX) + " " + xAxis.m_units.m_strTitleText;
                        Alignment enumAlign = axisY.m_miniScale.m_labelX.m_enumAlign;
                        Alignment alignment_text = Alignment.Center;
                        int labelX = scaleLeft + scaleWidth / 2;
                        float labelY = 0f;
                        // The label is centred horizontally. Near puts it above the bar, Center on
                        // it, and Far below it, each at m_iDistance.
                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            labelY = barY - axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            labelY = barY + (float)(axisY.m_miniScale.m_iThickness / 2);
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            labelY = barY + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        var font = axisY.m_miniScale.m_labelX.m_font;
                        var label = new BatchTextDrawItem(axisY.m_miniScale.m_labelX,
                            null, text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
                            font, axisY.m_miniScale.m_labelX.m_color, (RenderingDefinitions.Alignment)alignment_text, (RenderingDefinitions.Alignment)enumAlign, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.m_rectText);
                        var shadows = axisY.m_miniScale.m_labelX.m_shadow.CreateShadowStackItems(label);
                        labels.AddRange(shadows);
                        labels.Add(label);
                        axisY.m_miniScale.m_labelX.m_rectText = lmtgt.Invoke(text, font);
                        ElvaRo.RenderingDefinitions.PointFloat point = ibimb(label, lmtgt);
                        ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - axisY.m_miniScale.m_labelX.m_rectText.Width / 2f, point.Y - axisY.m_miniScale.m_labelX.m_rectText.Height / 2f, axisY.m_miniScale.m_labelX.m_rectText.Width, axisY.m_miniScale.m_labelX.m_rectText.Height);
                        DrawRect(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.m_color1, axisY.m_miniScale.m_labelX.m_border.m_color2, false);
                    }
                }
            }
        }


        // m_listGridFillRectsY: the Y counterpart of m_listGridFillRectsX (LightningChart.XYAndMapRendering).
        internal List<RectangleRD> m_listGridFillRectsY = new List<RectangleRD>();

        // The device steps of the Y-axis pass: the engine, or the GDI device lmtlq when useRenderingEngine is false (the calls
        // RenderXAxes and RenderXAxis make on each side).
        private RectangleRD GetClipYAxes(bool useRenderingEngine)
        {
            return useRenderingEngine ? m_rd.GetClipRect() : lmtlq.dyckz();
        }

        private void SetClipYAxes(bool useRenderingEngine, RectangleRD clipRect)
        {
            if (useRenderingEngine)
                m_rd.SetClipRect(clipRect);
            else
                lmtlq.dycla(clipRect);
        }

        private void FillRectYAxes(bool useRenderingEngine, RectangleRD rect, ColorRD color)
        {
            if (useRenderingEngine)
                m_rd.DrawRect(rect, color);
            else
                lmtlq.dyclb(rect, color);
        }

        private void DrawTextsYAxes(bool useRenderingEngine, List<BatchTextDrawItem> items)
        {
            if (useRenderingEngine)
                m_rd.DrawRotatedStringBatch(items, false);
            else
                lmtlq.dyckv(items);
        }

        // Solid 1-pixel line list (grid or ticks). The engine keeps it in the axis' draw data, built when empty or when rebuild
        // is set; the GDI device draws a geometry of its own and drops it.
        private void DrawLinesYAxes(bool useRenderingEngine, bool rebuild, ref DrawData cache, ElvaRo.RenderingDefinitions.PointFloat[] points, int argbColor, int[] argbColors)
        {
            if (useRenderingEngine)
            {
                if (rebuild || cache == null)
                {
                    if (argbColors != null)
                        m_rd.MakeLineDrawData(RenderingDefinitions.LineDrawDataType.Undefined, ref cache, points, true, 1f, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, argbColor, RenderingDefinitions.LineJointMitering.Rounded, true, false, argbColors);
                    else
                        m_rd.MakeLineDrawData(RenderingDefinitions.LineDrawDataType.Undefined, ref cache, points, true, 1f, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, argbColor, RenderingDefinitions.LineJointMitering.Rounded, true, false);
                }
                m_rd.DrawWithDrawData(cache);
            }
            else
            {
                DrawDataGdi geometry = null;
                if (argbColors != null)
                    lmtlq.dyckp(points, true, 1f, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, argbColor, RenderingDefinitions.LineJointMitering.Rounded, true, false, argbColors, ref geometry);
                else
                    geometry = lmtlq.dycko(points, true, 1f, RenderingDefinitions.LinePattern.Solid, 1, RenderingDefinitions.LineAntialias.None, argbColor, RenderingDefinitions.LineJointMitering.Rounded, true, false);
                lmtlq.dyckj(geometry, true);
            }
        }

        private struct YAxisDrawItem
        {
            internal AxisY axisY;
            internal ColorRD colorLabels;
            internal SharedFont font;
            internal ElvaRo.RenderingDefinitions.PointFloat labelLocation;
            internal RectangleRD rectUnknownDim;
            internal int iHeightOfLastLabelInPixels;

            /// <summary>
            /// Adds a label at an axis end value (labelLocation.X is the axis' label X) and settles a clash
            /// with the nearest major tick label: on overlap the end label replaces it when the axis prefers
            /// end-point labels, else it is dropped; without overlap it goes to the front of the list.
            /// </summary>
            internal void DrawEndLabel(double endPointValue, BatchTextDrawItem nearestVisibleMajorTick, int iNearestVisibleMajorTickIndex, Func<double, double, bool> doValuesOverlap, ref YAxisDrawItem layout, ref List<BatchTextDrawItem> listBatchAxisLabels)
            {
                int tickPixel = MathRoutines.RoundToInt(this.axisY.ValueToCoordNonDPI(endPointValue));
                if (this.axisY.m_bLabelsVisible)
                {
                    string strValue = this.axisY.DoFormatLabelValue(endPointValue);
                    if (string.IsNullOrEmpty(strValue))
                    {
                        string formatString = this.axisY.GetAxisEndPointLabelFormat(endPointValue);
                        strValue = this.axisY.FormatAxisValue(endPointValue, this.axisY.m_strLabelsTimeFormat, formatString, true);
                    }
                    if (!string.IsNullOrEmpty(strValue))
                    {
                        ElvaRo.RenderingDefinitions.Alignment tickTextAlignment = ElvaRo.RenderingDefinitions.Alignment.Near;
                        if (this.axisY.m_majorTickStyle != null)
                            tickTextAlignment = (ElvaRo.RenderingDefinitions.Alignment)this.axisY.m_majorTickStyle.m_enumAlignment;

                        this.labelLocation.Y = tickPixel;
                        BatchTextDrawItem label = new BatchTextDrawItem(this.labelLocation, null, strValue, this.labelLocation, this.font, this.colorLabels, tickTextAlignment, ElvaRo.RenderingDefinitions.Alignment.Center, this.axisY.m_dLabelsAngle, ref this.rectUnknownDim);
                        if (nearestVisibleMajorTick == null)
                        {
                            listBatchAxisLabels.Add(label);
                        }
                        else if (doValuesOverlap(tickPixel, nearestVisibleMajorTick.m_pnLocation.Y))
                        {
                            if (this.axisY.m_bPreferEndPointLabelsOverNearbyMajorTick)
                                listBatchAxisLabels[iNearestVisibleMajorTickIndex] = label;
                        }
                        else
                        {
                            listBatchAxisLabels.Insert(0, label);
                        }
                    }
                }
            }
        }
    }
}
