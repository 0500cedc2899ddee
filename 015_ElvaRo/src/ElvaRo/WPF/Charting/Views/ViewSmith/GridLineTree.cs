/*
 * Builds and maintains the Smith chart grid as a tree of real and imaginary lines. Property
 * setters only raise dirty flags, and DetermiGridLinePoints rebuilds the grid when those flags are
 * set. It starts from a root value and walks to ever smaller real values, from NextValueCandidate
 * rounded by RoundValue, until a value reaches 0. Each new value becomes a line hung under the
 * newest cross line of the opposite type whose spacing in pixels allows it. UpdateLines then
 * rebuilds arcs where needed and clips every line to the view rectangle in parallel.
 */
using ElvaRo.Common.InternalExtensions;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Extensions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
    class GridLineTree
    {
        /// <summary>
        /// One list per line type, indexed by the type's integer value, with real lines first;
        /// UpdateLines relies on this order.
        /// </summary>
        internal List<GridLine>[] Lines = new List<GridLine>[]
        {
            new List<GridLine>(),
            new List<GridLine>()
        };
        /// <summary>
        /// Index 0 holds the real root; indices 1 and 2 hold imaginary roots of opposite sign.
        /// </summary>
        internal GridLine[] Roots = new GridLine[3]; // Max number of gridlines crossing point.
        /// <summary>
        /// Extra line settings per type, read only by GetCustomGridLines.
        /// </summary>
        internal IList<GridOptionsSmithExtraLine>[] CustomLineSettings = new IList<GridOptionsSmithExtraLine>[2];
        internal AxisSmith m_Axis = null;

        internal GridLineTree(AxisSmith axis, double rootValue = Double.NaN)
        {
            m_Axis = axis;
            Reset(rootValue);
        }

        /// <summary>
        /// Root objects are created once and reused, so their identity survives every regeneration
        /// while the per-type lists are refilled.
        /// </summary>
        internal void Reset(double rootValue)
        {
            foreach (List<GridLine> list in Lines)
            {
                list.Clear();
            }
            for (int i = 0; i < 3; i++) // Realik éss mind a két irányból 1-1 képzades.
            {
                if (Roots[i] == null) Roots[i] = new GridLine(this, i == 0 ? GridLineType.Real : GridLineType.Img, null, Double.NaN, 0);
            }
            Lines[(int)GridLineType.Real].Add(Roots[(int)GridLineType.Real]);
            Lines[(int)GridLineType.Img].Add(Roots[1]);
            Lines[(int)GridLineType.Img].Add(Roots[2]);
            // The imaginary roots get -rootValue and +rootValue, one on each side of the
            // horizontal axis.
            Roots[0].Value = rootValue;
            Roots[1].Value = -rootValue;
            Roots[2].Value = rootValue;
            foreach (GridLine root in Roots)
            {
                root.UpdateArcDefs();
            }
        }
        private double m_dRad = Double.NaN;
        internal double Rad
        {
            get
            {
                return m_dRad;
            }
            set
            {
                // A change in pixel radius alone is enough for DetermiGridLinePoints to rebuild
                // the grid.
                if(m_dRad != value)
                {
                    m_dRad = value;
                    m_bRadChanged = true;
                }
            }
        }
        private double m_dRefValue = Double.NaN;
        internal double RefValue
        {
            get
            {
                return m_dRefValue;
            }
            set
            {
                if(m_dRefValue != value)
                {
                    m_dRefValue = value;
                    // The reference value only affects label text when values are not normalized,
                    // so only then does it require a rebuild.
                    if(!m_bNormedValues)
                    {
                        m_bValuesDirty = true;
                    }
                }
            }
        }
        private double m_dLimitFactor = 2;
        internal double LimitFactor
        {
            get
            {
                return m_dLimitFactor;
            }
            set
            {
                if(m_dLimitFactor != value)
                {
                    m_dLimitFactor = value;
                    m_bValuesDirty = true;
                }
            }
        }
        private double m_dLimitInc = 0;
        internal double LimitInc
        {
            get
            {
                return m_dLimitInc;
            }
            set
            {
                if(m_dLimitInc != value)
                {
                    m_dLimitInc = value;
                    m_bValuesDirty = true;
                }
            }
        }
        private double m_dLimitDistance = 80;
        internal double LimitDistance
        {
            get
            {
                return m_dLimitDistance;
            }
            set
            {
                if(m_dLimitDistance != value)
                {
                    m_dLimitDistance = value;
                    m_bValuesDirty = true;
                }
            }
        }
        /// <summary>
        /// Level gap under which the crossing spacing limit in DetermiGridLinePoints is halved.
        /// </summary>
        private int m_dLimitSkip = 2;
        internal int LimitSkip
        {
            get
            {
                return m_dLimitSkip;
            }
            set
            {
                if(m_dLimitSkip != value)
                {
                    m_dLimitSkip = value;
                    m_bValuesDirty = true;
                }
            }
        }
        private bool m_bClipToCircle = true;
        internal bool ClipToCircle
        {
            get
            {
                return m_bClipToCircle;
            }
            set
            {
                // Marks nothing dirty; the flag is read on every ViewRectOptimizeInternal pass.
                if(m_bClipToCircle != value)
                {
                    m_bClipToCircle = value;
                }
            }
        }
        private bool m_bNormedValues = false;
        internal bool NormedValues
        {
            get
            {
                return m_bNormedValues;
            }
            set
            {
                if(m_bNormedValues != value)
                {
                    m_bNormedValues = value;
                    m_bValuesDirty = true;
                }
            }
        }
        /// <summary>
        /// Builds standalone lines for visible extra settings; they are never added to Lines or
        /// Roots and are rebuilt on each call.
        /// </summary>
        internal List<GridLine> GetCustomGridLines(GridLineType type, RectangleRD rectView)
        {
            List<GridLine> extraGridLines = new List<GridLine>();
            if (CustomLineSettings[type.Int()] != null)
            {
                foreach (GridOptionsSmithExtraLine line in CustomLineSettings[type.Int()])
                {
                    GridLine tmpGl = new GridLine(this, type, null, m_Axis.NormImg(line.Value));
                    // Invisible entries are dropped, so the result can be shorter than the
                    // settings list.
                    if (line.Visible)
                    {
                        tmpGl.CustomOptions = line;
                        tmpGl.UpdateArcDefs();
                        tmpGl.ViewRectOptimizeInternal(rectView);
                        extraGridLines.Add(tmpGl);
                    }
                }
            }
            return extraGridLines;
        }
        internal void InsertChild(GridLine child)
        {
            Lines[child.Type.Int()].Add(child);
        }


        /// <summary>
        /// Flattens both type lists into one index range. With 5 real and 3 imaginary lines, i runs
        /// from 0 to 7, and i = 6 maps to Lines[1][1].
        /// </summary>
        internal void UpdateLines(RectangleRD rectView)
        {
            var changed = DetermiGridLinePoints();
            int count0 = Lines[0].Count;
            int count1 = count0 + Lines[1].Count;
            Parallel.For(0, count1, SM.DefaultParallelOptions, (i) =>
            {
                GridLine gridline = (i < count0) ? Lines[0][i] : (Lines[1][i - count0]);

                // Arcs are only rebuilt after a regeneration; otherwise only clipping is redone.
                if (changed)
                {
                    gridline.UpdateArcDefs();
                }
                if (AllowViewOptimization) gridline.ViewRectOptimizeInternal(rectView);
            });
            
        }        
        
        internal bool AllowViewOptimization = true;
        bool m_bRadChanged = true;
        private bool m_bValuesDirty = true;
        /// <summary>
        /// Returns true only when a full regeneration finished. When the limit distance exceeds the
        /// radius it returns false with only the roots built, and the dirty flags stay set.
        /// </summary>
        internal bool DetermiGridLinePoints()
        {
            if (m_Axis == null) throw new Exception("No axis.");
            if (!(m_bRadChanged || m_bValuesDirty))
            {
                return false;
            }
            // The start is the normalized real value a third of LimitDistance in from the edge,
            // rounded to a whole absolute value.
            double startValue = m_Axis.NormReal(Math.Round(m_Axis.AbsReal(AxisSmithBase.RadToNormReal(m_dLimitDistance / 3, m_dRad))));
            Reset(startValue);

            if (m_dLimitDistance > m_dRad)
            {
                return false;
            }
            double prevValue = startValue;

            int level = 1;
            int dangerBreak = 0;
            while (true)
            {
                string valueStr = "";
                // Candidates shrink toward 0. RoundValue returns 0 for NaN, so either check ending
                // at 0 or below stops the walk.
                double value = NextValueCandidate(startValue);
                if (value <= 0)
                {
                    break;
                }
                value = RoundValue(value, startValue, ref valueStr);
                if (value <= 0)
                {
                    break;
                }
                startValue = value;
                // Values that fail to decrease are counted, and the exception breaks a possibly
                // endless loop.
                if (prevValue <= value)
                {
                    if (dangerBreak++ > 5)
                    {
                        throw new Exception("Processed gridline value did not decrease on grid construction for fifth time. Possible never ending loop situation.");
                    }
                }
                prevValue = value;
                //Find following crosspoints
                for (int i = 1; i >= 0; i--)
                {
                    // For each type, it starts from the newest line of that type and searches the
                    // cross lines of the other type from newest to oldest.
                    int indexToCheck = Lines[i].Count - 1;
                    GridLine derivatedGridLineFromThis = Lines[i][indexToCheck];
                    var crossGridLines = Lines[derivatedGridLineFromThis.Type.InverseInt()];
                    int indexCrossLineToSearch = 0;
                    GridLine crossGridLine = null;
                    RenderingDefinitions.PointFloat crossingPoint = RenderingDefinitions.PointFloat.NaN;
                    for (indexCrossLineToSearch = crossGridLines.Count - 1; indexCrossLineToSearch >= 0; indexCrossLineToSearch--)
                    {
                        crossGridLine = crossGridLines[indexCrossLineToSearch];
                        crossingPoint = crossGridLine.Intersection(value).RDConv();
                        // A root cross line is always accepted.
                        if (crossGridLine.Parent == null) break;
                        // Minimum pixel spacing required at the crossing; with the defaults it is
                        // 80 / 2 - 0 = 40.
                        double factor = ((m_dLimitDistance / m_dLimitFactor) - m_dLimitInc);
                        // Steps back to a line whose parent is at a lower level than the cross
                        // line.
                        while ((derivatedGridLineFromThis.Parent != null) && (derivatedGridLineFromThis.Parent.Level >= crossGridLine.Level))
                        {
                            derivatedGridLineFromThis = Lines[i][--indexToCheck];
                        }
                        if ((derivatedGridLineFromThis.Parent != null) && (derivatedGridLineFromThis.Parent.Level + m_dLimitSkip >= crossGridLine.Level))
                        {
                            // For close levels the base is halved; with the defaults it becomes 20
                            // pixels.
                            factor = ((m_dLimitDistance / m_dLimitFactor) * 0.5) - m_dLimitInc;
                        }
                        RenderingDefinitions.PointFloat Intersect2 = derivatedGridLineFromThis.Intersection(crossGridLine.Value).RDConv();
                        double distance = crossingPoint.DistanceTo(Intersect2);
                        // The first cross line where the new crossing sits closer than factor to
                        // the existing one is accepted.
                        if (distance < factor) break;
                    }
                    // The crossing point in pixels becomes the new line's cut point in chart
                    // units.
                    var newGridLinePoint = crossingPoint.RDConv();
                    m_Axis.m_View.CoordsToUCValue(ref newGridLinePoint);
                    var newGridLine = new GridLine(
                        this,
                        crossGridLine.Type.Inverse(),
                        crossGridLine,
                        value,
                        level
                    );
                    newGridLine.CutPoint = newGridLinePoint.RDConv();
                    newGridLine.ValueStr = valueStr;
                    // A new line under a real line is imaginary. Its arc is built first so that
                    // the mirrored copy also gets valid geometry, and the copy is added as a
                    // second child.
                    if (crossGridLine.Type == GridLineType.Real)
                    {
                        newGridLine.UpdateArcDefs();
                        var inverseChild = crossGridLine.AddInverseChild(newGridLine);
                    }
                    crossGridLine.AddChild(newGridLine);
                }
                // Every value from the walk gets the next level, whichever cross line it hangs
                // under.
                level++;
            }
            // Flags are cleared only after the walk finishes, so an exception leaves them set and
            // the next call starts over.
            m_bRadChanged = false;
            m_bValuesDirty = false;
            return true;
        }

        /// <summary>
        /// Returns the next, smaller, real value that keeps at least LimitDistance pixels of
        /// spacing, both along the axis and where the newest imaginary line meets the edge.
        /// </summary>
        private double NextValueCandidate(double prevValue)
        {
            //Convert the value of the prevoius real value given to radians
            double prevAngle = AxisSmithBase.NormRealToRad(prevValue, m_dRad);
            //Adding the limit distance to the angle so gridlines cannot be formed closer distance than limitdistance
            //That angle is then converted to normedvalue and named as midlimit, so this is the minimum real value we have found.
            double midLimit = AxisSmithBase.RadToNormReal(prevAngle + LimitDistance, m_dRad);
            //Get the imaginary line for getting the minimum limit of where the tangent angle crosses the imaginary gridline circle.
            var guessLine = Lines[1][Math.Max(Lines[1].Count - 1, 0)];

            // The offset is LimitDistance pixels along the label angle of the newest imaginary
            // line. Y is negated because pixel Y runs downward.
            var shadow = RenderingDefinitions.PointFloat.FromAngle(guessLine.CircleAngle.DegToRad(), LimitDistance);
            shadow.Y *= -1;

            RenderingDefinitions.PointFloat guessPointFloat = m_Axis.m_View.UCValueToCoord(guessLine.CirclePoint);
            RenderingDefinitions.PointFloat shadowPoint = guessPointFloat + shadow;
            var pointCoord = m_Axis.CoordToValue(shadowPoint.RDConv(), false);
            double imgLimit = m_Axis.NormImg(pointCoord.ImgValue); // Pixel distance towards where the tangent of real line crosses the imaginary line.

            double minLimit = Math.Max(midLimit, imgLimit);
            return minLimit;
        }

        /// <summary>
        /// Rounds a candidate to a value that is easy to read. The step scale d is the gap from the
        /// value to the point half of LimitDistance further in. A result of 0 signals the caller to
        /// stop.
        /// </summary>
        private double RoundValue(double value, double prevValue, ref string valueStr)
        {
            double value2;
            double roundValue = Double.NaN;
            double valAngle = AxisSmithBase.NormRealToRad(value, m_dRad);
            value2 = AxisSmithBase.RadToNormReal(valAngle + .5 * m_dLimitDistance, m_dRad);

            double tmpVal = value;
            double tmpVal2 = value2;
            if (!m_bNormedValues)
            {
                tmpVal = m_Axis.AbsReal(tmpVal);
                tmpVal2 = m_Axis.AbsReal(tmpVal2);
            }
            double d = Math.Abs(tmpVal - tmpVal2);
            // When the value passes 1 against either value2 or the previous value, the line snaps
            // to the normalized value 1.
            if (((value2 < 1) && (1 < value)) || ((value < 1) && (1 < prevValue)))
            {
                roundValue = (1);
                value = roundValue;
                
                double valueToString = 1;
                if (!m_bNormedValues)
                {
                    tmpVal = m_Axis.AbsReal(value);
                    // The decimal count comes from the gap; for example d = 0.03 gives log -1.52,
                    // so 2 decimals.
                    double Log = Math.Log10(d);
                    valueToString = Math.Round(tmpVal, (int)Math.Floor(Math.Abs(Log)) + 1);
                    if (m_dRefValue >= 10)
                    {
                        if (Log < 0)
                            valueToString = Math.Round(m_dRefValue, (int)Math.Floor(Math.Abs(Log)) + 1);
                        else
                            valueToString = Math.Round(m_dRefValue);
                    }
                    else
                    {
                        valueToString = Math.Round(m_dRefValue, (int)Math.Floor(Math.Abs(Log)) + 1);

                    }
                }
                // Only this branch fills the label text; other lines keep the empty string.
                valueStr = valueStr + valueToString.ToString();
            }
            else
            {
                double valLog = Math.Log10(tmpVal);
                if (valLog > 1)
                {
                    // Values above 10 are floored to a step of 5 × 10^(digits - 2). For example
                    // 237 uses step 50 and gives 200.
                    double splitDist = Math.Pow(10, Math.Floor(valLog - 1)) * 5;
                    roundValue = (Math.Floor(tmpVal / splitDist) * splitDist);
                    double diff = tmpVal - roundValue;
                    double factor = diff / d;
                    // If that cut too far relative to d, a finer step of 2 × 10^floor(log10 d) is
                    // used. For example, with 237 and d = 60, 37 / 60 is over 0.4, so the step is
                    // 20 and the result is 220.
                    if (factor > 0.4)
                    {
                        valLog = Math.Log10(d);
                        splitDist = Math.Pow(10, Math.Floor(valLog)) * 2;
                        roundValue = (Math.Floor(tmpVal / splitDist) * splitDist);
                    }
                }
                else if (!Double.IsNaN(value))
                {
                    // Smaller values are rounded to decimals from d; for example 0.537 with d =
                    // 0.04 gives 0.54.
                    valLog = Math.Log10(Math.Abs(d));
                    roundValue = (Math.Round(tmpVal, (int)Math.Floor(Math.Abs(valLog)) + 1));
                }
                // The rounded absolute value is normalized again, because the caller works in
                // normalized units.
                if (!m_bNormedValues)
                {
                    roundValue = (m_Axis.NormReal((roundValue)));
                }
            }
            // NaN results become 0, which ends the caller's walk.
            if (Double.IsNaN(roundValue)) 
            {
                return 0;
            }
            return roundValue;
        }
    }
}
