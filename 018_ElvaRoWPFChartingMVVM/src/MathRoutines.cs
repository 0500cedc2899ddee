// MathRoutines. The series point type is PointDouble2D.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ElvaRo.WPF.ChartingMVVM.Extensions;
using ElvaRo.RenderingDefinitions;
using SharpDX;
using ElvaRo.Common.InternalExtensions;
using Vector3 = SharpDX.Vector3;
using Asserts = ElvaRo.WPF.ChartingMVVM.Debug.Assert; // the Debug/Assert helper
using Ray = SharpDX.Ray;

namespace ElvaRo.WPF.ChartingMVVM
{
  /// <summary>
  /// Math routines
  /// </summary>
  [Description("Math routines")]
  public class MathRoutines
  {      
        #region fields
        /// <summary>
        /// PI/2 as float.
        /// </summary>
        const float cfPI_Per2 = (float)( Math.PI / 2 );
        /// <summary>
        /// PI/2 as double.
        /// </summary>
        const double cdPI_Per2 = Math.PI / 2.0;

        /// <summary>
        /// Epsilon for matrix space
        /// </summary>
        static readonly float m_fCompareEpsilon = 1e-12f;

        /// <summary>
        /// Epsilon for matrix space
        /// </summary>
        static readonly double m_dCompareEpsilon = 1e-12;
        #endregion

        /// <summary>
        /// F0 prints whole degrees and grads, and F2 prints radians with two decimals. All three
        /// use the current culture.
        /// </summary>
        private static string degreeFormat = "F0";
        private static string gradFormat = "F0";
        private static string radianFormat = "F2";



        /// <summary>
        /// Convert double value to nearest integer. The fast way.
        /// </summary>
        /// <param name="x">Value which is to be rounded.</param>
        [Description("Convert double value to nearest integer. The fast way.")]
        public static int RoundToInt(double x)
        {
        // The value is clamped before the cast, because the cast of an out-of-range value does not
        // saturate.
        if (x > int.MaxValue) return int.MaxValue;
        else if (x < int.MinValue) return int.MinValue;

                if (x < 0)
                        {
                        // The cast truncates toward zero, so 0.5 is subtracted for negatives.
                        // Halves therefore round away from zero, for example -2.5 gives -3 and 2.5
                        // gives 3.
                        return (int) (x - 0.5);
                        }
      
        else 
                {
                return (int)( x + 0.5 );
                }

          }

        /// <summary>
        /// Convert float value to nearest integer. The fast way.
        /// </summary>
        /// <param name="x">Value which is to be rounded.</param>
        [Description("Convert float value to nearest integer. The fast way.")]
        public static int RoundToInt(float x)
        {
          // Same clamping as the double overload.
          if (x > int.MaxValue) return int.MaxValue;
          else if (x < int.MinValue) return int.MinValue;
          if (x < 0)
          {
            // Truncation toward zero again. -1.5f gives -2.
            return (int)( x - 0.5f );
          }
          else
          {
            return (int)( x + 0.5f );
          }
        }


        /// <summary>
        /// Self-explanatory.
        /// </summary>
        /// <param name="array">Self-explanatory.</param>
        /// <param name="value">Self-explanatory.</param>
        public static void ReplaceNaNs(double[] array, double value)
        {
          int count = array.Length;
          for (int i=0; i<count; i++)
          {
            if (Double.IsNaN(array[i]))
              array[i] = value;
          }
        }

      public static void ReplaceNaNs(float[] array, float value)
      {
          int count = array.Length;
          for (int i = 0; i < count; i++)
          {
              if (Single.IsNaN(array[i]))
                  array[i] = value;
          }
      }

      /// <summary>
      /// Convert degree to radian.
      /// </summary>
      /// <param name="value">Value in degrees.</param>
      /// <returns>Value in radians.</returns>
      [Description("Convert degree to radian.")]
      public static double DegreesAsRadians(double value)
      {
        return Math.PI * value / 180.0;
      }

      public static double GradsAsRadians(double value)
      {
        return Math.PI * value / 200.0;
      }

      public static double RadiansAsDegrees(double value)
      {
        return 180.0 * value / Math.PI;
      }

      public static double RadiansAsGrads(double value)
      {
        return 200.0 * value / Math.PI;
      }

      internal static bool PointsInsideCircle(RenderingDefinitions.PointFloat[] points, RenderingDefinitions.PointFloat center, float radius)
      {
        double r2;
        r2 = radius * radius;
        foreach (var c in points)
        {
          // Each point is compared with the squared radius. A point exactly on the circle passes
          // both this test and the outside test. An empty array returns true.
          if (center.DistanceCbSquareTo(c) > r2)
            return false;
        }
        return true;
      }

      internal static bool PointsOutsideCircle(RenderingDefinitions.PointFloat[] points, RenderingDefinitions.PointFloat center, float radius)
      {
        double r2;
        r2 = radius * radius;
        foreach (var c in points)
        {
          // Here a point strictly closer than the radius fails the test.
          if (center.DistanceCbSquareTo(c) < r2)
            return false;
        }
        return true;
      }

      /// <summary>
      /// Self-explanatory.
      /// </summary>
      /// <param name="value">Self-explanatory.</param>      
      /// <returns>Self-explanatory.</returns>
      public static string RadiansAsDegreesString(double value)
      {
        return (180.0 * value / Math.PI).ToString(degreeFormat);
      }

      /// <summary>
      /// Self-explanatory.
      /// </summary>
      /// <param name="value">Self-explanatory.</param>      
      /// <returns>Self-explanatory.</returns>
      public static string RadiansAsGradsString(double value)
      {
        return (200.0 * value / Math.PI).ToString(gradFormat);
      }

      /// <summary>
      /// Self-explanatory.
      /// </summary>
      /// <param name="value">Self-explanatory.</param>      
      /// <returns>Self-explanatory.</returns>      
      public static string RadiansAsString(double value)
      {
        return value.ToString(radianFormat);
      }

        /// <summary>
        /// Fills a 2xN or 3xN givend points matrix with calculated x,y(,z) coordinates of a
        /// turning and turning circle following the polar equations of a hypotrochoid.
        /// 
        /// Called when the PreparePointData procedure is called with data type 'Hypotrochoid'.
        /// </summary>
        /// <param name="counter">Index for last point + 1 in the matrix</param>
        /// <param name="iStep">Coordinate increment, defined by the delivered point amount (0-1).
        ///     The peak value is 0.05 (random for this data type).</param>
        /// <param name="points">2xN or 3xN matrix array, N being the wanted point amount</param>
        public static void Hypotrochoid(int counter, double iStep, double[,] points,
      double _xMax, double _yMax, double _yMin, double _xMin, int _iDeliveredPoints)
        {
            _Hypotrochoid(counter, iStep, points, _xMax, _yMax, _yMin, _xMin, _iDeliveredPoints);
        }
        private static void _Hypotrochoid(int counter, double iStep, double[,] points,
      double _xMax, double _yMax, double _yMin, double _xMin, int _iDeliveredPoints)
        {
            double w = (_xMax - _xMin) / 10;
            double h = (_yMax - _yMin) / 10;
            double centerX = 5 * w;
            double centerY = 5 * h;

            double R = 5;
            double r = 7;
            double d = 2.2;
            for (int i = 0; i < counter; i++)
            {
                // i + _iDeliveredPoints continues the angle where the earlier batch stopped, so
                // successive calls extend one curve.
                double fAng = 2 * Math.PI * (i + _iDeliveredPoints) * iStep * 7;
                // The unscaled curve stays within |R - r| + d = 4.2 units of its center. Those
                // units are tenths of the X and Y spans.
                points[i, 0] = ((R - r) * Math.Cos(fAng) + d * Math.Cos((R / r - 1) * fAng)) * w + centerX;
                points[i, 1] = ((R - r) * Math.Sin(fAng) - d * Math.Sin((R / r - 1) * fAng)) * h + centerY;
            }
        }

        /// <summary>
        /// Fills a 2xN or 3xN givend points matrix with calculated x,y(,z) coordinates  by
        /// following known (nameless) polar equations.
        /// 
        /// Called when the PreparePointData procedure is called with data type 'MysteryCurve'.
        /// </summary>
        /// <param name="counter">Index for last point + 1 in the matrix</param>
        /// <param name="iStep">Coordinate increment, defined by the delivered point amount (0-1).
        ///     The peak value is 0.05 (random for this data type).</param>
        /// <param name="points">2xN or 3xN matrix array, N being the wanted point amount</param>
        public static void MysteryCurve(int counter, double iStep, double[,] points,
      double _xMax, double _yMax, double _yMin, double _xMin, int _iDeliveredPoints)
        {
            _MysteryCurve(counter, iStep, points, _xMax, _yMax, _yMin, _xMin, _iDeliveredPoints);
        }
        private static void _MysteryCurve(int counter, double iStep, double[,] points,
      double _xMax, double _yMax, double _yMin, double _xMin, int _iDeliveredPoints)
        {
            double w = (_xMax - _xMin) / 4, h = (_yMax - _yMin) / 4;
            double tr_x = 2 * w, tr_y = 2 * h;
            for (int i = 0; i < counter; i++)
            {
                // Points already delivered are counted, so repeated calls continue the curve
                // rather than restart it.
                double fAng = 2 * Math.PI * (i + _iDeliveredPoints) * iStep;
                // The three terms add up to at most 1 + 1/2 + 1/3 = 11/6. The curve therefore
                // spans about ±11/6 quarter-widths around the middle of the range.
                points[i, 0] = (Math.Cos(fAng) + Math.Cos(6 * fAng) / 2 + Math.Sin(14 * fAng) / 3) * w + tr_x;
                points[i, 1] = (Math.Sin(fAng) + Math.Sin(6 * fAng) / 2 + Math.Cos(14 * fAng) / 3) * h + tr_y;
            }
        }

        /// <summary>
        /// Difference between angles in given degrees. Result is always on a range from 0 to 180.
        /// </summary>
        public static double AngleDiffDeg(double angleDeg1, double angleDeg2)
        {
          return AngleDiff(360, angleDeg1, angleDeg2);
        }

        /// <summary>
        /// Difference between angles in given radians. Result is always on a range from 0 to PI.
        /// </summary>
        public static double AngleDiffRad(double angleRad1, double angleRad2)
        {
          return AngleDiff(2 * Math.PI, angleRad1, angleRad2);
        }

