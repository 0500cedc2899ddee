/*
 * Computes and draws tick, grid and mini-scale geometry for the chart's XY view. Major tick
 * endpoints for a Y axis are placed by alignment. Tick points outside a pixel band can be filtered
 * out. A label divider is estimated from the tallest rotated Y label, so that crowded labels can
 * be thinned. A scale bar of rounded value size is drawn for a Y axis against the first X axis,
 * and its labels are queued into the caller's batch list. Static X grids build their line draw
 * data once, keep it in the axis' triggering object, and redraw it on later calls until that field
 * is null.
 */
using ElvaRo.WPF.BindableCharting.Axes;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Microsoft.Win32;

using ElvaRo.RenderingEngine;
using System.Windows.Threading;
using ElvaRo.RenderingDefinitions;


using System.Xml.Serialization;


namespace ElvaRo.WPF.BindableCharting
{
    public sealed partial class LightningChart : ContentControl, IWeakEventListener, IChartNode, IChartNodeInt, IDisposable
    {
        #region static Methods

        #region Draw

        /// <summary>
        /// Writes one horizontal tick as two consecutive points, aTickPointsMajor[iPoint] and
        /// [iPoint + 1], so iPoint + 1 must be inside the array. aCustomTickLen is indexed by
        /// iTickMajor only when custom ticks are enabled.
        /// </summary>
        private static void CalculateMajorTickPointLocation(
            int iMajorTickLeftX,
            int iMajorTickRightX,
            double[] aCustomTickLen,
            AxisY axisY,
            float fStartY,
            float fSegmentHeight,
            PointFloat[] aTickPointsMajor,
            int iPoint,
            double dTickPosMajor,
            int iTickMajor)
        {
            // The tick value is converted into the segment that starts at fStartY and is
            // fSegmentHeight tall, then rounded to a whole pixel row.
            aTickPointsMajor[iPoint].Y = MathRoutines.RoundToInt(axisY.ValueToCoord(dTickPosMajor, fStartY, fSegmentHeight));
            if (axisY.m_bCustomTicksEnabled)
            {
                // Near anchors the tick at the right edge and extends it leftward by its custom
                // length. For example, right 20 and length 4 give X from 16 to 20.
                if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Near)
                {
                    aTickPointsMajor[iPoint].X = iMajorTickRightX - (float)aCustomTickLen[iTickMajor];
                    aTickPointsMajor[iPoint + 1].X = iMajorTickRightX;
                }
                else if (axisY.m_majorTickStyle.m_enumAlignment == Alignment.Center)
                {
                    // Center splits the custom length around the band's midpoint. For example,
                    // left 10, right 20 and length 6 give a center of 15 and X from 12 to 18.
                    float fCenterX = (iMajorTickRightX + iMajorTickLeftX) / 2f;
                    aTickPointsMajor[iPoint].X = fCenterX - (float)aCustomTickLen[iTickMajor] / 2f;
                    aTickPointsMajor[iPoint + 1].X = fCenterX + (float)aCustomTickLen[iTickMajor] / 2f;
                }
                else
                {
                    // Any other alignment anchors the tick at the left edge and extends it
                    // rightward.
                    aTickPointsMajor[iPoint].X = iMajorTickLeftX;
                    aTickPointsMajor[iPoint + 1].X = iMajorTickLeftX + (float)aCustomTickLen[iTickMajor];
                }
            }
            else
            {
                // Without custom ticks the tick spans the whole left-to-right band whatever the
                // alignment, and aCustomTickLen is not read.
                aTickPointsMajor[iPoint].X = iMajorTickLeftX;
                aTickPointsMajor[iPoint + 1].X = iMajorTickRightX;
            }
            // The second endpoint copies the first one's Y, which keeps the tick horizontal; this
            // has to follow the Y assignment at the top.
            aTickPointsMajor[iPoint + 1].Y = aTickPointsMajor[iPoint].Y;
        }


