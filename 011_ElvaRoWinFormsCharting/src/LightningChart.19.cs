/*
 * Computes the geometry of XY-view axes and issues their drawing calls. It positions Y-axis tick
 * segments, filters point arrays to a coordinate band, picks a label step so axis labels fit, lays
 * out and draws an axis mini scale with its labels, and draws X-axis grids, including the two-part
 * layout used when an axis scrolls in sweeping mode. The methods share chart state: m_viewXY
 * margins and graph rectangle, the extent oapci from which the right margin is subtracted, and
 * objects cached on each axis that are built once and then reused. qbufb walks the X axes in
 * oapjr, with their positions in oapka, calling qbufd for each axis part, gathering labels into
 * view.nvjlq and disposing per-part item lists once they have been passed to m_rd.mcriv.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace ElvaRo.WinForms.Charting
{
    #region LightningChart CLASS

    /// <summary>
    /// Chart control.
    /// </summary>
    public sealed partial class LightningChart : UserControl, IChartNode
    {

        #region Declarations

        /// <summary>
        /// Writes one tick segment into points[index] and points[index + 1], so the array must hold
        /// at least index + 2 entries and tickLengths must reach tickIndex. Both ends get the same
        /// Y, rounded from the axis mapping of value, which makes the segment horizontal. With
        /// custom ticks, X depends on the major tick alignment: for left 10, right 30 and length 6,
        /// Near gives 24..30, Center gives 17..23 around 20, and any other alignment gives 10..16.
        /// Without custom ticks the segment spans the full left..right width and tickLengths is not
        /// read.
        /// </summary>
        private static void qbuet(int left, int right, double[] tickLengths, ElvaRo.WinForms.Charting.Axes.AxisY axisY, float coordMin, float coordMax, ElvaRo.RenderingDefinitions.PointFloat[] points, int index, double value, int tickIndex)
        {
            points[index].Y = MathRoutines.RoundToInt(axisY.umqea(value, coordMin, coordMax));
            if (axisY.m_bCustomTicksEnabled)
            {
                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    points[index].X = right - (float)tickLengths[tickIndex];
                    points[index + 1].X = right;
                }
                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    float center = (right + left) / 2f;
                    points[index].X = center - (float)tickLengths[tickIndex] / 2f;
                    points[index + 1].X = center + (float)tickLengths[tickIndex] / 2f;
                }
                else
                {
                    points[index].X = left;
                    points[index + 1].X = left + (float)tickLengths[tickIndex];
                }
            }
            else
            {
                points[index].X = left;
                points[index + 1].X = right;
            }
            // Copied only after the X branch, so both ends share the rounded Y from the first
            // step.
            points[index + 1].Y = points[index].Y;
        }

        /// <summary>
        /// Returns a new array of the points whose Y lies within [min, max], bounds included,
        /// keeping their order. The bounds are swapped first, so a reversed range such as (50, 10)
        /// behaves like (10, 50). A point with a NaN Y fails both comparisons and is dropped. An
        /// empty input gives an empty array.
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[] qbueu(ElvaRo.RenderingDefinitions.PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }
            // Sized for the worst case, in which every point is kept. The resize below trims it to
            // resultCount.
            ElvaRo.RenderingDefinitions.PointFloat[] result = new ElvaRo.RenderingDefinitions.PointFloat[points.Length];
            int count = points.Length;
            int resultCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (min <= points[i].Y && points[i].Y <= max)
                {
                    result[resultCount++] = points[i];
                }
            }
            System.Array.Resize<ElvaRo.RenderingDefinitions.PointFloat>(ref result, resultCount);
            return result;
        }

        /// <summary>
        /// Same filter as qbueu, but it tests X instead of Y. It has the same inclusive bounds,
        /// bound swapping and order preservation.
        /// </summary>
        private ElvaRo.RenderingDefinitions.PointFloat[] qbuev(ElvaRo.RenderingDefinitions.PointFloat[] points, float min, float max)
        {
            if (min > max)
            {
                float temp = max;
                max = min;
                min = temp;
            }
            ElvaRo.RenderingDefinitions.PointFloat[] result = new ElvaRo.RenderingDefinitions.PointFloat[points.Length];
            int count = points.Length;
            int resultCount = 0;
            for (int i = 0; i < count; i++)
            {
                if (min <= points[i].X && points[i].X <= max)
                {
                    result[resultCount++] = points[i];
                }
            }
            System.Array.Resize<ElvaRo.RenderingDefinitions.PointFloat>(ref result, resultCount);
            return result;
        }

        /// <summary>
        /// Returns the step between labelled ticks, where 1 labels every tick. It also raises
        /// maxTextLength and maxLabelExtent to the largest values seen. The labels for maximum and
        /// minimum are measured with oapfv, and the tick labels with the measureText delegate. Each
        /// measured size goes through tcxam.hqdak with the label angle and the unit vector (0, 1),
        /// and the result is rounded up. Empty formatted texts are skipped. Both ref values are
        /// only ever raised, never lowered, so their incoming values act as a floor.
        /// </summary>
        private int qbuew(ElvaRo.WinForms.Charting.Axes.AxisBase axis, double minimum, double maximum, string formatSecondary, string formatPrimary, double[] tickValues, int tickCount, global::tcwut font, LightningChart.kerwn measureText, float availableSpace, ref int maxTextLength, ref int maxLabelExtent)
        {
            int step = 1;
            double value;
            string text = axis.FormatAxisValue(maximum, formatPrimary, formatSecondary, true);
            bool limitLabels = true;
            SharpDX.Vector2 direction = new SharpDX.Vector2(0f, 1f);
            // The maximum is measured first and assigns maxTextLength and maxLabelExtent outright
            // instead of comparing. Later texts can only increase them.
            if (!string.IsNullOrEmpty(text))
            {
                maxTextLength = text.Length;
                maxLabelExtent = (int)System.Math.Ceiling((double)global::tcxam.hqdak(oapfv.Invoke(text, font), axis.m_dLabelsAngle, direction));
            }
            text = axis.FormatAxisValue(minimum, formatPrimary, formatSecondary, true);
            if (!string.IsNullOrEmpty(text))
            {
                int extent = System.Math.Max(maxLabelExtent, (int)System.Math.Ceiling((double)global::tcxam.hqdak(oapfv.Invoke(text, font), axis.m_dLabelsAngle, direction)));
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
            // Only the first tickCount entries of tickValues are read, so the array must be at
            // least that long.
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
                    int tickExtent = (int)global::System.Math.Ceiling((double)global::tcxam.hqdak(measureText.Invoke(text, font), axis.m_dLabelsAngle, direction));
                    if (maxLabelExtent < tickExtent)
                    {
                        maxLabelExtent = tickExtent;
                    }
                }
            }
            if (limitLabels)
            {
                // The + 2 lets labels that exactly fill the space, minus a couple of pixels, still
                // count. For example, availableSpace 100 and extent 20 give 102 / 20 = 5 labels
                // that fit. With 12 ticks the step is 12 / 5 + 1 = 3.
                int fitCount = ((int)availableSpace + 2) / maxLabelExtent;
                if (fitCount < 1)
                {
                    fitCount = 1;
                }
                // When every tick label fits, the step stays 1.
                if (fitCount < tickCount)
                {
                    step = tickCount / fitCount + 1;
                }
            }
            return step;
        }

        /// <summary>
        /// Lays out the mini scale of axisY against the first X axis and draws its vertical and
        /// horizontal bars, end caps and optional labels. The labels, each preceded by its shadows,
        /// are appended to labels. With no X axes it returns before doing anything. Each bar is
        /// skipped, with an information message, if its own axis is logarithmic.
        /// </summary>
        private void qbuex(ElvaRo.WinForms.Charting.Axes.AxisY axisY, float graphTop, float graphBottom, int offsetX, int offsetY, ref List<global::tcwui> labels)
        {
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
            {
                return;
            }
            var xAxis = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            // Queries rovox for the X axis with the preferred pixel width and for this Y axis with
            // the preferred pixel height. The Y result is forced positive just below.
            axisY.m_miniScale.nvjki = m_viewXY.rovox(xAxis,
                (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1);
            axisY.m_miniScale.nvjkj = m_viewXY.rovox(axisY, 0,
  (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1);
            if (axisY.m_miniScale.nvjkj < 0d)
            {
                axisY.m_miniScale.nvjkj = -axisY.m_miniScale.nvjkj;
            }
            // Rounds each raw span to the nearest user-friendly value. The format used to print
            // that value later is returned through nvjkm or nvjkn.
            axisY.m_miniScale.nvjkk = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.nvjki, out axisY.m_miniScale.nvjkm, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Small | ScaleMultipleFlags.Half);
            axisY.m_miniScale.nvjkl = ElvaRo.WinForms.Charting.Axes.AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.nvjkj, out axisY.m_miniScale.nvjkn, UserFriendlyScaleCalcCondition.Nearest, ScaleMultipleFlags.Small | ScaleMultipleFlags.Half);
            // Scales the preferred size by friendly / raw, so the drawn length matches the rounded
            // value. For example, raw 7.3, friendly 5 and a preferred width of 100 give
            // round(68.49) = 68 pixels. A negative result is flipped below.
            int scaleWidth = (int)System.Math.Round(axisY.m_miniScale.nvjkk / axisY.m_miniScale.nvjki * (double)axisY.m_miniScale.m_preferredSize.m_dWidth);
            int scaleHeight = (int)System.Math.Round(axisY.m_miniScale.nvjkl / axisY.m_miniScale.nvjkj * (double)axisY.m_miniScale.m_preferredSize.m_dHeight);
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
            // Horizontal placement starts at the left margin, the centre between the margins, or
            // the right edge minus the scale width, and then adds the configured X offset. Any
            // other alignment value leaves scaleLeft at 0.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                scaleLeft = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                scaleLeft = (m_viewXY.m_iMarginLeft + oapci - m_viewXY.m_iMarginRight) / 2 + axisY.m_miniScale.m_offset.m_iX - scaleWidth / 2;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
            {
                scaleLeft = oapci - m_viewXY.m_iMarginRight + axisY.m_miniScale.m_offset.m_iX - scaleWidth;
            }
            // Vertical placement uses graphTop and graphBottom in the same way. scaleHeight / 2 is
            // integer division before the cast, so a height of 15 shifts the scale by 7.
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
            {
                scaleTop = graphTop + (float)axisY.m_miniScale.m_offset.m_iY;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
            {
                scaleTop = (graphTop + graphBottom) / 2f + (float)axisY.m_miniScale.m_offset.m_iY - (float)(scaleHeight / 2);
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
            {
                scaleTop = graphBottom + (float)axisY.m_miniScale.m_offset.m_iY - (float)scaleHeight;
            }
            // The caller's offsets are applied after alignment, so they move the whole scale,
            // labels included.
            scaleLeft += offsetX;
            scaleTop += (float)offsetY;
            // The final pixel left and top are handed to ctlmm on the X axis and umqdy on the Y
            // axis, which write their results into nvjko and nvjkp.
            xAxis.ctlmm(scaleLeft, out axisY.m_miniScale.nvjko, false);
            axisY.umqdy(scaleTop, out axisY.m_miniScale.nvjkp);
            int lineWidth = 1;
            int capLength = 2;
            // A cap is 2 pixels wider than the bar on each side. For example, a thickness of 4
            // gives capSize 8, and the cap's left edge is scaleLeft - 4 + 2 = scaleLeft - 2,
            // centred on the bar.
            int capSize = axisY.m_miniScale.m_iThickness + 2 * capLength;
            if (axisY.m_miniScale.m_bShowY)
            {
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    qbtwo(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                        this, "Mini scale will only work when axis is linear", "", false, null);
                }
                else
                {
                    // The vertical bar starts one line below the top cap and is one line shorter.
                    // In Center direction it loses a second line, so it also stops short of the
                    // bottom cap.
                    int barHeight = scaleHeight - lineWidth;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        barHeight -= lineWidth;
                    }
                    m_rd.mcriq(
                        new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft, scaleTop + (float)lineWidth,
                        axisY.m_miniScale.m_iThickness, barHeight), axisY.m_miniScale.nvjes);
                    m_rd.mcriq(
                        new ElvaRo.RenderingDefinitions.RectangleRD(
                        scaleLeft - capSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop,
                        capSize, lineWidth), axisY.m_miniScale.nvjes);
                    // The bottom cap is a short 2-pixel stub when the horizontal bar is also drawn
                    // from this corner. It is a full capSize cap when there is no horizontal bar,
                    // or when that bar is centred.
                    int bottomCapWidth = capLength;
                    if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
                    {
                        bottomCapWidth = capSize;
                    }
                    m_rd.mcriq(
                        new ElvaRo.RenderingDefinitions.RectangleRD(
                        scaleLeft - capSize / 2 + axisY.m_miniScale.m_iThickness / 2, scaleTop + scaleHeight - lineWidth,
                        bottomCapWidth, lineWidth), axisY.m_miniScale.nvjes);
                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        // The label shows the friendly value, printed with its format, followed by
                        // the Y axis units title.
                        string text = axisY.m_miniScale.nvjkl.ToString(axisY.m_miniScale.nvjkn) + " " + axisY.m_units.m_strTitleText;
                        Alignment alignment_text = Alignment.Center;
                        Alignment alignment_align = Alignment.Near;
                        int labelX = scaleLeft - axisY.m_miniScale.m_labelY.m_iDistance;
                        float labelY = 0f;
                        // The label sits to the left of the scale by m_iDistance. Its vertical
                        // anchor follows the chosen alignment at the top, middle or bottom of the
                        // scale. The text alignment is the opposite one, so Near pairs with Far
                        // and Far with Near.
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
                            labelY = scaleTop + (float)scaleHeight;
                        }
                        var font = axisY.m_miniScale.m_labelY.nvjet;
                        var label = new global::tcwui(axisY.m_miniScale.m_labelY,
                            null,
                            text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY), font,
                            axisY.m_miniScale.m_labelY.nvjes, (global::tcwsy)alignment_align, (global::tcwsy)alignment_text, axisY.m_miniScale.m_labelY.m_dAngle, ref axisY.m_miniScale.m_labelY.nvjtv);
                        // Shadows are added before the label itself, so they precede it in labels.
                        var shadows = axisY.m_miniScale.m_labelY.m_shadow.ufraw(label);
                        labels.AddRange(shadows);
                        labels.Add(label);
                        // The stored text size is refreshed after the label has been built. The
                        // rectangle passed to qbuej is centred on the point qbtxw returns for this
                        // label, and the anchor (0.5, 0.5) matches that centring.
                        axisY.m_miniScale.m_labelY.nvjtv = oapfv.Invoke(text, font);
                        ElvaRo.RenderingDefinitions.PointFloat point = qbtxw(label, oapfv);
                        ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - axisY.m_miniScale.m_labelY.nvjtv.Width / 2f, point.Y - axisY.m_miniScale.m_labelY.nvjtv.Height / 2f, axisY.m_miniScale.m_labelY.nvjtv.Width, axisY.m_miniScale.m_labelY.nvjtv.Height);
                        qbuej(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelY.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style, (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth, axisY.m_miniScale.m_labelY.m_border.nvjel, axisY.m_miniScale.m_labelY.m_border.nvjem, false);
                    }
                }
            }
            if (axisY.m_miniScale.m_bShowX)
            {
                if (xAxis.m_scaleType == ScaleType.Logarithmic)
                {
                    qbtwo(MessageSeverity.Information, MessageType.InvalidLogAxisOperation,
                        this, "Mini scale will only work when axis is linear", "", false, null);
                }
                else
                {
                    // The horizontal bar's Y depends on direction. It is centred vertically in
                    // Center direction when the vertical bar is shown, placed at the bottom in
                    // Down direction, and placed at scaleTop otherwise. When centred it crosses
                    // the vertical bar, so the left cap is skipped.
                    float barY = scaleTop;
                    bool drawLeftCap = true;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                    {
                        barY = scaleTop + (float)(scaleHeight / 2) - (float)(axisY.m_miniScale.m_iThickness / 2);
                        drawLeftCap = false;
                    }
                    else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Down)
                    {
                        barY = scaleTop + (float)scaleHeight - (float)axisY.m_miniScale.m_iThickness;
                    }
                    // When the vertical bar is shown, the horizontal bar starts right after it,
                    // and its left cap is a 2-pixel stub at the bottom. Without the vertical bar,
                    // it starts one line in, is two lines shorter, and gets a full-height left cap
                    // centred on it.
                    int barWidth = scaleWidth - axisY.m_miniScale.m_iThickness - lineWidth;
                    int barX = scaleLeft + axisY.m_miniScale.m_iThickness;
                    float leftCapY = scaleTop + (float)scaleHeight;
                    int leftCapHeight = capLength;
                    if (!axisY.m_miniScale.m_bShowY)
                    {
                        barX = scaleLeft + lineWidth;
                        barWidth = scaleWidth - 2 * lineWidth;
                        leftCapY = barY - (float)(capSize / 2) + (float)(axisY.m_miniScale.m_iThickness / 2);
                        leftCapHeight = capSize;
                    }
                    m_rd.mcriq(
                        new ElvaRo.RenderingDefinitions.RectangleRD(barX, barY,
                        barWidth, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.nvjes);
                    if (drawLeftCap)
                    {
                        m_rd.mcriq(
                            new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft, leftCapY,
                            lineWidth, leftCapHeight), axisY.m_miniScale.nvjes);
                    }
                    // The right cap is always drawn. It is capSize tall, centred on the bar and
                    // one line wide at the scale's right edge.
                    m_rd.mcriq(
                        new ElvaRo.RenderingDefinitions.RectangleRD(scaleLeft + scaleWidth - lineWidth,
                        barY - (float)(capSize / 2) + (float)(axisY.m_miniScale.m_iThickness / 2),
                        lineWidth, capSize), axisY.m_miniScale.nvjes);
                    if (axisY.m_miniScale.m_labelX.m_bVisible)
                    {
                        // The label shows the friendly X value with its format, followed by the X
                        // axis units title.
                        string text = axisY.m_miniScale.nvjkk.ToString(axisY.m_miniScale.nvjkm) + " " + xAxis.m_units.m_strTitleText;
                        Alignment enumAlign = axisY.m_miniScale.m_labelX.m_enumAlign;
                        Alignment alignment_text = Alignment.Center;
                        // The label is centred horizontally on the scale. Near puts it m_iDistance
                        // above the bar, Center on the bar's middle, and Far m_iDistance below the
                        // bar's bottom edge.
                        int labelX = scaleLeft + scaleWidth / 2;
                        float labelY = 0f;
                        if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                        {
                            labelY = barY - (float)axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                        {
                            labelY = barY + (float)(axisY.m_miniScale.m_iThickness / 2);
                        }
                        else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                        {
                            labelY = barY + (float)axisY.m_miniScale.m_iThickness + (float)axisY.m_miniScale.m_labelX.m_iDistance;
                        }
                        var font = axisY.m_miniScale.m_labelX.nvjet;
                        var label = new global::tcwui(axisY.m_miniScale.m_labelX,
                            null, text, new ElvaRo.RenderingDefinitions.PointFloat(labelX, labelY),
                            font, axisY.m_miniScale.m_labelX.nvjes, (global::tcwsy)alignment_text, (global::tcwsy)enumAlign, axisY.m_miniScale.m_labelX.m_dAngle, ref axisY.m_miniScale.m_labelX.nvjtv);
                        var shadows = axisY.m_miniScale.m_labelX.m_shadow.ufraw(label);
                        labels.AddRange(shadows);
                        labels.Add(label);
                        axisY.m_miniScale.m_labelX.nvjtv = oapfv.Invoke(text, font);
                        ElvaRo.RenderingDefinitions.PointFloat point = qbtxw(label, oapfv);
                        ElvaRo.RenderingDefinitions.RectangleRD rectangleRD = new ElvaRo.RenderingDefinitions.RectangleRD(point.X - axisY.m_miniScale.m_labelX.nvjtv.Width / 2f, point.Y - axisY.m_miniScale.m_labelX.nvjtv.Height / 2f, axisY.m_miniScale.m_labelX.nvjtv.Width, axisY.m_miniScale.m_labelX.nvjtv.Height);
                        qbuej(rectangleRD, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), axisY.m_miniScale.m_labelX.m_fill, false, ElvaRo.RenderingDefinitions.RectangleRD.Empty, axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style, (float)axisY.m_miniScale.m_labelX.m_border.m_dWidth, axisY.m_miniScale.m_labelX.m_border.nvjel, axisY.m_miniScale.m_labelX.m_border.nvjem, false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the axis has a visible major grid. It calls qbufd for one sweep part over
        /// minimum..maximum, using the top margin and graph height, with null label lists. When a
        /// segment with a non-negative esqon is given, it afterwards passes nvkts and nvktu, if
        /// set, by reference to tcwpc.fdmrr.
        /// </summary>
        private void qbuey(ElvaRo.WinForms.Charting.Axes.AxisX axis, int sweepIndex, int sweepCount, double minimum, double maximum, int offset, global::tcxab segment)
        {
            if (axis.m_majorGrid == null || !axis.m_majorGrid.m_bVisible)
            {
                return;
            }
            bool flagOff = false;
            bool flagOn = true;

            List<global::tcwui> items = null;
            List<global::tcwui> mainLabels = null;
            List<global::tcwui> extraLabels = null;
            m_rd.mcrjl(true);
            m_rd.mcrjl(false);
            qbufd(axis, sweepIndex, sweepCount, m_viewXY.m_iMarginTop,
                m_viewXY.nvjly.Height, offset, minimum, maximum, false, false, flagOff, flagOn, false,
                    ref items, ref mainLabels, ref extraLabels, segment);
            if (segment != null && 0 <= segment.esqon)
            {
                if (axis.nvkts != null)
                {
                    global::tcwpc.fdmrr(ref axis.nvkts);
                }
                if (axis.nvktu != null)
                {
                    global::tcwpc.fdmrr(ref axis.nvktu);
                }
            }
        }

        /// <summary>
        /// Draws the minor static X grid used by triggering. It builds the object in nvjhg only
        /// when that field is null; later calls reuse it as is, and this method never rebuilds it.
        /// </summary>
        private void qbuez(ElvaRo.WinForms.Charting.Axes.AxisX axis)
        {
            if (axis.m_triggering.nvjhg == null)
            {
                // Adds one line per minor division across all major divisions, plus the closing
                // line. For example, 10 major × 5 minor divisions give 51 lines, 102 points and a
                // spacing of one fiftieth of the width between the margins.
                int lineCount = (int)axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * (int)axis.m_triggering.m_staticXGridMinorOptions.m_uiDivCount + 1;
                // With fewer than 2 lines the spacing would divide by zero, so nothing is built or
                // drawn.
                if (lineCount < 2)
                {
                    return;
                }
                int pointCount = lineCount * 2;
                ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];
                float left = (float)m_viewXY.m_iMarginLeft;
                float x;
                float spacing = (float)(oapci - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(lineCount - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    // i steps by 2, so i / 2 is the line number, and both points of a line share
                    // its X. Only X is set here; the points are then passed to qbuht with the
                    // minor grid options.
                    x = left + (float)i * spacing / 2f;
                    points[i].X = x;
                    points[i + 1].X = x;
                }
                m_rd.mcrmc(global::tcwts.apumd, ref axis.m_triggering.nvjhg,
                    qbuht(points, true, axis.m_triggering.m_staticXGridMinorOptions), true, 1f, global::tcwte.lxdup, 1,
                    global::tcwtf.qufjx, axis.m_triggering.m_staticXGridMinorOptions.nvjes.vhurj(),
                    global::tcwti.fjdcd, true, false);
            }
            // For each segment in nvkuc.vumsz, an object is made from segment.esqoo through mcrmw,
            // passed to mcrim, then handed to tcwpc.fdmrr. mcrid is called once after drawing, and
            // only if at least one segment was processed.
            bool clipPushed = false;
            if (axis.nvkuc.vumsz != null && 0 < axis.nvkuc.vumsz.Count)
            {
                clipPushed = true;
                foreach (global::tcxab segment in axis.nvkuc.vumsz)
                {
                    global::tcwpc clip = m_rd.mcrmw(segment.esqoo, 0.0, ElvaRo.RenderingDefinitions.ColorRD.White);
                    m_rd.mcrim(clip);
                    global::tcwpc.fdmrr(ref clip);
                }
            }
            m_rd.mcrje(axis.m_triggering.nvjhg);
            if (clipPushed)
            {
                m_rd.mcrid();
            }
        }

        /// <summary>
        /// Major-only counterpart of qbuez, cached in nvjhh. It has no segment handling. For
        /// example, 4 major divisions give 5 lines at 0 %, 25 %, 50 %, 75 % and 100 % of the width
        /// between the margins.
        /// </summary>
        private void qbufa(ElvaRo.WinForms.Charting.Axes.AxisX axis)
        {
            if (axis.m_triggering.nvjhh == null)
            {
                int lineCount = (int)axis.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
                if (lineCount < 2)
                {
                    return;
                }
                int pointCount = lineCount * 2;
                ElvaRo.RenderingDefinitions.PointFloat[] points = new ElvaRo.RenderingDefinitions.PointFloat[pointCount];
                float left = (float)m_viewXY.m_iMarginLeft;
                float x;
                float spacing = (float)(oapci - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(lineCount - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    x = left + (float)i * spacing / 2f;
                    points[i].X = x;
                    points[i + 1].X = x;
                }
                m_rd.mcrmc(global::tcwts.apumd, ref axis.m_triggering.nvjhh,
                    qbuht(points, true, axis.m_triggering.m_staticXGridMajorOptions), true, 1f, global::tcwte.lxdup, 1, global::tcwtf.qufjx, axis.m_triggering.m_staticXGridMajorOptions.nvjes.vhurj(), global::tcwti.fjdcd, true, false);
            }
            m_rd.mcrje(axis.m_triggering.nvjhh);
        }

        /// <summary>
        /// Draws every X axis and rebuilds view.nvjlq from the labels produced. A sweeping axis is
        /// split into up to two parts, and any other axis is drawn per segment or over its full
        /// range. Labels in mainLabels are drawn once, after all axes.
        /// </summary>
        private void qbufb()
        {
            var view = m_viewXY;
            m_rd.mcrjl(true);
            m_rd.mcrjl(false);
            bool flagA = true;
            bool flagB = false;
            bool flagC = true;
            view.nvjlq.Clear();
            List<global::tcwui> mainLabels = new List<global::tcwui>();
            List<global::tcwui> firstLabels = new List<global::tcwui>();
            List<global::tcwui> secondLabels = new List<global::tcwui>();
            int titleIndex = 0;
            int unitsIndex = 0;
            int majorTickIndex = 0;
            int minorTickIndex = 0;
            // oapjr and oapka are indexed in step for the first oapjz axes. oapjt and oapjw, used
            // further down, share the same index.
            for (int i = 0; i < oapjz; i++)
            {
                var axis = oapjr[i];
                var position = oapka[i];
                if (axis != null)
                {
                    axis.ysrit(view);
                }
                bool axisOption = axis.svnfz(view);
                if (axis.m_enumScrollMode == XAxisScrollMode.Sweeping)
                {
                    // A second part is needed once the scroll position enters the gap before the
                    // maximum. For example, range 0..100 with a 10 % gap gives gap 10, so a scroll
                    // position of 95, which is above 90, needs two parts.
                    int partCount = 1;
                    double range = axis.m_dMaximum - axis.m_dMinimum;
                    double gap = axis.m_dSweepingGapPercents * range / 100.0;
                    if (axis.m_dScrollPos > axis.m_dMaximum - gap)
                    {
                        partCount = 2;
                    }
                    if (partCount == 1)
                    {
                        // With a single part, Empty is passed to mcroc before qbufd, and the items
                        // are drawn without any part rectangle.
                        m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                        List<global::tcwui> items = new List<global::tcwui>();
                        qbufd(axis, 0, partCount, position, view.nvjly.Height, 0, axis.m_dMinimum, axis.m_dMaximum, flagC, axisOption, flagA, flagB, true, ref items, ref mainLabels, ref firstLabels, null);
                        if (items.Count > 0)
                        {
                            m_rd.mcriv(items, false);
                        }
                        if (0 < firstLabels.Count)
                        {
                            view.nvjlq.AddRange(firstLabels);
                        }
                        ExtensionsClass.DisposeAllAndClear(items);
                    }
                    else
                    {
                        // The older part begins at the value just after the gap. In the example,
                        // 95 - 100 + 10 = 5. gapWidth is the same percentage of the pixel width
                        // between the margins.
                        double sweepStart = axis.m_dScrollPos - range + gap;
                        int gapWidth = MathRoutines.RoundToInt((float)(oapci - view.m_iMarginLeft - view.m_iMarginRight) * axis.m_dSweepingGapPercents / 100.0);
                        ElvaRo.RenderingDefinitions.RectangleRD graphArea = view.nvjly;
                        // nvktx covers the first part. When the axis is reversed, it runs from
                        // just left of the graph area to the pixel of sweepStart. Otherwise it
                        // runs from that pixel to one pixel past the right margin line.
                        if (axis.m_bReversed)
                        {
                            axis.nvktx.X = graphArea.X - 1f;
                            axis.nvktx.Width = MathRoutines.RoundToInt(axis.ctlmj(sweepStart, false, null) - (float)view.m_iMarginLeft);
                        }
                        else
                        {
                            axis.nvktx.X = MathRoutines.RoundToInt(axis.ctlmj(sweepStart, false, null));
                            axis.nvktx.Width = oapci - view.m_iMarginRight - axis.nvktx.X + 1f;
                        }
                        if (axis.nvktx.Width > 0f)
                        {
                            axis.nvktx.Y = 0f;
                            axis.nvktx.Height = oapch;
                            List<global::tcwui> firstPartItems = new List<global::tcwui>();
                            m_rd.mcroc(axis.nvktx);
                            qbufd(axis, 0, partCount, position, view.nvjly.Height, 0, axis.m_dMinimum, axis.m_dMaximum, flagC, axisOption, flagA, flagB, true, ref firstPartItems, ref mainLabels, ref firstLabels, null);
                            if (firstPartItems.Count > 0)
                            {
                                // Before drawing, the rectangle is widened to the outer edge of
                                // the control on its open side: from x = 0 when reversed, or up to
                                // oapci otherwise. It is then restored, so nvktx keeps the
                                // graph-area extent for later use.
                                int savedWidth = (int)axis.nvktx.Width;
                                int savedX = (int)axis.nvktx.X;
                                if (axis.m_bReversed)
                                {
                                    axis.nvktx.Width = view.m_iMarginLeft + savedWidth;
                                    axis.nvktx.X = 0f;
                                }
                                else
                                {
                                    axis.nvktx.Width = oapci - savedX;
                                }
                                m_rd.mcroc(axis.nvktx);
                                m_rd.mcriv(firstPartItems, false);
                                axis.nvktx.X = savedX;
                                axis.nvktx.Width = savedWidth;
                            }
                            if (0 < firstLabels.Count)
                            {
                                view.nvjlq.AddRange(firstLabels);
                            }
                            // Empty is passed to mcroc again so that later drawing is not limited
                            // to this part.
                            m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(firstPartItems);
                        }
                        // The newer part covers values shifted one full range up, drawn with sweep
                        // index 1. Its extent ends at the pixel of scrollPos - range. If the gap
                        // would overflow the graph area, the width is clamped to the area minus
                        // gapWidth and clampedToArea is set.
                        bool clampedToArea = false;
                        if (axis.m_bReversed)
                        {
                            int scrollX = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range, false, null));
                            axis.nvkty.X = scrollX;
                            if (scrollX - gapWidth < graphArea.Left)
                            {
                                axis.nvkty.Width = graphArea.Right - graphArea.Left - gapWidth;
                                clampedToArea = true;
                            }
                            else
                            {
                                axis.nvkty.Width = graphArea.Right - scrollX;
                            }
                        }
                        else
                        {
                            int scrollX = MathRoutines.RoundToInt(axis.ctlmj(axis.m_dScrollPos - range, false, null));
                            if (scrollX + gapWidth > oapci - view.m_iMarginRight)
                            {
                                axis.nvkty.Width = oapci - gapWidth - view.m_iMarginLeft - view.m_iMarginRight;
                                clampedToArea = true;
                            }
                            else
                            {
                                axis.nvkty.X = graphArea.X - 1f;
                                axis.nvkty.Width = scrollX - axis.nvkty.X;
                            }
                        }
                        if (axis.nvkty.Width > 0f)
                        {
                            List<global::tcwui> secondPartItems = new List<global::tcwui>();
                            axis.nvkty.Y = 0f;
                            axis.nvkty.Height = oapch;
                            // nvkua is reset to 0 before qbufd draws the second part.
                            axis.nvkua = 0;
                            m_rd.mcroc(axis.nvkty);
                            qbufd(axis, 1, partCount, position, view.nvjly.Height, 0, axis.m_dMinimum + range, axis.m_dMaximum + range, flagC, axisOption, flagA, flagB, true, ref secondPartItems, ref mainLabels, ref secondLabels, null);
                            if (secondPartItems.Count > 0)
                            {
                                int savedWidth = (int)axis.nvkty.Width;
                                int savedX = (int)axis.nvkty.X;
                                if (axis.m_bReversed)
                                {
                                    // The widening to the control edge is skipped when the width
                                    // was clamped.
                                    if (!clampedToArea)
                                    {
                                        axis.nvkty.Width = oapci - savedX;
                                    }
                                }
                                else if (!clampedToArea)
                                {
                                    axis.nvkty.X = 0f;
                                    axis.nvkty.Width = view.m_iMarginLeft + savedWidth;
                                }
                                m_rd.mcroc(axis.nvkty);
                                m_rd.mcriv(secondPartItems, false);
                                axis.nvkty.X = savedX;
                                axis.nvkty.Width = savedWidth;
                            }
                            if (0 < secondLabels.Count)
                            {
                                view.nvjlq.AddRange(secondLabels);
                            }
                            m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                            ExtensionsClass.DisposeAllAndClear(secondPartItems);
                        }
                    }
                }
                else
                {
                    // A non-sweeping axis takes nvjlz as its part rectangle.
                    axis.nvktx = view.nvjlz;
                    List<global::tcwui> axisItems = new List<global::tcwui>();
                    m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
                    // With segments, each is drawn over its own esqoj..esqok range, with nvktz set
                    // to the segment's index. Afterwards ctlnf fills scaleBreak and nextBreak, and
                    // qbufe runs for scaleBreak when its style is not 0.
                    if (axis.nvkuc.vumsz != null && 0 < axis.nvkuc.vumsz.Count)
                    {
                        for (int j = 0; j < axis.nvkuc.vumsz.Count; j++)
                        {
                            global::tcxab segment = axis.nvkuc.vumsz[j];
                            axis.nvktz = j;
                            qbufd(axis, 0, 1, position, view.nvjly.Height, 0, segment.esqoj, segment.esqok, flagC, axisOption, flagA, flagB, true, ref axisItems, ref mainLabels, ref secondLabels, segment);
                        }
                        float breakStart = 0f;
                        float breakEnd = 0f;
                        ElvaRo.WinForms.Charting.Axes.ScaleBreak scaleBreak = null;
                        ElvaRo.WinForms.Charting.Axes.ScaleBreak nextBreak = null;
                        axis.ctlnf(ref scaleBreak, ref nextBreak, ref breakStart, ref breakEnd);
                        if (scaleBreak != null && scaleBreak.m_style != 0)
                        {
                            qbufe(axis, null, scaleBreak);
                        }
                    }
                    else
                    {
                        qbufd(axis, 0, 1, position, view.nvjly.Height, 0, axis.m_dMinimum, axis.m_dMaximum, flagC, axisOption, flagA, flagB, true, ref axisItems, ref mainLabels, ref secondLabels, null);
                    }
                    if (axisItems.Count > 0)
                    {
                        m_rd.mcriv(axisItems, false);
                    }
                    if (0 < secondLabels.Count)
                    {
                        view.nvjlq.AddRange(secondLabels);
                    }
                    // The items have been drawn, so they are disposed and the list is cleared.
                    // Labels meant for later drawing were added to view.nvjlq above.
                    ExtensionsClass.DisposeAllAndClear(axisItems);
                }
                // When oapkb is set, the axis alignments are reassigned from stored lists. The
                // title, units and tick lists are read in sequence with their own counters, which
                // advance only when the axis member is non-null and the list is non-empty. The
                // labels position and alignment come from oapjt and oapjw at the axis index i.
                if (oapkb)
                {
                    if (axis.m_title != null && oapju.Count != 0)
                    {
                        axis.m_title.m_enumVertAlign = oapju[titleIndex++];
                    }
                    if (axis.m_units != null && oapjv.Count != 0)
                    {
                        axis.m_units.m_enumVertAlign = oapjv[unitsIndex++];
                    }
                    axis.m_enumLabelsPos = oapjt[i];
                    axis.m_enumAlignment = oapjw[i];
                    if (axis.m_majorTickStyle != null && oapjx.Count != 0)
                    {
                        axis.m_majorTickStyle.m_enumAlignment = oapjx[majorTickIndex++];
                    }
                    if (axis.m_minorTickStyle != null && oapjy.Count != 0)
                    {
                        axis.m_minorTickStyle.m_enumAlignment = oapjy[minorTickIndex++];
                    }
                }
            }
            // The current value from mcrjw is saved, and Empty is passed to mcroc so that
            // mainLabels are drawn without a part rectangle. The saved value is restored after the
            // labels are disposed.
            ElvaRo.RenderingDefinitions.RectangleRD previousClip = m_rd.mcrjw();
            m_rd.mcroc(ElvaRo.RenderingDefinitions.RectangleRD.Empty);
            if (mainLabels.Count > 0)
            {
                m_rd.mcriv(mainLabels, false);
            }
            foreach (global::tcwui item in mainLabels)
            {
                item.Dispose();
            }
            foreach (global::tcwui item in firstLabels)
            {
                item.Dispose();
            }
            m_rd.mcroc(previousClip);
        }

        #endregion
    }

    #endregion
}
