/*
 * Builds and refreshes the Smith chart gridlines as a tree of GridLine objects, with real lines in
 * Lines[0] and imaginary lines in Lines[1]. Reset restarts from one real and two mirrored
 * imaginary root lines. DetermiGridLinePoints then adds one level per round: it steps the value by
 * about LimitDistance view units, rounds it, and attaches new lines to the latest line of the
 * other type whose crossing is close enough, or to a root. The tuning properties only mark the
 * tree dirty, so the rebuild waits for the next UpdateLines, which then refreshes arcs and trims
 * every line to the view rectangle in parallel.
 */
using System.Collections.Generic;
using System;
using ElvaRo.WPF.BindableCharting.Axes;
using ElvaRo.RenderingDefinitions;
using System.Threading.Tasks;
using ElvaRo.Common.InternalExtensions;
using ElvaRo.WPF.BindableCharting.Extensions;
using System.Diagnostics;

namespace ElvaRo.WPF.BindableCharting.Views.ViewSmith
{
    using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
    using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;

    #region GridLineTree - class
    internal class GridLineTree
    {
        /// <summary>
        /// Index 0 holds real lines and index 1 imaginary lines, matching GridLineType.Int() as
        /// used by InsertChild.
        /// </summary>
        internal List<GridLine>[] Lines = new List<GridLine>[]
        {
            new List<GridLine>(), new List<GridLine>()
        };

        /// <summary>
        /// Roots[0] is the real root; Roots[1] and Roots[2] are imaginary roots with opposite
        /// values.
        /// </summary>
        internal GridLine[] Roots = new GridLine[3];

        internal AxisSmith m_Axis;
        /// <summary>
        /// Extra lines for each type, indexed like Lines and read by GetCustomGridLines.
        /// </summary>
        internal IList<GridOptionsSmithExtraLine>[] CustomLineSettings = new IList<GridOptionsSmithExtraLine>[2];

        internal GridLineTree(AxisSmith axis, double rootValue = double.NaN)
        {
            m_Axis = axis;
            Reset(rootValue);
        }

        /// <summary>
        /// Clears both lists and reuses the root objects created on the first call. Roots are
        /// re-added before their values are set, and UpdateArcDefs does work only for roots that
        /// are dirty, for example after a value change.
        /// </summary>
        internal void Reset(double rootValue)
        {
            foreach (var list in Lines)
            {
                list.Clear();
            }

            for (int i = 0; i < Roots.Length; i++)
            {
                if (Roots[i] == null)
                {
                    Roots[i] = new GridLine(this, i == 0 ? GridLineType.Real : GridLineType.Img, null, double.NaN, 0);
                }
            }

            Lines[0].Add(Roots[0]);
            Lines[1].Add(Roots[1]);
            Lines[1].Add(Roots[2]);


            Roots[0].Value = rootValue;
            // rootValue 2 gives imaginary roots of -2 and 2.
            Roots[1].Value = -rootValue;
            Roots[2].Value = rootValue;

            foreach (var gridLine in Roots)
            {
                gridLine.UpdateArcDefs();
            }
        }

        private double m_dRad = double.NaN;
        private double m_dRefValue = double.NaN;
        private bool m_bRadChanged = true;

        /// <summary>
        /// With these defaults, lines aim for 80 view units apart, and a crossing must come within
        /// 80 / 2 = 40 units of an earlier one.
        /// </summary>
        private double m_dLimitFactor = 2;
        private double m_dLimitInc;
        private double m_dLimitDistance = 80;
        private int m_dLimitSkip = 2;

        private bool m_bClipToCircle = true;
        private bool m_bNormedValues = false;

        private bool m_bValuesDirty = true;

        internal bool AllowViewOptimization = true;