        /// <summary>
        /// Keeps the points whose Y lies within the inclusive band, in their original order. A pair
        /// of points that share Y, as CalculateMajorTickPointLocation produces, is kept or dropped
        /// together. An empty input yields an empty array.
        /// </summary>
        private RenderingDefinitions.PointFloat[] RemoveTicksOutOfAxisRangeByY(RenderingDefinitions.PointFloat[] ticks, float yMinCoord, float yMaxCoord)
        {
            // The bounds may arrive in either order, so they are swapped first. For example,
            // bounds 100 and 10 become 10..100, and from Y values 5, 50 and 120 only the point at
            // 50 stays.
            if (yMinCoord > yMaxCoord)
            {
                float tmp = yMaxCoord;
                yMaxCoord = yMinCoord;
                yMinCoord = tmp;
            }

            // The buffer is sized for the case where every point is kept, then Array.Resize trims
            // it to the count actually kept.
            RenderingDefinitions.PointFloat[] newTicks = new RenderingDefinitions.PointFloat[ticks.Length];
            int ticksCount = ticks.Length;
            int newTicksCount = 0;

            for (int index = 0; index < ticksCount; index++)
            {
                if (yMinCoord <= ticks[index].Y && ticks[index].Y <= yMaxCoord)
                {
                    newTicks[newTicksCount++] = ticks[index];
                }
            }

            Array.Resize<RenderingDefinitions.PointFloat>(ref newTicks, newTicksCount);
            return newTicks;
        }

        /// <summary>
        /// Does the same as the Y variant, but tests X against the band, so vertical tick pairs
        /// that share X stay or go together.
        /// </summary>
        private RenderingDefinitions.PointFloat[] RemoveTicksOutOfAxisRangeByX(RenderingDefinitions.PointFloat[] ticks, float xMinCoord, float xMaxCoord)
        {
            if (xMinCoord > xMaxCoord)
            {
                float tmp = xMaxCoord;
                xMaxCoord = xMinCoord;
                xMinCoord = tmp;
            }

            RenderingDefinitions.PointFloat[] newTicks = new RenderingDefinitions.PointFloat[ticks.Length];
            int ticksCount = ticks.Length;
            int newTicksCount = 0;

            for (int index = 0; index < ticksCount; index++)
            {
                if (xMinCoord <= ticks[index].X && ticks[index].X <= xMaxCoord)
                {
                    newTicks[newTicksCount++] = ticks[index];
                }
            }

            Array.Resize<RenderingDefinitions.PointFloat>(ref newTicks, newTicksCount);
            return newTicks;
        }

        /// <summary>
        /// Formats and measures the labels for both range ends and for every major tick value. The
        /// longest length in characters and the tallest projected height are kept in the ref
        /// parameters. The return value is the divider that the caller uses to show every Nth
        /// label.
        /// </summary>
        private int CalculateYAxisLabelDrawProperties(AxisBase axisY, double xAxisMin, double xAxisMax, string tickTextFormat,
            string timeFormat, double[] tickValuesMajor, int majorTickCount, SharedFont font, delegateMeasureString measureString,
            float segmentHeight, ref int lenOfLastLabelInChars, ref int heightOfLastLabelInPixels)
        {
            int labelDivider = 1;
            string label1;
            double value;
            // The max end is measured first. If its label is not empty, it overwrites both ref
            // values outright; the later labels only raise them.
            label1 = axisY.FormatAxisValue(xAxisMax, timeFormat, tickTextFormat, true);
            bool addLabelEveryNth = true;
            // Projecting the measured rectangle onto the unit vector (0, 1) at the label angle
            // gives the vertical extent of the rotated label.
            SharpDX.Vector2 labelRotationVector = new SharpDX.Vector2(0.0f, 1.0f);
            if (!string.IsNullOrEmpty(label1))
            {
                lenOfLastLabelInChars = label1.Length;
                heightOfLastLabelInPixels = (int)System.Math.Ceiling(
                    Tools3D.CalculateRectProjectionOnVector(m_measureString.Invoke(label1, font),
                    axisY.m_dLabelsAngle,
                    labelRotationVector)
                );
            }

            // The min-end label is compared against the max-end result, and each ref value is
            // raised only if the min-end label is larger.
            label1 = axisY.FormatAxisValue(xAxisMin, timeFormat, tickTextFormat, true);
            if (!string.IsNullOrEmpty(label1))
            {
                int tmpHeight = (int)System.Math.Ceiling(
                    Tools3D.CalculateRectProjectionOnVector(m_measureString.Invoke(label1, font),
                    axisY.m_dLabelsAngle,
                    labelRotationVector)
                );

                if (heightOfLastLabelInPixels < tmpHeight)
                {
                    heightOfLastLabelInPixels = tmpHeight;
                }

                int tmpLenghtInChars = label1.Length;
                if (lenOfLastLabelInChars < tmpLenghtInChars)
                {
                    lenOfLastLabelInChars = tmpLenghtInChars;
                }
            }

            // Reads the first majorTickCount entries, so tickValuesMajor must hold at least that
            // many. Empty labels are skipped.
            for (int tick = 0; tick < majorTickCount; tick++)
            {
                value = tickValuesMajor[tick];
                label1 = axisY.FormatAxisValue(value, timeFormat, tickTextFormat, true);

                if (!string.IsNullOrEmpty(label1))
                {
                    if (lenOfLastLabelInChars < label1.Length)
                    {
                        lenOfLastLabelInChars = label1.Length;
                    }
                    int tmpHeight = (int)System.Math.Ceiling(
                        Tools3D.CalculateRectProjectionOnVector(measureString.Invoke(label1, font),
                        axisY.m_dLabelsAngle,
                        labelRotationVector)
                    );

                    if (heightOfLastLabelInPixels < tmpHeight)
                    {
                        heightOfLastLabelInPixels = tmpHeight;
                    }

                }
            }

            //set label divider
            if (addLabelEveryNth)
            {
                // Counts how many labels of the tallest height fit in the segment, with 2 pixels
                // of slack. For example, a height of 98 and labels 20 high give 100 / 20 = 5.
                int trialLabelDivider = ((int)segmentHeight + 2) / heightOfLastLabelInPixels;
                // The clamp to 1 keeps the division below from dividing by zero when a label is
                // taller than the segment.
                if (trialLabelDivider < 1) { trialLabelDivider = 1; }
                // With 5 fitting and 12 ticks, the divider is 12 / 5 + 1 = 3, so every third label
                // is shown. With 5 or fewer ticks the divider stays 1.
                if (trialLabelDivider < majorTickCount)
                {
                    labelDivider = (majorTickCount / trialLabelDivider) + 1;
                }
            }

            return labelDivider;
        }
        #endregion