        internal static double AngleDiff(double range, double angle1, double angle2)
        {
          double result = AngleInFirstFullCircle(range, (angle1 - angle2));
          // The raw difference is folded onto the shorter way round the circle, so the result lies
          // between 0 and half the range. For example, 350 and 10 degrees give 340, and min(340,
          // 20) = 20.
          return Math.Min(result, range - result);
        }

        /// <summary>
        /// Calculates factors gradient and coefficient by linear minimal least square score for
        /// solution line coefficients a*x+b=y.
        /// </summary>
        public static bool LinearFitSolveFactors(double[] x, double[] y, out double gradient, out double coefficient)
        {
          gradient = 0;
          coefficient = 0;
          if (x == null || y == null) return false;
          double n = x.Length;
          // At least two points are needed, and x and y must have equal length. On failure both
          // outputs are 0.
          if (n < 2 || x.Length != y.Length) return false;
          double xSum = 0, ySum = 0, xySum = 0, x2Sum = 0, ysSum;
          for (int i = 0; i < n; i++)
          {
            double xCurr = x[i], yCurr = y[i];
            xSum = xSum + xCurr;
            ySum = ySum + yCurr;
            xySum = xySum + xCurr * yCurr;
            x2Sum = x2Sum + xCurr * xCurr;
          }
          // The denominator is n*sum(x^2) - (sum x)^2. It is zero when every x is equal, and false
          // is returned then because no line fits. For example, x {1,2,3} and y {2,4,6} give 42 -
          // 36 = 6, m = (84 - 72) / 6 = 2 and b = 0.
          ysSum = n * x2Sum - xSum * xSum;
          if (ysSum == 0)
            return false;
          double m = (n * xySum - xSum * ySum) / ysSum;
          double b = (ySum - m * xSum) / n;
          gradient = m;
          coefficient = b;
          return true;
        }

        public static double[] LinearRegression(double[] xInFactorization, double[] yInFactorization, double[] xValuesToFit)
        {
          double a, b;
          // null is returned when the factors cannot be solved or there are no x values to
          // evaluate.
          if (!LinearFitSolveFactors(xInFactorization, yInFactorization, out a, out b)) return null;
          if (xValuesToFit == null) return null;
          int n = xValuesToFit.Length;
          double[] yFit = new double[n];
          for (int i = 0; i < n; i++)
            yFit[i] = a * xValuesToFit[i] + b;
          return yFit;
        }

        public static double[] PolynomialRegression(double[] xInFactorization, double[] yInFactorization, double[] xValuesToFit, int order)
        {
          // Orders below 1 yield null without building a regression.
          if (order < 1) return null;
          Maps.PolynomialFit pf = new ElvaRo.WPF.ChartingMVVM.Maps.PolynomialFit(xInFactorization, yInFactorization, order);
          return pf.CalcInterpolationValue(xValuesToFit);
        }

        public static double[] PolynomialRegression(double[] xInFactorization, double[] yInFactorization, double[] xValuesToFit, int order, out double[] factors)
        {
          // factors stays null whenever null is returned early.
          factors = null;
          if (order < 1) return null;
          Maps.PolynomialFit pf = new ElvaRo.WPF.ChartingMVVM.Maps.PolynomialFit(xInFactorization, yInFactorization, order);
          factors = pf.MK;
          return pf.CalcInterpolationValue(xValuesToFit);
        }

        public static double StandardDeviation(double[] values)
        {
          // Null or empty input yields 0 rather than throwing.
          if (values == null || values.Length == 0) return 0.0;
          int n = values.Length;
          double sum = 0, mean, dev;
          for (int i = 0; i < n; i++)
            sum += values[i];
          mean = sum / n;
          dev = 0;
          for (int i = 0; i < n; i++)
            dev += (values[i] - mean)*(values[i] - mean);
          // This divides by n, not n - 1, so it is the population deviation. For example, {1, 3}
          // gives mean 2, squared deviation sum 2, and sqrt(2/2) = 1.
          return Math.Sqrt(dev / n); ;
        }

        internal static bool FirstRectLineIntersection(RenderingDefinitions.PointFloat[] corners, RenderingDefinitions.PointFloat from, RenderingDefinitions.PointFloat to, out RenderingDefinitions.PointFloat intersectionPoint, out int[] indexes)
        {
          // Exactly four corners are required, and they are treated as a closed loop.
          if (corners.Length != 4) throw new ArgumentException("Too few corners defined");
          return FirstLinesetIntersections(corners, from, to, out intersectionPoint, out indexes, true);
        }

        internal static bool FirstLinesetIntersections(RenderingDefinitions.PointFloat[] linesetPoints, RenderingDefinitions.PointFloat from, RenderingDefinitions.PointFloat to, out RenderingDefinitions.PointFloat intersectionPoint, out int[] indexes, bool ConnectLastToFirst = false)
        {
          int n = linesetPoints.Length;
          intersectionPoint = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
          if (n < 2)
            throw new ArgumentException("At least two points required for lineset intersection calculation. ");
          // When closing, the extra segment runs from the last point back to point 0, and k wraps
          // only on that iteration.
          int connectCount = ConnectLastToFirst?n:n-1;
          for (int i = 0; i < connectCount; i++)
          {
            int k= i == n - 1? 0 : i + 1;
            if (LineIntersection(linesetPoints[i], linesetPoints[k], from, to, out intersectionPoint))
            {
              indexes = new int[] { i, k };
              return true;
            }
          }
          // On a miss, indexes is empty rather than null.
          indexes = new  int[0];
          return false;
        }


        internal static List<RenderingDefinitions.PointFloat> AlignedRectLineIntersections_old(RectangleRD Rect, RenderingDefinitions.PointFloat StartPoint, RenderingDefinitions.PointFloat EndPoint)
        {
          var rect = Rect.Corners(true);
          return LinesetIntersections(StartPoint, EndPoint, rect);
        }

        internal static List<RenderingDefinitions.PointFloat> LinesetIntersections(RenderingDefinitions.PointFloat StartPoint, RenderingDefinitions.PointFloat EndPoint, RenderingDefinitions.PointFloat[] segmentPoints)
        {
          // The points form an open chain of count segments. The last point is not joined back to
          // the first.
          int count = segmentPoints.Length-1;
          RenderingDefinitions.PointFloat intersection;
          List<RenderingDefinitions.PointFloat> intersections = new List<RenderingDefinitions.PointFloat>();
          for (int i = 0; i < count; i++)
          {
            // A hit must pass both the exact parameter test and the tolerant bounds test.
            // Duplicates, such as a crossing at a shared vertex, are kept once.
            if (LineIntersection(StartPoint, EndPoint, segmentPoints[i], segmentPoints[i + 1], out intersection))
              if (CheckIntersectionIsWithinEndPoints(StartPoint, EndPoint, segmentPoints[i], segmentPoints[i + 1], intersection))
                if(!intersections.Contains(intersection))intersections.Add(intersection);
          }
          return intersections;
        }

        /// <summary>
        /// rect.Y must be &lt; rect.Bottom, and rect.X must be &lt; rect.Right
        /// </summary>
        internal static List<RenderingDefinitions.PointFloat> AlignedRectLineIntersections(RectangleRD rect, RenderingDefinitions.PointFloat startPoint, RenderingDefinitions.PointFloat endPoint)
        {
          // Capacity 2 reflects the usual case. A segment through a rectangle crosses its border
          // at most twice unless it runs along an edge.
          List<RenderingDefinitions.PointFloat> pts = new List<RenderingDefinitions.PointFloat>(2);
          // The early exit applies when both ends lie beyond the same edge, or both lie inside the
          // rectangle. In either case the segment cannot cross the border.
          if (startPoint.X < rect.X && endPoint.X < rect.X ||
            startPoint.Y < rect.Y && endPoint.Y < rect.Y ||
            rect.Right < startPoint.X && rect.Right < endPoint.X ||
            rect.Bottom < startPoint.Y && rect.Bottom < endPoint.Y ||
            rect.Contains(startPoint) && rect.Contains(endPoint))
            return pts;
          RenderingDefinitions.PointFloat intersection;
          RenderingDefinitions.PointFloat ptStart = new RenderingDefinitions.PointFloat(rect.X, rect.Y), ptEnd = new RenderingDefinitions.PointFloat(rect.Right, rect.Y);
          bool intersects = false;

          if (LineIntersection(startPoint, endPoint, ptStart, ptEnd, out intersection))
          {
            pts.Add(intersection);
            intersects = true;
          }
          // The same two points are reused for the bottom edge.
          ptStart.Y = rect.Bottom;
          ptEnd.Y = rect.Bottom;
          if (LineIntersection(startPoint, endPoint, ptStart, ptEnd, out intersection))
          {
            pts.Add(intersection);
            intersects = true;
          }
          // This reshapes the points into the left edge, from (X, Y) to (X, Bottom).
          ptStart.Y = rect.Y; ptEnd.X = rect.X;
          if (LineIntersection(startPoint, endPoint, ptStart, ptEnd, out intersection))
          {
            // A corner hit was already found on a horizontal edge, so it is skipped here to avoid
            // listing it twice.
            if (!intersects || !pts.Contains(intersection))
            {
              pts.Add(intersection);
              intersects = true;
            }
          }
          // Right edge, from (Right, Y) to (Right, Bottom).
          ptStart.X = rect.Right; ptEnd.X = rect.Right;
          if (LineIntersection(startPoint, endPoint, ptStart, ptEnd, out intersection))
          {
            if (!intersects || !pts.Contains(intersection))
            {
              pts.Add(intersection);
            }
          }
          return pts;
        }

        /// <summary>
        /// Rect.Right must be > rect.X and rect.Bottom must be > rect.Y
        /// </summary>
        internal static List<RenderingDefinitions.PointFloat> AlignedRectCircleIntersections(RenderingDefinitions.PointFloat Center, double Radius, RectangleRD rect, double StartAngle, double EndAngle)
        {
          List<RenderingDefinitions.PointFloat> pts = AlignedRectCircleIntersections(Center, Radius, rect);
          List<RenderingDefinitions.PointFloat> res = new List<RenderingDefinitions.PointFloat>();

          foreach (var c in pts)
          {
            // The angle is mirrored (360 minus the value), so it is measured the other way round.
            // Only points strictly between the start and end angles are kept.
            double cAng = 360 - Center.AngleToPoint(c, true).RadToDeg();
            if (StartAngle < cAng && cAng < EndAngle)
              res.Add(c);
          }
          return res;

        }

