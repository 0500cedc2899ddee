/*
 * Builds the drawing data for a polar chart's amplitude axis: concentric major and minor grid
 * circles, the radial axis line with its major and minor ticks, the two scale-nib rectangles and
 * the rotated amplitude labels. The geometry is first laid out along the +X direction from
 * m_drawCenter and then turned by m_dAmplitudeAxisRenderedAngleRad with
 * AxisRoundBase.RotateAround. The results are held in the m_dd fields and m_textList for the
 * renderer. RebuildAxisDrawData refreshes m_dDiameterInc through UpdateDiameterInc and picks label
 * formats through CreateAxisLabelFormat. RebuildGridDrawData ends by calling RebuildAngularGrid.
 */
using System;
using System.Collections.Generic;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.TypeConverters;

namespace ElvaRo.WPF.BindableCharting.Axes {
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    /// <summary>
    /// Represents a polar axis. Polar axis functions as amplitude axes for polar charts.
    /// </summary>
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(GeneralTypeConverter))]
    [System.ComponentModel.Description("Polar axis class.")]
    public class AxisPolar : AxisPolarBase {
        /// <summary>
        /// Constructor of the Polar Axis object in BindableCharting.
        /// </summary>
        /// <param name="owner">Polar view that this axis exists in.</param>
        public AxisPolar(
            ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolar owner)
            : base(owner) {
            // Clears the internally-created flag on every polar axis already in the owner's list,
            // including one that the internal constructor created.
            if (owner != null) {
                foreach (AxisPolar axis in owner.m_listAxesPolar) {
                    axis.m_bCreatedInternally = false;
                }
            }
        }

        internal AxisPolar(
            ElvaRo.WPF.BindableCharting.Views.ViewPolar.ViewPolarBase owner,
            bool createdInternally) : base(owner) {
            // Marks this axis as created internally; the createdInternally argument is not read.
            m_bCreatedInternally = true;
        }

        /// <summary>
        /// Constructor of the Polar Axis object in BindableCharting.
        /// </summary>
        public AxisPolar() {
        }

        /// <summary>
        /// Method for making the Major and Minor grid lines.
        /// </summary>
        internal void RebuildGridDrawData() {
            // Both the chart and its rendering device are needed before any grid data can be made.
            if (CheckIfInvalidRefAndComplain(this.m_chart)) return;
            if (CheckIfInvalidRefAndComplain(this.m_chart.m_rd)) return;

            // Old grid data is disposed and set to null first, so a hidden axis or a diameter
            // under one pixel leaves no grids behind. Those early returns also skip
            // RebuildAngularGrid.
            if (this.m_ddMajorGrid != null) {
                this.m_ddMajorGrid.DisposeAllAndClear();
            }
            this.m_ddMajorGrid = null;

            if (this.m_ddMinorGrid != null) {
                this.m_ddMinorGrid.DisposeAllAndClear();
            }
            this.m_ddMinorGrid = null;

            // Despite its name, radiusPixels holds the grid diameter.
            double radiusPixels = m_dGridDiameterMax;
            if (!m_bVisible) return;
            if (radiusPixels < 1) return;

            // Both lists are created only when the major grid is visible, so there are no minor
            // circles without major ones. The minor list stays empty when the minor grid is
            // hidden.
            if ((m_majorGrid != null) && (m_majorGrid.m_bVisible)) {
                m_ddMajorGrid = new List<DrawData>();
                m_ddMinorGrid = new List<DrawData>();
                // Diameter step between major circles, taken from the ring outside the inner
                // circle. Example: a diameter of 400, an inner percentage of 20 and 4 divisions
                // give (400 - 80) / 4 = 80.
                double rowDifference = (m_dGridDiameterMax - this.m_innerCircleRadiusPercentage * m_dGridDiameterMax / 100.0) / m_iGridDivCount;
                // With the example values, the major circle radii are 200, 160, 120 and 80. The
                // inner circle itself (radius 40) is not drawn, because i stops before
                // m_iGridDivCount.
                for (int i = 0; i < m_iGridDivCount; i++) {
                    PointFloat[] transformedPoints = null;
                    RectangleRD bounds = new RectangleRD();
                    DrawData drawData = null;
                    // A sector from 0 to 2π with both inner radii at 0 gives a full circle.
                    // transformedPoints and bounds are reused by ref across calls.
                    m_chart.m_rd.MakeArcSectorDrawData(m_drawCenter, 0.0, 2.0 * Math.PI, 0.0, 0.0, ((m_dGridDiameterMax - i * rowDifference) / 2.0), m_majorGrid.m_color, m_majorGrid.m_color,
                        m_majorGrid.m_dLineWidth, false, m_majorGrid.Pattern.RDConv(), m_majorGrid.m_iPatternScale, ref transformedPoints, ref bounds, ref drawData);
                    m_ddMajorGrid.Add(drawData);

                    if ((m_minorGrid != null) && (m_minorGrid.m_bVisible)) {
                        double minorDivYDistancePx = (double)rowDifference / m_iMinorDivCount;
                        // Starting u at 1 skips the position that the major circle already covers.
                        // With 4 minor divisions and a step of 80, the first ring gets diameters
                        // 380, 360 and 340.
                        for (int u = 1; u < m_iMinorDivCount; u++) {
                            double r = m_dGridDiameterMax - i * rowDifference - u * minorDivYDistancePx;
                            // Non-positive diameters are skipped, so no zero or negative circle is
                            // requested.
                            if (0.0 < r) {
                                drawData = null; m_chart.m_rd.MakeArcSectorDrawData(m_drawCenter, 0.0, 2.0 * Math.PI, 0.0, 0.0, r / 2.0, m_minorGrid.m_color, m_minorGrid.m_color, m_minorGrid.m_dLineWidth, false, m_minorGrid.Pattern.RDConv(), m_minorGrid.m_iPatternScale, ref transformedPoints, ref bounds, ref drawData);
                                m_ddMinorGrid.Add(drawData);
                            }
                        }
                    }
                }
            }

            RebuildAngularGrid();
        }

        /// <summary>
        /// Adds up what the axis needs outside the grid on one side: outer margin, label height,
        /// major tick length (only when a tick style exists), axis thickness and inner margin. The
        /// sum is doubled because it applies to both ends of a diameter. Example: 4 + 12 + 6 + 2 +
        /// 4 = 28, so the increment is 56.
        /// </summary>
        internal void UpdateDiameterInc(float fTextHeightPx) {
            if (this.m_majorTickStyle != null) {
                m_dDiameterInc = (m_iMarginOuter +
                              fTextHeightPx +
                              m_majorTickStyle.m_iLineLength +
                              m_iAxisThickness +
                              m_iMarginInner) * 2.0f;
            } else {
                m_dDiameterInc = (m_iMarginOuter +
                              fTextHeightPx +
                              m_iAxisThickness +
                              m_iMarginInner) * 2.0f;
            }
        }

        /// <summary>
        /// Old axis and tick data is released first, so every exit below leaves these fields null
        /// unless they are rebuilt.
        /// </summary>
        internal virtual void RebuildAxisDrawData() {
            DrawData.DisposeAndNull(ref m_ddAxis);
            DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);
            DrawData.DisposeAndNull(ref m_ddMinorTicks);

            if (CheckIfInvalidRefAndComplain(m_chart)) return;
            if (CheckIfInvalidRefAndComplain(m_View)) return;
            // A sample string is measured so that m_dDiameterInc is updated even when the axis
            // turns out to be hidden.
            this.m_rectTextMeasured = m_chart.m_measureString("M555", this.m_labelsFont);
            UpdateDiameterInc(m_rectTextMeasured.Height);

            double radiusPixels = m_dGridDiameterMax;
            // These returns leave m_bIsAxisDrawDataDirty unchanged.
            if ((m_bVisible == false) || (radiusPixels < 1)) return;

            PointFloat[] pfAxis = new PointFloat[2];
            // Each tick takes two points (start and end). There are m_iGridDivCount + 1 major
            // ticks, so both ends of the axis get one.
            PointFloat[] pfMajorTicks = new PointFloat[(m_iGridDivCount + 1) * 2];
            // Sized for m_iMinorDivCount - 1 minor ticks in each of the m_iGridDivCount intervals.
            PointFloat[] pfMinorTicks = new PointFloat[m_iGridDivCount * (m_iMinorDivCount - 1) * 2];
            double dAmplitudeRange = this.m_dMaxAmplitude - this.m_dMinAmplitude;
            // Example: a diameter of 400 with 20 % inner gives an inner radius of 40, an axis
            // length of 160 and a tick gap of 40 for 4 divisions.
            double dRadiusInner = (radiusPixels * m_innerCircleRadiusPercentage / (2.0 * 100.0));
            double dRadiusAxis = (radiusPixels / 2.0) - dRadiusInner;
            double gap = dRadiusAxis / m_iGridDivCount;
            double dAmplitudeDiv = dAmplitudeRange / m_iGridDivCount;
            pfAxis[0] = new PointFloat((float)(m_drawCenter.X + dRadiusInner), m_drawCenter.Y);
            pfAxis[1] = new PointFloat((float)(m_drawCenter.X + dRadiusInner + dRadiusAxis), m_drawCenter.Y);
            // The rectangle is built at the midpoint of the unrotated axis, and that midpoint is
            // rotated next.
            m_rectAxisLine = new RectangleRD(pfAxis[0].X + (float)dRadiusAxis / 2.0f, pfAxis[0].Y, (float)dRadiusAxis, m_iAxisThickness);

            //Compute the axis rotation
            double angleRad = m_dAmplitudeAxisRenderedAngleRad;
            PointFloat axisNextPoint = new PointFloat(m_rectAxisLine.X, m_rectAxisLine.Y);
            AxisRoundBase.RotateAround(m_drawCenter, ref axisNextPoint, angleRad);
            m_rectAxisLine.Location = axisNextPoint;

            float scaleNibWidth = (float)this.m_scaleNib.m_size.m_dWidth;
            float scaleNibHeight = (float)this.m_scaleNib.m_size.m_dHeight;
            // Nib rectangles sit just inside each axis end: half a nib width inward from the end,
            // and half a nib height (less 2 pixels) below the axis line.
            PointFloat nibPoint = new PointFloat(pfAxis[0].X + scaleNibWidth / 2.0f, pfAxis[0].Y + (scaleNibHeight / 2.0f) - 2.0f);
            AxisRoundBase.RotateAround(m_drawCenter, ref nibPoint, angleRad);
            var rectMax = new RectangleRD(nibPoint.X, nibPoint.Y, scaleNibWidth, scaleNibHeight);
            PointFloat nibPointMin = new PointFloat(pfAxis[1].X - scaleNibWidth / 2.0f, pfAxis[1].Y + (scaleNibHeight / 2.0f) - 2.0f);
            AxisRoundBase.RotateAround(m_drawCenter, ref nibPointMin, angleRad);
            var rectMin = new RectangleRD(nibPointMin.X, nibPointMin.Y, scaleNibWidth, scaleNibHeight);

            // Normally the maximum nib is at the outer end and the minimum nib at the inner end.
            // Reversed amplitude swaps them.
            if (m_bAmplitudeReversed) {
                m_rectScaleNibMax = rectMax;
            } else {
                m_rectScaleNibMax = rectMin;
            }

            if (m_bAmplitudeReversed) {
                m_rectScaleNibMin = rectMin;
            } else {
                m_rectScaleNibMin = rectMax;
            }

            // The axis ends are rotated only after the nib points were taken from the unrotated
            // ends. Rotating them earlier would offset the nibs twice.
            AxisRoundBase.RotateAround(m_drawCenter, ref pfAxis[0], angleRad);
            AxisRoundBase.RotateAround(m_drawCenter, ref pfAxis[1], angleRad);
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(angleRad);


            int majorTickCount = 0;
            this.m_textList.DisposeAllAndClear();
            float majorTickCoordinateX = 0.0f;
            float majorTickCoordinateY = 0.0f;
            // The loop bound gets half a division of slack so that floating-point drift in the
            // accumulated value does not drop the last tick. Example: a range of 0 to 10 with 4
            // divisions steps 0, 2.5, 5, 7.5, 10 against a bound of 11.25.
            double amplitudeAxisLabelValue = this.m_dMaxAmplitude + dAmplitudeDiv / 2.0;
            int numberOfMajorTicks = pfMajorTicks.Length;
            double majorTickOffset = 0.0;
            double majorTickHeight = 0.0f;
            // distanceFactor -1 puts labels on the far side, which holds for Far, Center and
            // unknown alignments. Near switches it to +1.
            float distanceFactor = -1;

            // A tick spans from center.Y - offset to that point plus its length. Near puts it
            // below the axis line (Y grows downward), Far above it, and Center straddles it.
            if (m_majorTickStyle != null) {
                majorTickHeight = m_majorTickStyle.m_iLineLength;
                switch (m_majorTickStyle.m_enumAlignment) {
                    case Alignment.Near:
                        majorTickOffset = -m_iAxisThickness / 2;
                        distanceFactor = 1;
                        break;
                    case Alignment.Far:
                        majorTickOffset = majorTickHeight + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        majorTickOffset = majorTickHeight / 2.0;
                        break;
                    default:
                        break;
                }
            }

            double minorTickOffset = 0.0;
            double minorTickHeight = 0.0;
            if (m_minorTickStyle != null) {
                minorTickHeight = this.m_minorTickStyle.m_iLineLength;
                switch (m_minorTickStyle.m_enumAlignment) {
                    case Alignment.Near:
                        minorTickOffset += -m_iAxisThickness / 2;
                        break;
                    case Alignment.Far:
                        minorTickOffset += minorTickHeight + m_iAxisThickness / 2;
                        break;
                    case Alignment.Center:
                        minorTickOffset += minorTickHeight / 2.0;
                        break;
                    default:
                        break;
                }
            }
            // Labels must fit inside the view's margin area.
            var viewClippingRect = this.m_View.m_rectfMarginArea;

            if (((m_majorTickStyle != null) && (m_majorTickStyle.m_bVisible)) || (this.m_bAmplitudeLabelsVisible)) {
                int minorTickIndex = 0;
                float minorGap = (float)gap / this.m_iMinorDivCount;
                string amplitudeAxisLabelValueFormat = "0";
                if ((m_bAmplitudeLabelsVisible) && (this.m_bAutoFormatLabels)) {
                    amplitudeAxisLabelValueFormat = CreateAxisLabelFormat(dAmplitudeDiv);
                }

                // The count check stops writing past pfMajorTicks even if the floating-point bound
                // admits an extra step.
                for (double amplitudeAxisMajorTickValue = this.m_dMinAmplitude;
                    amplitudeAxisMajorTickValue <= amplitudeAxisLabelValue && majorTickCount * 2 < numberOfMajorTicks;
                    amplitudeAxisMajorTickValue += dAmplitudeDiv) {
                    // Without reversal, the minimum amplitude is at the inner end and each tick
                    // moves one gap outward. Reversed, the ticks start at the outer end and move
                    // inward.
                    float xPositionIfNotReversed = (float)(m_drawCenter.X + dRadiusInner + dRadiusAxis - majorTickCount * gap);
                    float xPositionIfNotReversed2Timing = (float)(m_drawCenter.X + dRadiusInner + majorTickCount * gap);
                    majorTickCoordinateX = this.m_bAmplitudeReversed ? xPositionIfNotReversed : xPositionIfNotReversed2Timing;
                    majorTickCoordinateY = (float)(m_drawCenter.Y - majorTickOffset);
                    if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible) {
                        pfMajorTicks[majorTickCount * 2] = new PointFloat(majorTickCoordinateX, majorTickCoordinateY);
                        pfMajorTicks[majorTickCount * 2 + 1] = new PointFloat(majorTickCoordinateX, majorTickCoordinateY + (float)majorTickHeight);
                        AxisRoundBase.RotateAround(m_drawCenter, ref pfMajorTicks[majorTickCount * 2], angleRad);
                        AxisRoundBase.RotateAround(m_drawCenter, ref pfMajorTicks[majorTickCount * 2 + 1], angleRad);
                    }

                    // Minor ticks are only placed after a major tick that has a next major tick,
                    // so nothing is placed beyond the last one. They step toward that next tick in
                    // either direction, filling pfMinorTicks in sequence.
                    if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible && (majorTickCount + 1) * 2 < numberOfMajorTicks) {
                        float minorTickPositionX;
                        if (this.m_bAmplitudeReversed) {
                            minorTickPositionX = majorTickCoordinateX - minorGap;
                        } else {
                            minorTickPositionX = majorTickCoordinateX + minorGap;
                        }

                        float minorTickPositionY = (float)(m_drawCenter.Y - minorTickOffset);
                        for (int minorDivI = 0; minorDivI < m_iMinorDivCount - 1; minorDivI++) {
                            pfMinorTicks[minorTickIndex * 2] = new PointFloat(minorTickPositionX, minorTickPositionY);
                            pfMinorTicks[minorTickIndex * 2 + 1] = new PointFloat(minorTickPositionX, minorTickPositionY + m_minorTickStyle.m_iLineLength);

                            AxisRoundBase.RotateAround(m_drawCenter, ref pfMinorTicks[minorTickIndex * 2], angleRad);
                            AxisRoundBase.RotateAround(m_drawCenter, ref pfMinorTicks[minorTickIndex * 2 + 1], angleRad);
                            if (m_bAmplitudeReversed) {
                                minorTickPositionX -= minorGap;
                            } else {
                                minorTickPositionX += minorGap;
                            }

                            minorTickIndex++;
                        }
                    }

                    if (this.m_bAmplitudeLabelsVisible) {
                        // Compute the text string.
                        string amplitudeAxisLabelValueAsString = amplitudeAxisMajorTickValue.ToString(amplitudeAxisLabelValueFormat);

                        // Without auto-formatting, the value and its default text go through
                        // ValueToString, and the returned ValueAsString is used as the label.
                        if (!this.m_bAutoFormatLabels) {
                            SupplyCustomAmplitudeStringEventArgs val = new SupplyCustomAmplitudeStringEventArgs();
                            val.ValueAsString = amplitudeAxisLabelValueAsString;
                            val.Value = amplitudeAxisMajorTickValue;
                            ValueToString(val);
                            amplitudeAxisLabelValueAsString = val.ValueAsString;
                        }

                        var sharedFont = this.m_labelsFont;
                        var textMeasuredRect = this.m_chart.m_measureString(amplitudeAxisLabelValueAsString, sharedFont);

                        // With factor -1 this gives tickY - gap - textHeight / 2, just beyond the
                        // tick's start. With factor +1 it gives tickY + tickLength + gap +
                        // textHeight / 2, just past the tick's end.
                        PointFloat centerCoord = new PointFloat(majorTickCoordinateX, (float)(majorTickCoordinateY + majorTickHeight / 2.0 + (this.m_dLabelTickGap + textMeasuredRect.Height / 2.0 + majorTickHeight / 2.0) * distanceFactor));
                        AxisRoundBase.RotateAround(m_drawCenter, ref centerCoord, angleRad);
                        textMeasuredRect = textMeasuredRect.Centered(centerCoord);
                        var simpleRotation = angleRad.RadToDeg() + this.m_dAmplitudeLabelsAngle;
                        // The label rotation is the axis angle plus the user label angle. The
                        // bounds of the rotated text are what gets tested against the view.
                        textMeasuredRect = this.m_chart.m_rd.CalcRotatedRectBoundsRect(textMeasuredRect.Size, simpleRotation, new PointFloat(0.5f, 0.5f), centerCoord);

                        // The view is shrunk by half the text size on each side, so any center
                        // inside it keeps the text visible. The label moves to the nearest point
                        // where that rectangle meets the circle through its tick, so it stays on
                        // its amplitude ring. Its rotation is then recomputed from the new
                        // direction.
                        if (!viewClippingRect.Contains(textMeasuredRect)) {
                            var newR = new RectangleRD(viewClippingRect.X + textMeasuredRect.Width / 2f, viewClippingRect.Y + textMeasuredRect.Height / 2f, viewClippingRect.Width - textMeasuredRect.Width, viewClippingRect.Height - textMeasuredRect.Height);
                            var radius = Math.Abs(majorTickCoordinateX - this.m_drawCenter.X);
                            var points = newR.CircleIntersections(m_drawCenter, radius);
                            centerCoord = points.Closest(centerCoord);
                            simpleRotation = ((centerCoord - m_drawCenter).Angle * -1).RadToDeg() + AmplitudeLabelsAngle;
                        }

                        // Adding 1800 (five full turns) makes angles down to -1800 positive before
                        // the modulo: -30 becomes 330. Angles between 90 and 270 are then flipped
                        // by 180 (120 becomes 300), so text is never upside down.
                        simpleRotation = (simpleRotation + 1800) % 360;
                        if (simpleRotation > 90 && simpleRotation < 270) {
                            simpleRotation += 180;
                            simpleRotation %= 360;
                        }

                        // Labels take their color from the major grid.
                        ColorRD textColor = this.m_majorGrid.m_colLabelColor;
                        BatchTextDrawItem textItem = new BatchTextDrawItem(m_majorTickStyle, null, amplitudeAxisLabelValueAsString, centerCoord, sharedFont.ToRDSharedFont(), textColor, ElvaRo.RenderingDefinitions.Alignment.Center, ElvaRo.RenderingDefinitions.Alignment.Center, simpleRotation, ref textMeasuredRect);
                        this.m_textList.Add(textItem);
                    }

                    majorTickCount++;
                }
            }

            m_ddAxis.NullSafeDispose();
            // The axis endpoints were rotated above, and the tick arrays hold start and end pairs.
            // Tick data is made only for visible styles.
            m_ddAxis = m_chart.m_rd.MakeLineDrawData(pfAxis, true, m_iAxisThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_axisColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            if ((m_majorTickStyle != null) && (m_majorTickStyle.m_bVisible)) {
                m_ddMajorAxisTicks.NullSafeDispose();
                m_ddMajorAxisTicks = m_chart.m_rd.MakeLineDrawData(pfMajorTicks, true, m_majorTickStyle.TickMarkWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_majorTickStyle.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            }

            if ((m_minorTickStyle != null) && (m_minorTickStyle.m_bVisible)) {
                m_ddMinorTicks.NullSafeDispose();
                m_ddMinorTicks = m_chart.m_rd.MakeLineDrawData(pfMinorTicks, true, m_minorTickStyle.TickMarkWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_minorTickStyle.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            }

            // The flag is cleared only after a full rebuild.
            m_bIsAxisDrawDataDirty = false;
        }

        /// <summary>
        /// Picks a .NET numeric format for labels from the division size. Plain division sizes get
        /// a fixed number of decimals. Magnitudes of a million or more get a scientific format with
        /// enough decimals to keep neighbouring labels apart.
        /// </summary>
        private string CreateAxisLabelFormat(double divSize) {
            double tmp = Math.Log10(divSize);
            double minStep = tmp / 10;
            // The cast truncates toward zero, so log10 values of -1.3 and 0.4 give digits of -1
            // and 0.
            int digits = (int)tmp;

            double roundStep = Math.Pow(10, digits - 1);

            bool useTrailingSigns = digits < 0;

            if (useTrailingSigns) {
                digits = -digits;
            }

            string divFormat = "0";

            // roundStep grows by 10^i on each pass (×1, ×10, ×100 and so on) until the division
            // fits under a 0.1, 0.2, 0.5 or 1 multiple of it. The infinity check ends the loop for
            // huge sizes. Example: 0.05 starts at 0.01 and settles at minStep 0.1 on the second
            // pass.
            for (int i = 0; i < int.MaxValue; i++) {
                roundStep = Math.Pow(10, i) * roundStep;
                if (double.IsInfinity(roundStep)) break;
                if (divSize < roundStep) {
                    if (divSize < roundStep * 0.1) {
                        minStep = roundStep * 0.1;
                        break;
                    } else if (divSize < roundStep * 0.2) {
                        minStep = roundStep * 0.2;
                        break;
                    } else if (divSize < roundStep * 0.5) {
                        minStep = roundStep * 0.5;
                        break;
                    } else if (divSize < roundStep * 1.0) {
                        minStep = roundStep * 1.0;
                        break;
                    }
                }
            }

            // Example: 0.05 has digits -1, which becomes 1 and then 2 here, giving "0.00".
            if (divSize < 1.0) {
                digits++;
            }
            var degFirstAmp = (Math.Log10(Math.Abs(m_dMinAmplitude)));
            var degLastAmp = (Math.Log10(Math.Abs(m_dMaxAmplitude)));

            // Scientific notation is used once either amplitude bound or the division reaches 1e6
            // in magnitude.
            if (degFirstAmp >= 6 || degLastAmp >= 6 || digits >= 6) {
                divFormat = "0.0E+0";
                // The first label is the next multiple of minStep above the minimum, and the last
                // one is a whole number of steps after it. The first two and the last two labels
                // are then compared as text.
                var _startLabel = m_dMinAmplitude + minStep - (m_dMinAmplitude + minStep) % minStep;
                var _step = (int)((m_dMaxAmplitude - m_dMinAmplitude) / minStep);
                var _endLabel = _startLabel + _step * minStep;
                // format as 0.0E+0 by default
                string firstLabel = _startLabel.ToString(divFormat);
                string secondLabel = (_startLabel + minStep).ToString(divFormat);
                string lastLabel = _endLabel.ToString(divFormat);
                string preLastLabel = (_endLabel - minStep).ToString(divFormat);

                // When neighbouring labels print the same, decimals are added one at a time (up to
                // 12 tries) until they differ. For example, 1.20e6 and 1.22e6 both show as
                // "1.2E+6" but differ with "0.00E+0". A minimum below 1 in magnitude gets one more
                // decimal.
                if (firstLabel == secondLabel || lastLabel == preLastLabel) {
                    divFormat = "0.00";


                    for (int i = 0; i < 12; i++) {
                        string fstLabel = _startLabel.ToString(divFormat + "E+0");
                        secondLabel = (_startLabel + minStep).ToString(divFormat + "E+0");
                        lastLabel = _endLabel.ToString(divFormat + "E+0");
                        preLastLabel = (_endLabel - minStep).ToString(divFormat + "E+0");

                        if (fstLabel != secondLabel && lastLabel != preLastLabel) {
                            if (degFirstAmp < 0d) {
                                divFormat += "0";
                            }
                            divFormat += "E+0";
                            return divFormat;
                        }
                        divFormat += "0";
                    }

                    divFormat += "E+0";
                }

                return divFormat;
            }

            // Decimals are added for divisions under 1 (digits is then at least 1). For a division
            // in [0.5, 1), digits is 1, giving "0.0".
            if (useTrailingSigns || divSize < 1.0) {
                divFormat += ".";
                for (int i = 0; i < digits; i++) {
                    divFormat += "0";
                }
            }
            return divFormat;
        }

    }
}