        /// <summary>
        /// Draws a scale bar for axisY whose sides are rounded value ranges, measured against the
        /// first X axis. The preferred pixel size is turned into goal value ranges, which are
        /// rounded to friendly values and then converted back to pixels. The bar is placed by
        /// alignment, offset and shift, and its bars, caps and labels are drawn. Intermediate
        /// results are written back into the fields of axisY.m_miniScale.
        /// </summary>
        private void DrawMiniScale(AxisY axisY, float lineYStart, float lineYStop,
             int sameAlignShiftX, int sameAlignShiftY, ref List<BatchTextDrawItem> batchListLabels)
        {
            // The horizontal dimension is measured on the first X axis, so without any X axis
            // nothing is drawn.
            if (m_viewXY.m_listXAxes == null || m_viewXY.m_listXAxes.Count == 0)
            {
                return;
            }

            AxisX axisX = null;
            if (m_viewXY.m_listXAxes != null)
            {
                axisX = m_viewXY.m_listXAxes[0];
            }

            // The preferred pixel width becomes a range along X, and the preferred height a range
            // along Y. The sign of the Y range is dropped so that the ratios below stay positive.
            axisY.m_miniScale.m_dXGoalValueRange = m_viewXY.PixelRangeToValueRange(axisX, (int)axisY.m_miniScale.m_preferredSize.m_dWidth, 0, -1, -1d);
            axisY.m_miniScale.m_dYGoalValueRange = m_viewXY.PixelRangeToValueRange(axisY, 0, (int)axisY.m_miniScale.m_preferredSize.m_dHeight, -1, -1d);
            if (axisY.m_miniScale.m_dYGoalValueRange < 0) axisY.m_miniScale.m_dYGoalValueRange = -axisY.m_miniScale.m_dYGoalValueRange;

            // Rounds each goal range to the nearest friendly value, allowing fourths. The matching
            // number format is also returned and is used later for the label text.
            axisY.m_miniScale.m_dValueRangeX = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dXGoalValueRange,
                out axisY.m_miniScale.m_strXValueFormat, UserFriendlyScaleCalcCondition.Nearest,
                ScaleMultipleFlags.Default | ScaleMultipleFlags.AllowFourths);
            axisY.m_miniScale.m_dValueRangeY = AxisBase.CalculateUserFriendlyScaleRange(axisY.m_miniScale.m_dYGoalValueRange,
                out axisY.m_miniScale.m_strYValueFormat, UserFriendlyScaleCalcCondition.Nearest,
                ScaleMultipleFlags.Default | ScaleMultipleFlags.AllowFourths);