        /// <summary>
        /// Rect.Right must be > rect.X and rect.Bottom must be > rect.Y
        /// </summary>
        internal static List<RenderingDefinitions.PointFloat> AlignedRectCircleIntersections(RenderingDefinitions.PointFloat Center, double Radius, RectangleRD rect)
        {
          List<RenderingDefinitions.PointFloat> pts = new List<RenderingDefinitions.PointFloat>(2);
          double right = rect.Right, bottom= rect.Bottom;
          RenderingDefinitions.PointFloat[] cor = rect.Corners(false);
          for (int i = 0; i < 4; i++)
          {
            // The modulo joins corner 3 back to corner 0, closing the rectangle.
            AlignedLineCircleIntersection(ref pts, Center, Radius, cor[i], cor[(i + 1) % 4]);
          }
          return pts;
        }

        /// <summary>
        /// Start.Y &lt; End.Y or Start.X &lt; End.X
        /// </summary>
        private static void AlignedLineCircleIntersection(ref List<RenderingDefinitions.PointFloat> Points, RenderingDefinitions.PointFloat Center, double Rad, RenderingDefinitions.PointFloat Start, RenderingDefinitions.PointFloat End)
        {
          double hline = 0, vline = 0, center = 0, min = 0, max = 0;
          bool isverticalLine = false;
          // Only horizontal or vertical segments are accepted. Any other segment throws.
          if (Start.X == End.X)
          {
            isverticalLine = true; vline = Center.Y; hline = Center.X; center = Start.X;
            min = Math.Min(Start.Y, End.Y); max = Math.Max(Start.Y, End.Y);
          }
          else if (Start.Y == End.Y)
          {
            vline = Center.X; hline = Start.Y; center = Center.Y;
            min = Math.Min(Start.X, End.X); max = Math.Max(Start.X, End.X);
          }
          else throw new ArgumentException("Start and End points do not present axis aligned line.");

          // This is the signed perpendicular distance from the circle center to the infinite line.
          double dV_Dc = center - hline; dV_Dc *= -1;//normal distance of the center point vertically
          // A line at exactly the radius, which is a tangent, adds no point.
          if (Math.Abs(dV_Dc) < Rad)
          {
            double ang = Math.Acos(dV_Dc / Rad);//angle from line
            // The offset is sqrt(R^2 - d^2), which is the half chord.
            // For example, R = 5 and d = 3 give an offset of 4 on either side of the center's
            // projection.
            double ExtPSoff = Math.Sqrt(Rad * Rad - dV_Dc * dV_Dc);//angle offset from middle point of line
            double Pspt_on_line1 = vline - ExtPSoff;//point on line bottom to top
            double Pspt_on_line2 = vline + ExtPSoff;//other point on line

            string b = "";
            // The strict comparisons mean that a crossing exactly at a segment end is not added.
            if (min < Pspt_on_line1 && Pspt_on_line1 < max)
            {
              if (isverticalLine) Points.Add(new RenderingDefinitions.PointFloat(Start.X, (float)Pspt_on_line1));
              else Points.Add(new RenderingDefinitions.PointFloat((float)Pspt_on_line1, Start.Y));
              b += "Min";
            }
            if (min < Pspt_on_line2 && Pspt_on_line2 < max)
            {
              if (isverticalLine) Points.Add(new RenderingDefinitions.PointFloat(Start.X, (float)Pspt_on_line2));
              else Points.Add(new RenderingDefinitions.PointFloat((float)Pspt_on_line2, Start.Y));
              b += "Max";
            }
          }
        }

        /// <summary>
        /// 
        /// </summary><remarks>Method solves line intersection value both vertically and horizontally also missing case. 
        /// </remarks>
        public static bool CalcTwoLinesIntersection(PointFloat a1, PointFloat a2, PointFloat b1, PointFloat b2, out PointFloat intersection)
        {
          intersection = new PointFloat(float.MinValue, float.MinValue);
          try
          {
            //no intersection can be calculated if both lines are vertical
            if ((a2.X - a1.X == 0)
              && (b2.X - b1.X == 0))
            {
              return false;
            }
            float k, l;//k as first line coefficient, l second
            if (a2.X - a1.X == 0)
            {
              intersection.X = a2.X;
              l = (b2.Y - b1.Y) / (b2.X - b1.X);
              intersection.Y = l * (intersection.X - b1.X) + b1.Y;
            }
            else if (b2.X - b1.X == 0)
            {
              intersection.X = b2.X;
              k = (a2.Y - a1.Y) / (a2.X - a1.X);
              intersection.Y = k * (intersection.X - a1.X) + a1.Y;
            }
            else
            {
              k = (a2.Y - a1.Y) / (a2.X - a1.X);
              l = (b2.Y - b1.Y) / (b2.X - b1.X);
              if (k == l)
                return false;
              intersection.X = (b1.Y - l * b1.X + k * a1.X - a1.Y) / (k - l);
              intersection.Y = k * (intersection.X - a1.X) + a1.Y;
            }
          }
          catch
          {
            return false;
          }
          return true;
        }

        /// <summary>
        /// This method is a wrapper for a RD one. 
        /// </summary>
        public static bool CalcTwoLinesIntersection(PointDouble2D a1,
          PointDouble2D a2, PointDouble2D b1, PointDouble2D b2, out PointDouble2D intersection)
        {
          PointFloat r1 = new PointFloat((float)a1.m_X, (float)a1.m_Y), r2 = new PointFloat((float)a2.m_X, (float)a2.m_Y);
          PointFloat r3 = new PointFloat((float)b1.m_X, (float)b1.m_Y), r4 = new PointFloat((float)b2.m_X, (float)b2.m_Y);
          RenderingDefinitions.PointDouble2D intersect;
          bool intersects = LineIntersection(a1.RDConv(), a2.RDConv(),
            b1.RDConv(), b2.RDConv(), out intersect);
          intersection = new PointDouble2D(intersect.X, intersect.Y, null);
          return intersects;
        }

        internal static int CalcTwoCirclesIntersections(RenderingDefinitions.PointFloat center0, float radius0, RenderingDefinitions.PointFloat center1,
    float radius1, out RenderingDefinitions.PointFloat intersection1, out RenderingDefinitions.PointFloat intersection2)
        {
          float lDX = center0.X - center1.X;
          float lDY = center0.Y - center1.Y;
          double d = Math.Sqrt(lDX * lDX + lDY * lDY);

          int found=0;
          // Both output points are set to NaN in every branch that returns 0, so callers can test
          // them with float.IsNaN.
          if (d > radius0 + radius1)
          {//The circles are separate, and there are no points on both circles. 
            intersection1 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            intersection2 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            found = 0;
          }
          else if (d < Math.Abs(radius0 - radius1))
          {//One circle is within the other, and there are no points on both circles. 
            intersection1 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            intersection2 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            found = 0;
          }
          else if (d == 0 && radius0 == radius1)
          {//The circles are identical (same center and radius), and there therefore are infinitely many points (all points on the circumference) used by both circles. 
            intersection1 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            intersection2 = new RenderingDefinitions.PointFloat(float.NaN, float.NaN);
            found = 0;
          }
          else
          {
            // a is the distance from center0 along the line of centers to the foot of the common
            // chord, and h is half that chord's length. For example, centers (0,0) and (8,0) with
            // both radii 5 give d = 8, a = (25 - 25 + 64) / 16 = 4 and h = 3, so the points are
            // (4,-3) and (4,3).
            double a = (radius0 * radius0 - radius1 * radius1 + d * d) / (2 * d);
            double h;
            // Only exact external touching reports a single point. When h is 0 both output points
            // are the same.
            if (d == radius0 + radius1)
            {
              h = 0;
              found = 1;
            }
            else
            {
              h = Math.Sqrt(radius0 * radius0 - a * a);
              found = 2;
            }
            double x2 = center0.X + a * (center1.X - center0.X) / d;
            double y2 = center0.Y + a * (center1.Y - center0.Y) / d;

            intersection1 = new RenderingDefinitions.PointFloat((float)(x2 + h * (center1.Y - center0.Y) / d),
              (float)(y2 - h * (center1.X - center0.X) / d));
            intersection2 = new RenderingDefinitions.PointFloat((float)(x2 - h * (center1.Y - center0.Y) / d),
              (float)(y2 + h * (center1.X - center0.X) / d));
          }
          return found;
        }

        /// <summary>
        /// This method is a wrapper for a RD one.
        /// </summary>
        public static bool LineIntersection(PointFloat a1, PointFloat a2, PointFloat b1,
          PointFloat b2, out PointFloat intersection)
        {
          RenderingDefinitions.PointFloat intersect;
          bool intersects = LineIntersection(a1.RDConv(), a2.RDConv(),
            b1.RDConv(), b2.RDConv(), out intersect);
          intersection = intersect.RDConv();
          return intersects;
        }


        /// <summary>
        /// This method is a wrapper for a RD one. 
        /// </summary>
        public static bool LineIntersection(PointDouble2D a1, PointDouble2D a2, PointDouble2D b1,
          PointDouble2D b2, out PointDouble2D intersection)
        {
          RenderingDefinitions.PointDouble2D intersect;
          bool intersects = LineIntersection(a1.RDConv(), a2.RDConv(),
            b1.RDConv(), b2.RDConv(), out intersect);
          intersection = intersect.RDConv();
          return intersects;
        }


        /// <summary>
        /// Solves line intersection, borderlines are also counted.
        /// </summary>
        internal static bool LineIntersection(RenderingDefinitions.PointDouble2D a1, RenderingDefinitions.PointDouble2D a2,
          RenderingDefinitions.PointDouble2D b1, RenderingDefinitions.PointDouble2D b2, out RenderingDefinitions.PointDouble2D intersection)
        {
          intersection = new RenderingDefinitions.PointDouble2D();
          // u is the 2D cross product of the two direction vectors. It is zero for parallel or
          // collinear segments, and those are reported as no intersection.
          double u = (b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y);
          if (u == 0)
          {
            return false;
          }
          double ua = ((b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X));
          double ub = ((a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X));
          double uua = ua / u;
          double uub = ub / u;
          // uua and uub are the positions of the crossing along a and along b, where 0 is the
          // start point and 1 is the end point. The inclusive bounds mean that touching at an end
          // point counts as a hit.
          if (0 <= uua && uua <= 1 && 0 <= uub && uub <= 1)
          {
            intersection = new RenderingDefinitions.PointDouble2D(a1.X + uua * (a2.X - a1.X), a1.Y + uua * (a2.Y - a1.Y));
            return true;
          }
          return false;
        }

