/*
 * Builds the drawable parts of a polar chart's amplitude axis: concentric grid circles, the
 * rotated axis line with its major and minor ticks, the tick labels and the bounds of the two
 * scale nibs. rbqdx rebuilds the major and minor circle lists from m_dGridDiameterMax,
 * m_innerCircleRadiusPercentage and the division counts, then calls RebuildAngularGrid. rbrng
 * first lays out the axis, tick and label points along the +X direction from m_centerPoint. It
 * then rotates them about that center by the rendered axis angle and turns them into draw data and
 * text items in m_textList. Before any layout, rbrng measures a test string in the labels font and
 * passes its height to rbqdy, which stores the axis's radial footprint in rbqeb.
 * CreateAmplitudeFormat chooses the label number format from the step between amplitude values and
 * the size of the amplitude limits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows;
using Forms = System.Windows.Forms;
using ElvaRo.WPF.Charting.Views.ViewPolar;
using ElvaRo.RenderingDefinitions;

namespace ElvaRo.WPF.Charting.Axes
{
    // The axis draws with the engine: its points are the core's.
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;

    /// <summary>
    /// Polar axis class.
    /// </summary>
    [Serializable]
    [Description("Polar axis class.")]
    public class AxisPolar : AxisPolarBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bInvalidated;
        internal bool m_bInvalidatedLabel;
        internal bool m_bStyleDepedentParamsValidated;

        // Fields that this class reads and writes and that none of its files declared.
        internal global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> rblgv;
        /// <summary>
        /// rblgw holds one full-circle draw item per major grid division and rblgv, declared above,
        /// one per minor circle. rbqdx disposes both and leaves them null when the axis is hidden,
        /// the diameter is under 1 or the major grid is hidden.
        /// </summary>
        internal global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> rblgw;
        /// <summary>
        /// Set by rbqdy to twice the sum of outer margin, label height, major tick length (when a
        /// major tick style exists), axis thickness and inner margin.
        /// </summary>
        internal float rbqeb;
        /// <summary>
        /// Cleared at the end of every rbrng pass that gets past the visibility and diameter
        /// checks.
        /// </summary>
        internal bool rbqex;
        /// <summary>
        /// Set by rbrng to a rectangle of the axis length by the axis thickness. Only its location
        /// is rotated with the axis; its size stays as if the axis were horizontal.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rbqfg;
        /// <summary>
        /// Nib bounds at the inner end of the axis, or at the outer end when m_bAmplitudeReversed
        /// is set; rbqfi below always holds the other end.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rbqfh;
        internal global::ElvaRo.RenderingDefinitions.RectangleRD rbqfi;

        /// <summary>
        /// Creates new Polar axis.
        /// </summary>
        /// <param name="owner">Polar chart where this axis belongs to.</param>
        public AxisPolar(ViewPolar owner) : base(owner)
        {

        }

        /// <summary>
        /// Creates new Polar axis.
        /// </summary>
        public AxisPolar()
            : base()
        {

        }

        /// <summary>
        /// Acts only when the owner disposed this axis. It then removes the given node from the
        /// polar view's axis list, casting it to AxisPolar.
        /// </summary>
        internal override void rbriy(ChartNode avwyh) 
        {
            if (m_bIsDisposedByOwner && m_Parent != null && m_Parent.Chart != null && m_Parent.Chart.m_viewPolar.m_listAxesPolar != null) 
            {
                m_Parent.Chart.m_viewPolar.m_listAxesPolar.Remove((AxisPolar)avwyh);
            }
        }

        /// <summary>
        /// Rebuilds the concentric amplitude grid circles, then the angular grid.
        /// </summary>
        internal void rbqdx()
        {
            // Returns before anything is disposed, so with no chart or m_rd the old circle lists
            // stay as they were.
            if (CheckIfInvalidRefAndComplain(m_Chart) || CheckIfInvalidRefAndComplain(m_Chart.m_rd))
                return;

            // Both lists are disposed and nulled before the visibility checks, so a hidden axis or
            // a tiny diameter leaves no stale circles behind.
            rblgw.DisposeAllAndClear();
            rblgw = null;

            rblgv.DisposeAllAndClear();
            rblgv = null;


            double diameter = m_dGridDiameterMax;

            if (!m_bVisible)
                return;

            if (diameter < 1)
                return;

            if (m_majorGrid != null && m_majorGrid.m_bVisible)
            {
                rblgw = new List<global::ElvaRo.RenderingEngine.DrawData>();
                rblgv = new List<global::ElvaRo.RenderingEngine.DrawData>();
                // Radial spacing between major circles, in diameter units. For diameter 400, inner
                // percentage 25 and 5 divisions: (400 - 100) / 5 = 60.
                double level = ((m_dGridDiameterMax - (m_innerCircleRadiusPercentage * m_dGridDiameterMax / 100)) / m_iGridDivCount);

                // Circles go from the outside in. With the numbers above the radii are 200, 170,
                // 140, 110 and 80; the inner circle of diameter 100 is not drawn by this loop.
                for (int n = 0; n < m_iGridDivCount; n++)
                {
                    PointFloat[] points = null;
                    RectangleRD bounds = new RectangleRD();
                    global::ElvaRo.RenderingEngine.DrawData circle = null;

                    // A sector from 0 to 2π with radius half the current diameter gives a full
                    // circle in the major grid's color, width and pattern.
                    m_Chart.m_rd.MakeArcSectorDrawData(m_centerPoint, 0, 2 * Math.PI, 0, 0, ((m_dGridDiameterMax - n * level) / 2),
                        m_majorGrid.m_color, m_majorGrid.m_color, m_majorGrid.m_dLineWidth, false, ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(m_majorGrid.Pattern), m_majorGrid.m_iPatternScale,
                        ref points, ref bounds, ref circle);

                    rblgw.Add(circle);

                    if (m_minorGrid != null && m_minorGrid.m_bVisible)
                    {
                        // With level 60 and 4 minor divisions, minorLevel is 15. Starting the loop
                        // at 1 and stopping before m_iMinorDivCount skips positions that fall on
                        // major circles, giving diameters 385, 370 and 355 between 400 and 340.
                        double minorLevel = (double)level / m_iMinorDivCount;
                        for (int minorIndex = 1; minorIndex < m_iMinorDivCount; minorIndex++)
                        {
                            double r = m_dGridDiameterMax - n * level - minorIndex * minorLevel;
                            // Skips minor circles whose diameter would be zero or negative.
                            if (0 < r)
                            {
                                PointFloat[] minorPoints = null;
                                RectangleRD minorBounds = new RectangleRD();
                                global::ElvaRo.RenderingEngine.DrawData minorCircle = null;

                                m_Chart.m_rd.MakeArcSectorDrawData(m_centerPoint, 0, 2 * Math.PI, 0, 0, r / 2,
                                    m_minorGrid.m_color, m_minorGrid.m_color, m_minorGrid.m_dLineWidth, false, ElvaRo.Common.InternalExtensions.InternalExtensions.RDConv(m_minorGrid.Pattern), m_minorGrid.m_iPatternScale,
                                    ref minorPoints, ref minorBounds, ref minorCircle);

                                rblgv.Add(minorCircle);
                            }
                        }
                    }
                }
            }
            // Reached only when the axis is visible and the diameter is at least 1, whether or not
            // the major grid is shown.
            RebuildAngularGrid();
        }

        /// <summary>
        /// avwyh is the label height; the result is doubled because the space is needed on both
        /// sides of the circle's diameter.
        /// </summary>
        internal void rbqdy(float avwyh)
        {
            if (m_majorTickStyle != null)
                rbqeb = (m_iMarginOuter + avwyh + m_majorTickStyle.m_iLineLength + m_iAxisThickness + m_iMarginInner) * 2;
            else
                rbqeb = (m_iMarginOuter + avwyh + m_iAxisThickness + m_iMarginInner) * 2;
        }

        /// <summary>
        /// Rebuilds the axis line, major and minor tick draw data and the label text items, and
        /// sets the nib bounds and rbqfg.
        /// </summary>
        internal virtual void rbrng()
        {
            // Old draw data is released first, so on any early return below the axis draws
            // nothing.
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddAxis);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMajorAxisTicks);
            global::ElvaRo.RenderingEngine.DrawData.DisposeAndNull(ref m_ddMinorTicks);

            if (CheckIfInvalidRefAndComplain(m_Chart) || CheckIfInvalidRefAndComplain(m_View))
                return;

            // Measures a fixed test string in the labels font; only its height is used, as the
            // label height passed to rbqdy.
            m_labelsTestRect = m_Chart.rbjbe(tawgm.rbqwg(75137), m_labelsFont);
            rbqdy(m_labelsTestRect.Height);

            double diameter = m_dGridDiameterMax;

            // rbqeb is already updated even when the method stops here.
            if (!m_bVisible || diameter < 1)
            {
                return;
            }

            #region ====== Init ======
            PointFloat[] pointsAmplitude = new PointFloat[2];
            // Two points per major tick, with room for m_iGridDivCount + 1 ticks, one at each
            // division boundary.
            PointFloat[] pointsGrid = new PointFloat[(m_iGridDivCount + 1) * 2];
            // Two points for each of the m_iMinorDivCount - 1 minor ticks inside each of the
            // m_iGridDivCount intervals.
            PointFloat[] pointsMinor = new PointFloat[m_iGridDivCount * (m_iMinorDivCount - 1) * 2];

            double rng = m_dMaxAmplitude - m_dMinAmplitude;
            // The percentage applies to the diameter, hence /200 for a radius. For diameter 400
            // and 25%: innerRadius 50, width 150, gap 30, and for amplitudes 0 to 100 in 5
            // divisions amtAxisStep is 20.
            double innerRadius = (diameter * m_innerCircleRadiusPercentage / 200);
            double width = (diameter / 2) - innerRadius;
            //calculate gap for each amplitude line
            double gap = width / m_iGridDivCount;
            //calculate gap between each new amplitude line value
            double amtAxisStep = rng / m_iGridDivCount;

            //lines start and end point
            pointsAmplitude[0] = new PointFloat((float)(m_centerPoint.X + innerRadius), (float)m_centerPoint.Y);
            // Before rotation the axis line runs along +X from the inner circle to the outer edge.
            pointsAmplitude[1] = new PointFloat((float)(m_centerPoint.X + innerRadius + width), (float)m_centerPoint.Y);
            
            // Located at the midpoint of the unrotated line in X, then rotated below.
            rbqfg = new RectangleRD(
                pointsAmplitude[0].X + (float)width / 2,
                pointsAmplitude[0].Y,
                (float)width,
                (float)m_iAxisThickness);


            double axisAngleRad = m_dAmplitudeAxisRenderedAngleRad;

            // Only the location point is rotated, so the rectangle keeps its unrotated width and
            // height.
            PointFloat axisLocation = new PointFloat(rbqfg.X, rbqfg.Y);
            AxisRoundBase.RotatePoint(m_centerPoint, ref axisLocation, axisAngleRad);
            rbqfg.Location = axisLocation;
            
            float buttonWidth = (float)m_scaleNib.m_size.m_dWidth;
            float buttonHeight = (float)m_scaleNib.m_size.m_dHeight;

            // need to adjust location by some pixels, so nib would be positioned further away from the start
            PointFloat startPoint = new PointFloat(pointsAmplitude[0].X + buttonWidth / 2, pointsAmplitude[0].Y + buttonHeight / 2 - 2);
            // Each nib center is moved half a nib width inward from its end of the axis and
            // shifted in Y by half its height less 2 pixels, then rotated.
            AxisRoundBase.RotatePoint(m_centerPoint, ref startPoint, axisAngleRad);
            RectangleRD nibBoundsStart = new RectangleRD(startPoint.X, startPoint.Y, buttonWidth, buttonHeight);
            PointFloat endPoint = new PointFloat(pointsAmplitude[1].X - buttonWidth / 2, pointsAmplitude[1].Y + buttonHeight / 2 - 2);
            AxisRoundBase.RotatePoint(m_centerPoint, ref endPoint, axisAngleRad);
            RectangleRD nibBoundsEnd = new RectangleRD(endPoint.X, endPoint.Y, buttonWidth, buttonHeight);

            // Reversing the amplitude swaps which nib bounds belong to rbqfi and rbqfh.
            if (m_bAmplitudeReversed)
                rbqfi = nibBoundsStart; 
            else
                rbqfi = nibBoundsEnd;
            if (m_bAmplitudeReversed)
                rbqfh = nibBoundsEnd;
            else
                rbqfh = nibBoundsStart;
            
            // The line ends are rotated only now because the nib and rbqfg positions above were
            // derived from their unrotated coordinates.
            AxisRoundBase.RotatePoint(m_centerPoint, ref pointsAmplitude[0], axisAngleRad);
            AxisRoundBase.RotatePoint(m_centerPoint, ref pointsAmplitude[1], axisAngleRad);
            // Stores the axis angle in degrees for the scale nib.
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(axisAngleRad);

            int index = 0;
            // Text items from the previous pass are disposed before new labels are added.
            m_textList.DisposeAllAndClear();
            float axisPointX = 0;
            float axisPointY = 0;

            // Half a step of slack keeps the last value from being dropped by floating-point
            // error. For 0 to 100 step 20 the bound is 110, giving values 0, 20 … 100 with index 0
            // to 5.
            double end = m_dMaxAmplitude + amtAxisStep / 2;
            int gridPointCount = pointsGrid.Length;

            // space is subtracted from the center Y to give the tick's start, and the tick then
            // runs szAm in +Y.
            double space = 0;  // major ticks space
            double szAm = 0;   // major ticks length
            float dir = -1;    // tick label gap direction
            // Near places the tick wholly on the +Y side, starting half the axis thickness off the
            // line, and sets dir to 1 so labels go to that side too. Far places it wholly on the
            // −Y side, ending half the thickness off the line. Center straddles the line.
            if (m_majorTickStyle != null)
            {
                szAm = m_majorTickStyle.m_iLineLength;
                switch (m_majorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near: space = -m_iAxisThickness / 2; dir = 1; break; // reversed angle
                    case Alignment.Far:  space =  szAm + m_iAxisThickness / 2; break;
                    case Alignment.Center: space = szAm / 2; break;
                }
            }

            double space_min = 0; // minor ticks space
            double szAm_min = 0;  // minor ticks length
            // Minor ticks use the same placement rules as major ticks, but labels do not follow
            // them.
            if (m_minorTickStyle != null)
            {
                szAm_min = m_minorTickStyle.m_iLineLength;
                switch (m_minorTickStyle.m_enumAlignment)
                {
                    case Alignment.Near: space_min += -m_iAxisThickness / 2; break;
                    case Alignment.Far:  space_min += szAm_min + m_iAxisThickness / 2; break;
                    case Alignment.Center: space_min += szAm_min / 2; break;
                }
            }

            // Labels are kept inside this graph area.
            RectangleRD contentBounds = this.m_View.graphArea;

            if ((m_majorTickStyle != null && m_majorTickStyle.m_bVisible) || m_bAmplitudeLabelsVisible)
            {
                int count = 0;
                // Spacing between neighbouring minor ticks along the axis; with gap 30 and 3 minor
                // divisions it is 10.
                float axisGap = (float)gap / m_iMinorDivCount;

                // Default label format, replaced by a computed one only when labels are shown and
                // auto-formatting is on.
                string format = tawgm.rbqwg(75150);
                if (m_bAmplitudeLabelsVisible && m_bAutoFormatLabels)
                    format = CreateAmplitudeFormat(amtAxisStep);

                for (double value = m_dMinAmplitude; value <= end; value += amtAxisStep, index++)
                {
                    // Guards pointsGrid against one extra pass caused by the slack in end.
                    if ((index * 2) >= gridPointCount)
                        break;

                    //calculate axis point, depending on the reversed flag
                    float reversedPointX = (float)(m_centerPoint.X + innerRadius + width - index * gap);
                    // When reversed, the first value sits at the outer end and values step toward
                    // the center.
                    float normalPointX = (float)(m_centerPoint.X + innerRadius + index * gap);
                    axisPointX = m_bAmplitudeReversed ? reversedPointX : normalPointX;
                    axisPointY = (float)(m_centerPoint.Y - space);

                    if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
                    {
                        // draw ticks
                        pointsGrid[index * 2] = new PointFloat(axisPointX, axisPointY);
                        pointsGrid[index * 2 + 1] = new PointFloat(axisPointX, axisPointY + (float)szAm);

                        //rotate around axis center
                        AxisRoundBase.RotatePoint(m_centerPoint, ref pointsGrid[index * 2], axisAngleRad);     
                        AxisRoundBase.RotatePoint(m_centerPoint, ref pointsGrid[index * 2 + 1], axisAngleRad);
                    }

                    // draw minor ticks
                    if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible && ((index + 1) * 2 < gridPointCount))
                    {
                        //draw amplitude axis ticks for each gap
                        float minorPointX;

                        // The enclosing condition skips the last major tick, so minor ticks fill
                        // only the intervals between major ticks. In each interval the first tick
                        // starts one axisGap past the major tick, in the direction the values
                        // advance.
                        if (m_bAmplitudeReversed) minorPointX = axisPointX - axisGap; else minorPointX = axisPointX + axisGap;
                        float minorPointY = (float)(m_centerPoint.Y - space_min);

                        // count is not reset per interval, so pointsMinor fills in order across
                        // all intervals.
                        for (int u = 0; u < m_iMinorDivCount - 1; u++)
                        {
                            pointsMinor[count * 2] = new PointFloat(minorPointX, minorPointY);
                            pointsMinor[count * 2 + 1] = new PointFloat(minorPointX, minorPointY + m_minorTickStyle.m_iLineLength);

                            AxisRoundBase.RotatePoint(m_centerPoint, ref pointsMinor[count * 2], axisAngleRad);
                            AxisRoundBase.RotatePoint(m_centerPoint, ref pointsMinor[count * 2 + 1], axisAngleRad);

                            if (m_bAmplitudeReversed) minorPointX -= axisGap; else minorPointX += axisGap;
                            count++;
                        }
                    }

                    /*==== for ticks labels ====*/

                    if (m_bAmplitudeLabelsVisible)
                    {
                        // With auto-formatting off, the string made here with the default format
                        // is passed to ValueToString together with the raw value. The label then
                        // uses whatever ValueAsString holds after that call.
                        string str = value.ToString(format);

                        if(!m_bAutoFormatLabels)
                        {
                            var supplyCustomAmplitudeStringEventArgs= new SupplyCustomAmplitudeStringEventArgs();
                            supplyCustomAmplitudeStringEventArgs.ValueAsString = str;
                            supplyCustomAmplitudeStringEventArgs.Value = value;
                            ValueToString(supplyCustomAmplitudeStringEventArgs);
                            str = supplyCustomAmplitudeStringEventArgs.ValueAsString;
                        }

                        RectangleRD labelBounds;

                        global::ElvaRo.RenderingDefinitions.SharedFont labelFont = m_labelsFont;
                        labelBounds = m_Chart.rbjbe(str, labelFont);

                        // Starts at the tick's midpoint in Y and moves by half the tick length,
                        // the label gap and half the label height in direction dir, before
                        // rotation about the center.
                        PointFloat labelPoint = new PointFloat(axisPointX, (float)(axisPointY + (double)szAm / 2 + (m_dLabelTickGap + labelBounds.Height / 2 + (double)szAm / 2) * dir));
                        AxisRoundBase.RotatePoint(m_centerPoint, ref labelPoint, axisAngleRad);

                        labelBounds = ElvaRo.Common.InternalExtensions.InternalExtensions.Centered(labelBounds, labelPoint);

                        double angle = ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg(axisAngleRad) + m_dAmplitudeLabelsAngle;
                        // Replaces the bounds with those of the label rotated by the axis angle
                        // plus m_dAmplitudeLabelsAngle about its own center.
                        labelBounds = m_Chart.m_rd.CalcRotatedRectBoundsRect(labelBounds.Size, angle, new ElvaRo.RenderingDefinitions.PointFloat(0.5f, 0.5f), labelPoint);

                        //keep the label inside the content area
                        if (!contentBounds.Contains(labelBounds))
                        {
                            // The content area shrunk by half the label size on every side, so a
                            // label centered anywhere inside it fits.
                            RectangleRD innerBounds = new RectangleRD(contentBounds.X + labelBounds.Width / 2, contentBounds.Y + labelBounds.Height / 2, contentBounds.Width - labelBounds.Width, contentBounds.Height - labelBounds.Height);
                            // The tick's unrotated X offset from the center, which is its radius
                            // on the circle.
                            double distance = Math.Abs(axisPointX - m_centerPoint.X);
                            // Moves the label to the point where the circle of that radius meets
                            // innerBounds closest to its old position, so it stays at the same
                            // radius.
                            labelPoint = ElvaRo.Common.InternalExtensions.InternalExtensions.Closest(ElvaRo.Common.InternalExtensions.InternalExtensions.CircleIntersections(innerBounds, m_centerPoint, distance), labelPoint);
                            // The text angle is recomputed from the new direction out of the
                            // center, negated, plus AmplitudeLabelsAngle.
                            angle = ElvaRo.WPF.Charting.Extensions.Extensions.RadToDeg((labelPoint - m_centerPoint).Angle * -1) + AmplitudeLabelsAngle;
                        }

                        // Adding 1800 (5 × 360) makes angles down to −1800 positive before the
                        // modulo, so −30 becomes 330.
                        angle = (angle + 1800) % 360;
                        // Angles strictly between 90 and 270 are turned by 180 so the text is
                        // never upside down; 120 becomes 300.
                        if (angle > 90 && angle < 270)
                        {
                            angle += 180;
                            angle %= 360;
                        }

                        // Label color comes from the major grid style, not from the tick style.
                        ColorRD labelColor = this.m_majorGrid.m_colLabelColor;
                        var axLab = new global::ElvaRo.RenderingDefinitions.BatchTextDrawItem(m_majorTickStyle, null, str, labelPoint, ElvaRo.Common.InternalExtensions.InternalExtensions.ToRDSharedFont(labelFont), labelColor, global::ElvaRo.RenderingDefinitions.Alignment.Center, global::ElvaRo.RenderingDefinitions.Alignment.Center, angle, ref labelBounds);
                        m_textList.Add(axLab);
                    }
                }
            }
            #endregion

            #region ======= distribute bounds ========

            ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddAxis);
            // The axis line is rebuilt on every pass that gets this far, even when ticks and
            // labels are hidden.
            m_ddAxis = m_Chart.m_rd.MakeLineDrawData(pointsAmplitude, true, (float)m_iAxisThickness, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_axisColor.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false, true);

            if (m_majorTickStyle != null && m_majorTickStyle.m_bVisible)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddMajorAxisTicks);
                // Unused slots in pointsGrid remain default points; the array is passed whole.
                m_ddMajorAxisTicks = m_Chart.m_rd.MakeLineDrawData(pointsGrid, true, (float)m_majorTickStyle.TickMarkWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_majorTickStyle.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            }

            if (m_minorTickStyle != null && m_minorTickStyle.m_bVisible)
            {
                ElvaRo.Common.InternalExtensions.InternalExtensions.NullSafeDispose(m_ddMinorTicks);
                m_ddMinorTicks = m_Chart.m_rd.MakeLineDrawData(pointsMinor, true, (float)m_minorTickStyle.TickMarkWidth, ElvaRo.RenderingDefinitions.LinePattern.Solid, 1, ElvaRo.RenderingDefinitions.LineAntialias.None, m_minorTickStyle.m_color.ToArgb(), ElvaRo.RenderingDefinitions.LineJointMitering.Mitered, true, false);
            }
            #endregion

            // by default, clear this flag
            rbqex = false;
        }

        // calculate amplitude axis format
        private String CreateAmplitudeFormat(double avwyh)
        {
            // Trace for a step of 20: exponent 1.30, order 1, magnitude 1. The loop multiplies
            // magnitude by 10^index each pass, giving 1, 10 and then 1000. It stops at 1000, where
            // 20 < 100 sets step to 100.
            double exponent = Math.Log10(avwyh);
            double step = exponent / 10;
            // The cast truncates toward zero, so a step of 0.05 (exponent −1.30) gives order −1
            // and magnitude 0.01.
            int order = (int)(exponent);
            double magnitude = Math.Pow(10, order - 1);

            bool isNegativeOrder = order < 0;
            if (isNegativeOrder)
                order = -order;
            string format = tawgm.rbqwg(74810);

            int index = 0;
            while (true)
            {
                magnitude = Math.Pow(10, index) * magnitude;
                // Stops once magnitude overflows; step then keeps its first value, exponent / 10.
                if (double.IsInfinity(magnitude))
                    break;

                if (avwyh < magnitude)
                {
                    if (avwyh < magnitude * 0.1)
                    {
                        step = magnitude * 0.1;
                    }
                    else if (avwyh < magnitude * 0.2)
                    {
                        step = magnitude * 0.2;
                    }
                    else if (avwyh < magnitude * 0.5)
                    {
                        step = magnitude * 0.5;
                    }
                    else if (avwyh < magnitude * 1)
                    {
                        step = magnitude * 1;
                    }
                    else
                        break;

                    break;
                }
                index++;
            }

            // Trace for 0.05: the loop stops at magnitude 0.1 with step 0.1, and order is flipped
            // to 1 and raised here to 2.
            if (avwyh < 1)
                order++;

            // Log10 of a zero limit is negative infinity, so a zero limit never triggers the
            // branch below.
            double minLog = Math.Log10(Math.Abs(m_dMinAmplitude));
            double maxLog = Math.Log10(Math.Abs(m_dMaxAmplitude));

            // Large amplitudes or steps, at an order or limit magnitude of at least 6, use a
            // different format family.
            if (6 <= order || 6 <= minLog || 6 <= maxLog)
            {
                format = tawgm.rbqwg(74788);
                // For positive values this rounds min + step down to a multiple of step, giving
                // the first label value on the step grid. cnt is the number of whole steps in the
                // range, and endI the last value.
                var start = m_dMinAmplitude + step - (m_dMinAmplitude + step) % step;
                var cnt = (int)((m_dMaxAmplitude - m_dMinAmplitude) / step);
                var endI = (start + cnt * step);

                // The first two and the last two labels are formatted to test whether neighbouring
                // labels become identical under this format.
                string first = start.ToString(format);
                string second = (start + step).ToString(format);
                string last = endI.ToString(format);
                string beforeLast = (endI - step).ToString(format);

                if (first == second || last == beforeLast)
                {
                    format = tawgm.rbqwg(74787);
                    // Tries up to 12 formats, each the current format plus a suffix piece, and
                    // adds one more placeholder after each failure.
                    for (int i = 0; i < 12; i++)
                    {
                        string suffixed = format + tawgm.rbqwg(74792);
                        first = start.ToString(suffixed);
                        second = (start + step).ToString(suffixed);
                        last = endI.ToString(suffixed);
                        beforeLast = (endI - step).ToString(suffixed);

                        if (first != second && last != beforeLast)
                        {
                            // A limit with magnitude below 1, including zero, gets one extra
                            // placeholder before the suffix.
                            if (minLog < 0)
                                format += tawgm.rbqwg(74810);
                            format = format + tawgm.rbqwg(74792);

                            return format;
                        }
                        format = format + tawgm.rbqwg(74810);
                    }
                    // After 12 failures the suffix is added anyway and that format is returned.
                    format = format + tawgm.rbqwg(74792);
                }

                return format;
            }
            
            // Steps with a negative order or below 1 get one decimal placeholder per order. For
            // a step of 0.05 that is two, so the labels read 0.05 apart.
            if (isNegativeOrder || avwyh < 1)
            {
                // A separator piece comes first, then one placeholder per order, using the order
                // as adjusted above.
                format += tawgm.rbqwg(74708);
                for (int i = 0; i < order; i++)
                {
                    format = format + tawgm.rbqwg(74810);
                }
            }

            return format;
        }
    }
}