            // Scales the preferred size by the ratio of the friendly range to the goal range. For
            // example, a 100 px preference, a goal of 0.37 and a friendly value of 0.4 give a
            // width of about 108 px.
            int sizeWidthPixels = (int)System.Math.Round((axisY.m_miniScale.m_dValueRangeX / axisY.m_miniScale.m_dXGoalValueRange) * axisY.m_miniScale.m_preferredSize.m_dWidth);
            int sizeHeightPixels = (int)System.Math.Round((axisY.m_miniScale.m_dValueRangeY / axisY.m_miniScale.m_dYGoalValueRange) * axisY.m_miniScale.m_preferredSize.m_dHeight);
            if (sizeWidthPixels < 0) sizeWidthPixels = -sizeWidthPixels;
            if (sizeHeightPixels < 0) sizeHeightPixels = -sizeHeightPixels;
            
            //Calculate xPos
            int xPos = 0;
            float yPos = 0;
            // Left starts at the left margin, and Right ends at the right margin. Center centers
            // the bar in the graph width. For example, a left margin of 50, a client width of 800,
            // a right margin of 30 and a width of 108 give (50 + 770) / 2 - 54 = 356. Any other
            // value leaves xPos at 0.
            if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Left)
            {
                xPos = m_viewXY.m_iMarginLeft + axisY.m_miniScale.m_offset.m_iX;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Center)
            {
                xPos = ((m_viewXY.m_iMarginLeft + m_iClientSizeW - m_viewXY.m_iMarginRight) / 2) + axisY.m_miniScale.m_offset.m_iX - sizeWidthPixels / 2;
            }
            else if (axisY.m_miniScale.m_enumHorizAlign == AlignmentHorizontal.Right)
            {
                xPos = (m_iClientSizeW - m_viewXY.m_iMarginRight) + axisY.m_miniScale.m_offset.m_iX - sizeWidthPixels;
            }
            //Calculate yPos
            if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Top)
            {
                yPos = lineYStart + axisY.m_miniScale.m_offset.m_iY;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Center)
            {
                yPos = (lineYStart + lineYStop) / 2 + axisY.m_miniScale.m_offset.m_iY - sizeHeightPixels / 2;
            }
            else if (axisY.m_miniScale.m_enumVertAlign == AlignmentVertical.Bottom)
            {
                yPos = lineYStop + axisY.m_miniScale.m_offset.m_iY - sizeHeightPixels;
            }

            // The caller's extra shift is applied after alignment and offset, so it moves the bar
            // by the same amount in every alignment.
            xPos += sameAlignShiftX;
            yPos += sameAlignShiftY;

            // The final top-left pixel position is stored as values on the two axes, in
            // m_dTopLeftX and m_dTopLeftY.
            axisX.CoordToValueNonDPI(xPos, out axisY.m_miniScale.m_dTopLeftX, false);
            axisY.CoordToValueNonDPI(yPos, out axisY.m_miniScale.m_dTopLeftY);

            // Caps are 1 px thick. horizontalArrowLength is the thickness plus 4, so caps overhang
            // the bar by 2 px on each side; a thickness of 3 gives 7.
            int arrowHeight = 1;
            int arrowWidth = 2;
            int horizontalArrowLength = axisY.m_miniScale.m_iThickness + 2 * arrowWidth;

            if (axisY.m_miniScale.m_bShowY)
            {
                // A logarithmic Y axis only raises an information message. The Y part is skipped,
                // but the X part below still runs.
                if (axisY.m_scaleType == ScaleType.Logarithmic)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        "Can't use miniscale Y dimension, because Y axis is logarithmic.", "", false, null);
                }
                else
                {
                    // The vertical bar is shortened by the top cap. When the direction is Center
                    // it is also shortened by the bottom cap.
                    int height = sizeHeightPixels - arrowHeight;
                    if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center)
                    {
                        height -= arrowHeight;
                    }

                    //DO DRAW VERTICAL LINE
                    m_rd.DrawRect(new RectangleRD(xPos, yPos + arrowHeight, axisY.m_miniScale.m_iThickness, height), axisY.m_miniScale.m_color);
                    // The top cap is centered on the bar: it starts half a cap length left of the
                    // bar's middle.
                    m_rd.DrawRect(new RectangleRD(xPos - horizontalArrowLength / 2 + (axisY.m_miniScale.m_iThickness / 2), yPos,
                        horizontalArrowLength, arrowHeight), axisY.m_miniScale.m_color);

                    // The bottom cap is only arrowWidth long when the X bar is shown and not
                    // centered, because the X bar continues from there. Otherwise it is a full
                    // cap.
                    int width = arrowWidth;
                    if (!axisY.m_miniScale.m_bShowX || axisY.m_miniScale.Direction == VerticalDirection.Center)
                    {
                        width = horizontalArrowLength;
                    }

                    m_rd.DrawRect(new RectangleRD(xPos - horizontalArrowLength / 2 + (axisY.m_miniScale.m_iThickness / 2),
                        yPos + sizeHeightPixels - arrowHeight, width, arrowHeight),
                        axisY.m_miniScale.m_color);

                    // The label text is the friendly Y range in its rounded format, followed by
                    // the Y axis units title.
                    if (axisY.m_miniScale.m_labelY.m_bVisible)
                    {
                        string valueStr = axisY.m_miniScale.m_dValueRangeY.ToString(axisY.m_miniScale.m_strYValueFormat) + " " + axisY.m_units.m_strTitleText;

                        Alignment TextAlignHorizontal = Alignment.Center;
                        Alignment TextAlignVertical = Alignment.Near;

                        int xPointLabel = xPos - axisY.m_miniScale.m_labelY.m_iDistance;
                        float yPointLabel = 0;
                        // Near anchors the label at the bar's top with Far text alignment. Center
                        // anchors it at the middle. Far anchors it at the bottom with Near text
                        // alignment. The anchor X is always m_iDistance left of the bar, and any
                        // other value leaves the anchor Y at 0.
                        if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Near)
                        {
                            TextAlignHorizontal = Alignment.Far;
                            yPointLabel = yPos;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Center)
                        {
                            TextAlignHorizontal = Alignment.Center;
                            yPointLabel = yPos + sizeHeightPixels / 2;
                        }
                        else if (axisY.m_miniScale.m_labelY.m_enumAlign == Alignment.Far)
                        {
                            TextAlignHorizontal = Alignment.Near;
                            yPointLabel = yPos + sizeHeightPixels;
                        }
                        SharedFont font = axisY.m_miniScale.m_labelY.m_font;

                        BatchTextDrawItem item = new BatchTextDrawItem(axisY.m_miniScale.m_labelY, null, valueStr,
                            (new PointFloat(xPointLabel, yPointLabel)).ToRenderingType(), font, axisY.m_miniScale.m_labelY.m_color,
                            (ElvaRo.RenderingDefinitions.Alignment)TextAlignVertical,
                            (ElvaRo.RenderingDefinitions.Alignment)TextAlignHorizontal,
                            axisY.m_miniScale.m_labelY.m_dAngle,
                            ref axisY.m_miniScale.m_labelY.m_rectTextMeasured);

                        // The shadow items are added to the list ahead of the text item itself.
                        batchListLabels.AddRange(axisY.m_miniScale.m_labelY.m_shadow.MakeShadowBatchTextDrawItems(item));
                        batchListLabels.Add(item);

                        //receive text size
                        axisY.m_miniScale.m_labelY.m_rectTextMeasured = m_measureString.Invoke(valueStr, font);

                        //draw textBorderAndFill

                        PointFloat centerPoint = CalcCenterPointOfBatchTextDrawItem(item, m_measureString).ToChartType();

                        //measure it and draw rect with border and fill
                        RectangleRD rect = new RectangleRD(centerPoint.X - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width / 2f,
                             centerPoint.Y - axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height / 2f,
                        axisY.m_miniScale.m_labelY.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelY.m_rectTextMeasured.Height);

                        // The measured text size is stored back, and the center of the batched
                        // item is computed. A rectangle of that size is centered on it and filled
                        // and bordered at the label's angle, with a pivot argument of 0.5, 0.5.
                        DrawRectFillRotatedBordered(rect, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), axisY.m_miniScale.m_labelY.m_fill, false, RectangleRD.Empty,
                            axisY.m_miniScale.m_labelY.m_dAngle, axisY.m_miniScale.m_labelY.m_border.m_style,
                            (float)axisY.m_miniScale.m_labelY.m_border.m_dWidth,
                            axisY.m_miniScale.m_labelY.m_border.m_color1, axisY.m_miniScale.m_labelY.m_border.m_color2, false);
                    }
                }
            }

            if (axisY.m_miniScale.m_bShowX)
            {
                // A logarithmic X axis raises a message and returns from the whole method, so no X
                // bar and no X label are drawn.
                if (axisX.m_scaleType == ScaleType.Logarithmic)
                {
                    HandleChartMessage(MessageSeverity.Information, MessageType.InvalidLogAxisOperation, this,
                        "Can't use miniscale X dimension, because X axis is logarithmic.", "", false, null);
                    return;
                }

                float ArrowYPos = yPos;
                bool AddLeftArrow = true;
                // With a Center direction and the Y bar shown, the X bar runs through the middle
                // of the Y bar and gets no left cap. Top puts it along the box's bottom edge. Any
                // other direction keeps it at yPos.
                if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Center && axisY.m_miniScale.m_bShowY)
                {
                    ArrowYPos = yPos + sizeHeightPixels / 2 - axisY.m_miniScale.m_iThickness / 2;
                    AddLeftArrow = false;
                }
                else if (axisY.m_miniScale.m_enumDirection == VerticalDirection.Top)
                {
                    ArrowYPos = yPos + sizeHeightPixels - axisY.m_miniScale.m_iThickness;
                }

                // With the Y bar shown, the X bar starts after the Y bar's thickness, and the left
                // mark is a short 2 px stub at the box bottom.
                int width = sizeWidthPixels - axisY.m_miniScale.m_iThickness - arrowHeight;
                int arrowXPos = xPos + axisY.m_miniScale.m_iThickness;
                float arrowYPos = yPos + sizeHeightPixels;
                int height = arrowWidth;

                // Without the Y bar, the X bar spans the width less both caps, and the left cap is
                // a full cap centered on the bar.
                if (!axisY.m_miniScale.m_bShowY)
                {
                    arrowXPos = xPos + arrowHeight; width = sizeWidthPixels - 2 * arrowHeight;
                    arrowYPos = ArrowYPos - horizontalArrowLength / 2 + axisY.m_miniScale.m_iThickness / 2;
                    height = horizontalArrowLength;
                }


                m_rd.DrawRect(new RectangleRD(arrowXPos, ArrowYPos, width, axisY.m_miniScale.m_iThickness), axisY.m_miniScale.m_color);
                if (AddLeftArrow)
                {
                    m_rd.DrawRect(new RectangleRD(xPos, arrowYPos, arrowHeight, height), axisY.m_miniScale.m_color);
                }
                
                // The right end always gets a full cap, centered vertically on the X bar.
                m_rd.DrawRect(new RectangleRD(xPos + sizeWidthPixels - arrowHeight,
                ArrowYPos - horizontalArrowLength / 2 + axisY.m_miniScale.m_iThickness / 2, arrowHeight, horizontalArrowLength),
                                axisY.m_miniScale.m_color);

                // The label is centered horizontally on the bar. Near puts it m_iDistance above
                // the bar, Center puts it on the bar's middle, and Far puts it m_iDistance below
                // the bar. The label's alignment is also used as its horizontal text alignment.
                if (axisY.m_miniScale.m_labelX.m_bVisible)
                {
                    string valueStr = axisY.m_miniScale.m_dValueRangeX.ToString(axisY.m_miniScale.m_strXValueFormat) + " " + axisX.m_units.m_strTitleText;

                    Alignment TextAlignHorizontal = axisY.m_miniScale.m_labelX.m_enumAlign;
                    Alignment TextAlignVertical = Alignment.Center;

                    int xPointLabel = xPos + sizeWidthPixels / 2;
                    float yPointLabel = 0;
                    if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Near)
                    {
                        yPointLabel = ArrowYPos - axisY.m_miniScale.m_labelX.m_iDistance;
                    }
                    else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Center)
                    {
                        yPointLabel = ArrowYPos + axisY.m_miniScale.m_iThickness / 2;
                    }
                    else if (axisY.m_miniScale.m_labelX.m_enumAlign == Alignment.Far)
                    {
                        yPointLabel = ArrowYPos + axisY.m_miniScale.m_iThickness + axisY.m_miniScale.m_labelX.m_iDistance;
                    }
                    SharedFont font = axisY.m_miniScale.m_labelX.m_font;

                    BatchTextDrawItem item = new BatchTextDrawItem(axisY.m_miniScale.m_labelX, null, valueStr,
                        (new PointFloat(xPointLabel, yPointLabel)).ToRenderingType(), font, axisY.m_miniScale.m_labelX.m_color,
                        (ElvaRo.RenderingDefinitions.Alignment)TextAlignVertical,
                        (ElvaRo.RenderingDefinitions.Alignment)TextAlignHorizontal,
                        axisY.m_miniScale.m_labelX.m_dAngle,
                        ref axisY.m_miniScale.m_labelX.m_rectTextMeasured);

                    // As for the Y label, shadows are queued before the text, and the border and
                    // fill are drawn immediately around the item's center.
                    batchListLabels.AddRange(axisY.m_miniScale.m_labelX.m_shadow.MakeShadowBatchTextDrawItems(item));
                    batchListLabels.Add(item);

                    //receive text size
                    axisY.m_miniScale.m_labelX.m_rectTextMeasured = m_measureString.Invoke(valueStr, font);

                    //draw textBorderAndFill

                    PointFloat centerPoint = CalcCenterPointOfBatchTextDrawItem(item, m_measureString).ToChartType();

                    //measure it and draw rect with border and fill
                    RectangleRD rect = new RectangleRD(centerPoint.X - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width / 2f,
                         centerPoint.Y - axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height / 2f,
                    axisY.m_miniScale.m_labelX.m_rectTextMeasured.Width, axisY.m_miniScale.m_labelX.m_rectTextMeasured.Height);

                    DrawRectFillRotatedBordered(rect, (new PointFloat(0.5f, 0.5f)).ToRenderingType(), axisY.m_miniScale.m_labelX.m_fill,
                        false, RectangleRD.Empty,
                        axisY.m_miniScale.m_labelX.m_dAngle, axisY.m_miniScale.m_labelX.m_border.m_style,
                        (float) axisY.m_miniScale.m_labelX.m_border.m_dWidth,
                        axisY.m_miniScale.m_labelX.m_border.m_color1, axisY.m_miniScale.m_labelX.m_border.m_color2, false);
                }
            }
        }

        /// <summary>
        /// Draws only the major grid, by calling DrawXAxis with flags that keep labels and
        /// minor-grid stencilling off. Nothing is drawn if the major grid is missing or hidden. The
        /// three label lists are passed as null refs.
        /// </summary>
        private void DrawXGrid(AxisX axisX, int pageIndex, int pageCount, double xAxisMin, double xAxisMax, int axisIndex, AxisRange axisRange)
        {
            if (axisX.m_majorGrid == null || !axisX.m_majorGrid.m_bVisible) return;

            bool applyStencilMinor = false, drawLines = true;
            List<BatchTextDrawItem> batchListLabels = null, batchListGuideText = null, batchListScaleBreakText = null;

            m_rd.EnableAntiAlias(true);
            m_rd.EnableAntiAlias(false);
            DrawXAxis(axisX, pageIndex, pageCount, m_viewXY.m_iMarginTop, m_viewXY.m_drawRoundGraphRect.Height,
                axisIndex, xAxisMin, xAxisMax, false, false, applyStencilMinor, drawLines,
                false, ref batchListLabels, ref batchListGuideText, ref batchListScaleBreakText, axisRange);

            // For a range with a scale break index of 0 or more, both cached major-grid draw data
            // are disposed after drawing, which leaves those fields null.
            if (axisRange != null && 0 <= axisRange.ScaleBreakIndex)
            {
                //grids have been drawn outherwise but text must be drawn using scale break full page calculation
                if (axisX.m_ddMajorGrid0 != null)
                {
                    RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid0);
                }
                if (axisX.m_ddMajorGrid1 != null)
                {
                    RenderingEngine.DrawData.DisposeAndNull(ref axisX.m_ddMajorGrid1);
                }
            }
        }

        /// <summary>
        /// Draws major-times-minor divisions plus one evenly spaced vertical lines across the graph
        /// width. For example, 4 major and 5 minor divisions give 21 lines, and 800 px gives a step
        /// of 40. The draw data is built only when the cached field is null, so margin or width
        /// changes take effect only after it is cleared.
        /// </summary>
        private void DrawStaticXGridMinor(AxisX axisX)
        {
            if (axisX.m_triggering.m_ddMinorGrid == null)
            {
                int minorDivs = (int)(axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount * axisX.m_triggering.m_staticXGridMinorOptions.m_uiDivCount) + 1;
                // Fewer than two lines leave no span to divide by minorDivs - 1, so the method
                // returns without drawing anything.
                if (minorDivs<2)
                {
                    return;
                }
                // Each line takes two points that share X. Only X is set here; Y keeps its
                // default.
                int pointCount = minorDivs * 2;
                PointFloat[] points = new PointFloat[pointCount];

                float iXPos = m_viewXY.m_iMarginLeft;
                float xCoordUn;
                float stepWidth = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(minorDivs - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    xCoordUn = iXPos + i * stepWidth / 2f;
                    points[i].X = xCoordUn;
                    points[i + 1].X = xCoordUn;
                }

                // The resulting draw data is stored in the triggering object, which keeps it
                // across calls.
                m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_triggering.m_ddMinorGrid,
                    MakeGridLinesFromTickCoords(points, true, axisX.m_triggering.m_staticXGridMinorOptions).ToRenderingType(),
                    true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(),
                    axisX.m_triggering.m_staticXGridMinorOptions.m_color.ToArgb(), LineJointMitering.Rounded, true, false);
            }

            bool applyStencil = false;
            // Each visible page-0 range rectangle is written into the stencil, which limits the
            // minor grid to those areas. Each mask is disposed right after it is used.
            if (axisX.m_drawingSettings.ListVisibleRangePage0 != null && 0 < axisX.m_drawingSettings.ListVisibleRangePage0.Count)
            {
              applyStencil = true;
              foreach (AxisRange range in axisX.m_drawingSettings.ListVisibleRangePage0)
              {
                  RenderingEngine.DrawData ddStencilMask = m_rd.MakeRectangleRotatedDrawData(range.DrawRectangle, 0, ColorRD.White);
                  m_rd.DrawDataAsStencil(ddStencilMask);
                  RenderingEngine.DrawData.DisposeAndNull(ref ddStencilMask);
              }
            }

            m_rd.DrawWithDrawData(axisX.m_triggering.m_ddMinorGrid);
            
            // The stencil is disabled only if it was enabled above, so the following drawing is
            // not clipped.
            if (applyStencil)
            {
                m_rd.DisableStencil();
            }
        }

        /// <summary>
        /// Works like the minor grid, with the division count plus one lines and no stencil. For
        /// example, 4 divisions over 800 px give lines at 0, 200, 400, 600 and 800 past the left
        /// margin.
        /// </summary>
        private void DrawStaticXGridMajor(AxisX axisX)
        {
            if (axisX.m_triggering.m_ddMajorGrid == null)
            {
                int majorDivs = (int)axisX.m_triggering.m_staticXGridMajorOptions.m_uiDivCount + 1;
                if (majorDivs < 2)
                {
                    return;
                }
                int pointCount = majorDivs * 2;
                PointFloat[] points = new PointFloat[pointCount];

                float iXPos = m_viewXY.m_iMarginLeft;
                float xCoordUn;
                float stepWidth = (float)(m_iClientSizeW - m_viewXY.m_iMarginRight - m_viewXY.m_iMarginLeft) / (float)(majorDivs - 1);
                for (int i = 0; i < pointCount; i += 2)
                {
                    xCoordUn = iXPos + i * stepWidth / 2f;
                    points[i].X = xCoordUn;
                    points[i + 1].X = xCoordUn;
                }

                m_rd.MakeLineDrawData(LineDrawDataType.Undefined, ref axisX.m_triggering.m_ddMajorGrid,
                    MakeGridLinesFromTickCoords(points, true, axisX.m_triggering.m_staticXGridMajorOptions).ToRenderingType(),
                    true, 1.0f, LinePattern.Solid.ToRenderingType(), 1, LineAntialias.None.ToRenderingType(),
                    axisX.m_triggering.m_staticXGridMajorOptions.m_color.ToArgb(), LineJointMitering.Rounded, true, false);
            }
            // Draws the cached draw data on every call, whether it was just built or kept from an
            // earlier call.
            m_rd.DrawWithDrawData(axisX.m_triggering.m_ddMajorGrid);
        }

        #endregion
    }
}