        /// <summary>
        /// Solves line intersection, borderlines are also counted.
        /// </summary>
        internal static bool LineIntersection(RenderingDefinitions.PointFloat a1, RenderingDefinitions.PointFloat a2,
          RenderingDefinitions.PointFloat b1, RenderingDefinitions.PointFloat b2, out RenderingDefinitions.PointFloat intersection)
        {
          intersection = new RenderingDefinitions.PointFloat();
          float u = (b2.Y - b1.Y) * (a2.X - a1.X) - (b2.X - b1.X) * (a2.Y - a1.Y);
          if (u == 0)
          {
            return false;
          }
          float ua = ((b2.X - b1.X) * (a1.Y - b1.Y) - (b2.Y - b1.Y) * (a1.X - b1.X));
          float ub = ((a2.X - a1.X) * (a1.Y - b1.Y) - (a2.Y - a1.Y) * (a1.X - b1.X));
          // When ua or ub has the opposite sign to u, the parameter would be negative. These cases
          // are rejected before dividing.
          if ((u < 0 && 0 < ua) || (ua < 0 && 0 < u) || (u < 0 && 0 < ub) || (ub < 0 && 0 < u)) return false;
          float uua = ua / u;
          float uub = ub / u;

          if (0 <= uua && uua <= 1 && 0 <= uub && uub <= 1)
          {
            intersection = new RenderingDefinitions.PointFloat(a1.X + uua * (a2.X - a1.X), a1.Y + uua * (a2.Y - a1.Y));
            return true;
          }
          return false;
        }

        internal static float DistanceOfPointsSquared(PointDouble3D point1, PointDouble3D point2)
        {
          double dX = (point2.X - point1.X);
          double dY = (point2.Y - point1.Y);
          double dZ = (point2.Z - point1.Z);
          return (float)(dX * dX + dY * dY + dZ * dZ);
        }

        internal static float DistanceOfPointsSquared(Vector3 point1, Vector3 point2)
        {
          float dX = (point2.X - point1.X);
          float dY = (point2.Y - point1.Y);
          float dZ = (point2.Z - point1.Z);
          return (float)(dX * dX + dY * dY + dZ * dZ);
        }

        internal static float DistanceOfPoints(PointDouble3D point1, PointDouble3D point2)
        {
          double dX = (point2.X - point1.X);
          double dY = (point2.Y - point1.Y);
          double dZ = (point2.Z - point1.Z);
          return (float)( Math.Sqrt(dX * dX + dY * dY + dZ * dZ) );
        }

        /// <summary>
        /// Calculates cartesian distance between points in 3D space.
        /// </summary>
        internal static float DistanceOfPoints(RenderingDefinitions.PointFloat3D point1, RenderingDefinitions.PointFloat3D point2)
        {
      return (float)Math.Sqrt(
        (point2.X - point1.X)*(point2.X - point1.X)+
        ( point2.Y - point1.Y)*(point2.Y - point1.Y)+
        ( point2.Z - point1.Z)*(point2.Z - point1.Z));
        }

        internal static float DistanceOfPoints(RenderingDefinitions.PointFloat point1, RenderingDefinitions.PointFloat point2)
        {
          return (float)Math.Sqrt(
            (point2.X - point1.X) * (point2.X - point1.X) +
            (point2.Y - point1.Y) * (point2.Y - point1.Y));
        }

        internal static float RelativeDistanceOfPoints(RenderingDefinitions.PointFloat point1, RenderingDefinitions.PointFloat point2)
        {
          return (point2.X - point1.X) * (point2.X - point1.X) +
            (point2.Y - point1.Y) * (point2.Y - point1.Y);
        }

        public static float DistanceOfPoints(PointFloat point1, PointFloat point2)
        {
          return (float)Math.Sqrt(
            (point2.X - point1.X) * (point2.X - point1.X) +
            (point2.Y - point1.Y) * (point2.Y - point1.Y));
        }

        public static float RelativeDistanceOfPoints(PointFloat point1, PointFloat point2)
        {
          float dX = point2.X - point1.X;
          float dY = point2.Y - point1.Y;
          return dX * dX + dY * dY;
        }



        /// <summary>
        /// Euclidean distance of a point, from a line defined point 1 and point 2 
        /// source: http://geomalgorithms.com/a02-_lines.html
        /// </summary>
        /// <param name="p1">Start point of line</param>
        /// <param name="p2">End point of line</param>
        /// <param name="p0">Point for which distance from line is calculated</param>
        public static float PointDistanceFromLine(PointFloat p1, PointFloat p2, PointFloat p0)
        {
          // This computes |cross product| / segment length, which is the distance to the infinite
          // line through p1 and p2. It is not limited to the segment.
          return (float)(Math.Abs((p2.X - p1.X) * (p1.Y - p0.Y) - (p1.X - p0.X) * (p2.Y - p1.Y)) / Math.Sqrt((p2.X - p1.X) * (p2.X - p1.X) + (p2.Y - p1.Y) * (p2.Y - p1.Y)));
        }

        /// <summary>
        /// Distance of a point from a line segment. Segment is described with two points.
        /// </summary>
        public static float PointDistanceFromLineSegment(PointFloat p1, PointFloat p2, PointFloat p0)
        {
          float pxP1 = p0.X - p1.X, pyP1 = p0.Y - p1.Y, p2xP1 = p2.X - p1.X, p2yP1 = p2.Y - p1.Y;
          float dot = pxP1 * p2xP1 + pyP1 * p2yP1, sp = p2xP1 * p2xP1 + p2yP1 * p2yP1;
          float contractionFactor = -1;
          // When p1 equals p2, sp is zero and the factor stays -1. The first branch then returns
          // the distance to p1.
          if (sp != 0)
            contractionFactor = dot / sp;
          float xx, yy;
          // The factor is clamped to the segment. Below 0 the nearest point is p1, and above 1 it
          // is p2.
          if (contractionFactor < 0)
          {
            xx = p1.X; yy = p1.Y;
          }
          else if (contractionFactor > 1)
          {
            xx = p2.X; yy = p2.Y;
          }
          else
          {
            xx = p1.X + contractionFactor * p2xP1;
            yy = p1.Y + contractionFactor * p2yP1;
          }
          float d_x = p0.X - xx, d_y = p0.Y - yy;
          return (float)Math.Sqrt(d_x * d_x + d_y * d_y);
        }

        /// <summary>
        /// Squared distance of a point from a line segment. The closest point of the segment is given in linePoint.
        /// </summary>
        internal static float PointDistanceSquaredFromLineSegment(PointFloat p1, PointFloat p2, PointFloat p0,
          out PointFloat linePoint)
        {
          float pxP1 = p0.X - p1.X, pyP1 = p0.Y - p1.Y, p2xP1 = p2.X - p1.X, p2yP1 = p2.Y - p1.Y;
          float dot = pxP1 * p2xP1 + pyP1 * p2yP1, sp = p2xP1 * p2xP1 + p2yP1 * p2yP1;
          float contractionFactor = -1;
          // This uses the same clamping as PointDistanceFromLineSegment. linePoint receives the
          // clamped nearest point.
          if (sp != 0)
            contractionFactor = dot / sp;
          float xx, yy;
          if (contractionFactor < 0)
          {
            xx = p1.X; yy = p1.Y;
          }
          else if (contractionFactor > 1)
          {
            xx = p2.X; yy = p2.Y;
          }
          else
          {
            xx = p1.X + contractionFactor * p2xP1;
            yy = p1.Y + contractionFactor * p2yP1;
          }
          float d_x = p0.X - xx, d_y = p0.Y - yy;
          linePoint = new PointFloat(xx, yy);
          return d_x * d_x + d_y * d_y;
        }

        /// <summary>
        /// Euclidean distance of a point, from a line defined point 1 and point 2 
        /// </summary>
        /// <param name="p1">Start point of line</param>
        /// <param name="p2">End point of line</param>
        /// <param name="p3">Point for which distance from line is calculated</param>
        /// <param name="linePoint">Intersection of a perpendicular cut</param>
        public static float PointDistanceFromLine(PointFloat p1, PointFloat p2, PointFloat p3, out PointFloat linePoint,
      out float coeff)
        {
          return (float)Math.Sqrt(PointDistanceFromLineSquared(p1, p2, p3, out linePoint, out coeff));
        }

        /// <summary>
        /// Vector distance of a point, from a line defined point 1 and point 2 
        /// source: http://geomalgorithms.com/a02-_lines.html
        /// </summary>
        /// <param name="p1">Start point of line</param>
        /// <param name="p2">End point of line</param>
        /// <param name="p3">Point for which distance from line is calculated</param>
        /// <param name="linePoint">Intersection of distance vector</param>
        /// <param name="coeff">Coefficient on the line, for which the distance calculation intersects.</param>
        internal static float PointDistanceFromLineSquared(PointFloat p1, PointFloat p2, PointFloat p3, out PointFloat linePoint,
      out float coeff)
        {
          float Px = p2.X - p1.X;
          float Py = p2.Y - p1.Y;
          linePoint = new PointFloat();
          coeff = float.NaN;
          float dAB = (float)Math.Sqrt(Px * Px + Py * Py);
          // Segments no longer than 0.1 units are treated as degenerate and yield NaN.
          if (dAB <= 0.1f) return float.NaN;
          // u is the projection of p3 onto the segment, in segment lengths. For example, p1 (0,0),
          // p2 (10,0) and p3 (4,3) give u = 0.4, linePoint (4,0) and a result of 9.
          float u = ((p3.X - p1.X) * (p2.X - p1.X) + (p3.Y - p1.Y) * (p2.Y - p1.Y)) / (dAB * dAB);
          // Points whose perpendicular foot falls outside the segment yield NaN rather than an
          // end-point distance.
          if (u < 0 || u > 1) return float.NaN;

          linePoint.X = p1.X + u * Px;
          linePoint.Y = p1.Y + u * Py;
          coeff = u;
          Px = p3.X - linePoint.X;
          Py = p3.Y - linePoint.Y;
          return (Px * Px + Py * Py);
        }

