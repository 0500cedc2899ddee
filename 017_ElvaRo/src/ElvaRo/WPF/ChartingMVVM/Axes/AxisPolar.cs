/*
 * Builds the render data for a polar chart's amplitude (radial) axis: concentric major and minor
 * grid circles, the straight axis line with its major and minor tick marks, the two scale-nib
 * rectangles at its ends, and the value labels. mucwl rebuilds the circular grid from
 * m_dGridDiameterMax and m_iGridDivCount and then calls RebuildAngularGrid. muela first calls
 * mucwm to set m_dDiameterInc from the measured label height. It then lays the axis out along +X
 * from m_pointCenter and rotates every point by m_dAmplitudeAxisRenderedAngleRad through
 * PointToOriginalRotation. mucwn chooses the label format string when auto-formatting is on. Both
 * builders dispose the previous draw data before making new data, and they stop early when the
 * axis is hidden or its diameter is under one pixel.
 */
using ElvaRo.Common.InternalExtensions;
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.WPF.ChartingMVVM.Views.ViewPolar;

namespace ElvaRo.WPF.ChartingMVVM.Axes
{
    /// <summary>
    /// Axis of a polar view that maps amplitude values onto radius, from the inner circle out to
    /// the outer grid diameter.
    /// </summary>
    [Serializable]
    [System.ComponentModel.Description("Polar axis class.")]
    public class AxisPolar : AxisPolarBase {
        /// <summary>
        /// Clears m_bOwnedByPolarView on every axis already in the owner's list. This constructor
        /// does not add the new axis to that list.
        /// </summary>
        public AxisPolar(ViewPolar owner) : base(owner) {
            if (owner != null) {
                foreach (AxisPolar axis in owner.m_listAxesPolar)
                    axis.m_bOwnedByPolarView = false;
            }
        }
        /// <summary>
        /// Marks the axis as owned by the polar view itself, unlike the public constructor.
        /// </summary>
        internal AxisPolar(ViewPolarBase owner, bool polarBase) : base(owner) { m_bOwnedByPolarView = true; }
        public AxisPolar() { }

        /// <summary>
        /// Removes the node from the chart's polar-view axis list only when m_bIsDisposedByOwner is
        /// set and the owner, chart and list are all non-null. The cast throws if node is not an
        /// AxisPolar.
        /// </summary>
        internal override void muegk(ChartNode node)
        {
            if (m_bIsDisposedByOwner && this.m_owner != null && this.m_owner.Chart != null && this.m_owner.Chart.m_viewPolar.m_listAxesPolar != null)
                this.m_owner.Chart.m_viewPolar.m_listAxesPolar.Remove((AxisPolar)node);
        }

