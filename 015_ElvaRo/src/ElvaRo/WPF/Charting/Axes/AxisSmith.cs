/*
 * Builds the drawing objects for a Smith chart axis: the outer circle, the constant-resistance
 * circles and constant-reactance arcs with their rotated value labels, and the horizontal axis
 * line with its scale nib. RebuildRadialGrid is the main entry. In Auto grid mode it configures
 * the shared SmithGridCalculator and turns its SmithGridLine results into arcs through
 * CreateGridArc and labels through CreateGridLabel. In DivCount mode it uses CalculateGridValues,
 * CreateGridLines and CreateGridLine to compute the grid values and geometry here. Dirty flags on
 * the axis and on both grid option objects decide whether the cached line and label lists are
 * disposed and rebuilt, and they are cleared once a rebuild finishes.
 */
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewSmith;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;
using PointFloatRD = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.WPF.Charting.Axes
{
    [Serializable]
    [Description("Smith axis class.")]
    public class AxisSmith : AxisSmithBase
    {
        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_bAngularAxisLineVisible;
        /// <summary>
        /// Set true when the angular axis values are shown.
        /// </summary>
        internal bool m_bAngularAxisValuesVisible;
        /// <summary>
        /// Radius of the axis circle in screen units.
        /// </summary>
        internal double m_fAxisRadius;

        // Fields that this class reads and writes and that none of its files declared.
        internal bool m_axisDirty;
        /// <summary>
        /// Rectangle of the horizontal axis line, set by RebuildAxisLine; real-axis labels are
        /// lifted by its height so they sit clear of the line.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.RectangleRD m_axisRect;
        /// <summary>
        /// Forces both grid scales to rebuild on the next RebuildRadialGrid call, whatever the
        /// per-scale dirty flags say; that method clears it at its end.
        /// </summary>
        internal bool m_gridDirty;
        /// <summary>
        /// In Auto mode this holds the labels of both scales; in DivCount mode it holds only the
        /// real-scale labels.
        /// </summary>
        internal global::System.Collections.Generic.List<global::TextLabel> m_realGridLabels;
        /// <summary>
        /// In Auto mode this holds the arcs of both scales; in DivCount mode it holds only the
        /// real-scale circles, and the imaginary ones go to m_imgGridLines.
        /// </summary>
        internal global::System.Collections.Generic.List<global::ElvaRo.RenderingEngine.DrawData> m_realGridLines;
        /// <summary>
        /// Bounds of the scale nib at the right end of the axis line, recomputed by
        /// RebuildAxisLine.
        /// </summary>
        internal global::ElvaRo.RenderingDefinitions.RectangleRD m_scaleNibRect;

        /// <summary>
        /// Not serialized, so it must be recreated after deserialization (see OnAxisDeserialized)
        /// before any Auto-mode grid rebuild.
        /// </summary>
        [NonSerialized]
        private SmithGridCalculator m_gridCalculator;

        /// <summary>
        /// Static, so every AxisSmith instance shares this value and each Construct call resets it;
        /// it is passed to the calculator as LimitFactor.
        /// </summary>
        private static double m_limitFactor;
        /// <summary>
        /// Shared static value passed to the calculator as LimitIncrement; Construct sets it to -1.
        /// </summary>
        private static double m_limitInc;
        /// <summary>
        /// Shared static value kept as a double; RebuildRadialGrid truncates it to int for the
        /// calculator's LimitSkip (2.0 becomes 2).
        /// </summary>
        private static double m_limitSkip;

        /// <summary>
        /// Creates an axis attached to a Smith view; setup runs through the base constructor and
        /// the overridden Construct.
        /// </summary>
        public AxisSmith(ViewSmithBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// Parameterless constructor for creating an axis without an owner view.
        /// </summary>
        public AxisSmith()
        {
        }

        /// <summary>
        /// The calculator and grid tuning values are set before base.Construct, and the custom-line
        /// lists are bound to the calculator only after base.Construct returns, using the grid
        /// option objects present then.
        /// </summary>
        protected override void Construct()
        {
            // NaN is passed as the calculator's initial value; the real radius and reference value
            // are assigned on each Auto-mode rebuild.
            m_gridCalculator = new SmithGridCalculator(this, double.NaN);
            m_limitFactor = 2.0;
            GridDivSpacing = 80.0;
            m_limitSkip = 2.0;
            m_limitInc = -1.0;
            base.Construct();
            // The calculator keeps references to the option objects' custom-line lists, indexed by
            // line type, so it can create custom grid lines from them later.
            m_gridCalculator.CustomLines[Conversions.ToIndex(SmithLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            m_gridCalculator.CustomLines[Conversions.ToIndex(SmithLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }

        /// <summary>
        /// Runs after deserialization because the calculator field is not serialized. This repeats
        /// the calculator creation and custom-line binding from Construct so Auto-mode rebuilds
        /// work on a deserialized axis.
        /// </summary>
        [OnDeserialized]
        private void OnAxisDeserialized(StreamingContext context)
        {
            m_gridCalculator = new SmithGridCalculator(this, double.NaN);
            m_gridCalculator.CustomLines[Conversions.ToIndex(SmithLineType.Imaginary)] = m_GridOptionsImg.CustomGridLines;
            m_gridCalculator.CustomLines[Conversions.ToIndex(SmithLineType.Real)] = m_GridOptionsReal.CustomGridLines;
        }

        /// <summary>
        /// Drops the calculator reference before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            m_gridCalculator = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// Produces the DivCount grid values in normalized units. Index 0 is always 1 (plus -1 for
        /// the imaginary scale), and each later value is found from the previous value's circle
        /// radius and then rounded up to a convenient number. The diameter argument is not read.
        /// </summary>
        private double[] CalculateGridValues(double diameter, SmithScale scale)
        {
            // Returns an empty array when the scale's grid source does not include normal lines,
            // so only custom lines get drawn for that scale.
            if ((scale == SmithScale.Imaginary && !m_GridOptionsImg.m_GridSource.HasFlag(GridLineSource.Normal)) || (scale == SmithScale.Real && !m_GridOptionsReal.m_GridSource.HasFlag(GridLineSource.Normal)))
            {
                return new double[] { };
            }
            // Example: m_iGridDivCount 4 gives halfCount 2 and count 5 for the real scale (2*2+1)
            // or 6 for the imaginary scale (2*2+2). The imaginary array is twice count, 12 slots,
            // because each value is stored with its negative.
            int halfCount = m_iGridDivCount / 2;
            double value = 0;
            double previousValue = 0;
            int extra = (scale == SmithScale.Imaginary) ? 2 : 1;
            // With a division count of 0 or 1, halfCount is 0 and the result is an empty array.
            int count = halfCount == 0 ? 0 : (halfCount * 2) + extra;
            // The imaginary array holds positive and negative values in pairs at slots 2*index and
            // 2*index+1.
            double[] values = new double[count * ((scale == SmithScale.Imaginary) ? 2 : 1)];
            for (int index = 0; index < count; index++)
            {
                if (index == 0)
                {
                    values[0] = 1;
                    if (scale == SmithScale.Imaginary) values[1] = -1;
                }
                else
                {
                    // Indices up to halfCount belong to the lower half. There the step is taken
                    // from the previous radius less 0.5 and divided by a smaller denominator.
                    bool lowerHalf = index <= halfCount;
                    double previousRadius = AxisSmithBase.RealCircleRadius(previousValue, 1.0);
                    double numerator = previousRadius;
                    // The denominator is the number of values left to place. With halfCount 2:
                    // index 1 gives 5, less 2 for the lower half, so 3; index 3 gives 3 with no
                    // reduction; index 4 gives 2.
                    double denominator = (halfCount * 2) + 1 - index + 1;
                    if (lowerHalf)
                    {
                        numerator -= 0.5;
                        denominator -= halfCount;
                    }

                    // Moves the circle radius inward by one step and converts the new radius back
                    // into a value.
                    double step = numerator / denominator;
                    double rawValue = AxisSmithBase.RealValueFromRadius(previousRadius - step, 1.0);
                    double divider = 0;
                    // The divider sets how finely the value is rounded within its power of ten:
                    // tenths of the decade up to 1, fifths up to 2, and halves above that.
                    if (rawValue <= 1) divider = 10;
                    else if (rawValue <= 2) divider = 5;
                    else if (rawValue <= 5) divider = 2;
                    else divider = 2;
                    // Example: rawValue 3.2 gives 10^0/2 = 0.5, and ceiling(6.4)*0.5 = 3.5.
                    // rawValue 0.37 gives 10^-1/10 = 0.01, which keeps 0.37.
                    double rounding = Math.Pow(10, Math.Floor(
                                                    Math.Log10(rawValue))) / divider;
                    value = Math.Ceiling(rawValue / rounding) * rounding;

                    // The rounded value, not the raw one, seeds the next iteration, so rounding
                    // carries forward into later steps.
                    previousValue = value;
                    if (scale == SmithScale.Imaginary)
                    {
                        values[(2 * index)] = value;
                        values[(2 * index) + 1] = -value;
                    }
                    else values[(index)] = value;
                }
            }

            return values;
        }

        /// <summary>
        /// Rebuilds the outer circle and both grid scales, then the angular grid. The cached lists
        /// are rebuilt only when the matching dirty flags are set. It throws when the view has no
        /// valid graph diameter.
        /// </summary>
        internal void RebuildRadialGrid()
        {
            if (double.IsNaN(m_View.GraphDiameter))
            {
                throw new System.ArgumentException(ResourceStrings.Get(53414));
            }

            // An invisible axis or a missing engine, text measurer or render device stops the
            // rebuild, and the dirty flags stay set for a later call.
            if (!m_bVisible
                || CheckIfInvalidRefAndComplain(Engine)
                || CheckIfInvalidRefAndComplain(Engine.MeasureText)
                || CheckIfInvalidRefAndComplain(Engine.m_rd))
            {
                return;
            }

            double diameter = m_View.GraphDiameter;
            double radius = diameter / 2;
            Engine.MeasureText(ResourceStrings.Get(53296), m_labelFont);
            RectangleRD bounds = m_ViewBase.GraphBounds;
            // Graphs smaller than one pixel across get no circle or grid, and m_gridDirty is left
            // unchanged.
            if (diameter < 1) return;
            if (m_bAngularAxisCircleVisible)
            {
                PointFloatRD[] circlePoints = null;
                RectangleRD circleBounds = default(RectangleRD);

                double thickness = m_iAxisThickness;
                // The outer circle is drawn one axis-thickness outside the graph radius, and the
                // existing circle object is passed by ref to the engine.
                Engine.m_rd.CreateCircle(m_center, 0, (2 * Math.PI), 0, 0,
                    diameter / 2 + thickness, m_axisColor, m_axisColor,
                    m_iAxisThickness, ref circlePoints, ref circleBounds, ref m_axisCircleObject);
            }

            double[] realRadii = null;
            double[] imgRadii = null;
            PointFloatRD[] realCenters = null;
            PointFloatRD[] imgCenters = null;
            ColorRD labelColor;
            // Auto mode takes the grid geometry from SmithGridCalculator; DivCount mode computes
            // it in this class. Any other grid type throws.
            if (GridType == GridTypeSmith.Auto)
            {
                // One dirty flag on either scale rebuilds both scales here, because they share one
                // arc list and one label list.
                if (m_gridDirty
                    || m_GridOptionsReal.m_bIsGridlineSettingsDirty
                    || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_realGridLines);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_realGridLabels);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_imgGridLabels);
                    // Shared styles for lines without custom options. They are disposed after the
                    // loop, once every arc has been created.
                    var realStyle = new LineStyle(null)
                    {
                        m_color = m_GridOptionsReal.m_color,
                        LineMode = LineRenderMode.Default,
                        m_enumPattern = m_GridOptionsReal.m_enumPattern,
                        m_iPatternScale = m_GridOptionsReal.m_iPatternScale,
                        m_dWidth = m_GridOptionsReal.m_dLineWidth
                    };
                    var imgStyle = new LineStyle(null)
                    {
                        m_color = m_GridOptionsImg.m_color,
                        LineMode = LineRenderMode.Default,
                        m_enumPattern = m_GridOptionsImg.m_enumPattern,
                        m_iPatternScale = m_GridOptionsImg.m_iPatternScale,
                        m_dWidth = m_GridOptionsImg.m_dLineWidth
                    };
                    // The calculator is reconfigured in full on every rebuild, because radius,
                    // reference value and spacing may have changed since the last call.
                    var calculator = m_gridCalculator;
                    calculator.Radius = radius;
                    calculator.ReferenceValue = m_dRefValue;
                    calculator.DivSpacing = GridDivSpacing;
                    calculator.LimitFactor = m_limitFactor;
                    calculator.LimitIncrement = m_limitInc;
                    // Truncating the shared double gives 2 for the value set in Construct.
                    calculator.LimitSkip = (int)m_limitSkip;
                    // The inverted flags line up the calculator's clipping and signed-value
                    // options with this axis's draw-outside and absolute-value settings.
                    calculator.ClipToCircle = !m_bDrawGridOutside;
                    calculator.SignedValues = !ShowAbsoluteValues;
                    calculator.Enabled = true;
                    calculator.Calculate(bounds);
                    // Normal real lines come from calculator slot 0 and imaginary lines from slot
                    // 1. Custom lines are added after them, and a scale whose options are not
                    // visible adds nothing.
                    var gridLines = new GridLineList();
                    if (m_GridOptionsReal.Visible)
                    {
                        if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Normal))
                            gridLines.AddRange(calculator.GridLines[0]);
                        if (m_GridOptionsReal.Source.HasFlag(GridLineSource.Custom))
                            gridLines.AddRange(calculator.CreateCustomGridLines(SmithLineType.Real, bounds));
                    }
                    if (m_GridOptionsImg.Visible)
                    {
                        if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Normal))
                            gridLines.AddRange(calculator.GridLines[1]);
                        if (m_GridOptionsImg.Source.HasFlag(GridLineSource.Custom))
                            gridLines.AddRange(calculator.CreateCustomGridLines(SmithLineType.Imaginary, bounds));
                    }

                    var arcs = new List<global::ElvaRo.RenderingEngine.DrawData>();
                    var labels = new List<TextLabel>();
                    GridOptionsSmith options = null;

                    // Lines marked not visible produce neither an arc nor a label.
                    foreach (SmithGridLine gridLine in gridLines)
                    {
                        if (gridLine.Visible)
                        {
                            options = (gridLine.LineType == SmithLineType.Imaginary) ? m_GridOptionsImg : m_GridOptionsReal;
                            LineStyle lineStyle;
                            // A line with its own custom options gets a temporary style and label
                            // color built from them; other lines use the shared style of their
                            // type and the scale's label color.
                            if (gridLine.CustomOptions != null)
                            {
                                var customOptions = gridLine.CustomOptions;
                                lineStyle = new LineStyle(null)
                                {
                                    m_color = customOptions.m_color,
                                    LineMode = LineRenderMode.Default,
                                    m_enumPattern = customOptions.m_enumPattern,
                                    m_iPatternScale = customOptions.m_iPatternScale,
                                    m_dWidth = customOptions.m_dLineWidth
                                };
                                labelColor = gridLine.CustomOptions.LabelColor;
                            }
                            else
                            {
                                lineStyle = (gridLine.LineType == SmithLineType.Imaginary) ? imgStyle : realStyle;
                                labelColor = options.LabelColor;
                            }
                            // The arc is created even when labels are hidden; the label is built
                            // only when the scale's options allow labels and CreateGridLabel
                            // returns one.
                            var arc = CreateGridArc(gridLine, lineStyle);
                            if (options.LabelsVisible)
                            {
                                var label = CreateGridLabel(gridLine, m_labelFont, labelColor, bounds);
                                if (label != null) labels.Add(label);
                            }
                            if (arc != null) arcs.Add(arc);
                            // Only the temporary per-line style is disposed here; the shared
                            // styles are still needed by later lines.
                            if (gridLine.CustomOptions != null) lineStyle.Dispose();
                        }
                    }
                    realStyle.Dispose(); imgStyle.Dispose();

                    m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                    m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
                    // The new lists replace the cached ones, whose contents were disposed at the
                    // start of this rebuild.
                    m_realGridLines = arcs;
                    m_realGridLabels = labels;
                }
            }
            else if (GridType == GridTypeSmith.DivCount)
            {
                // In DivCount mode the real scale is rebuilt on its own, when the axis or the real
                // options are dirty.
                if (m_gridDirty || m_GridOptionsReal.m_bIsGridlineSettingsDirty)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_realGridLines);
                    // The old real lines and labels are cleared even when the scale is now hidden,
                    // so a hidden scale leaves no stale drawings.
                    if (m_realGridLabels != null) global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_realGridLabels);
                    if (m_GridOptionsReal.m_bVisible)
                    {
                        var realStyle = new LineStyle(null);
                        realStyle.m_color = m_GridOptionsReal.m_color;
                        realStyle.LineMode = LineRenderMode.Default;
                        realStyle.m_enumPattern = m_GridOptionsReal.m_enumPattern;
                        realStyle.m_iPatternScale = m_GridOptionsReal.m_iPatternScale;
                        realStyle.m_dWidth = m_GridOptionsReal.m_dLineWidth;
                        // CreateGridLines replaces the cached lists through its out parameters.
                        // The radii and centers it returns are held in locals and not used further
                        // here.
                        CreateGridLines(SmithScale.Real, realStyle, m_labelFont, m_GridOptionsReal.LabelColor, bounds, radius, out m_realGridLines, out m_realGridLabels, ref realRadii, out realCenters);
                        realStyle.Dispose(); realStyle = null;
                    }

                    m_GridOptionsReal.m_bIsGridlineSettingsDirty = false;
                }

                // The imaginary scale has its own check, so a change to the imaginary options
                // alone leaves the real cache in place.
                if (m_gridDirty || m_GridOptionsImg.m_bIsGridlineSettingsDirty)
                {
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_imgGridLines);
                    global::ElvaRo.Common.InternalExtensions.InternalExtensions.DisposeAllAndClear(m_imgGridLabels);
                    if (m_GridOptionsImg.m_bVisible)
                    {
                        var imgStyle = new LineStyle(null);
                        imgStyle.LineMode = LineRenderMode.Default;
                        imgStyle.m_color = m_GridOptionsImg.m_color;
                        imgStyle.m_enumPattern = m_GridOptionsImg.m_enumPattern;
                        imgStyle.m_iPatternScale = m_GridOptionsImg.m_iPatternScale;
                        imgStyle.m_dWidth = m_GridOptionsImg.m_dLineWidth;
                        CreateGridLines(SmithScale.Imaginary, imgStyle, m_labelFont, m_GridOptionsImg.LabelColor, bounds, radius, out m_imgGridLines, out m_imgGridLabels, ref imgRadii, out imgCenters);
                        imgStyle.Dispose(); imgStyle = null;
                    }

                    m_GridOptionsImg.m_bIsGridlineSettingsDirty = false;
                }
            }
            else throw new System.NotImplementedException(ResourceStrings.Get(53310));

            // The angular grid is rebuilt on every call that gets this far, and m_gridDirty is
            // cleared only after both scales have been handled.
            RebuildAngularGrid();
            m_gridDirty = false;
        }

        /// <summary>
        /// Turns one calculator grid line into an engine arc. The arc center is converted from
        /// chart values to screen coordinates, and the arc radius is a fraction of the line's
        /// circle radius.
        /// </summary>
        internal global::ElvaRo.RenderingEngine.DrawData CreateGridArc(SmithGridLine gridLine, LineStyle lineStyle)
        {
            var center = Conversions.Convert(m_View.UCValueToCoord(Conversions.Convert(gridLine.Arc.Center), false));
            var arcRadius = gridLine.Arc.Radius * gridLine.Circle.Radius;
            PointFloatRD[] arcPoints = null; RectangleRD arcBounds = default(RectangleRD);
            global::ElvaRo.RenderingEngine.DrawData arc = null;
            // Angles come in degrees and are converted to radians. The radius is taken as an
            // absolute value because the scaled product can be negative.
            Engine.m_rd.CreateArc(center, Extensions.Extensions.DegToRad(gridLine.Arc.StartAngle),
                Extensions.Extensions.DegToRad(gridLine.Arc.EndAngle),
                0, 0, Math.Abs(arcRadius), lineStyle.m_color, lineStyle.m_color,
                lineStyle.m_dWidth, false, Conversions.Convert(lineStyle.Pattern), lineStyle.PatternScale,
                ref arcPoints, ref arcBounds, ref arc);
            return arc;
        }

        /// <summary>
        /// Builds the same arc as CreateGridLine but always reports a null label and returns true,
        /// even when no arc was made.
        /// </summary>
        internal bool CreateGridLineWithoutLabel(double Value, SmithScale scale, LineStyle lineStyle,
            global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD labelColor, RectangleRD bounds, double radius,
            out global::ElvaRo.RenderingEngine.DrawData arc, out TextLabel label, ref double lineRadius, out PointFloatRD lineCenter)
        {
            var createdRadius = 0D;
            global::ElvaRo.RenderingEngine.DrawData createdArc;
            TextLabel createdLabel;
            PointFloatRD createdCenter;

            CreateGridLine(Value, scale, lineStyle, font, labelColor, bounds, radius,
                out createdArc, out createdLabel, ref createdRadius, out createdCenter);

            arc = createdArc;
            label = null;
            lineRadius = createdRadius;
            lineCenter = createdCenter;
            return true;
        }

        /// <summary>
        /// Builds one DivCount grid circle or arc and its optional label for a normalized value. It
        /// returns false only for a NaN value; every out value is reset first, so on that path the
        /// caller gets a null arc and label.
        /// </summary>
        private bool CreateGridLine(double Value, SmithScale scale, LineStyle lineStyle,
            global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD labelColor, RectangleRD bounds, double radius,
            out global::ElvaRo.RenderingEngine.DrawData arc, out TextLabel label, ref double lineRadius, out PointFloatRD lineCenter)
        {
            label = null;
            arc = null;
            lineRadius = 0;
            lineCenter = new PointFloatRD();
            // Screen vector from the chart center to the right edge of the chart circle, used as
            // the reference for imaginary arc angles.
            PointFloatRD unit = new PointFloatRD(1.0f, 0.0f) * (float)radius;
            if (double.IsNaN(Value)) return false;
            PointFloatRD circleCenter;
            double circleRadius;
            PointFloat smithPoint; double endAngle = 360;
            double startAngle = 0; GridOptionsSmith options;
            if (scale == SmithScale.Real)
            {
                // Real circles have their center on the horizontal axis at radius - circleRadius
                // from the right edge, so every one touches the chart circle at its rightmost
                // point.
                circleRadius = AxisSmithBase.RealCircleRadius(Value, radius);
                circleCenter = new PointFloatRD((float)(m_center.X + radius - circleRadius),
                    (float)(m_center.Y));
                // The label anchor is where the value lies on the real axis, scaled to screen
                // units and taken relative to the center.
                smithPoint = SmithToUnitCoord(new PointSmith(Value, 0, false, null))
                    * (float)(radius);
                lineRadius = circleRadius; lineCenter = circleCenter;
                options = m_GridOptionsReal;
            }
            else
            {
                // Imaginary arcs are centered straight above or below the rightmost point of the
                // chart, so they pass through it. A negative circleRadius places the center below
                // the axis, which is why lineRadius is stored as an absolute value.
                circleRadius = AxisSmithBase.ImgArcRadius(Value, 1) * radius;
                circleCenter = new PointFloatRD((float)(m_center.X + radius),
                    (float)(m_center.Y - circleRadius));
                lineRadius = circleRadius < 0 ? -1.0 * circleRadius : circleRadius;
                lineCenter = circleCenter;
                // The value's sign is flipped for the Smith point here, so a positive value maps
                // to the screen side that matches the arc center above the axis.
                smithPoint = SmithToUnitCoord(new PointSmith(0, -Value, null)) * (float)radius;
                // When drawing outside the chart is off, the arc is cut from a full circle to the
                // span between the vertical at the rightmost point (90 or -90 degrees) and the
                // direction of the point where it meets the chart circle. The Y difference is
                // negated because screen Y grows downward.
                if (!m_bDrawGridOutside)
                {
                    endAngle = Extensions.Extensions.RadToDeg(Math.Atan2(
                        -1.0f * smithPoint.Y - circleRadius, smithPoint.X - unit.X));
                    if (smithPoint.Y > 0)
                    {
                        endAngle += 360; startAngle = 90;
                    }
                    else
                    {
                        startAngle = endAngle - 360; endAngle = -90;
                    }
                    // Both angles are brought back into the range -360 to 360 after the 360-degree
                    // shift.
                    endAngle = endAngle % 360;
                    startAngle = startAngle % 360;
                }

                options = m_GridOptionsImg;
            }

            bool labelVisible = options.m_bLabelsVisible;
            var text = "";
            PointFloatRD labelPosition = default(PointFloatRD);
            double labelAngle = 0;
            RectangleRD labelRect = default(RectangleRD);
            if (labelVisible)
            {
                // The label is placed relative to the point where the grid line meets the chart
                // circle or the real axis.
                PointFloatRD anchor = Conversions.ToPointRD(smithPoint) + m_center;
                double angle = 0.0;
                lineStyle.m_color.ToInt();
                labelPosition = anchor;
                // The fixed three-decimal text is the default. When auto formatting is off, a
                // handler can replace it through AxisEventToString.
                double shownValue = m_bShowAbsValues ? AbsReal(Value) : Value;
                text = shownValue.ToString(@"F3");
                if (!m_bAutoFormatLabels)
                {
                    if (scale == SmithScale.Imaginary)
                    {
                        var imgArgs = new SupplyCustomImgStringEventArgs(shownValue, this);
                        imgArgs.ImgValueAsString = text;
                        AxisEventToString(this, imgArgs);
                        text = imgArgs.ImgValueAsString;
                    }
                    else if (scale == SmithScale.Real)
                    {
                        var realArgs = new SupplyCustomRealStringEventArgs(shownValue, this);
                        realArgs.RealValueAsString = text;
                        AxisEventToString(this, realArgs);
                        text = realArgs.RealValueAsString;
                    }
                }

                var textSize = Engine.MeasureText(text, font);
                if (scale == SmithScale.Real)
                {
                    // Real labels are turned 90 degrees, so width and height swap. They are
                    // centered on the anchor horizontally and lifted above it by the text width
                    // plus the axis line height.
                    labelRect = new RectangleRD(anchor.X - textSize.Height / 2, anchor.Y - textSize.Width - m_axisRect.Height, textSize.Height, textSize.Width);
                    angle = 0; labelAngle = 90;
                }
                else
                {
                    // Angle of the anchor as seen from the arc center. Label angles above 0 have
                    // 90 subtracted and others have 90 added; for example 30 gives -60 and -120
                    // gives -30.
                    angle = Extensions.Extensions.RadToDeg((Math.Atan2(-1.0 * circleRadius - (anchor.Y - m_center.Y), anchor.X - m_center.X - radius)));
                    labelAngle = angle + 90 * ((angle > 0) ? -1 : 1);
                    labelRect = Engine.m_rd.GetRotatedBounds(textSize.Size, labelAngle, new PointFloatRD(0.5f, 0.5f), labelPosition);
                    // Half the diagonal of the rotated bounds. Moving the label this far along the
                    // angle keeps it off the line, and the sign of smithPoint.Y picks the side.
                    double offset = (Conversions.DiagonalVector(labelRect) / 2).Length();
                    double side = smithPoint.Y > 0 ? 1 : -1;
                    labelPosition.X = labelPosition.X + (float)(offset * Math.Sin(Extensions.Extensions.DegToRad(angle)) * side);
                    labelPosition.Y = labelPosition.Y + (float)(offset * Math.Cos(Extensions.Extensions.DegToRad(angle)) * side);
                    labelRect = Conversions.CenterAt(labelRect, labelPosition);
                }
                labelPosition = Conversions.GetCenter(labelRect);
                // A label outside the plot bounds moves to the nearest point where its circle
                // crosses the bounds, shrunk by the text size's diagonal. It is then turned to
                // that point's angle and hidden unless its center lies inside the chart circle.
                if (!bounds.ContainsRect(labelRect))
                {
                    labelPosition = Conversions.Nearest(Conversions.IntersectCircle(Conversions.Shrink(bounds, Conversions.SizeVector(textSize).Length()),
                        circleCenter, Math.Abs(circleRadius)), labelPosition);
                    angle = Extensions.Extensions.RadToDeg(Math.Atan2(-1.0f * (labelPosition.Y - circleCenter.Y),
                        labelPosition.X - circleCenter.X));
                    labelAngle = angle + 90 * ((angle > 0) ? -1 : 1);
                    labelRect = Engine.m_rd.GetRotatedBounds(textSize.Size, labelAngle, new PointFloatRD(0.5f, 0.5f), labelPosition);
                    labelPosition = Conversions.GetCenter(labelRect);
                    labelVisible = labelPosition.DistanceSquared(m_center) < Math.Pow(radius, 2);
                }
            }
            PointFloatRD[] arcPoints = null;
            RectangleRD arcBounds = default(RectangleRD);
            // The arc is created whether or not a label is shown; the arc variable is passed by
            // ref to the engine.
            Engine.m_rd.CreateArc(circleCenter, Extensions.Extensions.DegToRad(startAngle), Extensions.Extensions.DegToRad(endAngle), 0, 0, Math.Abs(circleRadius), lineStyle.m_color, lineStyle.m_color, lineStyle.m_dWidth, false, Conversions.Convert(lineStyle.Pattern), lineStyle.m_iPatternScale, ref arcPoints, ref arcBounds, ref arc);
            if (labelVisible)
            {
                // The label rectangle is replaced by the unrotated text measurement before the
                // label is built, and the rotation is passed separately as labelAngle.
                labelRect = Engine.MeasureText(text, font);
                label = new TextLabel(m_AngularTickStyle, null, text, labelPosition, Conversions.ConvertFont(m_labelFont), labelColor, LabelAlignment.Center, LabelAlignment.Center, labelAngle, ref labelRect);
            }

            return true;
        }

        /// <summary>
        /// Builds every DivCount circle for one scale: the computed normal values first, then any
        /// custom extra lines. radii and centers are reallocated so each index holds the matching
        /// line's geometry.
        /// </summary>
        private bool CreateGridLines(SmithScale scale, LineStyle lineStyle,
            global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD labelColor, RectangleRD bounds, double radius,
            out List<global::ElvaRo.RenderingEngine.DrawData> arcs, out List<TextLabel> labels, ref double[] radii, out PointFloatRD[] centers)
        {
            // A NaN or infinite radius throws before any output is assigned.
            if (double.IsInfinity(radius) || double.IsNaN(radius))
            {
                throw new System.ArgumentException(ResourceStrings.Get(77746));
            }

            // The None scale returns empty lists and no centers, and leaves radii untouched.
            if (scale == SmithScale.None)
            {
                arcs = new List<global::ElvaRo.RenderingEngine.DrawData>();
                labels = new List<TextLabel>();
                centers = new PointFloatRD[] { };
                return false;
            }

            double[] values = CalculateGridValues(radius * 2, scale);
            int normalCount = values.Length;
            GridOptionsSmith options = (scale == SmithScale.Real) ? m_GridOptionsReal : m_GridOptionsImg;
            // Custom lines count only when the Custom source flag is set and the list exists; a
            // null list adds none.
            int customCount = options.m_GridSource.HasFlag(GridLineSource.Custom) && options.CustomGridLines != null ? options.CustomGridLines.Count : 0;
            int totalCount = normalCount + customCount;

            arcs = new List<global::ElvaRo.RenderingEngine.DrawData>();
            labels = new List<TextLabel>();
            radii = new double[totalCount];
            centers = new PointFloatRD[totalCount];
            for (int index = 0; index < totalCount; index++)
            {
                bool created = false;
                global::ElvaRo.RenderingEngine.DrawData arc;
                TextLabel label;
                double val;
                if (index < normalCount)
                {
                    val = values[index];
                    // The radius and center of each line are written straight into the arrays
                    // through ref and out element access.
                    created = CreateGridLine(val, scale, lineStyle, font, labelColor, bounds, radius, out arc, out label, ref radii[index], out centers[index]);
                }
                else
                {
                    GridOptionsSmithExtraLine extraLine = options.CustomGridLines[index - normalCount];
                    // Custom values are normalized with NormReal before use, because the normal
                    // values are already in normalized units.
                    val = NormReal(extraLine.Value);
                    ColorRD extraLabelColor = extraLine.LabelColor;
                    // Each custom line gets its own style from its options. That style is not
                    // disposed in this loop.
                    var extraStyle = new LineStyle(null)
                    {
                        m_color = extraLine.m_color,
                        m_enumPattern = extraLine.m_enumPattern,
                        m_iPatternScale = extraLine.m_iPatternScale,
                        m_dWidth = extraLine.m_dLineWidth,
                        LineMode = LineRenderMode.Default
                    };
                    created = CreateGridLine(val, scale, extraStyle, font, extraLabelColor, bounds, radius, out arc, out label, ref radii[index], out centers[index]);
                }

                // Arcs and labels are added only when they exist, so the lists can be shorter than
                // totalCount and their indices need not match radii and centers.
                if (created)
                {
                    if (arc != null) arcs.Add(arc);
                    if (label != null) labels.Add(label);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the rotated value label for one calculator grid line, or returns null for hidden
        /// lines, lines with a NaN or infinite circle radius, NaN values, or labels that cannot be
        /// placed inside the chart.
        /// </summary>
        private TextLabel CreateGridLabel(SmithGridLine gridLine, global::ElvaRo.RenderingDefinitions.SharedFont font, ColorRD labelColor, RectangleRD bounds)
        {
            if (!gridLine.Visible) return null;
            if (double.IsInfinity(gridLine.Circle.Radius)
                || double.IsNaN(gridLine.Circle.Radius)) return null;
            double value;
            value = gridLine.Value;
            if (double.IsNaN(value)) return null;
            // The line's own value text wins, and the two-decimal formatted value is used only
            // when that text is null or empty.
            string text = gridLine.ValueStr;
            double shownValue = m_bShowAbsValues ?
                AbsReal(value) : value;
            if (text == null || text.Length == 0)
            {
                text = shownValue.ToString(@"F2");
            }

            // As in CreateGridLine, with auto formatting off, a handler can replace the text for
            // the line's type through AxisEventToString.
            if (!m_bAutoFormatLabels)
            {
                if (gridLine.LineType == SmithLineType.Imaginary)
                {
                    var imgArgs = new SupplyCustomImgStringEventArgs(shownValue, this);
                    imgArgs.ImgValueAsString = text;
                    AxisEventToString(this, imgArgs);
                    text = imgArgs.ImgValueAsString;
                }
                else
                {
                    var realArgs = new SupplyCustomRealStringEventArgs(shownValue, this);
                    realArgs.RealValueAsString = text;
                    AxisEventToString(this, realArgs);
                    text = realArgs.RealValueAsString;
                }
            }

            double circleRadius = gridLine.Circle.Radius;
            double arcRadius = gridLine.Arc.Radius * circleRadius;
            // The label position and arc center are in Smith coordinates and are converted to
            // screen coordinates before any geometry is done.
            PointFloatRD position = m_View.SmithToScreenCoord(gridLine.LabelPosition, false);
            PointFloatRD arcCenter = m_View.SmithToScreenCoord(gridLine.Arc.Center, false);
            bool labelVisible = true;
            TextLabel label = null;

            var textSize = Engine.MeasureText(text, font);
            RectangleRD labelRect;
            double angle; double labelAngle;
            // Real labels are placed upright-rotated above the position exactly as in
            // CreateGridLine. Imaginary labels use the angle around the arc and the half-diagonal
            // offset.
            if (gridLine.LineType == SmithLineType.Real)
            {
                labelRect = new RectangleRD(position.X - textSize.Height / 2, position.Y - textSize.Width
                    - m_axisRect.Height, textSize.Height, textSize.Width);
                angle = 0; labelAngle = 90;
            }
            else
            {
                angle = Extensions.Extensions.RadToDeg((Math.Atan2(-1.0 * arcRadius -
                                                                   (position.Y - m_center.Y),
                                                                position.X - m_center.X - circleRadius)));
                labelAngle = angle + 90 * ((angle > 0) ? -1 : 1);
                labelRect = Engine.m_rd.GetRotatedBounds(textSize.Size, labelAngle, new PointFloatRD(0.5f, 0.5f), position);
                double offset = (Conversions.DiagonalVector(labelRect) / 2).Length();

                // The offset side comes from the line's direction here, where CreateGridLine uses
                // the sign of the anchor's Y.
                double side = gridLine.Direction.Y < 0 ? 1 : -1;

                position.X = position.X
                    + (float)(offset * Math.Sin(Extensions.Extensions.DegToRad(angle))
                               * side);
                position.Y = position.Y
                    + (float)(offset * Math.Cos(Extensions.Extensions.DegToRad(angle))
                               * side);


                labelRect = Conversions.CenterAt(labelRect, position);
            }

            position = Conversions.GetCenter(labelRect);
            if (!bounds.ContainsRect(labelRect))
            {
                // Out-of-bounds labels are snapped to the nearest crossing of the arc with the
                // shrunken bounds. The angle is then taken from the arc center, negated for screen
                // Y.
                position = Conversions.Nearest(Conversions.IntersectCircle(Conversions.Shrink(bounds, Conversions.SizeVector(textSize).Length()),
                        arcCenter,
                        Math.Abs(arcRadius)), position);

                angle = Extensions.Extensions.RadToDeg(arcCenter.AngleTo(position, false)) * -1;
                labelAngle = angle + 90 * ((angle > 0) ? -1 : 1);

                // The label is kept only when its new center lies within circleRadius of the chart
                // center, and its bounds are recomputed only in that case.
                labelVisible = position.DistanceSquared(m_center) < Math.Pow(circleRadius, 2);
                if (labelVisible)
                {
                    labelRect = Engine.m_rd.GetRotatedBounds(textSize.Size, labelAngle, new PointFloatRD(0.5f, 0.5f), position);
                    position = Conversions.GetCenter(labelRect);
                }
            }

            if (labelVisible)
            {
                Engine.MeasureText(text, font);

                // The grid line itself is passed as the label's owner, so each label is tied to
                // the line it names.
                label = new TextLabel(gridLine, null, text, position,
                    Conversions.ConvertFont(m_labelFont),
                    labelColor,
                    LabelAlignment.Center,
                    LabelAlignment.Center, labelAngle,
                    ref labelRect);
            }

            return label;
        }

        /// <summary>
        /// Rebuilds the horizontal axis line through the chart center, its bounds rectangle and the
        /// scale nib at its right end, then clears m_axisDirty. It returns early without clearing
        /// the flag when references are missing, the axis is hidden or the length is under 1.
        /// </summary>
        internal virtual void RebuildAxisLine()
        {
            if (CheckIfInvalidRefAndComplain(Engine)
                || CheckIfInvalidRefAndComplain(m_View)) return;

            Engine.MeasureText(ResourceStrings.Get(77596), m_labelFont);

            double axisLength = AxisLength;
            if (!m_bVisible
                || (axisLength < 1)) return;

            PointFloatRD[] linePoints = new PointFloatRD[2];
            double length = axisLength;
            // The rotation is fixed at 0, so the RotatePoint calls leave points in place and the
            // nib angle comes out as 0 degrees.
            double rotation = 0;
            linePoints[0] = new PointFloatRD((float)(m_center.X - length / 2),
                (float)m_center.Y);
            linePoints[1] = new PointFloatRD((float)(m_center.X + length / 2),
                (float)m_center.Y);
            // The rectangle's X is the left end plus half the length, which equals the center X;
            // its height is the axis thickness.
            m_axisRect = new RectangleRD(linePoints[0].X + (float)length / 2,
                linePoints[0].Y, (float)length,
                (float)m_iAxisThickness);
            PointFloatRD rectLocation = new PointFloatRD(m_axisRect.X, m_axisRect.Y);
            AxisRoundBase.RotatePoint(m_center, ref rectLocation, rotation);
            m_axisRect.Location = new PointFloatRD(rectLocation.X, rectLocation.Y);
            float nibWidth = (float)m_scaleNib.m_size.m_dWidth;
            float nibHeight = (float)m_scaleNib.m_size.m_dHeight;
            // The nib is centered horizontally on the right end of the line and shifted down by
            // half its height less 2 pixels.
            PointFloatRD nibLocation = new PointFloatRD(linePoints[1].X
                - nibWidth / 2, linePoints[1].Y + nibHeight / 2
                - 2.0f);
            AxisRoundBase.RotatePoint(m_center, ref nibLocation, rotation);
            m_scaleNibRect = new RectangleRD(nibLocation.X,
                nibLocation.Y, nibWidth, nibHeight);
            m_dAngleScaleNib = MathRoutines.RadiansAsDegrees(rotation);
            // The previous line object is disposed before a new one replaces it, so repeated
            // rebuilds keep a single line.
            Conversions.DisposeObject(m_axisLineObject);
            m_axisLineObject = Engine.m_rd.CreateLine(linePoints, true,
                (float)m_iAxisThickness, LineDashStyle.Solid, 1,
                PrimitiveType.LineStrip, m_axisColor.ToInt(), LineRenderMode.Default,
                true, false, true);
            m_axisDirty = false;
        }

        /// <summary>
        /// Selects which grid scale a DivCount operation works on. None makes CreateGridLines
        /// return empty results and false.
        /// </summary>
        internal enum SmithScale
        {
            /// <summary>
            /// Constant-resistance circles drawn along the horizontal axis.
            /// </summary>
            Real = 0,

            /// <summary>
            /// Constant-reactance arcs through the rightmost point of the chart; their values are
            /// used with both signs.
            /// </summary>
            Imaginary = 1,

            None = 2
        }
    }
}
