/*
 * Owns the grid lines of one AxisSmith: two lists of lines kept in m_Lines, three reusable base
 * lines, and tuning values whose setters raise dirty flags. CalculateGridLines rebuilds the line
 * tree only when a flag is set. It resets the base lines, then steps an increment downward, and
 * for each list attaches a new line of the toggled type to a suitable earlier line. UpdateLines
 * runs that rebuild and then updates and clips every line in parallel. CreateExtraLines builds
 * unregistered lines from m_ExtraLineOptions.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;
using static System.Math;
using RRectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using RPointFloat = ElvaRo.RenderingDefinitions.PointFloat;

namespace ElvaRo.PrivateExtensions
{
    class SmithGridLineHandler
    {

        /// <summary>
        /// CalculateGridLines throws when this is null.
        /// </summary>
        internal AxisSmith m_Axis;

        // extra lines
        internal List<SmithGridLine>[] m_Lines = new List<SmithGridLine>[] { new List<SmithGridLine>(), new List<SmithGridLine>() };
        /// <summary>
        /// Index 0 is a dfwxw line and indexes 1 and 2 are dfwxy lines. They are created once and
        /// get the values radius, -radius and radius.
        /// </summary>
        internal SmithGridLine[] m_BaseLines = new SmithGridLine[3];
        /// <summary>
        /// Indexed by ChartExtensions.OrientationIndexAlt; a null entry yields no extra lines of
        /// that type.
        /// </summary>
        internal IList<GridOptionsSmithExtraLine>[] m_ExtraLineOptions = new IList<GridOptionsSmithExtraLine>[2];

        private double m_gridLine_MinimumValue = double.NaN;
        internal double MinimumValue
        {
            get
            {
                return m_gridLine_MinimumValue;
            }
            set
            {
                if (m_gridLine_MinimumValue != value)
                {
                    m_gridLine_MinimumValue = value;
                    m_gridLineIncrementChangedMargin = true;
                }
            }
        }

        private double m_gridLine_MaximumValue = double.NaN;
        /// <summary>
        /// Outside log mode a change forces a rebuild; in log mode the value is only read while
        /// labelling the crossing of 1 in calcIncrement.
        /// </summary>
        internal double MaximumValue
        {
            get
            {
                return m_gridLine_MaximumValue;
            }
            set
            {
                if (m_gridLine_MaximumValue != value)
                {
                    m_gridLine_MaximumValue = value;
                    if (!m_AxisLog)
                    {
                        m_gridLineUpdateParametersMargin = true;
                    }
                }
            }
        }

        private double m_gridLine_MinimumDistance = 2;
        internal double MinimumDistance
        {
            get
            {
                return m_gridLine_MinimumDistance;
            }
            set
            {
                if (m_gridLine_MinimumDistance != value)
                {
                    m_gridLine_MinimumDistance = value;
                    m_gridLineUpdateParametersMargin = true;
                }
            }
        }

        private double m_gridLine_ArrayWidth = 0;
        internal double ArrayWidth
        {
            get
            {
                return m_gridLine_ArrayWidth;
            }
            set
            {
                if (m_gridLine_ArrayWidth != value)
                {
                    m_gridLine_ArrayWidth = value;
                    m_gridLineUpdateParametersMargin = true;
                }
            }
        }

        private double m_gridLine_ArrayOffset = 80;
        internal double ArrayOffset
        {
            get
            {
                return m_gridLine_ArrayOffset;
            }
            set
            {
                if (m_gridLine_ArrayOffset != value)
                {
                    m_gridLine_ArrayOffset = value;
                    m_gridLineUpdateParametersMargin = true;
                }
            }
        }

        private int m_gridLine_Step = 2;
        internal int Step
        {
            get
            {
                return m_gridLine_Step;
            }
            set
            {
                if (m_gridLine_Step != value)
                {
                    m_gridLine_Step = value;
                    m_gridLineUpdateParametersMargin = true;
                }
            }
        }

        private bool m_gridLine_ClippingEnabled = true;
        /// <summary>
        /// Raises no dirty flag; the new value takes effect at the next calcEndpoints.
        /// </summary>
        internal bool ClippingEnabled
        {
            get
            {
                return m_gridLine_ClippingEnabled;
            }
            set
            {
                if (m_gridLine_ClippingEnabled != value)
                {
                    m_gridLine_ClippingEnabled = value;
                }
            }
        }

        internal bool AxisLog
        {
            get
            {
                return m_AxisLog;
            }
            set
            {
                if (m_AxisLog != value)
                {
                    m_AxisLog = value;
                    m_gridLineUpdateParametersMargin = true;
                }
            }
        }

        private bool m_AxisLog;

        private bool m_gridLineIncrementChangedMargin = true;
        private bool m_gridLineUpdateParametersMargin = true;
        /// <summary>
        /// When false, UpdateLines updates lines but skips clipping.
        /// </summary>
        internal bool m_CalcEndpoints = true;

        internal SmithGridLineHandler(AxisSmith axis, double radius = double.NaN)
        {
            m_Axis = axis;

            InitBaseLines(radius);
        }

        /// <summary>
        /// Empties both lists, so previously registered child lines stop being updated. The base
        /// lines are reused if they already exist.
        /// </summary>
        internal void InitBaseLines(double radius)
        {
            foreach (List<SmithGridLine> moduleList in m_Lines)
            {
                moduleList.Clear();
            }

            for (int counter = 0; counter < 3; counter++)
            {
                if (m_BaseLines[counter] == null)
                {
                    m_BaseLines[counter] = new SmithGridLine(this, counter == 0 ? gtazr.dfwxw : gtazr.dfwxy, null, double.NaN, 0);
                }
            }

            m_Lines[0].Add(m_BaseLines[0]);
            m_Lines[1].Add(m_BaseLines[1]);
            m_Lines[1].Add(m_BaseLines[2]);

            // Setting ImgValue marks the base lines stale, so the update() calls below recompute
            // them. For example, radius 0.5 gives values 0.5, -0.5 and 0.5; the default NaN leaves
            // all three NaN.
            m_BaseLines[0].ImgValue = radius;
            m_BaseLines[1].ImgValue = -radius;
            m_BaseLines[2].ImgValue = radius;

            foreach (SmithGridLine module in m_BaseLines)
            {
                module.update();
            }
        }

        /// <summary>
        /// Lines built here are never registered in m_Lines. Options that are not visible are
        /// skipped, and each visible one is updated and clipped at once.
        /// </summary>
        internal List<SmithGridLine> CreateExtraLines(gtazr type, RRectangleRD chartRect)
        {
            List<SmithGridLine> RList = new List<SmithGridLine>();

            if (m_ExtraLineOptions[ChartExtensions.OrientationIndexAlt(type)] != null)
            {
                foreach (GridOptionsSmithExtraLine element in m_ExtraLineOptions[ChartExtensions.OrientationIndexAlt(type)] ?? System.Linq.Enumerable.Empty<GridOptionsSmithExtraLine>())
                {
                    // With no parent, the line gets the default pivot (1, 0).
                    SmithGridLine line = new SmithGridLine(this, type, null, m_Axis.NormImg(element.Value));

                    if (element.Visible)
                    {
                        line.m_gridOptions = element;

                        line.update();
                        line.calcEndpoints(chartRect);

                        RList.Add(line);
                    }
                }
            }

            return RList;
        }

        internal void RegisterLine(SmithGridLine turnCircleModule)
        {
            m_Lines[ChartExtensions.OrientationIndexAlt(turnCircleModule.m_Type)].Add(turnCircleModule);
        }

        internal void UpdateLines(RRectangleRD chartRect)
        {
            bool normalize = CalculateGridLines();
            int firstCount = m_Lines[0].Count;

            int cnt = firstCount + m_Lines[1].Count;
            // A single flat index covers both lists; for example, with 3 lines in list 0 and 4 in
            // list 1, i = 5 maps to m_Lines[1][2]. Lines are updated only when CalculateGridLines
            // rebuilt them.
            Parallel.For(0, cnt, i =>
            {
                SmithGridLine gridLine = i < firstCount ? m_Lines[0][i] : m_Lines[1][i - firstCount];

                if (normalize)
                {
                    gridLine.update();
                }

                if (m_CalcEndpoints)
                {
                    gridLine.calcEndpoints(chartRect);
                }
            });
        }

        internal bool CalculateGridLines()
        {
            if (m_Axis == null)
            {
                throw new Exception(tcxcn.pwimw(39327));
            }

            // With no dirty flag set, nothing is rebuilt and false tells UpdateLines to skip
            // update().
            if (!m_gridLineIncrementChangedMargin && !m_gridLineUpdateParametersMargin)
            {
                return false;
            }

            // The starting increment comes from anfgv(ArrayOffset / 3, MinimumValue), made
            // absolute, rounded to an integer and normalized again. It also becomes the base
            // lines' radius.
            double incrementStart = m_Axis.NormReal(Round(m_Axis.AbsReal(AxisSmithBase.anfgv(m_gridLine_ArrayOffset / 3, m_gridLine_MinimumValue))));

            InitBaseLines(incrementStart);

            // This early return leaves the dirty flags set, so every later call repeats the reset.
            if (m_gridLine_ArrayOffset > m_gridLine_MinimumValue)
            {
                return false;
            }

            double increment = incrementStart;
            int steps = 1;
            int whileCounter = 0;
            while (true)
            {
                string gridTextDesc = "";
                double maximumArrayValue = getUpperLimit(increment);
                // The loop ends only when the upper limit is no longer positive.
                if (maximumArrayValue <= 0)
                {
                    break;
                }

                double deltaIncrement = increment;
                increment = calcIncrement(maximumArrayValue, increment, ref gridTextDesc);

                // The counter is never reset. The seventh step whose increment does not drop below
                // the previous one throws.
                if (deltaIncrement <= increment)
                {
                    if (whileCounter++ > 5)
                    {
                        throw new Exception(tcxcn.pwimw(39310));
                    }
                }
                deltaIncrement = increment;

                // Handles list 1 first, then list 0, each time starting from the newest line in
                // the list.
                for (int moduleNumber = 1; moduleNumber >= 0; moduleNumber--)
                {
                    int ulim = m_Lines[moduleNumber].Count - 1;
                    SmithGridLine line = m_Lines[moduleNumber][ulim];

                    List<SmithGridLine> addTo = m_Lines[ChartExtensions.OrientationIndex(line.m_Type)];

                    int i;
                    SmithGridLine addToLine = null;
                    RPointFloat prevValueImg = RPointFloat.NaN;
                    i = addTo.Count - 1;
                    // Scans candidate parents from newest to oldest. It stops at a base line (no
                    // parent) or at the first candidate whose point at the increment lies closer
                    // than maxDist to where the current line meets it. With the defaults, maxDist
                    // is 80 / 2 - 0 = 40, or 20 when the numbers are within Step.
                    for (; i >= 0; i--)
                    {
                        addToLine = addTo[i];
                        prevValueImg = ChartExtensions.AsRenderPoint(addToLine.ValueToImagCoord(increment));
                        if (addToLine.m_AssociatedLine == null)
                        {
                            break;
                        }

                        double maxDist = m_gridLine_ArrayOffset / m_gridLine_MinimumDistance - m_gridLine_ArrayWidth;
                        // Walks back to the newest line whose parent has a lower number than the
                        // candidate.
                        while (line.m_AssociatedLine != null && line.m_AssociatedLine.m_number >= addToLine.m_number)
                        {
                            line = m_Lines[moduleNumber][--ulim];
                        }

                        if (
                            line.m_AssociatedLine != null &&
                            line.m_AssociatedLine.m_number + m_gridLine_Step >= addToLine.m_number
                        )
                        {
                            maxDist = m_gridLine_ArrayOffset / m_gridLine_MinimumDistance * 0.5 - m_gridLine_ArrayWidth;
                        }

                        RPointFloat wherePointShouldBe = ChartExtensions.AsRenderPoint(line.ValueToImagCoord(addToLine.ImgValue));
                        if (prevValueImg.DistanceTo(wherePointShouldBe) < maxDist)
                        {
                            break;
                        }
                    }

                    // The point found on the chosen parent, converted back to chart values,
                    // becomes the new line's pivot.
                    PointFloat point = ChartExtensions.AsChartPoint(prevValueImg);
                    m_Axis.m_View.CoordsToUCValue(ref point, false);

                    SmithGridLine newLine = new SmithGridLine(this, ChartExtensions.Toggle(addToLine.m_Type), addToLine, increment, steps);
                    newLine.Pivot = ChartExtensions.AsRenderPoint(point);
                    newLine.m_Text = gridTextDesc;

                    // For dfwxw parents, a mirrored copy is attached as well, before the line
                    // itself.
                    if (addToLine.m_Type == gtazr.dfwxw)
                    {
                        newLine.update();
                        addToLine.AddTransformedLine(newLine);
                    }

                    addToLine.AddLine(newLine);
                }

                // Becomes m_number of the next round's lines, which the Step comparison above
                // reads.
                steps++;
            }

            // Flags are cleared only after the loop finishes normally.
            m_gridLineIncrementChangedMargin = false;
            m_gridLineUpdateParametersMargin = false;

            return true;
        }

        /// <summary>
        /// Returns the larger of two candidates. The first is the value ArrayOffset beyond start in
        /// anfgt/anfgv space. The second is the imaginary value reached by moving ArrayOffset from
        /// the newest list-1 line's axis point along its m_Angle, with Y negated.
        /// </summary>
        private double getUpperLimit(double start)
        {
            double finalValue = AxisSmithBase.anfgv(AxisSmithBase.anfgt(start, m_gridLine_MinimumValue) + m_gridLine_ArrayOffset, m_gridLine_MinimumValue);

            SmithGridLine lastLine = m_Lines[1][Max(m_Lines[1].Count - 1, 0)];
            RPointFloat why = RPointFloat.FromAngle(ChartExtensions.DegToRad(lastLine.m_Angle), m_gridLine_ArrayOffset);
            why.Y *= -1;

            RPointFloat outPnt = m_Axis.m_View.UCValueToCoordInternal(lastLine.m_AxisPointRD, false) + why;

            double valueImg = m_Axis.NormImg(m_Axis.CoordToValue(ChartExtensions.AsChartPoint(outPnt), false).ImgValue);

            return Max(finalValue, valueImg);
        }

        /// <summary>
        /// Picks the next increment value below upperLimit. When the step crosses 1, it returns 1
        /// and writes a rounded label into gridTextDesc; in every other case the label stays empty.
        /// </summary>
        private double calcIncrement(double upperLimit, double previElem, ref string gridTextDesc)
        {
            string comment = "";

            double addToMargin = double.NaN;
            double elem1Value = AxisSmithBase.anfgv(AxisSmithBase.anfgt(upperLimit, m_gridLine_MinimumValue) + 0.5 * m_gridLine_ArrayOffset, m_gridLine_MinimumValue);
            double elem1 = upperLimit;
            double elem2 = elem1Value;

            if (!m_AxisLog)
            {
                elem1 = m_Axis.AbsReal(elem1);
                elem2 = m_Axis.AbsReal(elem2);
            }

            // diff is the gap between upperLimit and the value half an ArrayOffset beyond it,
            // taken in absolute terms outside log mode.
            double diff = Abs(elem1 - elem2);

            // Triggers when 1 lies between upperLimit and elem1Value, or between previElem and
            // upperLimit.
            if (
                (elem1Value < 1 && 1 < upperLimit) ||
                (upperLimit < 1 && 1 < previElem)
            )
            {
                double elem = 1;
                upperLimit = elem;
                addToMargin = elem;

                double roundedVal = elem;
                if (!m_AxisLog)
                {
                    elem1 = m_Axis.AbsReal(upperLimit);
                    double lg = Log10(diff);

                    roundedVal = Round(elem1, (int)Floor(Abs(lg)) + 1);
                    // In this case, a MaximumValue of at least 10 supplies the label value instead
                    // of 1.
                    if (m_gridLine_MaximumValue >= 10)
                    {
                        if (lg < 0)
                        {
                            roundedVal = Round(m_gridLine_MaximumValue, (int)Floor(Math.Abs(lg)) + 1);
                        }
                        else
                        {
                            roundedVal = Round(m_gridLine_MaximumValue);
                        }
                    }
                    else
                    {
                        roundedVal = Round(elem1, (int)Floor(Abs(lg)) + 1);
                    }
                }

                gridTextDesc += roundedVal.ToString();
            }
            else
            {
                double elem3 = Log10(elem1);
                // Above 10 the value is snapped down to a multiple of 5·10^(digits-2). For
                // example, 237 gives alpha 50 and 200. If more than 0.4·diff is lost (37 > 0.4·30
                // with diff 30), it snaps to a multiple of 2·10^floor(log10 diff) = 20 instead,
                // giving 220.
                if (elem3 > 1)
                {
                    double alpha = Pow(10, Floor(elem3 - 1)) * 5;

                    addToMargin = Floor(elem1 / alpha) * alpha;

                    if (((elem1 - addToMargin) / diff) > 0.4)
                    {
                        elem3 = Log10(diff);
                        alpha = Pow(10, Floor(elem3)) * 2;
                        addToMargin = Floor(elem1 / alpha) * alpha;

                        comment = tcxcn.pwimw(39443);
                    }

                    comment = comment + tcxcn.pwimw(39438) + diff.ToString() + tcxcn.pwimw(39615) + alpha.ToString();
                }
                else if (!double.IsNaN(upperLimit))
                {
                    // Rounds to floor(|log10 diff|) + 1 decimals; for example, diff 0.05 gives 2
                    // decimals, so 0.4567 becomes 0.46.
                    elem3 = Log10(diff);
                    addToMargin = Round(elem1, (int)Floor(Abs(elem3)) + 1);
                    comment = tcxcn.pwimw(39438) + diff.ToString() + tcxcn.pwimw(39604) + elem3.ToString();
                }

                if (!m_AxisLog)
                {
                    addToMargin = m_Axis.NormReal(addToMargin);
                }
            }

            // A NaN result becomes 0, which happens when upperLimit is NaN and elem1 is not above
            // 10.
            if (double.IsNaN(addToMargin))
            {
                return 0;
            }

            return addToMargin;
        }
    }
}