        /// <summary>
        /// Scale from unit-circle radii to view units, as used in ViewRectOptimizeInternal; a
        /// change forces a rebuild.
        /// </summary>
        internal double Rad
        {
            get { return m_dRad; }
            set
            {
                if (m_dRad != value)
                {
                    m_dRad = value;
                    m_bRadChanged = true;
                }
            }
        }
        /// <summary>
        /// Only RoundValue's label for non-normalized values reads it, so it invalidates the tree
        /// only in that mode.
        /// </summary>
        internal double RefValue
        {
            get { return m_dRefValue; }
            set
            {
                if (m_dRefValue != value)
                {
                    m_dRefValue = value;
                    if (!m_bNormedValues)
                    {
                        m_bValuesDirty = true;
                    }
                }
            }
        }
        internal double LimitFactor
        {
            get { return m_dLimitFactor; }
            set
            {
                if (m_dLimitFactor != value)
                {
                    m_dLimitFactor = value;
                    m_bValuesDirty = true;
                }
            }
        }
        internal double LimitInc
        {
            get { return m_dLimitInc; }
            set
            {
                if (m_dLimitInc != value)
                {
                    m_dLimitInc = value;
                    m_bValuesDirty = true;
                }
            }
        }
        internal double LimitDistance
        {
            get { return m_dLimitDistance; }
            set
            {
                if (m_dLimitDistance != value)
                {
                    m_dLimitDistance = value;
                    m_bValuesDirty = true;
                }
            }
        }
        internal int LimitSkip
        {
            get { return m_dLimitSkip; }
            set
            {
                if (m_dLimitSkip != value)
                {
                    m_dLimitSkip = value;
                    m_bValuesDirty = true;
                }
            }
        }
        /// <summary>
        /// Read only by ViewRectOptimizeInternal, which runs on each UpdateLines, so it does not
        /// mark the tree dirty.
        /// </summary>
        internal bool ClipToCircle
        {
            get { return m_bClipToCircle; }
            set
            {
                if (m_bClipToCircle != value)
                {
                    m_bClipToCircle = value;
                }
            }
        }
        internal bool NormedValues
        {
            get { return m_bNormedValues; }
            set
            {
                if (m_bNormedValues != value)
                {
                    m_bNormedValues = value;
                    m_bValuesDirty = true;
                }
            }
        }