        /// <summary>
        /// Vector distance of a point, from a line defined point 1 and point 2 
        /// source: http://geomalgorithms.com/a02-_lines.html
        /// </summary>
        /// <param name="p1">Start point of line</param>
        /// <param name="p2">End point of line</param>
        /// <param name="p3">Point for which distance from line is calculated</param>
        /// <param name="linePoint">Intersection of distance vector</param>
        /// <param name="coeff">Coefficient on the line, for which the distance calculation intersects.</param>
        internal static float RDPointDistanceFromLineSquared(RenderingDefinitions.PointFloat p1, RenderingDefinitions.PointFloat p2, RenderingDefinitions.PointFloat p3,
          out RenderingDefinitions.PointFloat linePoint, out float coeff)
        {
          float Px = p2.X - p1.X;
          float Py = p2.Y - p1.Y;
          linePoint = new RenderingDefinitions.PointFloat();
          coeff = float.NaN;
          // Vertical and horizontal segments are answered directly. This avoids the square root
          // and the 0.1 length cutoff, so short axis-aligned segments still work. coeff stays NaN
          // on these paths.
          if (Px == 0)
          {
            // The Y range test accepts either ordering of p1 and p2.
            if ((p1.Y <= p3.Y && p3.Y <= p2.Y) || (p2.Y <= p3.Y && p3.Y <= p1.Y))
            {
              linePoint.X = p1.X;
              linePoint.Y = p3.Y;
              Px = p1.X - p3.X;
              return Px * Px;
            }
            return float.NaN;
          }
          if (Py == 0)
          {
            if ((p1.X <= p3.X && p3.X <= p2.X) || (p2.X <= p3.X && p3.X <= p1.X))
            {
              linePoint.X = p3.X;
              linePoint.Y = p1.Y;
              Py = p1.Y - p3.Y;
              return Py * Py;
            }
            return float.NaN;
          }
          float dAB = (float)Math.Sqrt(Px * Px + Py * Py);
          if (dAB <= 0.1f) return float.NaN;
          float u = ((p3.X - p1.X) * (p2.X - p1.X) + (p3.Y - p1.Y) * (p2.Y - p1.Y)) / (dAB * dAB);
          // Outside the segment the result is NaN, the same as in the PointFloat overload.
          if (u < 0 || u > 1) return float.NaN;

          linePoint.X = p1.X + u * Px;
          linePoint.Y = p1.Y + u * Py;
          coeff = u;
          Px = p3.X - linePoint.X;
          Py = p3.Y - linePoint.Y;
          return (Px * Px + Py * Py);
        }

        /// <summary>
        /// Squared distance of a point from a ray. The closest point on the ray line is given in closestPoint.
        /// </summary>
        internal static float RDPointDistanceFromRay(Ray searchRay, RenderingDefinitions.PointFloat3D p0,
          out RenderingDefinitions.PointFloat3D closestPoint)
        {
          // With w = position - p0, the squared distance is (|w|^2 |d|^2 - (w.d)^2) / |d|^2. The
          // direction need not be unit length, because it is divided out.
          Vector3 direction = -searchRay.Direction;
          Vector3 toPosition = searchRay.Position - ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToVector3(p0);
          float toPositionLength = toPosition.Length();
          float toPositionLengthSq = toPositionLength * toPositionLength;
          float directionLengthSq = direction.Length();
          directionLengthSq *= directionLengthSq;
          float dotSq;
          Vector3.Dot(ref toPosition, ref direction, out dotSq);
          dotSq *= dotSq;
          float distanceSq = (toPositionLengthSq * directionLengthSq - dotSq) / directionLengthSq;
          // t is not clamped, so the closest point may lie behind the ray origin on the infinite
          // line.
          float t = -Vector3.Dot(toPosition, direction) / directionLengthSq;
          closestPoint = (searchRay.Position + t * direction).ToRDPointFloat3D();
          return distanceSq;
        }

        /// <summary>
        /// Shortest distance between a ray and a line segment from p0 to p1. Returns float.MaxValue when
        /// they are parallel or the closest point is outside the segment.
        /// </summary>
        internal static float RDLinePointShortestDistanceFromRay(Ray searchRay, RenderingDefinitions.PointFloat3D p0,
          RenderingDefinitions.PointFloat3D p1, out RenderingDefinitions.PointFloat3D closestPoint)
        {
          Vector3 rayDirection = searchRay.Direction;
          Vector3 segmentDirection = ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToVector3(p1 - p0);
          Vector3 normal;
          Vector3.Cross(ref rayDirection, ref segmentDirection, out normal);
          // A zero cross product means the ray and the segment are parallel, or the segment has
          // zero length.
          if (normal == Vector3.Zero)
          {
            closestPoint = RenderingDefinitions.PointFloat3D.NaN;
            return float.MaxValue;
          }
          Vector3 rayPosition = searchRay.Position;
          Vector3 segmentStart = ElvaRo.WPF.ChartingMVVM.Extensions.ConversionExtensions.ToVector3(p0);
          Vector3 offset = rayPosition - segmentStart;
          float dot;
          Vector3.Dot(ref normal, ref offset, out dot);
          // This is the distance between the two infinite lines, measured along their common
          // normal.
          float distance = Math.Abs(dot) / normal.Length();
          Vector3 rayNormal;
          Vector3.Cross(ref rayDirection, ref normal, out rayNormal);
          // t is the position along the segment from p0 (t = 0) to p1 (t = 1). A closest point
          // beyond either end is rejected.
          float t = Vector3.Dot(rayNormal, segmentStart - rayPosition) / Vector3.Dot(normal, normal);
          if (t < 0 || 1 < t)
          {
            closestPoint = RenderingDefinitions.PointFloat3D.NaN;
            return float.MaxValue;
          }
          closestPoint = p0 + t * (p1 - p0);
          return distance;
        }