        internal void mucwl() {
            // Returns without touching the existing grid data if the chart or its renderer is
            // invalid.
            if (CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_chart.m_rd))
                return;
            // Both grid lists are disposed and nulled before the visibility checks, so a hidden or
            // sub-pixel axis keeps null lists rather than stale circles.
            this.m_ddMajorGrid.DisposeAllAndClear();
            this.m_ddMajorGrid = null;
            this.m_ddMinorGrid.DisposeAllAndClear();
            this.m_ddMinorGrid = null;
            double axisLength = this.m_dGridDiameterMax;
            if (!this.m_bVisible)
                return;
            // Pie radius < 1 pixels is treated as invisible
            if (axisLength < 1)
                return;
            // The minor list is created only together with the major list, so minor circles never
            // appear without visible major circles.
            if (this.m_majorGrid != null && this.m_majorGrid.m_bVisible) {
                this.m_ddMajorGrid = new List<global::ElvaRo.RenderingEngine.DrawData>();
                this.m_ddMinorGrid = new List<global::ElvaRo.RenderingEngine.DrawData>();
                // Splits the band between the inner circle and the outer diameter into equal
                // steps, measured as diameters. Example: diameter 400, inner 25% gives (400 - 100)
                // / 3 divisions = 100, so the circles get radii 200, 150 and 100. The inner
                // circle's own edge (diameter 100) is not drawn by this loop.
                double radiusProtion = (((this.m_dGridDiameterMax) - (this.m_innerCircleRadiusPercentage * this.m_dGridDiameterMax / 100d)) / this.m_iGridDivCount);
                for (int divIndex = 0; divIndex < this.m_iGridDivCount; divIndex++) {
                    ElvaRo.RenderingDefinitions.PointFloat[] p_tempPnts = null;
                    RectangleRD rect = default(RectangleRD);
                    global::ElvaRo.RenderingEngine.DrawData handle = null;
                    // Each major circle is a full 0 to 2π arc whose radius is half the current
                    // diameter.
                    m_chart.m_rd.MakeArcSectorDrawData(this.m_pointCenter, 0d, Math.PI * 2.0, 0d, 0d, ((m_dGridDiameterMax - divIndex * radiusProtion) / 2d), this.m_majorGrid.m_color, this.m_majorGrid.m_color, this.m_majorGrid.m_dLineWidth, false, this.m_majorGrid.Pattern.RDConv(), this.m_majorGrid.m_iPatternScale, ref p_tempPnts, ref rect, ref handle);
                    this.m_ddMajorGrid.Add(handle);
                    if (this.m_minorGrid != null && this.m_minorGrid.m_bVisible) {
                        // Minor indexes run from 1 to m_iMinorDivCount - 1, so minor circles fall
                        // strictly between major ones. Example: step 100 and 4 minor divisions
                        // give diameters 25, 50 and 75 below each major circle.
                        double minorDivRadiusDiff = radiusProtion / (double)this.m_iMinorDivCount;
                        for (int minorDivIndex = 1; minorDivIndex < this.m_iMinorDivCount; ++minorDivIndex) {
                            double tempRadius = m_dGridDiameterMax - divIndex * radiusProtion - (minorDivIndex * minorDivRadiusDiff);
                            // Skips any minor diameter that is zero or negative.
                            if (0 < tempRadius) {
                                ElvaRo.RenderingDefinitions.PointFloat[] p_tempPnts2 = null;
                                RectangleRD rect2 = default(RectangleRD);
                                global::ElvaRo.RenderingEngine.DrawData handle2 = null;
                                m_chart.m_rd.MakeArcSectorDrawData(this.m_pointCenter, 0d, Math.PI * 2.0, 0d, 0d, ((double)(tempRadius) / 2d), this.m_minorGrid.m_color, this.m_minorGrid.m_color, this.m_minorGrid.m_dLineWidth, false, this.m_minorGrid.Pattern.RDConv(), this.m_minorGrid.m_iPatternScale, ref p_tempPnts2, ref rect2, ref handle2);
                                this.m_ddMinorGrid.Add(handle2);
                            }
                        }
                    }
                }
            }
            // Reached only when the axis is visible and at least one pixel wide, because the
            // earlier returns skip it.
            RebuildAngularGrid();
        }
        /// <summary>
        /// Adds up the radial space the axis needs (outer margin, label height, major tick length
        /// when a tick style exists, axis thickness, inner margin) and doubles it to express it as
        /// a diameter. Example: 5 + 12 + 6 + 2 + 5 = 30 gives 60.
        /// </summary>
        internal void mucwm(float labelHeightFloat) {
            if (m_majorTickStyle != null)
                this.m_dDiameterInc = (this.m_iMarginOuter + (float)labelHeightFloat + m_majorTickStyle.m_iLineLength + this.m_iAxisThickness + this.m_iMarginInner) * 2;
            else
                this.m_dDiameterInc = (this.m_iMarginOuter + (float)labelHeightFloat + this.m_iAxisThickness + this.m_iMarginInner) * 2;
        }
        /// <summary>
        /// Disposes the axis line and tick buffers first, so every early return below leaves them
        /// null.
        /// </summary>
        internal virtual void muela() {
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_vertexBufferAxisLine);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddMajorAxisTicks);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref this.m_ddMinorTicks);
            if (CheckIfInvalidRefAndComplain(m_chart) || CheckIfInvalidRefAndComplain(m_View))
                return;
            // Measures a constant sample string in the label font. Only its height is used, and it
            // feeds m_dDiameterInc.
            this.m_rectTickText = m_chart.amxcp(_prj._0x5294262f2d815d68, this.m_labelsFont);
            // Runs before the visibility check, so m_dDiameterInc is updated even for a hidden
            // axis.
            this.mucwm((float)this.m_rectTickText.Height);
            double axisLength = this.m_dGridDiameterMax;
            if (!this.m_bVisible || axisLength < 1)
                return;
            ElvaRo.RenderingDefinitions.PointFloat[] rawLinePnts = new ElvaRo.RenderingDefinitions.PointFloat[2];
            // Uses two points per major tick, with m_iGridDivCount + 1 ticks that include both
            // ends. The minor array holds m_iMinorDivCount - 1 ticks per division.
            ElvaRo.RenderingDefinitions.PointFloat[] rawTickPnts = new ElvaRo.RenderingDefinitions.PointFloat[(this.m_iGridDivCount + 1) * 2];
            ElvaRo.RenderingDefinitions.PointFloat[] rawMinorTickPnts = new ElvaRo.RenderingDefinitions.PointFloat[this.m_iGridDivCount * (this.m_iMinorDivCount - 1) * 2];
            double total = this.m_dMaxAmplitude - m_dMinAmplitude;
            // margin is the inner circle's radius (diameter × percent / 200). Example: 400 and 25
            // give margin 50, innerRadius 150, x = 50 pixels per division, and yValue = range / 3.
            double margin = axisLength * m_innerCircleRadiusPercentage / 200d;
            double innerRadius = axisLength / 2 - margin;
            double x = innerRadius / this.m_iGridDivCount;
            double yValue = total / this.m_iGridDivCount;
            // The line is built horizontally from the inner circle to the outer radius. Its
            // endpoints are rotated only after the nibs are placed from these unrotated
            // coordinates.
            rawLinePnts[0] = new ElvaRo.RenderingDefinitions.PointFloat((float)(m_pointCenter.X + margin), m_pointCenter.Y);
            rawLinePnts[1] = new ElvaRo.RenderingDefinitions.PointFloat((float)(m_pointCenter.X + margin + innerRadius), m_pointCenter.Y);
            // The rectangle starts half the axis length along the line, and its location is then
            // replaced by the rotated point.
            m_rectAmplitudeAxis = new ElvaRo.RenderingDefinitions.RectangleRD(rawLinePnts[0].X + (float)innerRadius / 2, rawLinePnts[0].Y, (float)innerRadius, (float)this.m_iAxisThickness);
            double angle = this.m_dAmplitudeAxisRenderedAngleRad;
            ElvaRo.RenderingDefinitions.PointFloat scaleNibLoc = new ElvaRo.RenderingDefinitions.PointFloat(m_rectAmplitudeAxis.X, m_rectAmplitudeAxis.Y);
            PointToOriginalRotation(m_pointCenter, ref scaleNibLoc, angle);
            m_rectAmplitudeAxis.Location = scaleNibLoc;
            float scaleNibWidth = (float)this.m_scaleNib.m_size.m_dWidth;
            float scaleNibHeight = (float)this.m_scaleNib.m_size.m_dHeight;
            ElvaRo.RenderingDefinitions.PointFloat msLoc1, msLoc2;
            // Each nib is pulled half its width inward from its end of the line and offset by half
            // its height minus 2 before rotation.
            msLoc1 = new ElvaRo.RenderingDefinitions.PointFloat(rawLinePnts[0].X + scaleNibWidth / 2, rawLinePnts[0].Y + scaleNibHeight / 2 - 2);
            PointToOriginalRotation(m_pointCenter, ref msLoc1, angle);
            ElvaRo.RenderingDefinitions.RectangleRD scaleNibRect = new ElvaRo.RenderingDefinitions.RectangleRD(msLoc1.X, msLoc1.Y, scaleNibWidth, scaleNibHeight);
            msLoc2 = new ElvaRo.RenderingDefinitions.PointFloat(rawLinePnts[1].X - scaleNibWidth / 2, rawLinePnts[1].Y + scaleNibHeight / 2 - 2);
            PointToOriginalRotation(m_pointCenter, ref msLoc2, angle);
            ElvaRo.RenderingDefinitions.RectangleRD scaleNibRect2 = new ElvaRo.RenderingDefinitions.RectangleRD(msLoc2.X, msLoc2.Y, scaleNibWidth, scaleNibHeight);
            // With reversed amplitude the scale handles at the two ends swap roles, so m_rectNibMax and
            // m_rectNibMin follow the drawing direction.
            if (this.m_bAmplitudeReversed) {
                this.m_rectNibMax = scaleNibRect;
            }
            else {
                this.m_rectNibMax = scaleNibRect2;
            }
            if (this.m_bAmplitudeReversed) {
                this.m_rectNibMin = scaleNibRect2;
            }
            else {
                this.m_rectNibMin = scaleNibRect;
            }
            PointToOriginalRotation(m_pointCenter, ref rawLinePnts[0], angle);
            PointToOriginalRotation(m_pointCenter, ref rawLinePnts[1], angle);
            // Keeps the nib angle in degrees for later use.
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(angle);
            int _axLabelDrawCounter = 0;
            this.m_textList.DisposeAllAndClear();
            float _axLabelX = 0;
            float _axLabelY = 0;
            // Adds half a step so that floating-point accumulation of yV does not drop the final
            // tick. Example: range 0 to 100 with step 33.33 gives a limit of 116.67 and ticks at
            // 0, 33.3, 66.7 and 100.
            double amplitudeRangeLimit = m_dMaxAmplitude + yValue / 2;
            int length = rawTickPnts.Length;
            double offsetMajorT = 0;
            double lenMajorT = 0;
            // Labels go on the −Y side of the unrotated tick. Only a Near major alignment flips
            // them to +Y.
            float direction = -1;
            if (m_majorTickStyle != null) {
                lenMajorT = m_majorTickStyle.m_iLineLength;
                // A tick spans from center.Y − offset down by its length. Near starts at the
                // axis's lower edge, Far ends at its upper edge, and Center straddles the center
                // line.
                switch (m_majorTickStyle.m_enumAlignment) {
                    case (Alignment.Near):
                        offsetMajorT = -m_iAxisThickness / 2;
                        direction = 1;
                        break;
                    case (Alignment.Far):
                        offsetMajorT = lenMajorT + m_iAxisThickness / 2;
                        break;
                    case (Alignment.Center):
                        offsetMajorT = lenMajorT / 2;
                        break;
                }
            }
            // Minor ticks use the same offset rules, but they never change the label direction.
            double offsetMinorT = 0;
            double lenMinorT = 0;
            if (m_minorTickStyle != null) {
                lenMinorT = this.m_minorTickStyle.m_iLineLength;
                switch (m_minorTickStyle.m_enumAlignment) {
                    case (Alignment.Near):
                        offsetMinorT += -m_iAxisThickness / 2;
                        break;
                    case (Alignment.Far):
                        offsetMinorT += lenMinorT + m_iAxisThickness / 2;
                        break;
                    case (Alignment.Center):
                        offsetMinorT += lenMinorT / 2;
                        break;
                }
            }
            // The view's margin area is the bound that labels are kept inside.
            RectangleRD viewPort = this.m_View.m_rectfMarginArea;
            if ((m_majorTickStyle != null && this.m_majorTickStyle.m_bVisible) || this.m_bAmplitudeLabelsVisible) {
                int _minor_draw_serial = 0;
                float _minor_dist = (float)x / this.m_iMinorDivCount;
                string _axLabelPostfix = _prj._0x52b751114a70almw;
                // With auto format the string comes from the step size. Otherwise the default
                // format is used, and the text can later be replaced through ValueToString.
                if (m_bAmplitudeLabelsVisible && m_bAutoFormatLabels)
                    _axLabelPostfix = mucwn(yValue);
                // The counter check keeps every write into rawTickPnts inside its m_iGridDivCount
                // + 1 tick slots.
                for (double yV = m_dMinAmplitude; yV <= amplitudeRangeLimit && _axLabelDrawCounter * 2 < length; yV += yValue) {
                    // When amplitude is reversed, values start at the outer end and move inward.
                    float x1 = (float)(m_pointCenter.X + margin + innerRadius - _axLabelDrawCounter * x);
                    float x2 = (float)(m_pointCenter.X + margin + _axLabelDrawCounter * x);
                    _axLabelX = m_bAmplitudeReversed ? x1 : x2;
                    _axLabelY = (float)(m_pointCenter.Y - offsetMajorT);
                    if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible) {
                        rawTickPnts[_axLabelDrawCounter * 2] = new ElvaRo.RenderingDefinitions.PointFloat(_axLabelX, _axLabelY);
                        rawTickPnts[_axLabelDrawCounter * 2 + 1] = new ElvaRo.RenderingDefinitions.PointFloat(_axLabelX, _axLabelY + (float)lenMajorT);
                        PointToOriginalRotation(m_pointCenter, ref rawTickPnts[_axLabelDrawCounter * 2], angle);
                        PointToOriginalRotation(m_pointCenter, ref rawTickPnts[_axLabelDrawCounter * 2 + 1], angle);
                    }
                    // Minor ticks are added only after majors that have a following major, which
                    // excludes the last one.
                    if (m_minorTickStyle != null && this.m_minorTickStyle.m_bVisible && (_axLabelDrawCounter + 1) * 2 < length) {
                        float x_m;
                        if (m_bAmplitudeReversed)
                            x_m = _axLabelX - _minor_dist;
                        else
                            x_m = _axLabelX + _minor_dist;
                        float y_m = (float)(m_pointCenter.Y - offsetMinorT);
                        // The first minor tick sits one minor step past the major tick, in the
                        // drawing direction.
                        for (int minorIndex = 0; minorIndex < m_iMinorDivCount - 1; minorIndex++) {
                            rawMinorTickPnts[_minor_draw_serial * 2] = new ElvaRo.RenderingDefinitions.PointFloat(x_m, y_m);
                            rawMinorTickPnts[_minor_draw_serial * 2 + 1] = new ElvaRo.RenderingDefinitions.PointFloat(x_m, y_m + m_minorTickStyle.m_iLineLength);
                            PointToOriginalRotation(m_pointCenter, ref rawMinorTickPnts[_minor_draw_serial * 2], angle);
                            PointToOriginalRotation(m_pointCenter, ref rawMinorTickPnts[_minor_draw_serial * 2 + 1], angle);
                            if (m_bAmplitudeReversed)
                                x_m -= _minor_dist;
                            else
                                x_m += _minor_dist;
                            ++_minor_draw_serial;
                        }
                    }
                    // For a custom format, ValueToString receives the formatted text and the raw
                    // value, and whatever ValueAsString holds afterwards is drawn.
                    if (m_bAmplitudeLabelsVisible) {
                        string text = yV.ToString(_axLabelPostfix);
                        if (!m_bAutoFormatLabels) {
                            SupplyCustomAmplitudeStringEventArgs ev = new SupplyCustomAmplitudeStringEventArgs();
                            ev.ValueAsString = text;
                            ev.Value = yV;
                            ValueToString(ev);
                            text = ev.ValueAsString;
                        }
                        global::ElvaRo.RenderingDefinitions.SharedFont font = this.m_labelsFont;
                        RectangleRD labelRect = this.m_chart.amxcp(text, font);
                        // Puts the label center beyond the tick's far end by m_dLabelTickGap plus
                        // half the label height, on the side given by direction.
                        ElvaRo.RenderingDefinitions.PointFloat labelLoc = new ElvaRo.RenderingDefinitions.PointFloat(_axLabelX, (float)(_axLabelY + lenMajorT / 2 + (this.m_dLabelTickGap + labelRect.Height / 2d + lenMajorT / 2) * direction));
                        PointToOriginalRotation(m_pointCenter, ref labelLoc, angle);
                        labelRect = labelRect.Centered(labelLoc);
                        // The label rotates with the axis, plus the user angle
                        // m_dAmplitudeLabelsAngle.
                        double angleLocal = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.RadToDeg(angle) + this.m_dAmplitudeLabelsAngle;
                        labelRect = this.m_chart.m_rd.CalcRotatedRectBoundsRect(labelRect.Size, angleLocal, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), labelLoc);
                        // When the rotated bounds leave the margin area, the area is shrunk by the
                        // label size. The label then moves to the nearest point where that
                        // rectangle meets the circle of the label's own radius, and its angle is
                        // recomputed from the new position. The X difference alone is that radius
                        // because the unrotated label lies on the horizontal through the center.
                        if (!viewPort.Contains(labelRect)) {
                            RectangleRD newVp = new ElvaRo.RenderingDefinitions.RectangleRD(viewPort.X + labelRect.Width / 2, viewPort.Y + labelRect.Height / 2, viewPort.Width - labelRect.Width, viewPort.Height - labelRect.Height);
                            double distance0 = Math.Abs(_axLabelX - m_pointCenter.X);
                            var adjustedLabelLochere = ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(newVp, m_pointCenter, distance0);
                            labelLoc = adjustedLabelLochere.Closest(labelLoc);
                            angleLocal = ElvaRo.WPF.ChartingMVVM.Extensions.Extensions.RadToDeg((labelLoc - m_pointCenter).Angle * -1d) + AmplitudeLabelsAngle;
                        }
                        // Adding 1800 (5 × 360) makes negative angles positive before the modulo.
                        // Example: −30 becomes 330.
                        angleLocal = (angleLocal + 1800) % 360;
                        // Angles strictly between 90 and 270 are turned by 180 so the text is not
                        // upside down. Example: 200 becomes 20.
                        if (angleLocal > 90 && angleLocal < 270) {
                            angleLocal = (angleLocal + 180) % 360;
                        }
                        // Label color comes from the major grid style, even though the labels
                        // belong to the ticks.
                        var col = m_majorGrid.m_colLabelColor;
                        BatchTextDrawItem ovho = new BatchTextDrawItem(m_majorTickStyle, null, text, labelLoc, font.ToRDSharedFont(), col, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, angleLocal, ref labelRect);
                        this.m_textList.Add(ovho);
                    }
                    _axLabelDrawCounter++;
                }
            }
            global::ElvaRo.RenderingEngine.DrawData.Dispose(m_vertexBufferAxisLine);
            // The axis line is always rebuilt here. The tick buffers below stay null when their
            // style is missing or hidden.
            this.m_vertexBufferAxisLine = this.m_chart.m_rd.MakeLineDrawData(rawLinePnts, true, (float)this.m_iAxisThickness, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_axisColor.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
            if (this.m_majorTickStyle != null && this.m_majorTickStyle.m_bVisible) {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(this.m_ddMajorAxisTicks);
                this.m_ddMajorAxisTicks = this.m_chart.m_rd.MakeLineDrawData(rawTickPnts, true, (float)this.m_majorTickStyle.TickMarkWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_majorTickStyle.m_colorRD.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
            }
            if (this.m_minorTickStyle != null && this.m_minorTickStyle.m_bVisible) {
                global::ElvaRo.RenderingEngine.DrawData.Dispose(this.m_ddMinorTicks);
                this.m_ddMinorTicks = this.m_chart.m_rd.MakeLineDrawData(rawMinorTickPnts, true, (float)this.m_minorTickStyle.TickMarkWidth, global::ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, global::ElvaRo.RenderingDefinitions.LineAntialias.None, this.m_minorTickStyle.m_colorRD.ToArgb(), global::ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);
            }
            // Only a complete build clears the dirty flag, so the early returns leave it set.
            this.m_bIsAxisDirty = false;
        }
        /// <summary>
        /// Derives a step size dstn from the label step and then chooses a format string from it.
        /// The format strings themselves are fixed constants.
        /// </summary>
        private string mucwn(double amplitude) {
            double logNum = Math.Log10(amplitude);
            double dstn = logNum / 10;
            // Truncation toward zero applies here: a step of 0.05 gives log −1.30 and val −1.
            int val = (int)logNum;
            double min = Math.Pow(10, val - 1);
            bool isLessThanZero = val < 0;
            if (isLessThanZero) {
                val = -val;
            }
            string strs = _prj._0x52b751114a7043Hz;
            int serial = 0;
            // min is multiplied by 10^serial on each pass, so it grows by 1, 10, 100 and so on
            // cumulatively, until it exceeds the step or becomes infinite. Example: a step of 25
            // starts at min 1, becomes 10 and then 1000, and settles on dstn = 100.
            while (true) {
                min = Math.Pow(10, serial) * min;
                if (Double.IsInfinity(min))
                    break;
                if (amplitude < min) {
                    if (amplitude < min * 0.1)
                        dstn = min * 0.1;
                    else if (amplitude < min * 0.2)
                        dstn = min * 0.2;
                    else if (amplitude < min * 0.5)
                        dstn = min * 0.5;
                    else if (amplitude < min * 1.0)
                        dstn = min * 1;
                    break;
                }

                ++serial;
            }
            // Example: a step of 0.05 has val turned positive to 1 and then raised to 2.
            if (amplitude < 1)
                val += 1;
            double leftBoundaryPower = Math.Log10(Math.Abs(this.m_dMinAmplitude));
            double rightBoundaryPower = Math.Log10(Math.Abs(this.m_dMaxAmplitude));
            // This branch is taken when the step or either range bound reaches a magnitude of
            // 10^6.
            if (6 <= val || 6 <= leftBoundaryPower || 6 <= rightBoundaryPower) {
                strs = _prj._0x52b751114a7045GK;
                // Rounds the range minimum up to the next multiple of dstn. Example: min 3 with
                // dstn 10 gives 13 − 3 = 10. The maximum adds as many whole steps as fit in the
                // range.
                double minimum = m_dMinAmplitude + dstn - (m_dMinAmplitude + dstn) % dstn;
                int valCnt = (int)((m_dMaxAmplitude - this.m_dMinAmplitude) / dstn);
                double maximum = minimum + valCnt * dstn;
                string cpr0 = minimum.ToString(strs);
                string testStr0 = (minimum + dstn).ToString(strs);
                string cpr1 = maximum.ToString(strs);
                string testStr1 = (maximum - dstn).ToString(strs);

                // If neighbouring values at either end format identically, precision is raised up
                // to 12 times until both ends can be told apart.
                if (cpr0 == testStr0 || cpr1 == testStr1) {
                    strs = _prj._0x52b751114a70brSi;
                    for (int idx = 0; idx < 12; ++idx) {
                        string precisionMETest = minimum.ToString(strs + _prj._0x52b751114a70arNh);
                        testStr0 = (minimum + dstn).ToString(strs + _prj._0x52b751114a70arNh);
                        cpr1 = maximum.ToString(strs + _prj._0x52b751114a70arNh);
                        testStr1 = (maximum - dstn).ToString(strs + _prj._0x52b751114a70arNh);
                        if (precisionMETest != testStr0 && cpr1 != testStr1) {
                            if (leftBoundaryPower < 0) {
                                strs += _prj._0x52b751114a7043Hz;
                            }
                            strs += _prj._0x52b751114a70arNh;
                            return strs;
                        }
                        else {
                            strs += _prj._0x52b751114a7043Hz;
                        }
                    }
                    strs += _prj._0x52b751114a70arNh;
                }
                return strs;
            }
            // Steps below 1 get a fixed prefix plus val extra repeats of the digit string, one per
            // decimal order.
            if (isLessThanZero || amplitude < 1) {
                strs += _prj._0x52b751114a704eha;
                for (int drawCounter = 0; drawCounter < val; drawCounter++) {
                    strs += _prj._0x52b751114a7043Hz;
                }
            }
            return strs;
        }
    }
}
