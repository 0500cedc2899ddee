/*
 * Renders X-axis scale-break gaps, estimates how many X-axis tick labels to skip, places X and Y
 * axis titles, and loads palette steps into shader constants. The scale-break routine draws
 * through the rendering device m_rd, narrowing its scissor rectangle and restoring the saved one
 * before it returns. The title routines work out an anchor point from alignment enums and may move
 * it through LabelPositionOffset when the title is unattached from the plot area. They store that
 * anchor on the title in axis values and append the text entity and its shadow parts to lists
 * owned by the caller. The palette routines write per-step upper limits, colors and a count into
 * named shader values, then call UpdateShaderBuffer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using ElvaRo;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using ElvaRo.WinForms.Charting.Titles;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.ViewXY;
using ElvaRo.WinForms.Charting.SeriesData;
using ElvaRo.WinForms.Charting.SeriesData.Surface;
using ElvaRo.WinForms.Charting.Shapes;
using ElvaRo.RenderingEngine;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Indicators;
using ElvaRo.PointCloudClassification;
using ElvaRo.WinForms.Charting.DataManagement;
using ElvaRo.WinForms.Charting.DataManagement.PrivateClasses;
using ElvaRo.WinForms.Charting.Indicators.IndicatorTemplates;
using SharpDX.Direct3D11;
using ElvaRo.RenderingEngine.RenderingCore.DX3D11;
using ElvaRo.WinForms.Charting.Annotations;

namespace ElvaRo.WinForms.Charting
{
    /// <summary>
    /// Chart
    /// </summary>
    public sealed partial class LightningChart : System.Windows.Forms.UserControl, IChartNode, IChartNodeInt, IDisposable
    {
        #region Scale's Breaks
        /// <summary>
        /// Draws one X-axis scale break as a filled rectangle or as diagonal lines over the plot
        /// height. With no label pointer, the gap runs from the plot edge to the pixel of the break
        /// end, mirrored for a reversed axis. With a pointer, the gap sits beside the pointer
        /// rectangle and is about m_dGap pixels wide. The scissor in force on entry is restored at
        /// the end on every branch.
        /// </summary>
        private void DrawAxisScaleBreaks(AxisX axisX, AxisXPointers labelPointer, ScaleBreak scaleBreak)
        {
            float top = m_viewXY.plotRect.Y;
            float bottom = m_viewXY.plotRect.Bottom;
            float x1 = 0, x2 = 0;
            float width = (float)scaleBreak.m_dGap;

            // Saved so the last step can put it back, since the temporary scissor below stays in
            // effect for the whole method.
            var tickRect = m_rd.GetScissorRectangle();
            var scissor = new RectangleRD(oapcr, 0, oapci - oapcr - oapcs - 2, oapch);
            m_rd.SetScissorRectangle(scissor);

            if (labelPointer == null)
            {
                if (axisX.m_bReversed)
                {
                    // Reversed axis: the gap is anchored at the right plot edge and reaches left
                    // to the break end. For example, a right edge of 500 gives x2 = 499, and if
                    // the end maps to 420, width is 79 and x1 is 420.
                    x2 = m_viewXY.plotRect.Right - 1;
                    width = (float)(x2 - axisX.ValueToPixels(scaleBreak.m_dEnd, false));
                    x1 = x2 - width;
                }
                else
                {
                    x1 = m_viewXY.plotRect.X;
                    width = (float)(axisX.ValueToPixels(scaleBreak.m_dEnd, false) - x1);
                    x2 = x1 + width;
                }
            }
            else
            {
                if (axisX.m_bReversed)
                {
                    // With a pointer on a reversed axis, the gap lies directly left of the pointer
                    // and keeps the full gap width.
                    x1 = labelPointer.m_rect.Left - width;
                    x2 = labelPointer.m_rect.Left;
                }
                else
                {
                    // On a normal axis the gap starts at the pointer's right edge and is one pixel
                    // narrower than m_dGap.
                    x1 = labelPointer.m_rect.Right;
                    width--;
                    x2 = x1 + width;
                }
            }

            if (scaleBreak.m_style == AxisRangeGapStyle.Fill)
            {
                RectangleRD rect = new RectangleRD();
                rect.X = x1;
                rect.Width = width;
                rect.Y = m_viewXY.plotRect.Y;
                rect.Height = m_viewXY.plotRect.Height - 1;
                // Skipped when the computed gap has no positive width, for example when the break
                // end maps left of the plot start.
                if (0 < rect.Width)
                    this.DrawRectLegacy(rect, scaleBreak.m_fill, true, scissor);
            }
            //DIAGONAL LINE FILL
            else if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown || scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
            {
                // The lines start m_dGap pixels above the plot top, so slanted lines already cover
                // the top corner. There are (bottom - y1) / spacing + 1 lines, two points each.
                // Example: top 10, bottom 210, gap 20 and spacing 10 give y1 = -10 and 22 lines,
                // which is 44 points.
                float stepY = (float)scaleBreak.m_dDiagonalLineSpacing;
                float y1 = (float)(top - scaleBreak.m_dGap);
                PointFloat[] lines = new PointFloat[((int)((bottom - y1) / stepY + 1)) * 2];
                if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineUp)
                    y1 += width;
                for (int i = 0; i < lines.Length / 2; i++)
                {
                    lines[i * 2].X = x1;
                    lines[i * 2].Y = y1;
                    lines[i * 2 + 1].X = x2;
                    // On every branch x2 - x1 equals width, so each line moves one pixel
                    // vertically per pixel horizontally, a 45-degree slant.
                    if (scaleBreak.m_style == AxisRangeGapStyle.DiagonalLineDown)
                        lines[i * 2 + 1].Y = y1 + width;
                    else
                        lines[i * 2 + 1].Y = y1 - width;
                    y1 += stepY;
                }
                // The polyline for all pairs is built once, before clipping, and it is disposed
                // below even when clipping leaves nothing to draw.
                LineRD line = m_rd.DrawPolyLineLegacy(lines, true, (float)scaleBreak.m_lineStyle.m_dWidth, scaleBreak.m_lineStyle.m_enumPattern, scaleBreak.m_lineStyle.m_iPatternScale, scaleBreak.m_lineStyle.m_enumAntiAliasing, scaleBreak.m_lineStyle.Color, scaleBreak.m_lineStyle.ColorEnd, false, false);

                // Clamps the gap to the plot's horizontal extent. A gap lying wholly outside the
                // plot leaves x1 >= x2, and then nothing is drawn.
                if (m_viewXY.plotRect.Right < x2)
                    x2 = m_viewXY.plotRect.Right;
                if (x1 < m_viewXY.plotRect.Left)
                    x1 = m_viewXY.plotRect.Left;
                // Crop gap to plotting area
                if (x1 < x2)
                {
                    // The narrower scissor clips the diagonal lines to the gap rectangle, and the
                    // earlier scissor is put back right after.
                    var oldScissor = m_rd.GetScissorRectangle();
                    m_rd.SetScissorRectangle(new RectangleRD(x1, top, x2 - x1, bottom - top - 1));
                    m_rd.DrawLineSegment(line);
                    m_rd.SetScissorRectangle(oldScissor);
                }
                line.Dispose();
            }
            else if (scaleBreak.m_style != AxisRangeGapStyle.WhiteSpace)
            {
                // WhiteSpace draws nothing. Any other style is reported as an informational
                // message that includes the style.
                AddMessage(MessageSeverity.Information, MessageType.InvalidPropertySetting, this, string.Format(StringTools.STRINGS_GS.GetString("GS20861"), scaleBreak.m_style));
            }
            // Restores the scissor that was saved on entry.
            m_rd.SetScissorRectangle(tickRect);
        }
        #endregion

        #region Other calculation functions
        /// <summary>
        /// Estimates how many tick labels to step over so X-axis labels do not crowd each other. It
        /// formats the end value, the start value and the first iValuesCount values. It keeps the
        /// longest string length and the widest measured extent along the label angle in the ref
        /// outputs. The available width divided by that widest label gives how many labels fit. If
        /// fewer fit than there are values, the factor is count / fit + 1; otherwise it is 1.
        /// </summary>
        private int CalculateDignosticTicksSkipFactorAlt(AxisX axisX, double dStart, double dEnd, string startString, string endString, double[] dValues, int iValuesCount, SharpDX.Mathematics.Interop.RawRectangleF tickRect, MeasureString fMeasureString, ref int largestTextLength, ref int maxLabelWidth)
        {
            int skipFactor = 1;

            double dValue;
            string strValue = axisX.FormatAxisValue(dEnd, endString, startString, true);
            bool maxLabelWidthInit = false, bDoFirstLabelAgain = true;
            SharpDX.Vector2 direction = new SharpDX.Vector2(1, 0);
            if (!string.IsNullOrEmpty(strValue))
            {
                largestTextLength = strValue.Length;
                // Width is measured for text rotated by the label angle, projected on a horizontal
                // direction, and rounded up to whole pixels.
                maxLabelWidth = (int)(System.Math.Ceiling(ChartTools.MeasureStringLegacy(fMeasureString(strValue, tickRect), axisX.m_dLabelsAngle, direction)));
                maxLabelWidthInit = true;
            }
            strValue = axisX.FormatAxisValue(dStart, endString, startString, true);
            if (!string.IsNullOrEmpty(strValue))
            {
                int dLargestWidthAlt = Math.Max(maxLabelWidth, (int)(System.Math.Ceiling(ChartTools.MeasureStringLegacy(fMeasureString(strValue, tickRect), axisX.m_dLabelsAngle, direction))));
                if (maxLabelWidth < dLargestWidthAlt)
                    maxLabelWidth = dLargestWidthAlt;
                int iTextLength = strValue.Length;
                if (largestTextLength < iTextLength)
                    largestTextLength = iTextLength;
                maxLabelWidthInit = true;
            }
            for (int i = 0; i < iValuesCount; i++)
            {
                dValue = dValues[i];
                // Empty formatted values are ignored and change neither maximum.
                strValue = axisX.FormatAxisValue(dValue, endString, startString, true);
                if (!string.IsNullOrEmpty(strValue))
                {
                    int iLen = strValue.Length;
                    if (largestTextLength < iLen)
                        largestTextLength = iLen;
                    int dWidth = (int)(System.Math.Ceiling(ChartTools.MeasureStringLegacy(fMeasureString(strValue, tickRect), axisX.m_dLabelsAngle, direction)));
                    if (maxLabelWidth < dWidth)
                        maxLabelWidth = dWidth;
                    maxLabelWidthInit = true;
                }
            }
            // Computed only when at least one label produced text; otherwise the factor stays 1.
            if (bDoFirstLabelAgain & maxLabelWidthInit)
            {
                // Example: an available width of 800 with labels 60 wide fits 13 labels, so 40
                // values give a factor of 40 / 13 + 1 = 4.
                int iNumOfPlotWidths = (oapci - oapjn - oapjp + 2) / maxLabelWidth;
                // At least one label is assumed to fit, so the division below never divides by
                // zero.
                if (iNumOfPlotWidths < 1)
                    iNumOfPlotWidths = 1;
                if (iNumOfPlotWidths < iValuesCount)
                {
                    skipFactor = iValuesCount / (iNumOfPlotWidths) + 1;
                }
            }
            return skipFactor;
        }

        /// <summary>
        /// Builds the text entity for an X-axis title. Vertically it sits m_iDistanceFromAxis + 1
        /// pixels below or above yPos, or at yPos for Center. Horizontally it sits at a margin, at
        /// the middle between the margins, or at the pixel of m_dAlignToValue. When called from
        /// outside the area and the title has an outer border, the border width pushes it further
        /// out. Shadow parts and then the entity are appended to listTextParts.
        /// </summary>
        private FilledTextRD CalculateXAxisTitleAndFakeAxisLabelsPositions(AxisX axisX, AxisXTitle axis, float yPos, ref List<FilledTextRD> listTextParts, bool fromOutsideArea = false)
        {
            float axisPosy;

            Alignment alignVertAxisLabel = Alignment.Near;
            int axisPosx;
            Alignment alignHorizAxisLabel = Alignment.Near;
            if (axis.m_enumVertAlign == XAxisTitleAlignmentVertical.Bottom)
            {
                axisPosy = yPos + axis.m_iDistanceFromAxis + 1;
                alignVertAxisLabel = Alignment.Far;
                if (fromOutsideArea && axis.m_border != null && axis.m_border.m_style == BorderType.Outer)
                    axisPosy += (float)axis.m_border.m_dWidth;
            }
            else if (axis.m_enumVertAlign == XAxisTitleAlignmentVertical.Center)
            {
                axisPosy = yPos;
                alignVertAxisLabel = Alignment.Center;
            }
            else
            {
                axisPosy = yPos - axis.m_iDistanceFromAxis - 1;
                alignVertAxisLabel = Alignment.Near;
                if (fromOutsideArea && axis.m_border != null && axis.m_border.m_style == BorderType.Outer)
                    axisPosy -= (float)axis.m_border.m_dWidth;
            }
            if (axis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Left)
            {
                axisPosx = m_viewXY.m_iMarginLeft + 1;
                alignHorizAxisLabel = Alignment.Far;
                if (fromOutsideArea && axis.m_border != null && axis.m_border.m_style == BorderType.Outer)
                    axisPosx += (int)axis.m_border.m_dWidth;
            }
            else if (axis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Center)
            {
                // Midpoint between the left margin and oapci minus the right margin.
                axisPosx = (m_viewXY.m_iMarginLeft + oapci - m_viewXY.m_iMarginRight) / 2;
                alignHorizAxisLabel = Alignment.Center;
            }
            else if (axis.m_enumHorizAlign == XAxisTitleAlignmentHorizontal.Right)
            {
                axisPosx = oapci - m_viewXY.m_iMarginRight - 1;
                alignHorizAxisLabel = Alignment.Near;
                if (fromOutsideArea && axis.m_border != null && axis.m_border.m_style == BorderType.Outer)
                    axisPosx -= (int)axis.m_border.m_dWidth;
            }
            else
            {
                // Any other horizontal alignment centres the title on the pixel of the axis value
                // m_dAlignToValue.
                axisPosx = (int)axisX.ValueToPixels(axis.m_dAlignToValue, false);
                alignHorizAxisLabel = Alignment.Center;
            }

            // Y is rounded to a whole pixel; X is already an integer.
            PointFloat pos = new PointFloat(axisPosx, MathRoutines.RoundToInt(axisPosy));
            if (axis.m_unattachFromPlotArea)
            {
                // An unattached title takes its position from LabelPositionOffset, which also
                // overwrites both alignment values.
                PointFloat newPosAlt = LabelPositionOffset(axis, ref alignVertAxisLabel, ref alignHorizAxisLabel);
                pos.X = newPosAlt.X;
                pos.Y = newPosAlt.Y;
            }

            double valX, valY;
            AxisX useAxisX = axis.m_useXAxis;
            AxisY useAxisY = axis.m_useYAxis;
            // Without explicit axes, the view's first X and Y axes are used to convert the anchor.
            if (null == useAxisX)
                useAxisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            if (null == useAxisY)
                useAxisY = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
            // The anchor is stored in axis units, with X taken half of asize's width to the right
            // of pos. LabelPositionOffset reads this stored anchor back.
            useAxisX.PixelsToValue((int)(pos.X + axis.asize.Width / 2), out valX, false);
            useAxisY.PixelToValue(pos.Y, out valY);
            axis.m_alignmentPointVals = new PointDouble2D(valX, valY);

            FilledTextRD textEntity = new FilledTextRD(axis, axis, axis.m_strTitleText, pos, axis.asizepart2, axis.asizepart1, alignHorizAxisLabel, alignVertAxisLabel, axis.m_dAngle, ref axis.furthestPointAfterRotationFromCentre);

            // Hit-test data is attached only when this title is the element under the mouse and
            // its highlighting is not None.
            if (axis == m_viewXY.m_mouseHitTestResult.RawElement)
                if (axis.m_mouseHighlight != MouseHighlight.None)
                    textEntity.MouseHitTest = GetMouseHitTest(axis);

            // Shadow parts are added ahead of the title text itself.
            listTextParts.AddRange(axis.m_shadow.ApplyShadow(textEntity));

            listTextParts.Add(textEntity);

            return textEntity;
        }

        /// <summary>
        /// Y-axis counterpart of the X-title routine. Vertical placement uses the top or bottom of
        /// the slave-axes span, its midpoint, or the pixel of m_dAlignToValue, and horizontal
        /// placement offsets xPos by m_iDistanceFromAxis. The entity goes into listGradientParts,
        /// and into listTextParts after its shadow parts.
        /// </summary>
        private FilledTextRD CalculateYAxisTitleAndFakeAxisLabelsPositions(AxisY axisY, AxisYTitle axis, int xPos, 
                    float pixTopSlaveAxes, float pixBottomSlaveAxes, 
                    ref List<FilledTextRD> listTextParts, 
                    ref List<FilledTextRD> listGradientParts)
        {

            float axisPosy;
            Alignment alignVertLegendLabel = Alignment.Near;
            int axisPosx;
            Alignment horiz = Alignment.Near;
            if (axis.m_enumVertAlign == YAxisTitleAlignmentVertical.Top)
            {
                axisPosy = pixTopSlaveAxes;
                alignVertLegendLabel = Alignment.Far;
            }
            else if (axis.m_enumVertAlign == YAxisTitleAlignmentVertical.Center)
            {
                // Example: a span from 40 to 440 gives a centred anchor at 240.
                axisPosy = (pixTopSlaveAxes + pixBottomSlaveAxes) / 2;
                alignVertLegendLabel = Alignment.Center;
            }
            else if (axis.m_enumVertAlign == YAxisTitleAlignmentVertical.Bottom)
            {
                axisPosy = pixBottomSlaveAxes;
                alignVertLegendLabel = Alignment.Near;
            }
            else
            {
                axisPosy = axisY.ValueToPixel(axis.m_dAlignToValue);
                alignVertLegendLabel = Alignment.Center;
            }
            if (axis.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Left)
            {
                axisPosx = xPos - axis.m_iDistanceFromAxis;
                horiz = Alignment.Near;
            }
            else if (axis.m_enumHorizAlign == YAxisTitleAlignmentHorizontal.Center)
            {
                axisPosx = xPos;
                horiz = Alignment.Center;
            }
            else
            {
                axisPosx = xPos + axis.m_iDistanceFromAxis;
                horiz = Alignment.Far;
            }
            PointFloat pos = new PointFloat(axisPosx, MathRoutines.RoundToInt(axisPosy));
            if (axis.m_unattachFromPlotArea)
            {
                PointFloat newPosAlt = LabelPositionOffset(axis, ref alignVertLegendLabel, ref horiz);
                pos.X = newPosAlt.X;
                pos.Y = newPosAlt.Y;
            }

            double valX, valY;
            AxisX useAxisX = axis.m_useXAxis;
            // The owning Y axis converts the vertical coordinate, not an axis set on the title.
            AxisY useAxisY = axisY;
            if (null == useAxisX)
                useAxisX = m_viewXY.m_listXAxes != null ? m_viewXY.m_listXAxes[0] : null;
            if (null == useAxisY)
                useAxisY = m_viewXY.m_listYAxes != null ? m_viewXY.m_listYAxes[0] : null;
            // Unlike the X title, X is converted at pos.X itself, with no half-width shift.
            useAxisX.PixelsToValue((int)(pos.X), out valX, false);
            useAxisY.PixelToValue(pos.Y, out valY);
            axis.m_alignmentPointVals = new PointDouble2D(valX, valY);
            FilledTextRD textEntity = new FilledTextRD(axisY, axis, axis.m_strTitleText, pos, axis.asizepart2, axis.asizepart1, horiz, alignVertLegendLabel, axis.m_dAngle, ref axis.furthestPointAfterRotationFromCentre);

            listGradientParts.Add(textEntity);

            listTextParts.AddRange(axis.m_shadow.ApplyShadow(textEntity));

            listTextParts.Add(textEntity);
            return textEntity;
        }

        /// <summary>
        /// Computes the position of a title detached from the plot area. It starts from the asize
        /// parts plus the user offsets. If a stored anchor exists (X not NaN), Y comes from the
        /// anchor through the Y axis. X is then placed in the left or right margin by a fraction,
        /// converted from the anchor through a series' X axis, or kept, and each case is shifted
        /// left by half the rotated extent. The first ref alignment always becomes Center, and the
        /// second becomes Center for rotated text and Far otherwise.
        /// </summary>
        private PointFloat LabelPositionOffset(BorderedFilledTitle axis, ref Alignment horiz, ref Alignment alignVertLegendLabel)
        {
            horiz = Alignment.Center;
            PointFloat pos = new PointFloat(axis.asizepart2.Width + axis.horizontalOffset, axis.asizepart1.Height + axis.verticalOffset);
            if (!ChartTools.CalcIsNan(axis.m_alignmentPointVals.X))
            {
                AxisX useXAxis = axis.m_useXAxis; 
                AxisY useYAxis = axis.m_useYAxis; 
                bool calcPositionUsingAlignmentPoint = false;
                float newX = axis.asizepart2.Width + axis.horizontalOffset;
                float newY = axis.asizepart1.Height + axis.verticalOffset;
                // A title owned by an XY series follows that series' axes and takes its X from the
                // anchor value.
                if (axis.m_parent is SeriesBaseXY)
                {
                    SeriesBaseXY sb = axis.m_parent as SeriesBaseXY;
                    useXAxis = sb.m_axisX;
                    useYAxis = sb.m_axisY;
                    calcPositionUsingAlignmentPoint = true;
                }
                //do correction
                if (null != useYAxis)
                {
                    newY = useYAxis.ValueToPixel(axis.m_alignmentPointVals.Y);
                }

                // Records newY as a fraction of oapch minus the bottom margin.
                axis.m_useAlignmentUnitMultiplier = newY / (oapch - m_viewXY.m_iMarginBottom);
                if (useXAxis == null && m_viewXY.m_listXAxes != null && m_viewXY.m_listXAxes.Count > 0)
                    useXAxis = m_viewXY.m_listXAxes[0];

                axis.m_bAlignedToPlotLeft = false;
                axis.m_bAlignedToPlotRight = false;
                // X inside the left margin is kept as a fraction of that margin. Example: newX 30
                // with a margin of 60 gives 0.5, and the final X is 30 minus half the rotated
                // width.
                if (newX < m_viewXY.m_iMarginLeft)
                {
                    axis.m_usedAlignmentUnits = newX / m_viewXY.m_iMarginLeft;
                    axis.m_bAlignedToPlotLeft = true;
                    pos = new PointFloat((float)(axis.m_usedAlignmentUnits * m_viewXY.m_iMarginLeft - axis.furthestPointAfterRotationFromCentre.Width / 2), newY);
                }
                else if (oapci - m_viewXY.m_iMarginRight < newX)
                {
                    // X past the right margin edge: the overshoot is stored as a fraction of the
                    // right margin and applied again from that edge.
                    float bx = newX - oapci + m_viewXY.m_iMarginRight;
                    axis.m_usedAlignmentUnits = bx / m_viewXY.m_iMarginRight;
                    axis.m_bAlignedToPlotRight = true;
                    pos = new PointFloat((float)(oapci - m_viewXY.m_iMarginRight + axis.m_usedAlignmentUnits * m_viewXY.m_iMarginRight - axis.furthestPointAfterRotationFromCentre.Width / 2), newY);
                }
                else if (calcPositionUsingAlignmentPoint)
                {
                    pos = new PointFloat(useXAxis.ValueToPixels(axis.m_alignmentPointVals.X, false) - axis.furthestPointAfterRotationFromCentre.Width / 2, newY);
                }
                else
                {
                    pos = new PointFloat(newX - axis.furthestPointAfterRotationFromCentre.Width / 2, newY);
                }
            }
            // Any angle that is not a multiple of 360 counts as rotated, such as 90 or -270, and
            // the half-width shift made above is added back.
            if (axis.m_dAngle % 360 != 0)
            {
                pos.X += (float)(axis.furthestPointAfterRotationFromCentre.Width / 2);
                alignVertLegendLabel = Alignment.Center;
            }
            else
                alignVertLegendLabel = Alignment.Far;

            // The extra per-title adjustments are applied last, after all alignment cases.
            pos.X += axis.addToPositionX;
            pos.Y += axis.addToPositionY;
            return pos;
        }
        #endregion

        #region Draw palette steps (for Contour Grid)
        /// <summary>
        /// Loads a value-range palette into the shader. Each step sets an upper limit and a color
        /// under indexed names, followed by the step count and a buffer update. If the step cache's
        /// count differs from m_listSteps (zero when that list is null), CallAPSDefines runs first.
        /// </summary>
        private void DrawPaletteSteps(ValueRangePalette palette, bool opaqueLineColor)
        {
            int i = 0;
            if (palette.m_paletteSteps.Count != (palette.m_listSteps != null ? palette.m_listSteps.Count : 0))
            {
                palette.CallAPSDefines();
            }
            for (int iEnd = palette.m_paletteSteps.Count, iCnt = 0; iCnt < iEnd; iCnt++)
            {
                // Names follow the pattern PSUpperLimit<n>.ulimit and PSColor<n>.color, with n
                // counting from 0.
                m_rd.SetShaderValue("PSUpperLimit" + iCnt.ToString() + ".ulimit", (float)(palette.m_paletteSteps[iCnt].m_dMaxValue));
                ColorRD color = palette.m_paletteSteps[iCnt].m_color;
                // With opaqueLineColor set, the alpha is halved by integer division, so 255
                // becomes 127, while RGB is kept.
                if (opaqueLineColor)
                    color = ColorRD.FromArgb(color.A / 2, color.R, color.G, color.B);
                m_rd.SetShaderValue("PSColor" + iCnt.ToString() + ".color", color.ChartColor());
                ++i;
            }
            // i ends equal to the number of steps written.
            m_rd.SetShaderValue("PSCount.num", i);

            m_rd.UpdateShaderBuffer();
        }


        /// <summary>
        /// Same shader loading for an intensity series' palette, but only when its wireframe is
        /// paletted by value; otherwise no shader value changes and no update is made. Unlike the
        /// other overload, it does no step-count check and no alpha change.
        /// </summary>
        private void DrawPaletteSteps(IntensitySeriesBase sb)
        {
            int i = 0;
            bool updateShader = false;

            if (sb.m_wireframeType == SurfaceWireframeType.WireframePalettedByValue)
            {
                updateShader = true;
            }

            if (updateShader)
            {
                for (int iEnd = sb.m_palette.m_paletteSteps.Count, iCnt = 0; iCnt < iEnd; iCnt++)
                {
                    m_rd.SetShaderValue("PSUpperLimit" + iCnt.ToString() + ".ulimit", (float)(sb.m_palette.m_paletteSteps[iCnt].m_dMaxValue));
                    m_rd.SetShaderValue("PSColor" + iCnt.ToString() + ".color", sb.m_palette.m_paletteSteps[iCnt].m_color.ChartColor());
                    ++i;
                }
                m_rd.SetShaderValue("PSCount.num", i);

                m_rd.UpdateShaderBuffer();
            }
        }

        #endregion
    }
}