        /// <summary>
        /// Builds standalone lines from the extra-line settings for one type. They have no parent,
        /// so their cut point is (1,0), and they are never inserted into Lines, so each call builds
        /// them anew. Invisible entries are skipped, and a type without settings yields an empty
        /// list.
        /// </summary>
        internal List<GridLine> GetCustomGridLines(GridLineType type, RectangleRD rectView)
        {
            var ret = new List<GridLine>();
            if (CustomLineSettings[type.Int()] != null)
            {
                foreach (var extraGridline in CustomLineSettings[type.Int()] ?? EmptyList<GridOptionsSmithExtraLine>.Value)
                {
                    var gridLine = new GridLine(this, type, null, m_Axis.NormImg(extraGridline.Value));
                    if (extraGridline.Visible)
                    {
                        gridLine.CustomOptions = extraGridline;
                        gridLine.UpdateArcDefs();
                        gridLine.ViewRectOptimizeInternal(rectView);
                        ret.Add(gridLine);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Adds gridLine to tree
        /// </summary>
        internal void InsertChild(GridLine child)
        {
            Lines[child.Type.Int()].Add(child);
        }

        /// <summary>
        /// Rebuilds the tree if it is dirty, then processes both lists as one index range in
        /// parallel: with 3 real and 4 imaginary lines, i = 5 maps to Lines[1][2]. Arcs are
        /// refreshed only after a rebuild.
        /// </summary>
        internal void UpdateLines(RectangleRD rectView)
        {
            bool Changed = DetermiGridLinePoints();

            int countA = Lines[0].Count;
            int countTotal = countA + Lines[1].Count;
            Parallel.For(0, countTotal, SM.DefaultParallelOptions, (i) =>
            {
                GridLine g = (i < countA) ? Lines[0][i] : Lines[1][i - countA];
                if (Changed) g.UpdateArcDefs();
                if (AllowViewOptimization) g.ViewRectOptimizeInternal(rectView);
            });
        }

        /// <summary>
        /// Returns true only when the tree was rebuilt with lines beyond the roots.
        /// </summary>
        internal bool DetermiGridLinePoints()
        {
            if (m_Axis == null)
            {
                throw new Exception("No axis.");
            }

            if (!m_bRadChanged && !m_bValuesDirty)
            {
                return false; // Nothing changed, don't update
            }

            // Calculate root value based on radius
            double totalValue = m_Axis.NormReal(Math.Round(
                m_Axis.AbsReal(AxisSmithBase.RadToNormReal((m_dLimitDistance / 3), m_dRad))));

            // The root value is the real value for a third of LimitDistance at the current radius,
            // rounded to a whole number in absolute units and then normalized again.
            Reset(totalValue);

            // Distance is larger than radius, no need for other gridlines
            if (m_dLimitDistance > m_dRad)
            {
                // Returning here leaves the dirty flags set, so each call repeats the reset until
                // Rad reaches LimitDistance; Reset has already refreshed the roots' arcs.
                return false;
            }

            double prevValue = totalValue;
            int Level = 1;
            int potentialIssues = 0;

            // Each round produces one level: a new value is picked and rounded, then one imaginary
            // line with its mirror and one real line are added with that value.
            while (true)
            {
                // Calculate next value and round it
                string valueStr = "";
                double nextValue = NextValueCandidate(totalValue);

                // There is no next value candidate
                if (nextValue <= 0)
                {
                    break;
                }

                // Next value candidate has been calculated. Round it.
                totalValue = RoundValue(nextValue, totalValue, ref valueStr);

                // Rounding gave no usable value
                if (totalValue <= 0)
                {
                    break;
                }

                // Rounded valued did not decrease
                if (prevValue <= totalValue)
                {
                    // Non-decreasing rounds are counted over the whole build, not only consecutive
                    // ones, and enough of them abort the build with an exception.
                    if (potentialIssues++ > 5)
                    {
                        throw new Exception("Processed gridline value did not decrease" +
                            " on grid construction for fifth time. Possible never ending loop situation.");
                    }
                }

                prevValue = totalValue;

                // j = 1 adds the imaginary line first, parented to a real line; j = 0 then adds
                // the real line, parented to an imaginary line.
                for (int j = 1; j >= 0; j--)
                {
                    int currIndexTop = Lines[j].Count - 1;
                    GridLine firstGridLine = Lines[j][currIndexTop];
                    var sourceList = Lines[firstGridLine.Type.InverseInt()];

                    int i = 0;
                    GridLine gridLine = null;
                    PointFloat cutPoint = PointFloat.NaN;

                    // go trough previous lines backwards
                    for (i = sourceList.Count - 1; i >= 0; i--)
                    {
                        gridLine = sourceList[i];
                        cutPoint = gridLine.Intersection(totalValue).RDConv();

                        // Parent is the "source"
                        if (gridLine.Parent == null)
                        {
                            // A root always accepts the new line, so the search never runs past a
                            // root.
                            break;
                        }

                        // With the defaults this gives 80 / 2 - 0 = 40 view units.
                        double neededDist = (m_dLimitDistance / m_dLimitFactor) - m_dLimitInc;

                        // Seek the latest line that is in the same level or less than
                        // the original grid line.
                        while (firstGridLine.Parent != null && firstGridLine.Parent.Level >= gridLine.Level)
                        {
                            // Steps back to the latest line of type j whose parent sits on a lower
                            // level than the candidate parent.
                            firstGridLine = Lines[j][--currIndexTop];
                        }

                        if (firstGridLine.Parent != null &&
                            firstGridLine.Parent.Level + m_dLimitSkip >= gridLine.Level)
                        {
                            // When that parent's level plus LimitSkip reaches the candidate's
                            // level, the distance is halved: 80 / 2 * 0.5 - 0 = 20 with the
                            // defaults.
                            neededDist = (m_dLimitDistance / m_dLimitFactor) * 0.5 - m_dLimitInc;
                        }

                        PointFloat curr = firstGridLine.Intersection(gridLine.Value).RDConv();
                        // The candidate is accepted when the new crossing lies within the needed
                        // distance of the crossing that the earlier line makes with it.
                        if (cutPoint.DistanceTo(curr) < neededDist)
                        {
                            break;
                        }
                    }

                    var cutPointUC = cutPoint.RDConv();
                    // Cut points are stored as unit values, while Intersection returns view
                    // coordinates.
                    m_Axis.m_View.CoordsToUCValue(ref cutPointUC, false);

                    var newLine = new GridLine(this, gridLine.Type.Inverse(), gridLine, totalValue, Level);
                    newLine.CutPoint = cutPointUC.RDConv();
                    newLine.ValueStr = valueStr;

                    if (gridLine.Type == GridLineType.Real)
                    {
                        // The mirror is made from the computed geometry, so the arc must be built
                        // before the inverse child is created.
                        newLine.UpdateArcDefs();

                        gridLine.AddInverseChild(newLine);
                    }
                    gridLine.AddChild(newLine);
                }
                Level = Level + 1;
            }

            m_bRadChanged = false;
            m_bValuesDirty = false;
            return true;
        }

        /// <summary>
        /// Returns the larger of two candidates. The first is the real value whose circle radius is
        /// LimitDistance larger than the current one. The second is the imaginary value reached by
        /// stepping LimitDistance from the latest imaginary line's CirclePoint along its
        /// CircleAngle.
        /// </summary>
        private double NextValueCandidate(double prevValue)
        {
            // MEMO: If there is numerical inaccuracy problems, it may have 
            // effect already here! If gridlines are calculated with float
            // point differences by tiny bit, these issues might be visible too!

            // Value increased by distance as rad is increased by
            double firstValue = AxisSmithBase.RadToNormReal(
                AxisSmithBase.NormRealToRad(prevValue, m_dRad) + m_dLimitDistance, m_dRad);

            // cPoint now equals to m_dLimitDistance left / right from current point.
            GridLine latest = Lines[1][Math.Max(Lines[1].Count - 1, 0)];
            // After Reset, Lines[1] holds at least the two imaginary roots, so it is never empty
            // here.
            PointFloat tapNeedlePoint = PointFloat.FromAngle(latest.CircleAngle.DegToRad(), m_dLimitDistance);
            tapNeedlePoint.Y *= -1;
            PointFloat cPoint = m_Axis.m_View.UCValueToCoord(latest.CirclePoint, false) + tapNeedlePoint;
            double secondValue = m_Axis.NormImg(m_Axis.CoordToValue(cPoint.RDConv(), false).ImgValue);

            // Limit is closer
            return Math.Max(firstValue, secondValue);
        }

        /// <summary>
        /// Rounds a candidate value so gridlines land on short numbers. valueDiff, the value span
        /// of half a LimitDistance step, sets the rounding granularity, and a result of 0 tells the
        /// caller there is no usable value.
        /// </summary>
        private double RoundValue(double value, double prevValue, ref string valueStr)
        {
            double totalValue = double.NaN;

            string issueHandlingStr = "";
            double firstValueNormed = AxisSmithBase.RadToNormReal(
                AxisSmithBase.NormRealToRad(value, m_dRad) + 0.5 * m_dLimitDistance, m_dRad);

            double nValue = value;
            double n2Value = firstValueNormed;

            if (m_bNormedValues == false)
            {
                nValue = m_Axis.AbsReal(nValue);
                n2Value = m_Axis.AbsReal(n2Value);
            }

            double valueDiff = Math.Abs(nValue - n2Value);

            // When the half step from the candidate crosses below 1, or the candidate falls below
            // 1 while the previous value was above it, the line snaps to exactly 1. Only this
            // branch writes a label into valueStr.
            if ((firstValueNormed < 1 && 1 < value) ||
                (value < 1 && 1 < prevValue))
            {
                double x = 1;
                value = x;

                totalValue = x;

                double refValue = x;
                if (m_bNormedValues == false)
                {
                    nValue = m_Axis.AbsReal(value);
                    double log10 = Math.Log10(valueDiff);

                    // The decimal count comes from the span: valueDiff 0.03 gives log10 of about
                    // -1.52, so 1 + 1 = 2 decimals.
                    refValue = Math.Round(nValue, ((int)Math.Floor(Math.Abs(log10))) + 1);

                    // From a RefValue of 10 upward, a span of 1 or more rounds the label to a
                    // whole number.
                    if (m_dRefValue >= 10)
                    {
                        if (log10 < 0)
                        {
                            refValue = Math.Round(m_dRefValue, ((int)Math.Floor(Math.Abs(log10))) + 1);
                        }
                        else
                        {
                            refValue = Math.Round(m_dRefValue);
                        }
                    }
                    else
                    {
                        refValue = Math.Round(m_dRefValue, ((int)Math.Floor(Math.Abs(log10))) + 1);
                    }
                }

                valueStr += refValue.ToString();
            }
            else
            {
                double log10 = Math.Log10(nValue);
                // Above 10, values are floored to multiples of 5 * 10^floor(log10 - 1): 237 gives
                // a divider of 50 and a result of 200.
                if (log10 > 1)
                {
                    double divider = Math.Pow(10, Math.Floor(log10 - 1)) * 5;
                    totalValue = (Math.Floor(nValue / divider)) * divider;

                    // If flooring dropped more than 0.4 of the span, a finer divider of 2 *
                    // 10^floor(log10(span)) is used: with span 60, 37 / 60 > 0.4, so the divider
                    // is 20 and the result 220.
                    if ((nValue - totalValue) / valueDiff > 0.4)
                    {
                        log10 = Math.Log10(valueDiff);
                        divider = Math.Pow(10, Math.Floor(log10)) * 2;
                        totalValue = (Math.Floor(nValue / divider)) * divider;
                        issueHandlingStr = " FOOO | ";
                        Debug.WriteLine("Used additional gridlines.");
                    }
                    issueHandlingStr += "  ||Diff: " + valueDiff +
                        " |Div:  " + divider;
                }
                else if (!double.IsNaN(value))
                {
                    log10 = Math.Log10(valueDiff);
                    // Values up to 10 are rounded to decimals taken from the span; 0.4567 with
                    // span 0.03 gives 0.46.
                    totalValue = Math.Round(nValue, ((int)Math.Floor(Math.Abs(log10))) + 1);
                    issueHandlingStr = "  ||Diff: " + valueDiff + " | " + log10;
                }

                // Rounding happened in absolute units, so the result is normalized again.
                if (m_bNormedValues == false)
                    totalValue = m_Axis.NormReal(totalValue);
            }

            if (double.IsNaN(totalValue))
            {
                // NaN, for example from a NaN input, becomes 0, which makes the caller stop
                // building.
                return 0;
            }
            return totalValue;
        }
    }
    #endregion  // GridLineTree - class
}