        public static bool PointInsidePolygon(PointFloat point, PointFloat[] polygon)
        {
          int polygonLength = polygon.Length;
          double yTested = point.Y, xTested = point.X;
          bool inside = false;
          int j = polygonLength - 1;
          // This is ray-casting parity. j trails i, so every edge (j, i) is visited once,
          // including the closing edge from the last point to the first. Each edge that straddles
          // the horizontal line through the point and lies to the right of it flips the result.
          for (int i = 0; i < polygonLength; j = i++)
          {
            // The straddle test runs first and && short-circuits, so the division below only runs
            // when the two Y values differ.
            if ((polygon[i].Y > yTested) != (polygon[j].Y > yTested) &&
              xTested < (polygon[j].X - polygon[i].X) * (yTested - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
              inside = !inside;
          }
          return inside;
        }

        internal static bool PointInsidePolygon(RenderingDefinitions.PointFloat point, RenderingDefinitions.PointFloat[] polygon)
        {
          int polygonLength = polygon.Length;
          double yTested = point.Y, xTested = point.X;
          bool inside = false;
          int j = polygonLength - 1;
          for (int i = 0; i < polygonLength; j = i++)
          {
            // This is the same parity test as the PointFloat overload. The straddle check
            // guarantees that the divisor is nonzero.
            if ((polygon[i].Y > yTested) != (polygon[j].Y > yTested) &&
              xTested < (polygon[j].X - polygon[i].X) * (yTested - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) + polygon[i].X)
              inside = !inside;
          }
          return inside;
        }

        /// <summary>
        /// Calculates maximum distance of points to four unit vectors, tht present rectangle sides or three axis aligned
        /// planes like XY, XZ, YZ.
        /// </summary>
        /// <param name="vectors">Normal vectors (4 normal vectors, like (1,0,0),(0,1,0),(-1,0,0),) (0,-1,0).</param>
        /// <param name="coords">Points to be examined in max distance</param>
        /// <returns>Maximum distances for the each point </returns>
        internal static float[] GetMaxDistancesToVectors(Vector3[] vectors, IList<Vector3> coords)
        {
          // Exactly four vectors and at least one point are required.
          Asserts.AreEqual(4, vectors.Length, "Invalid number of normals delivered");
          Asserts.IsTrue(coords != null, "Null item given to maximum distance calculation. ");
          Asserts.IsTrue(coords.Count > 0, "No points given on maximum distance calculation.");
          Vector3 v0 = vectors[0], v1 = vectors[1], v2 = vectors[2], v3 = vectors[3];
          float imaxM = float.NegativeInfinity, imaxM2 = float.NegativeInfinity,
            omaxM = float.NegativeInfinity, omaxM2 = float.NegativeInfinity,
            tempMax, tempMax2, temp2Max, temp2Max2;
          foreach (var c in coords)
          {
            // Points with any NaN coordinate are ignored. If every point is ignored, all four
            // maxima stay negative infinity.
            if (float.IsNaN(c.X) || float.IsNaN(c.Y) || float.IsNaN(c.Z)) continue;
            Vector3 dCoords = c;
            Vector3.Dot(ref v0, ref dCoords, out tempMax);
            Vector3.Dot(ref v2, ref dCoords, out tempMax2);
            Vector3.Dot(ref v1, ref dCoords, out temp2Max);
            Vector3.Dot(ref v3, ref dCoords, out temp2Max2);

            imaxM = Math.Max(tempMax, imaxM);
            omaxM2 = Math.Max(tempMax2, omaxM2);

            imaxM2 = Math.Max(temp2Max, imaxM2);
            omaxM = Math.Max(temp2Max2, omaxM);
          }
          // The result follows the order of the input vectors: the maximum along v0, then v1, v2
          // and v3.
          return new float[] { imaxM, imaxM2, omaxM2, omaxM };
        }

        /// <summary>
        /// Calculates angle of vector line (in a OX axis dimension) by given in float, return value in  radians by float
        /// </summary>
        /// <param name="pointFrom">Starting point of vector</param>
        /// <param name="pointTo">Ending point of vector</param>
        internal static float CalcAngleOfLineVectorFloat(RenderingDefinitions.PointFloat pointFrom, RenderingDefinitions.PointFloat pointTo)
        {
          float result;
          float x = pointTo.X - pointFrom.X, y = pointTo.Y - pointFrom.Y;
          // A vertical vector gives +pi/2 or -pi/2, and a zero vector gives -pi/2. All other
          // directions land in [0, 2pi).
          if (x == 0)
          {
            if (pointTo.Y > pointFrom.Y) result = cfPI_Per2;
            else result = -cfPI_Per2;
          }
          else
          {
            if (y >= 0)
            {
              if (x > 0)
              {
                result = (float)Math.Atan(y / x);
              }
              else
              {
                // For x < 0 the half-turn is added, because Atan alone only covers (-pi/2, pi/2).
                result = (float)(Math.PI) + (float)Math.Atan(y / x);
              }
            }
            else
            {
              if (x < 0)
              {
                result = (float)(Math.PI) + (float)Math.Atan(y / x);
              }
              else
              {
                // Fourth quadrant: 2pi is added so the angle stays positive. For example, (1,-1)
                // gives 2pi - pi/4.
                result = (float)(2 * Math.PI) + (float)Math.Atan(y / x);
              }
            }
          }
          return result;
        }

        /// <summary>
        /// Calculates angle of vector line (in a OX axis dimension) by given in float, return value in  radians by float
        /// </summary>
        public static float CalcAngleOfLineVectorFloat(float x1, float y1, float x2, float y2)
        {
          float result;
          float x = x2 - x1, y = y2 - y1;
          // Same quadrant handling as the point overload, with coordinates passed separately.
          if (x == 0)
          {
            if (y2 > y1) result = cfPI_Per2;
            else result = -cfPI_Per2;
          }
          else
          {
            if (y >= 0)
            {
              if (x > 0)
              {
                result = (float)Math.Atan(y / x);
              }
              else
              {
                result = (float)(Math.PI) + (float)Math.Atan(y / x);
              }
            }
            else
            {
              if (x < 0)
              {
                result = (float)(Math.PI) + (float)Math.Atan(y / x);
              }
              else
              {
                result = (float)(2 * Math.PI) + (float)Math.Atan(y / x);
              }
            }
          }
          return result;
        }

        /// <summary>
        /// Calculates angle of vector line (in a OX axis dimension) by given in double, return value in  radians by double
        /// </summary>
        /// <param name="pointFrom">Starting point of vector</param>
        /// <param name="pointTo">Ending point of vector</param>
        public static double CalcAngleOfLineVectorDouble(PointFloat pointFrom, PointFloat pointTo)
        {
          double result = 0;
          double x = pointTo.X - pointFrom.X, y = pointTo.Y - pointFrom.Y;
          // Double version of the same rule. The range is [0, 2pi) apart from the vertical case.
          if (x == 0)
          {
            if (pointTo.Y > pointFrom.Y) result = cdPI_Per2;
            else result = -cdPI_Per2;
          }
          else
          {
            if (y >= 0)
            {
              if (x > 0)
              {
                result = Math.Atan(y / x);
              }
              else
              {
                result = Math.PI + Math.Atan(y / x);
              }
            }
            else
            {
              if (x < 0)
              {
                result = Math.PI + Math.Atan(y / x);
              }
              else
              {
                result = 2 * Math.PI + Math.Atan(y / x);
              }
            }
          }
          return result;
        }

        internal static bool CheckIntersectionIsWithinEndPoints(RenderingDefinitions.PointFloat a1, RenderingDefinitions.PointFloat a2,
          RenderingDefinitions.PointFloat b1, RenderingDefinitions.PointFloat b2, RenderingDefinitions.PointFloat intersection)
        {
          // Every bounds check is widened by one unit, so float rounding at segment ends still
          // counts as a hit.
          double tolerance = 1;
          if (Math.Min(a1.X, a2.X) - tolerance <= intersection.X && intersection.X <= Math.Max(a1.X, a2.X) + tolerance)
          {
            if (Math.Min(a1.Y, a2.Y) - tolerance <= intersection.Y && intersection.Y <= Math.Max(a1.Y, a2.Y) + tolerance)
            {
              if (Math.Min(b1.X, b2.X) - tolerance <= intersection.X && intersection.X <= Math.Max(b1.X, b2.X) + tolerance)
              {
                if (Math.Min(b1.Y, b2.Y) - tolerance <= intersection.Y && intersection.Y <= Math.Max(b1.Y, b2.Y) + tolerance)
                {
                  return true;
                }
              }
            }
          }
          return false;
        }

        internal static bool IntersectsWithAnyLineSegment(RenderingDefinitions.PointFloat a1, RenderingDefinitions.PointFloat a2, RenderingDefinitions.PointFloat[] segmentPoints)
        {

          RenderingDefinitions.PointFloat intersection;
          int count = segmentPoints.Length - 1;
          if (count < 1)
            return false;
          for (int i = 0; i < count; i++)
          {
            if (LineIntersection(a1, a2, segmentPoints[i], segmentPoints[i + 1], out intersection))
            {
              if (CheckIntersectionIsWithinEndPoints(a1, a2, segmentPoints[i], segmentPoints[i + 1], intersection))
                return true;
            }
          }
          return false;
        }


        internal static bool RectangleIntersect(RectangleRD rect1, double angle1, RectangleRD rect2, double angle2)
        {
          float rX1 = rect1.Left, rW1 = rect1.Width, rY1 = rect1.Top, rH1 = rect1.Height;
          float rX2 = rect2.Left, rW2 = rect2.Width, rY2 = rect2.Top, rH2 = rect2.Height;
          double angRad1 = Math.PI*angle1 / 180, angRad2 = Math.PI*angle2 / 180;
          RenderingDefinitions.PointFloat centerPoint1 = new RenderingDefinitions.PointFloat(rX1 + rW1 / 2, rY1 + rH1 / 2);
          RenderingDefinitions.PointFloat centerPoint2 = new RenderingDefinitions.PointFloat(rX2 + rW2 / 2, rY2 + rH2 / 2);
          RenderingDefinitions.PointFloat p1_1 = new RenderingDefinitions.PointFloat(rX1 - centerPoint1.X, rY1 - centerPoint1.Y);
          RenderingDefinitions.PointFloat p2_1 = new RenderingDefinitions.PointFloat(rX1 + rW1 - centerPoint1.X, rY1 - centerPoint1.Y);
          RenderingDefinitions.PointFloat p3_1 = new RenderingDefinitions.PointFloat(rX1 + rW1 - centerPoint1.X, rY1 + rH1 - centerPoint1.Y);
          RenderingDefinitions.PointFloat p4_1 = new RenderingDefinitions.PointFloat(rX1 - centerPoint1.X, rY1 + rH1 - centerPoint1.Y);
          // Each corner is rotated by -angle about the rectangle's own center. That is why the
          // center is subtracted first and added back in the loop.
          RenderingDefinitions.PointFloat[] resultMatrix1 = new RenderingDefinitions.PointFloat[] { Rotate(p1_1, -angRad1), Rotate(p2_1, -angRad1), Rotate(p3_1, -angRad1), Rotate(p4_1, -angRad1) }; 
          float maxHelpPoint1 = float.MinValue, minHelpPoint1 = float.MaxValue, maxHelpPoint2 = float.MinValue, minHelpPoint2 = float.MaxValue;
          for (int i = 0; i < 4; i++)
          {
            resultMatrix1[i].X += centerPoint1.X;
            resultMatrix1[i].Y += centerPoint1.Y;
            if (maxHelpPoint1 < resultMatrix1[i].X)
              maxHelpPoint1 = resultMatrix1[i].X;
            if (resultMatrix1[i].X < minHelpPoint1)
              minHelpPoint1 = resultMatrix1[i].X;
            if (maxHelpPoint2 < resultMatrix1[i].Y)
              maxHelpPoint2 = resultMatrix1[i].Y;
            if (resultMatrix1[i].Y < minHelpPoint2)
              minHelpPoint2 = resultMatrix1[i].Y;
          }

          RenderingDefinitions.PointFloat p1_2 = new RenderingDefinitions.PointFloat(rX2 - centerPoint2.X, rY2 - centerPoint2.Y);
          RenderingDefinitions.PointFloat p2_2 = new RenderingDefinitions.PointFloat(rX2 + rW2 - centerPoint2.X, rY2 - centerPoint2.Y);
          RenderingDefinitions.PointFloat p3_2 = new RenderingDefinitions.PointFloat(rX2 + rW2 - centerPoint2.X, rY2 + rH2 - centerPoint2.Y);
          RenderingDefinitions.PointFloat p4_2 = new RenderingDefinitions.PointFloat(rX2 - centerPoint2.X, rY2 + rH2 - centerPoint2.Y);
          RenderingDefinitions.PointFloat[] resultMatrix2 = new RenderingDefinitions.PointFloat[]{Rotate(p1_2, -angRad2), Rotate(p2_2, -angRad2),
          Rotate(p3_2, -angRad2),Rotate(p4_2, -angRad2)
          };
          float maxHelpPoint1_1 = float.MinValue, minHelpPoint1_1 = float.MaxValue, maxHelpPoint2_1 = float.MinValue, minHelpPoint2_1 = float.MaxValue;
          for (int i = 0; i < 4; i++)
          {
            resultMatrix2[i].X += centerPoint2.X;
            resultMatrix2[i].Y += centerPoint2.Y;
            if (maxHelpPoint1_1 < resultMatrix2[i].X)
              maxHelpPoint1_1 = resultMatrix2[i].X;
            if (resultMatrix2[i].X < minHelpPoint1_1)
              minHelpPoint1_1 = resultMatrix2[i].X;
            if (maxHelpPoint2_1 < resultMatrix2[i].Y)
              maxHelpPoint2_1 = resultMatrix2[i].Y;
            if (resultMatrix2[i].Y < minHelpPoint2_1)
              minHelpPoint2_1 = resultMatrix2[i].Y;
          }
          // If the axis-aligned bounds of the two rotated rectangles do not overlap, the
          // rectangles cannot intersect, so the sixteen edge tests are skipped.
          if (maxHelpPoint1 < minHelpPoint1_1 || maxHelpPoint1_1 < minHelpPoint1 || maxHelpPoint2 < minHelpPoint2_1 || maxHelpPoint2_1 < minHelpPoint2)
            return false;
          //lines checking intersect
          p1_1 = resultMatrix1[0];
          p2_1 = resultMatrix1[1];
          p3_1 = resultMatrix1[2];
          p4_1 = resultMatrix1[3];
          p1_2 = resultMatrix2[0];
          p2_2 = resultMatrix2[1];
          p3_2 = resultMatrix2[2];
          p4_2 = resultMatrix2[3];

          RenderingDefinitions.PointFloat vysledek;
          //finding out, whether if at least one side of  rectangle 1 intersects with at least one side of rectangle 2
          if (LineIntersection(p1_1, p2_1, p1_2, p2_2, out vysledek))
            return true;
          if (LineIntersection(p2_1, p3_1, p1_2, p2_2, out vysledek))
            return true;
          if (LineIntersection(p3_1, p4_1, p1_2, p2_2, out vysledek))
            return true;
          if (LineIntersection(p4_1, p1_1, p1_2, p2_2, out vysledek))
            return true;
          if (LineIntersection(p1_1, p2_1, p2_2, p3_2, out vysledek))
            return true;
          if (LineIntersection(p2_1, p3_1, p2_2, p3_2, out vysledek))
            return true;
          if (LineIntersection(p3_1, p4_1, p2_2, p3_2, out vysledek))
            return true;
          if (LineIntersection(p4_1, p1_1, p2_2, p3_2, out vysledek))
            return true;
          if (LineIntersection(p1_1, p2_1, p3_2, p4_2, out vysledek))
            return true;
          if (LineIntersection(p2_1, p3_1, p3_2, p4_2, out vysledek))
            return true;
          if (LineIntersection(p3_1, p4_1, p3_2, p4_2, out vysledek))
            return true;
          if (LineIntersection(p4_1, p1_1, p3_2, p4_2, out vysledek))
            return true;
          if (LineIntersection(p1_1, p2_1, p4_2, p1_2, out vysledek))
            return true;
          if (LineIntersection(p2_1, p3_1, p4_2, p1_2, out vysledek))
            return true;
          if (LineIntersection(p3_1, p4_1, p4_2, p1_2, out vysledek))
            return true;
          if (LineIntersection(p4_1, p1_1, p4_2, p1_2, out vysledek))
            return true;
          // No edge crossing can still mean one rectangle lies wholly inside the other, so
          // containment is checked both ways.
          if (PolygonInside(resultMatrix1, resultMatrix2))
            return true; // checking whether if one rectangle 1 is not completely INSIDE rectangle 2
          if (PolygonInside(resultMatrix2, resultMatrix1))
            return true; // checking whether if one rectangle 2 is not completely INSIDE rectangle 1

          return false;
        }

        internal static double LeastSquareApproxLineAngle(PointFloat[] pointFloat, bool reversedYValues)
        {
          int n = pointFloat.Length;
          double xc = n, xsum = 0, x0sq = 0, ay0x0sum = 0, ay0sum = 0, sm;

          for (int i = 0; i < n; i++)
          {
            double x0i = (double)(pointFloat[i].X), ay0 = (double)(pointFloat[i].Y);

            x0sq += x0i * x0i;
            ay0x0sum += ay0 * x0i;
            xsum += x0i;
            ay0sum += ay0;
          }

          // This is the least-squares slope of y on x. Its angle is returned in degrees in (-90,
          // 90).
          sm = (xc * ay0x0sum - xsum * ay0sum) / (xc * x0sq - xsum * xsum);
          // The slope's sign is flipped when Y values grow the other way, so the angle keeps its
          // visual meaning.
          return (180 * Math.Atan2(reversedYValues ? (-sm) : sm, 1) / Math.PI);
        }

        private static bool PolygonInside(RenderingDefinitions.PointFloat[] polygonA, RenderingDefinitions.PointFloat[] polygonB)
        {
          // Each corner of polygonB is tested against the outline of polygonA, so rotated
          // polygons are handled as well.
          float xMin1 = polygonA[0].X, xMax1 = polygonA[1].X, yMin1 = polygonA[0].Y, yMax1 = polygonA[2].Y;
          for (int i = 0; i < polygonA.Length; i++)
          {
            // polygonB is indexed by polygonA's length, so both arrays are expected to have the
            // same number of corners.
            if (!PointInsidePolygon(polygonB[i], polygonA))
              return false;
          }
          return true;
        }

        internal static RenderingDefinitions.PointFloat[] CenteredRectCorners(float width, float height, RenderingDefinitions.PointFloat centerPoint = new RenderingDefinitions.PointFloat())
        {
          float wOver2 = width / 2, hOver2 = height / 2;
          // The corner order is (-w/2, +h/2), (+w/2, +h/2), (+w/2, -h/2), (-w/2, -h/2), shifted by
          // the center. For example, width 4 and height 2 about the origin give (-2,1), (2,1),
          // (2,-1), (-2,-1).
          return new RenderingDefinitions.PointFloat[] {
          new RenderingDefinitions.PointFloat(-wOver2 + centerPoint.X, hOver2 + centerPoint.Y),
          new RenderingDefinitions.PointFloat(wOver2 + centerPoint.X, hOver2 + centerPoint.Y),
          new RenderingDefinitions.PointFloat(wOver2 + centerPoint.X, -hOver2 + centerPoint.Y),
          new RenderingDefinitions.PointFloat(-wOver2 + centerPoint.X, -hOver2 + centerPoint.Y)
      };
        }

        internal static RenderingDefinitions.PointFloat[] Rotate(RectangleRD rect, double angleRad)
        {
          // The corners are rotated about the coordinate origin, not about the rectangle's center.
          RenderingDefinitions.PointFloat[] rectC = rect.Corners(false); 
          RotateAndMove(ref rectC, angleRad);
          return rectC;
        }
        internal static void RotateAndMove(ref RenderingDefinitions.PointFloat[] points, double angleRad, RenderingDefinitions.PointFloat Offset = new RenderingDefinitions.PointFloat())
        {
          // Sine and cosine are computed once for all points. Each point is rotated about the
          // origin and then shifted by Offset.
          float Sin = (float)Math.Sin(angleRad), Cos = (float)Math.Cos(angleRad);
          int count = points.Length;
          for (int i = 0; i < count; i++)
          {
            points[i] = new RenderingDefinitions.PointFloat(points[i].X * Cos - points[i].Y * Sin, points[i].X * Sin + points[i].Y * Cos);
            points[i].X += +Offset.X;
            points[i].Y += +Offset.Y;
          }
        }

        public static PointFloat Rotate(PointFloat point, double angleRad)
        {
          // An exact multiple of a full turn returns the point unchanged. Other angles rotate
          // counterclockwise in a Y-up sense about the origin.
          if (angleRad % (2.0 * Math.PI) == 0)
            return point;
          float Sin = (float)Math.Sin(angleRad), Cos = (float)Math.Cos(angleRad);
          float op1 = point.X, op2 = point.Y;
          return new PointFloat(op1 * Cos - op2 * Sin, op1 * Sin + op2 * Cos);
        }

        internal static RenderingDefinitions.PointFloat Rotate(RenderingDefinitions.PointFloat point, double angleRad)
        {
          //X*Cos - Y*Sin Y*Cos + X*Sin
          float Sin = (float)Math.Sin(angleRad), Cos = (float)Math.Cos(angleRad);
          float op1=point.X, op2=point.Y;
          // This is the standard 2D rotation (x cos - y sin, x sin + y cos). For example, (1,0)
          // rotated by pi/2 gives (0,1).
          return new RenderingDefinitions.PointFloat(op1 * Cos - op2 * Sin, op1 * Sin + op2 * Cos);
        }

        /// <summary>
        /// Makes sure that rectangle's width and height are on positive
        /// values.
        /// </summary>
        /// <param name="rect"></param>
        internal static void MakeRectPositive(ref RectangleRD rect)
        {
          // Negative extents are flipped so the rectangle covers the same area. For example, X =
          // 10 and Width = -4 become X = 6 and Width = 4.
          if (rect.Width < 0)
          {
            rect.X += rect.Width;
            rect.Width *= -1;
          }
          if (rect.Height < 0)
          {
            rect.Y += rect.Height;
            rect.Height *= -1;
          }
        }

        /// <summary>
        /// Makes sure that rectangle's width and height are on positive
        /// values.
        /// </summary>
        /// <param name="rect"></param>
        internal static void MakeRectPositive(ref RectangleXYF rect)
        {
          if (rect.Width < 0)
          {
            rect.X += rect.Width;
            rect.Width *= -1;
          }
          if (rect.Height < 0)
          {
            rect.Y += rect.Height;
            rect.Height *= -1;
          }
        }

        /// <summary>
        /// Solution is given for right ellipse orientation.
        /// </summary>
        internal static RenderingDefinitions.PointFloat CalcEllipseClosestPointToLine(float radMajor, float radMinor, float slope)
        {
          double sqrRMjr = Math.Pow(radMajor, 2), sqrRMnr = Math.Pow(radMinor, 2);
          double r = Math.Sqrt(sqrRMjr * Math.Pow(slope, 2) + sqrRMnr);
          // This is the point on x^2/a^2 + y^2/b^2 = 1 whose tangent has the given slope, using r
          // = sqrt(a^2 m^2 + b^2). y is always positive, so the point lies on the upper half. For
          // example, a = 2, b = 1 and slope 0 give (0, 1).
          return new RenderingDefinitions.PointFloat((float)(-sqrRMjr * slope / r), (float)(sqrRMnr / r));
        }

        internal static double ProjectionLength(double VectorLen, double Angle)
        {
          // The result is the signed length of the vector's component at the given angle. It is
          // negative beyond pi/2.
          return Math.Cos(Angle) * VectorLen;
        }

        internal static Vector3 VectorProjection(Vector3 source, Vector3 target)
        {
          // target is a copy, so normalizing it leaves the caller's vector unchanged. For example,
          // source (3,4,0) and target (2,0,0) give (3,0,0).
          target.Normalize();
          float length;
          Vector3.Dot(ref target, ref source, out length);
          return target * length;
        }

        internal static float DistToPlane(Vector3 normal, Vector3 point)
        {
          float result;
          // This is the signed distance to the plane through the origin only when the normal has
          // unit length. Otherwise it is scaled by the normal's length.
          Vector3.Dot(ref normal, ref point, out result);
          return result;
        }

        internal static void DistToPlane(ref Vector3 normal, ref Vector3 point, ref float distance)
        {
          Vector3.Dot(ref normal, ref point, out distance);
        }

        /// <summary>
        /// http://geomalgorithms.com/a05-_intersect-1.html
        /// </summary>
        internal static Vector3 VectorPlaneIntersection(Vector3 Line, Vector3 PointInLine, Vector3 PlaneNormal, Vector3 PointInPlane, out float distance)
        {
          // The line parameter is (P0 - L0).n / (n.d). A line parallel to the plane makes the
          // divisor zero. distance is in units of Line's length, not a true length unless Line is
          // unit length.
          distance = Vector3.Dot(PointInPlane - PointInLine, PlaneNormal) / Vector3.Dot(PlaneNormal, Line);
          return PointInLine + distance * Line;
        }

        /// <summary>
        /// This projection returns its value as a vector on the plane in which the normal is drawn.
        /// </summary>
        internal static Vector3 VectorToPlaneProjection(Vector3 vector, Vector3 planeNormal)
        {
          // The component along the normal is removed. The normal does not need to be unit length,
          // because its squared length is divided out.
          return vector - Vector3.Dot(vector, planeNormal) / (float)planeNormal.LengthSquared() * planeNormal;
        }

        /// <summary>
        /// Returns angle in RADs that is best possible
        /// </summary>
        internal static double AngleRadBetweenVectors(Vector3 left, Vector3 right)
        {
          // The cosine is clamped to [-1, 1], because rounding can push it slightly outside that
          // range and Acos would then return NaN.
          return Math.Acos(Math.Max(Math.Min(Vector3.Dot(left, right) / (left.Length() * right.Length()), 1), -1));
        }

        /// <summary>
        /// Return true, if squared vector difference is significant
        /// </summary>
        internal static bool AreParallel(Vector3 left, Vector3 right)
        {
          left.Normalize();
          right.Normalize();
          // Both vectors are normalized copies. Opposite directions also count as parallel,
          // because the absolute value of the dot product is used.
          return MathUtil.NearEqual(Math.Abs(Vector3.Dot(left, right)), 1f);
        }


        public static double AngleDegInFirstFullCircle(double value)
        {
          return AngleInFirstFullCircle(360, value);
        }


        public static double AngleRadInFirstFullCircle(double value)
        {
          return AngleInFirstFullCircle(2.0*Math.PI, value);
        }

        private static double AngleInFirstFullCircle(double range, double value)
        {
          // C# % keeps the sign of the dividend, so the range is added and the modulo taken again
          // to land in [0, range). For example, with range 360 and value -30, -30 % 360 = -30,
          // +360 gives 330, and 330 % 360 = 330. With value 725 the result is 5.
          return ((value % range) + range) % range;
        }

        internal static Vector3 SolveNearestUnitAxis(Vector3 vector)
        {
          Vector3 n = vector.Normalized();
          Vector3 result = new Vector3();

          // On ties the X axis wins over Y, and Y wins over Z. The sign of the component picks the
          // positive or negative axis.
          if (Math.Abs(n.X) >= Math.Abs(n.Y) && Math.Abs(n.X) >= Math.Abs(n.Z))
          {
            if (n.X >= 0)
              result = Vector3.UnitX;
            else
              result = -Vector3.UnitX;
          }
          else if (Math.Abs(n.Y) > Math.Abs(n.X) && Math.Abs(n.Y) >= Math.Abs(n.Z))
          {
            if (n.Y >= 0)
              result = Vector3.UnitY;
            else
              result = -Vector3.UnitY;
          }
          else if (Math.Abs(n.Z) > Math.Abs(n.X) && Math.Abs(n.Z) > Math.Abs(n.Y))
          {
            if (n.Z >= 0)
              result = Vector3.UnitZ;
            else
              result = -Vector3.UnitZ;
          }
          return result;
        }

        /// <summary>
        /// Converts rotations in angles to column vectors consisting (direction, up) the 3x3 camera rotation matrix. 
        /// </summary>
        internal static void AnglesToCameraVectors(OrientationModes orientationMode,
          double[]rotationRadsXYZ, out SharpDX.Vector3 direction, out SharpDX.Vector3 up)
        {
          // Exactly three angles are required, in the order X, Y, Z, in radians.
          if (rotationRadsXYZ.Length != 3) throw new ArgumentException("Wrong number of arguments on camera angle parameter");
          double alpha = rotationRadsXYZ[0];
          double beta = rotationRadsXYZ[1];
          double gamma = rotationRadsXYZ[2];
          Quaternion rotation;
          Quaternion rotationY = Quaternion.RotationAxis(Vector3.UnitY, (float)beta);
          Quaternion rotationX = Quaternion.RotationAxis(Vector3.UnitX, (float)alpha);
          Quaternion rotationZ = Quaternion.RotationAxis(Vector3.UnitZ, (float)gamma);
          SharpDX.Vector3 dirVector;
          SharpDX.Vector3 upVector = Vector3.Zero;
          switch (orientationMode)
          {
            case OrientationModes.ZXY_Extrinsic:
              // In this mode both up and direction come from one combined rotation, so gamma also
              // turns the direction.
              rotation = rotationY * (rotationX * rotationZ);
              upVector = SharpDX.Vector3.Transform(SharpDX.Vector3.UnitY, rotation);
              dirVector = SharpDX.Vector3.Transform(SharpDX.Vector3.UnitZ, rotation);
              break;
            case OrientationModes.XYZ_Mixed:
            default:
              // In this mode direction depends only on alpha and beta, and up depends only on
              // gamma.
              rotation = rotationY * rotationX;
              upVector = SharpDX.Vector3.Transform(SharpDX.Vector3.UnitY, rotationZ);
              dirVector = SharpDX.Vector3.Transform(SharpDX.Vector3.UnitZ, rotation);
              break;
          }
          up = upVector;
          direction = dirVector;
        }

        internal static double[] CameraVectorsToAngles(OrientationModes orientationMode, Vector3 direction, Vector3 up)
        {
          double[] res = new double[3];
          Vector3 dir = direction.Normalized();
          Vector3 u = up.Normalized();
          switch (orientationMode)
          {
            case OrientationModes.XYZ_Mixed:
              // beta is the yaw of the direction around Y. Atan2 gives (-pi, pi].
              res[1] = Math.Atan2(dir.X, dir.Z);//beta
              // alpha is the pitch from the direction's Y component. Asin limits it to [-pi/2,
              // pi/2].
              res[0] = -Math.Asin(Vector3.Dot(dir, Vector3.UnitY));//alpha
              // The raw up vector is passed here. Atan2 depends only on the ratio, so its length
              // does not matter.
              res[2] = Math.Atan2(-up.X, up.Y);//gamma
              break;
            case OrientationModes.ZXY_Extrinsic:
              res[0] = -Math.Asin(Vector3.Dot(dir, Vector3.UnitY));//"-" alpha
              res[1] = Math.Atan2(dir.X, dir.Z);//beta
              // Alpha and beta are undone so that only the roll remains in the up vector, and
              // gamma is read from that.
              Quaternion rotQuat = Quaternion.RotationAxis(Vector3.UnitX, (float)-res[0]) *
                Quaternion.RotationAxis(Vector3.UnitY, (float)-res[1]);
              Vector3 rotUp = Vector3.Transform(u, rotQuat);
              res[2] = Math.Atan2(-rotUp.X, rotUp.Y);//gamma
              break;
            default:
              // Only the two listed modes can be converted back. Any other mode throws.
              throw new ArgumentException(string.Format("Unrecognized orientation type {0}", orientationMode));
          }
          return res;
        }

        internal static void GrowAreaByAspectRatio(ref RenderingDefinitions.PointFloat area, float ar)
        {
          // The area only grows. For example, (4,4) with ratio 0.5 becomes (4,8), and with ratio 2
          // it becomes (8,4).
          if (ar < 1f)
            area.Y /= ar;
          else area.X *= ar;
        }

        /// <summary>
        /// Identifies if any single element in matrix is NaN.
        /// </summary>
        internal static bool IsMatrixNaN(Matrix matrix)
        {
          bool result = false;
          // The matrix is read through its 16-element indexer. The first NaN found ends the scan.
          for (int i = 0; i < 16; i++)
          {
            if (float.IsNaN(matrix[i]))
            {
              result = true;
              break;
            }
          }
          return result;
        }

        /// <summary>
        /// Returns a bounding rectangle for the given point set.
        /// </summary>
        internal static RectangleRD BoundingRectagle(RenderingDefinitions.PointFloat[] aPoints)
        {
          float minX = float.MaxValue, maxX = float.MinValue, minY = float.MaxValue, maxY = float.MinValue;
          for (int i = 0; i < aPoints.Length; i++)
          {
            if (aPoints[i].X > maxX) maxX = aPoints[i].X;
            if (aPoints[i].X < minX) minX = aPoints[i].X;
            if (aPoints[i].Y > maxY) maxY = aPoints[i].Y;
            if (aPoints[i].Y < minY) minY = aPoints[i].Y;
          }
          // Width and height are max minus min, so they are never negative for a non-empty point
          // set.
          return new RectangleRD(minX, minY, maxX - minX, maxY - minY);
        }

        internal static PointDouble3D SumPointDouble3D(PointDouble3D p1, PointDouble3D p2)
        {
          return new PointDouble3D(p1.X + p2.X, p1.Y + p2.Y, p1.Z + p2.Z);
        }

        internal static PointDouble3D MultiplyPointDoubleWithScalar(double scalar, PointDouble3D point)
        {
          return new PointDouble3D(scalar * point.X, scalar * point.Y, scalar * point.Z);
        }

        /// <summary>
        /// References gaussian distribution from http://mathworld.wolfram.com/GaussianFunction.html
        /// </summary>
        /// <param name="input">Coefficient to be transformed on curve representing gauss distribution</param>
        /// <param name="mean">Center of the distribution</param>
        /// <param name="std">Standard deviation of the distribution</param>
        public static double Gaussian(double input, double mean, double std)
        {
          // The curve is not normalized. Its peak is 1 at the mean, and it falls to about 0.607
          // one deviation away.
          return 1 * Math.Exp(-(input - mean) * (input - mean) / (2 * std * std));
        }

        // mtwlf: the largest value of the list, the type's default for an empty list (AxisX :2493 and LanneRen.Methods :911
        // take the widest measured label width from the list with it).
        internal static T mtwlf<T>(IEnumerable<T> values) where T : IComparable<T>
        {
          T max = default(T);
          bool first = true;
          foreach (T value in values)
          {
            if (first || value.CompareTo(max) > 0)
              max = value;
            first = false;
          }
          return max;
        }
  } 
}
