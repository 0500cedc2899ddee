/*
 * Gathers stateless extension methods for the chart layer. They convert between the chart's own
 * types, the RenderingDefinitions types, System.Drawing, WinForms and WPF input enums, and SharpDX
 * vectors, and they add small geometry, enum-mapping and disposal helpers. The class holds no
 * fields. Most methods only read their arguments and return a converted value. The exceptions are
 * the disposal helpers, which dispose and remove what they are given, IncrementCounter and
 * DecrementCounter, which change a counter on the chart, and ReleaseRendererObject and CopyTo,
 * which write back through ref parameters. Several methods build on one another: BlendPacked goes
 * through UnpackBytes and PackBytes, ToFont and ToScaledFont take their style from ToFontStyle,
 * and the alignment factors chain a mapping into ToFactor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.RenderingDefinitions;

using SharpDX;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.Common.InternalExtensions;

namespace ElvaRo.WinForms.Charting
    {

    /// <summary>
    /// Advanced Extenction set for LightningChart engine
    /// </summary>
    internal static partial class ChartExtensions
        {

        internal static ColorRD ToColorRD(this ColorRD color)
            {
            return color;
            }

        // The engines' capture format at the chart's public boundary (used by CaptureToByteArray,
        // GetLastOutputStreamFormat). Both engines hand 32-bit rows in B,G,R,A byte order (Direct3D 9 A8R8G8B8, Direct3D
        // 11 BGRA), which is System.Drawing's Format32bppArgb; None is Undefined.
        internal static System.Drawing.Imaging.PixelFormat ToImagingPixelFormat(this ElvaRo.WPF.BindableCharting.PixelFormat format)
            {
            // Only None is checked, so every other member of the engine enum, including any added
            // later, yields Format32bppArgb.
            return format == ElvaRo.WPF.BindableCharting.PixelFormat.None ? System.Drawing.Imaging.PixelFormat.Undefined : System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            }

        internal static RenderingDefinitions.PointFloat CoordToPointRD(this CoordXY coord)
            {
            // Both coordinates are cast to float. When the source holds doubles, whole numbers
            // above 16,777,216 can no longer be held exactly, so 16,777,217 comes out as
            // 16,777,216.
            return new RenderingDefinitions.PointFloat((float)coord.X, (float)coord.Y);
            }
        internal static RenderingDefinitions.PointFloat PointDoubleToPointRD(this PointDouble point)
            {
            // The same float narrowing as CoordToPointRD. PointDoubleToPoint and
            // PointDoubleToRenderPoint below do exactly the same cast and differ only in the
            // target type.
            return new RenderingDefinitions.PointFloat((float)point.X, (float)point.Y);
            }
        internal static PointFloat PointDoubleToPoint(this PointDouble point)
            {
            return new PointFloat((float)point.X, (float)point.Y);
            }
        internal static PointFloat PointRDToPoint(this RenderingDefinitions.PointFloat point)
            {
            // Copies float to float with no narrowing, so PointRDToPoint followed by
            // PointToPointRD gives back the same coordinates.
            return new PointFloat(point.X, point.Y);
            }

        internal static RenderingDefinitions.PointFloat PointToPointRD(this PointFloat point)
            {
            return new RenderingDefinitions.PointFloat(point.X, point.Y);
            }

        internal static RenderingDefinitions.PointFloat PxToDipPoint(this RenderingDefinitions.PointFloat point)
            {
            // X passes true and Y passes false to the converter, so each axis is converted with
            // its own flag. Swapping the two calls would hand each axis the other's flag.
            return new RenderingDefinitions.PointFloat(Extensions.Extensions.PxToDip(point.X, true), Extensions.Extensions.PxToDip(point.Y, false)); // Converts pixel values to DIP values
            }

        internal static RenderingDefinitions.PointFloat DipToPxPoint(this RenderingDefinitions.PointFloat point)
            {
            // The inverse of PxToDipPoint, with the same per-axis flags: true for X, false for Y.
            return new RenderingDefinitions.PointFloat(Extensions.Extensions.DipToPx(point.X, true), Extensions.Extensions.DipToPx(point.Y, false)); // Converts DIP values to pixel values
            }

        internal static SizeFloat ToSizeFloat(this RenderingDefinitions.SizeFloat size)
            {
            return new SizeFloat(size.Width, size.Height);
            }

        internal static RenderingDefinitions.PointFloat TopLeft(this RectangleRD rect)
            {
            // The four corner helpers read X, Y, Right, Top and Bottom straight off the
            // RectangleRD, so their results follow whatever that type reports for its edges.
            return new RenderingDefinitions.PointFloat(rect.X, rect.Y);
            }

        internal static RenderingDefinitions.PointFloat TopRight(this RectangleRD rect)
            {
            return new RenderingDefinitions.PointFloat(rect.Right, rect.Top);
            }

        internal static RenderingDefinitions.PointFloat BottomRight(this RectangleRD rect)
            {
            return new RenderingDefinitions.PointFloat(rect.Right, rect.Bottom);
            }

        internal static RenderingDefinitions.PointFloat BottomLeft(this RectangleRD rect)
            {
            return new RenderingDefinitions.PointFloat(rect.X, rect.Bottom);
            }

        internal static RenderingDefinitions.PointFloat MinCorner(this RectangleXYF rect)
            {
            return new RenderingDefinitions.PointFloat(rect.X, rect.Y);
            }

        internal static RenderingDefinitions.PointFloat MaxCorner(this RectangleXYF rect)
            {
            // Computes the far corner from origin plus extent. For a rectangle at (10, 20) with
            // size 30 × 40, MaxCorner is (40, 60) and MinCorner is (10, 20).
            return new RenderingDefinitions.PointFloat(rect.X + rect.Width, rect.Y + rect.Height);
            }

        internal static double SquaredDistanceMixed(this PointFloat point, RenderingDefinitions.PointFloat other) // squared distance between points
            {
            // Returns the squared distance, with no square root, so callers compare it against a
            // squared threshold. From (1, 1) to (4, 5) it gives 3² + 4² = 25.
            return Math.Pow(other.X - point.X, 2) + Math.Pow(other.Y - point.Y, 2);
            }

        internal static RectangleRD Deflate(this RectangleRD rect, double thickness)
            {
            // Math.Max(thickness, thickness − Width/2) equals thickness whenever Width is zero or
            // positive. For a 10 × 8 rectangle at (0, 0) and thickness 2, the result is (2, 2, 6,
            // 4). The double thickness is narrowed to float here.
            float insetX = (float)Math.Max(thickness, thickness - (rect.Width / 2));
            float insetY = (float)Math.Max(thickness, thickness - (rect.Height / 2));
            return new RectangleRD(
                rect.X + insetX,
                rect.Y + insetY,
                rect.Width - (2 * insetX),
                rect.Height - (2 * insetY));
            }

        internal static RectangleRD DeflateXY(this RectangleRD rect, RenderingDefinitions.PointFloat thickness)
            {
            // Works like Deflate, but X and Y each take their own inset. With thickness (1, 3), a
            // 10 × 8 rectangle at (0, 0) becomes (1, 3, 8, 2).
            float insetX = (float)Math.Max(thickness.X, thickness.X - (rect.Width / 2));
            float insetY = (float)Math.Max(thickness.Y, thickness.Y - (rect.Height / 2));
            return new RectangleRD(
                rect.X + insetX,
                rect.Y + insetY,
                rect.Width - (2 * insetX),
                rect.Height - (2 * insetY));
            }

        internal static RectangleRD CenterAt(this RectangleRD rect, RenderingDefinitions.PointFloat center)
            {
            // Subtracts half the size from the target centre to find the new top-left corner;
            // width and height are kept. A 10 × 4 rectangle centred at (50, 50) gets X = 45 and Y
            // = 48.
            var corner = center - (rect.SizeAsPoint() / 2);
            rect.X = corner.X;
            rect.Y = corner.Y;
            return rect;
            }

        internal static RenderingDefinitions.PointFloat PointDoubleToRenderPoint(this PointDouble point)
            {
            return new RenderingDefinitions.PointFloat((float) point.X, (float) point.Y);
            }

        internal static PointFloat AsChartPoint(this RenderingDefinitions.PointFloat point)
            {
            // Delegates to ToChartPoint; AsRenderPoint below delegates to ToRenderPoint in the
            // same way. Both methods are defined elsewhere.
            return point.ToChartPoint();
            }

        internal static RenderingDefinitions.PointFloat AsRenderPoint(this PointFloat point)
            {
            return point.ToRenderPoint();
            }

        internal static RenderingDefinitions.PointFloat[] ToRenderPoints(this PointFloat[] points)
            {
            // The result has the same length and order as the input. A null array throws
            // NullReferenceException when Length is read.
            RenderingDefinitions.PointFloat[] result = new RenderingDefinitions.PointFloat[points.Length];
            for(int index = 0; index < points.Length; index++)
                {
                result[index] = points[index].AsRenderPoint();
                }
            return result;
            }

        internal static RenderingDefinitions.PointFloat[] ArrayToRenderPoints(this System.Array points)
            {
            RenderingDefinitions.PointFloat[] result = new RenderingDefinitions.PointFloat[points.Length];
            for(int index = 0; index < points.Length; index++)
                {
                // GetValue boxes each element and the cast unboxes it, so every element must be
                // exactly a PointFloat. Any other element type throws InvalidCastException.
                result[index] = ((PointFloat)points.GetValue(index)).AsRenderPoint();
                }
            return result;
            }

        internal static RenderingDefinitions.PointDouble2D TopLeftD(this RectangleRDD rect)
            {
            return new RenderingDefinitions.PointDouble2D(rect.X, rect.Y);
            }

        internal static RenderingDefinitions.PointDouble2D BottomRightD(this RectangleRDD rect)
            {
            // The double-precision counterparts of the float corner helpers. No narrowing happens,
            // so values above 2^24 stay exact.
            return new RenderingDefinitions.PointDouble2D(rect.Right, rect.Bottom);
            }

        internal static RenderingDefinitions.PointDouble2D MinCornerD(this RectangleXYF rect)
            {
            return new RenderingDefinitions.PointDouble2D(rect.X, rect.Y);
            }

        internal static RenderingDefinitions.PointDouble2D MaxCornerD(this RectangleXYF rect)
            {
            // Computes the far corner from origin plus extent, in double. For (10, 20, 30, 40)
            // this gives (40, 60).
            return new RenderingDefinitions.PointDouble2D(rect.X + rect.Width, rect.Y + rect.Height);
            }

        internal static RenderingDefinitions.PointDouble2D SizeD(this RectangleRDD rect)
            {
            return new RenderingDefinitions.PointDouble2D(rect.Width, rect.Height);
            }

        internal static RenderingDefinitions.PointDouble2D SizeXYFD(this RectangleXYF rect)
            {
            return new RenderingDefinitions.PointDouble2D(rect.Width, rect.Height);
            }

        internal static RenderingDefinitions.PointDouble2D HalfSizeD(this RectangleRDD rect)
            {
            // Halves each extent in double. A 30 × 40 rectangle gives (15, 20).
            return new RenderingDefinitions.PointDouble2D(rect.Width / 2, rect.Height / 2);
            }

        internal static RenderingDefinitions.PointDouble2D CenterD(this RectangleRDD rect)
            {
            // Adds half the extent to Left and Top. A rectangle at (10, 20) with size 100 × 50 has
            // its centre at (60, 45).
            return new RenderingDefinitions.PointDouble2D((rect.Width / 2) + rect.Left, (rect.Height / 2) + rect.Top);
            }

        internal static RectangleRD Normalized(this RectangleRD rect)
            {
            // Hands the rectangle to MathRoutines.MakeRectPositive by ref and returns whatever
            // that call leaves in it.
            MathRoutines.MakeRectPositive(ref rect);
            return rect;
            }

        internal static RenderingDefinitions.PointFloat SizeAsPoint(this RectangleRD rect)
            {
            // CenterAt uses this size-as-point to find the corner offset.
            return new RenderingDefinitions.PointFloat(rect.Width, rect.Height);
            }

        internal static RenderingDefinitions.PointFloat SizeXYFAsPoint(this RectangleXYF rect)
            {
            return new RenderingDefinitions.PointFloat(rect.Width, rect.Height);
            }

        internal static RenderingDefinitions.PointFloat HalfSize(this RectangleRD rect)
            {
            // The float counterpart of HalfSizeD. A 30 × 40 rectangle gives (15, 20).
            return new RenderingDefinitions.PointFloat(rect.Width / 2, rect.Height / 2);
            }

        internal static RenderingDefinitions.PointFloat Center(this RectangleRD rect)
            {
            // A rectangle at (10, 20) with size 30 × 40 has its centre at (25, 40).
            return new RenderingDefinitions.PointFloat((rect.Width / 2) + rect.Left, (rect.Height / 2) + rect.Top);
            }

        internal static double SquaredDistanceD(this RenderingDefinitions.PointDouble2D point, RenderingDefinitions.PointDouble2D other) // squared distance between points
            {
            // Multiplies the differences directly instead of calling Math.Pow. The result equals
            // SquaredDistanceMixed's formula: from (0, 0) to (3, 4) it gives 25.
            return ((other.X - point.X) * (other.X - point.X)) + ((other.Y - point.Y) * (other.Y - point.Y));
            }

        internal static RectangleRDD DeflateD(this RectangleRDD rect, double thickness)
            {
            // Uses the same inset rule as Deflate but stays in double throughout. Thickness 2 on
            // (0, 0, 10, 8) gives (2, 2, 6, 4).
            double insetX = Math.Max(thickness, thickness - (rect.Width / 2));
            double insetY = Math.Max(thickness, thickness - (rect.Height / 2));
            return new RectangleRDD(
                rect.X + insetX,
                rect.Y + insetY,
                rect.Width - (2 * insetX),
                rect.Height - (2 * insetY));
            }

        internal static RectangleRDD DeflateXYD(this RectangleRDD rect, RenderingDefinitions.PointDouble2D thickness)
            {
            // The per-axis, double version of DeflateXY. Thickness (1, 3) on (0, 0, 10, 8) gives
            // (1, 3, 8, 2).
            double insetX = Math.Max(thickness.X, thickness.X - (rect.Width / 2));
            double insetY = Math.Max(thickness.Y, thickness.Y - (rect.Height / 2));
            return new RectangleRDD(
                rect.X + insetX,
                rect.Y + insetY,
                rect.Width - (2 * insetX),
                rect.Height - (2 * insetY));
            }

        internal static PointDouble2D AsChartPointDouble(this RenderingDefinitions.PointDouble2D point)
            {
            // Delegates to ToChartPointDouble; AsRenderPointDouble below delegates to
            // ToRenderPointDouble.
            return point.ToChartPointDouble();
            }

        internal static RenderingDefinitions.PointDouble2D AsRenderPointDouble(this PointDouble2D point)
            {
            return point.ToRenderPointDouble();
            }

        internal static List<BlockSeriesBase> SampleDataToBlockSeries(this List<SampleDataBlockSeries> seriesList)
            {
            // Builds a new list with the capacity set to the source count. Adding or removing
            // entries in one list afterwards does not change the other. The three methods below
            // repeat this upcast for their own series types.
            var result = new List<BlockSeriesBase>(seriesList.Count);
            foreach(var series in seriesList)
                {
                result.Add(series);
                }
            return result;
            }

        internal static List<BlockSeriesBase> LiteLineToBlockSeries(this List<LiteLineSeries> seriesList)
            {
            var result = new List<BlockSeriesBase>(seriesList.Count);
            foreach(var series in seriesList)
                {
                result.Add(series);
                }
            return result;
            }

        internal static List<BlockSeriesBase> LiteFreeformToBlockSeries(this List<LiteFreeformLineSeries> seriesList)
            {
            var result = new List<BlockSeriesBase>(seriesList.Count);
            foreach(var series in seriesList)
                {
                result.Add(series);
                }
            return result;
            }

        internal static List<BlockSeriesBase> DigitalLineToBlockSeries(this List<DigitalLineSeries> seriesList)
            {
            var result = new List<BlockSeriesBase>(seriesList.Count);
            foreach(var series in seriesList)
                {
                result.Add(series);
                }
            return result;
            }

        internal static IList<LegendBoxObject> ToLegendBoxObjects<T>(this IList<T> nodes) where T : ChartNode
            {
            // Keeps only nodes that implement ILegendBoxObjectContainer and silently drops the
            // rest. The result can therefore be shorter than the input and is empty for an empty
            // list.
            var result = new List<LegendBoxObject>(nodes.Count);
            foreach(var node in nodes)
                {
                ILegendBoxObjectContainer container = node as ILegendBoxObjectContainer;
                if(container != null)
                    {
                    result.Add(container.whdez());
                    }
                }
            return result;
            }

        internal static IEnumerator<LegendBoxObject> GetLegendBoxObjectEnumerator<T>(this IList<T> nodes) where T : ChartNode
            {
            // Fills the whole list before handing out its enumerator, so enumeration reflects the
            // nodes as they were when the call was made.
            var result = new List<LegendBoxObject>(nodes.Count);
            foreach(var node in nodes)
                {
                ILegendBoxObjectContainer container = node as ILegendBoxObjectContainer;
                if(container != null)
                    {
                    result.Add(container.whdez());
                    }
                }
            return result.GetEnumerator();
            }

        internal static IEnumerator<LegendBoxObject> ToLegendBoxObjectEnumerator(this System.Collections.IEnumerator enumerator)
            {
            var result = new List<LegendBoxObject>();
            // Consumes the given enumerator to its end and does not reset it. The caller cannot
            // iterate the same enumerator again without resetting it first.
            while(enumerator.MoveNext())
                {
                var container = enumerator.Current as ILegendBoxObjectContainer;
                if(container != null)
                    {
                    result.Add(container.whdez());
                    }
                }
            return result.GetEnumerator();
            }

        internal static void DisposeAllAndRemove<T>(this List<T> list) where T : IDisposable
            {
            // Returns at once for a null or empty list, so neither throws.
            if(list == null || list.Count == 0) { return; }
            int index;
            // Re-reads Count on every pass and always takes the last index. The loop runs until
            // the list is empty, including any items a Dispose call adds along the way.
            while(0 <= (index = list.Count - 1))
                {
                var item = list[index];
                // Each item leaves the list before its Dispose runs. Null entries are removed
                // without a call.
                list.RemoveAt(index);
                if(item != null) { item.Dispose(); }
                }
            }

        internal static void DisposeAll<T>(this List<T> list) where T : IDisposable
            {
            // Identical to DisposeAllAndRemove: the list ends up empty, not just disposed.
            list.DisposeAllAndRemove<T>();
            }

        internal static void DisposeAndClear<T>(this List<T> list) where T : IDisposable
            {
            if(list == null) { return; }
            // Disposes a snapshot taken with ToArray, so Dispose calls cannot disturb the
            // enumeration. Clear runs only after every item has been disposed.
            list.ToArray().DisposeEach<T>();
            list.Clear();
            }

        internal static void DisposeEach<T>(this IEnumerable<T> items) where T : IDisposable
            {
            if(items == null) { return; }

            foreach(var item in items)
                {
                // The as cast yields null for null items, so those are skipped.
                IDisposable disposable = item as IDisposable;
                if(disposable != null) { disposable.Dispose(); }
                }
            }

        internal static RectangleRD SquareAround(this RenderingDefinitions.PointFloat center, float size)
            {
            // Centres a square of the given side on the point. Centre (10, 10) with size 4 gives
            // (8, 8, 4, 4).
            float half = size / 2;
            return new RectangleRD(center.X - half, center.Y - half, size, size);
            }

        internal static List<RenderingDefinitions.PointFloat> GetIntersections(this RectangleRD rect, RenderingDefinitions.PointFloat point, double radius)
            {
            // Forwards to MathRoutines.AlignedRectCircleIntersections with the rectangle moved to
            // the last argument. The overload below adds three extra values and puts the rectangle
            // between them.
            return MathRoutines.AlignedRectCircleIntersections(point, radius, rect);
            }

        internal static List<RenderingDefinitions.PointFloat> GetIntersections(this RectangleRD rect, RenderingDefinitions.PointFloat point, double first, double second, double third)
            {
            return MathRoutines.AlignedRectCircleIntersections(point, first, rect, second, third);
            }

        internal static List<RenderingDefinitions.PointFloat> GetIntersections(this RectangleRD rect, RenderingDefinitions.PointFloat start, RenderingDefinitions.PointFloat end)
            {
            // The segment from start to end is tested against the axis-aligned rectangle by
            // MathRoutines.AlignedRectLineIntersections.
            return MathRoutines.AlignedRectLineIntersections(rect, start, end);
            }

        internal static RenderingDefinitions.PointFloat Nearest(this List<RenderingDefinitions.PointFloat> points, RenderingDefinitions.PointFloat target)
            {
            int count = points.Count;
            // An empty list returns the target itself, so the caller cannot tell "no candidates"
            // apart from a candidate lying exactly on the target.
            RenderingDefinitions.PointFloat nearest = target;
            if(0 < count)
                {
                nearest = points[0];
                // DistanceCbSquareTo is the only ranking key, and it is measured from the target
                // to each candidate.
                double nearestDistance = target.DistanceCbSquareTo(nearest), distance;

                for(int index = 1; index < count; index++)
                    {
                    distance = target.DistanceCbSquareTo(points[index]);

                    // The strict less-than keeps the earliest point when distances tie. For [(0,
                    // 1), (1, 0)] and target (0, 0), the first entry wins.
                    if(distance < nearestDistance)
                        {
                        nearestDistance = distance;
                        nearest = points[index];
                        }
                    }
                }
            return nearest;
            }

        internal static Vector4 NormalizedCopy4(this Vector4 vector)
            {
            // SharpDX Vector4 is a struct, so Normalize works on the parameter copy and the
            // caller's vector is left unchanged.
            vector.Normalize();
            return vector;
            }

        internal static Vector3 NormalizedXYZ(this Vector4 vector)
            {
            // The explicit SharpDX cast drops W before normalising, so W has no effect on the
            // length. (3, 0, 4, 9) becomes (0.6, 0, 0.8).
            Vector3 result = (Vector3)vector;
            result.Normalize();
            return result;
            }

        internal static double AngleDegrees(this Vector3 vector, Vector3 other)
            {
            // Converts MathRoutines.AngleRadBetweenVectors from radians to degrees; Angle below
            // returns the same value in radians.
            return Extensions.Extensions.RadToDeg(MathRoutines.AngleRadBetweenVectors(vector, other));
            }

        internal static double Angle(this Vector3 vector, Vector3 other)
            {
            return MathRoutines.AngleRadBetweenVectors(vector, other);
            }

        internal static bool Matches(this Vector3 vector, Vector3 other)
            {
            // Returns MathRoutines.AreParallel, and Combine returns MathRoutines.VectorProjection,
            // both unchanged.
            return MathRoutines.AreParallel(vector, other);
            }

        internal static Vector3 Combine(this Vector3 vector, Vector3 other)
            {
            return MathRoutines.VectorProjection(vector, other);
            }

        internal static bool IsValid(this LightningChart chart, bool strict = false)
            {
            // Returns true exactly when the chart reference is non-null.
            return chart != null;
            }

        internal static void SafeDispose(this IDisposable disposable)
            {
            // Tolerates null, so it can be called on fields that may never have been set.
            if(disposable != null) { disposable.Dispose(); }
            }

        internal static ElvaRo.RenderingDefinitions.LinePattern ToDashStyle(this LinePattern pattern)
            {
            // Delegates to ToLineDash. ToLinePattern below reverses it for the five shared
            // members.
            return pattern.ToLineDash();
            }

        internal static LinePattern ToLinePattern(this ElvaRo.RenderingDefinitions.LinePattern dash)
            {
            switch(dash)
                {
                // Values outside the five listed members fall back to Solid. This includes
                // DashDotDot and SparseDot from ToLineDashAlt, so that mapping does not
                // round-trip.
                case ElvaRo.RenderingDefinitions.LinePattern.Solid: return LinePattern.Solid;
                case ElvaRo.RenderingDefinitions.LinePattern.Dash: return LinePattern.Dash;
                case ElvaRo.RenderingDefinitions.LinePattern.DashDot: return LinePattern.DashDot;
                case ElvaRo.RenderingDefinitions.LinePattern.Dot: return LinePattern.Dot;
                case ElvaRo.RenderingDefinitions.LinePattern.SmallDot: return LinePattern.SmallDot;
                }
            return LinePattern.Solid;
            }

        internal static int OrientationIndex(this gtazr orientation)
            {
            // Gives dfwxy index 0 and every other value index 1.
            return orientation == gtazr.dfwxy ? 0 : 1;
            }

        internal static int OrientationIndexAlt(this gtazr orientation)
            {
            // Like OrientationIndex but keyed on dfwxw instead, so dfwxy yields 1 here.
            return orientation == gtazr.dfwxw ? 0 : 1;
            }

        internal static gtazr Toggle(this gtazr orientation)
            {
            // dfwxy flips to dfwxx, and any other value, dfwxw included, becomes dfwxy.
            return orientation == gtazr.dfwxy ? gtazr.dfwxx : gtazr.dfwxy;
            }

        internal static RenderingDefinitions.PointFloat IntPointToRenderPoint(this PointIntXY point)
            {
            // Widens int to float. Values beyond ±16,777,216 can lose their lowest units.
            return new RenderingDefinitions.PointFloat(point.X, point.Y);
            }

        internal static void IncrementCounter(this LightningChart chart)
            {
            // A null chart is ignored. Increments and DecrementCounter calls are meant to pair so
            // that lmtgx returns to its start value.
            if(chart != null)
                {
                chart.lmtgx++;
                }
            }

        internal static void DecrementCounter(this LightningChart chart)
            {
            if(chart != null)
                {
                chart.lmtgx--;
                }
            }

        internal static bool ContainsValue<T>(this T[] array, T value) where T : IComparable
            {
            foreach(T x in array)
                {
                // Calls Equals on the sought value, so that value must not be null. The scan is
                // linear and stops at the first match.
                if(value.Equals(x)) { return true; }
                }
            return false;
            }

        internal static void ReleaseRendererObject(this LightningChart chart, ref int id)
            {
            // Disposes the texture only for a non-negative id when the chart and its m_rd exist.
            // The id is then set to -1 in every case, so a second call does nothing.
            if(0 <= id) { if(chart != null && chart.m_rd != null) { chart.m_rd.DisposeTexture(id); } }
            id = -1;
            }

        internal static bool HasDuplicates<T>(this List<T> list)
            {
            // Compares every pair with Equals, which takes O(n²) time. Lists with zero or one
            // element never enter the inner loop and return false. For [1, 2, 1] the pair at
            // indices 0 and 2 matches.
            for(int first = 0; first < list.Count - 1; first++)
                {
                for(int second = first + 1; second < list.Count; second++)
                    {
                    if(list[first].Equals(list[second])) { return true; }
                    }
                }
            return false;
            }

        internal static SurfaceWireframeType3D ToWireframeType3D(this ElvaRo.WinForms.Charting.SurfaceWireframeType type)
            {
            switch(type)
                {
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.Dots: return SurfaceWireframeType3D.Dots;
                // DotsPaletted maps to DotsPalettedByValue. Unlisted values fall back to None.
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.DotsPaletted: return SurfaceWireframeType3D.DotsPalettedByValue;
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.DotsSourcePointColored: return SurfaceWireframeType3D.DotsSourcePointColored;
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.None: return SurfaceWireframeType3D.None;
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.Wireframe: return SurfaceWireframeType3D.Wireframe;
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.WireframePalettedByValue: return SurfaceWireframeType3D.WireframePalettedByValue;
                case ElvaRo.WinForms.Charting.SurfaceWireframeType.WireframeSourcePointColored: return SurfaceWireframeType3D.WireframeSourcePointColored;
                }
            return SurfaceWireframeType3D.None;
            }

        internal static SurfaceWireframeType3D WaterfallToWireframeType3D(this WaterfallWireframeType type)
            {
            switch(type)
                {
                case WaterfallWireframeType.None: return SurfaceWireframeType3D.None;
                case WaterfallWireframeType.Wireframe: return SurfaceWireframeType3D.Wireframe;
                case WaterfallWireframeType.WireframePalettedByValue: return SurfaceWireframeType3D.WireframePalettedByValue;
                // WireframePalettedByY has its own 3D target. Unlisted values become None.
                case WaterfallWireframeType.WireframePalettedByY: return SurfaceWireframeType3D.WireframePalettedByY;
                case WaterfallWireframeType.WireframeSourcePointColored: return SurfaceWireframeType3D.WireframeSourcePointColored;
                }
            return SurfaceWireframeType3D.None;
            }

        internal static RenderingDefinitions.PointFloat Vector2ToPointRD(this Vector2 vector)
            {
            return new RenderingDefinitions.PointFloat(vector.X, vector.Y);
            }

        internal static double ToFactor(this Alignment alignment)
            {
            switch(alignment)
                {
                // Near gives 1, Center 0.5, and anything else, Far included, gives 0.
                case Alignment.Center: return 0.5;
                case Alignment.Near: return 1;
                default: return 0;
                }
            }

        internal static double TitleAlignmentFactor(this YAxisTitleAlignmentHorizontal alignment)
            {
            // Converts through TitleToAlignment, a raw numeric cast, so the two enums must share
            // numeric values for the factor to be correct.
            return alignment.TitleToAlignment().ToFactor();
            }

        internal static double HorizontalAlignmentFactor(this AlignmentHorizontal alignment)
            {
            // Left becomes Near, giving 1; Center gives 0.5; Right becomes Far, giving 0.
            return alignment.HorizontalToAlignment().ToFactor();
            }

        internal static Alignment TitleToAlignment(this YAxisTitleAlignmentHorizontal alignment)
            {
            return (Alignment)alignment;
            }

        internal static Alignment HorizontalToAlignment(this AlignmentHorizontal alignment)
            {
            switch(alignment)
                {
                case AlignmentHorizontal.Left: return Alignment.Near;
                case AlignmentHorizontal.Center: return Alignment.Center;
                case AlignmentHorizontal.Right: return Alignment.Far;
                default:
                    // An unlisted value breaks into the debugger and then falls back to a numeric
                    // cast into Alignment.
                    System.Diagnostics.Debugger.Break();
                    return (Alignment)alignment;
                }
            }

        internal static Alignment VerticalToAlignment(this AlignmentVertical alignment)
            {
            switch(alignment)
                {
                // The vertical mapping runs opposite to the horizontal one: Top becomes Far,
                // giving factor 0, and Bottom becomes Near, giving factor 1.
                case AlignmentVertical.Top: return Alignment.Far;
                case AlignmentVertical.Center: return Alignment.Center;
                case AlignmentVertical.Bottom: return Alignment.Near;
                default:
                    System.Diagnostics.Debugger.Break();
                    return (Alignment)alignment;
                }
            }

        internal static YAxisTitleAlignmentHorizontal ToTitleAlignment(this Alignment alignment)
            {
            // A numeric cast, the reverse of TitleToAlignment. The two enums must keep matching
            // values.
            return (YAxisTitleAlignmentHorizontal)alignment;
            }

        internal static double RadiansToTurns(this double radians)
            {
            // Divides by 2π, so π gives 0.5 turns and 2π gives 1.
            return radians / (Math.PI * 2);
            }

        internal static void DisposeItems(this object[] items)
            {
            if(items == null) { return; }
            for(int index = 0; index < items.Length; index++)
                {
                var item = items[index];
                // The is test is false for null, so null entries and non-disposable objects are
                // both skipped.
                if(item is IDisposable) { (item as IDisposable).Dispose(); }
                }
            }

        internal static void FreeAllDrawData<T>(this IList<T> containers) where T : IDDContainer
            {
            // A null list is ignored. Each container's FreeDrawData is called in list order.
            if(containers == null) { return; }
            foreach(var container in containers)
                {
                container.FreeDrawData();
                }
            }

        internal static bool SameXY(this SeriesPoint point, SeriesPoint other)
            {
            // Uses exact == on both coordinates: 0.1 + 0.2 does not equal 0.3, and NaN never
            // equals anything.
            return point.X == other.X && point.Y == other.Y;
            }

        internal static bool SamePoint(this PointDouble2D point, PointDouble2D other)
            {
            // Compares the raw m_X and m_Y fields with exact ==, so the same rounding caveat as
            // SameXY applies.
            return point.m_X == other.m_X && point.m_Y == other.m_Y;
            }

        internal static double SquaredDistanceSP(this SeriesPoint point, SeriesPoint other)
            {
            // Squared distance with Math.Pow, without a root. From (0, 0) to (3, 4) it gives 25.
            return Math.Pow(point.X - other.X, 2) + Math.Pow(point.Y - other.Y, 2);
            }

        internal static double SquaredDistancePD(this PointDouble2D point, PointDouble2D other)
            {
            return Math.Pow(point.m_X - other.m_X, 2) + Math.Pow(point.m_Y - other.m_Y, 2);
            }

        internal static T[] ToTypedArray<T>(this System.Collections.IList list)
            {
            // A null list yields an empty array, not null.
            if(list == null) { return new T[0]; }
            int count = list.Count;
            T[] result = new T[count];
            // Lists of more than 1,000,000 items are converted in parallel; smaller ones use the
            // plain loop.
            if(1000000 < count)
                {
                // Each iteration writes only its own index, so the parallel writes never share a
                // slot.
                Parallel.For(0, count, SM.DefaultParallelOptions, (ii) => { result[ii] = (T)(dynamic)list[ii]; });
                }
            else
                {
                // The dynamic hop lets the runtime binder apply conversions a plain unboxing cast
                // rejects. A boxed double can become a float, while (T)(object) would throw
                // InvalidCastException.
                for(int index = 0; index < count; index++) { result[index] = (T)(dynamic)list[index]; }
                }
            return result;
            }

        internal static bool IsCompatibleDevice(this RendererDeviceType deviceType, RendererDeviceType other)
            {
            // LanneRen.BarGroups InitializeRenderingDevice keeps the device while the configured type still admits it: None and the Auto types accept any
            // device type except None, the explicit types only themselves.
            switch(deviceType)
                {
                // AutoPreferD9 accepts HardwareOnlyD11 and gives true. HardwareOnlyD9 rejects
                // SoftwareOnlyD9 and gives false. Any type paired with None gives false.
                case RendererDeviceType.None:
                case RendererDeviceType.Auto:
                case RendererDeviceType.AutoPreferD9:
                case RendererDeviceType.AutoPreferD11:
                    return RendererDeviceType.None != other;
                case RendererDeviceType.HardwareOnlyD9:
                case RendererDeviceType.SoftwareOnlyD9:
                case RendererDeviceType.HardwareOnlyD11:
                case RendererDeviceType.SoftwareOnlyD11:
                    return other == deviceType;
                // An unlisted device type throws instead of returning false.
                default: throw new ArgumentException(gtbbp.ljpln(28359));
                }
            }

        internal static EngineWarning[] ToWarningArray(this List<EngineWarning> warnings)
            {
            // A null list yields an empty array. Otherwise the warnings are copied one by one in
            // order into a new array.
            if(warnings == null) { return new EngineWarning[0]; }
            int count = warnings.Count;
            EngineWarning[] result = new EngineWarning[count];
            for(int index = 0; index < count; index++) { result[index] = warnings[index]; }
            return result;
            }

        internal static ElvaRo.RenderingDefinitions.EngineInitSettings ToRenderSettings(this RenderOptionsCommon options)
            {
            // fontQuality is a numeric cast, so FontsRenderingQuality and the options' quality
            // enum must stay aligned value by value.
            return new ElvaRo.RenderingDefinitions.EngineInitSettings
                {
                antiAliasFactor = options.AntiAliasLevel,
                D2DEnabled = options.m_bD2DEnabled,
                fontQuality = (ElvaRo.RenderingDefinitions.FontsRenderingQuality)options.m_fontsQuality,
                forceDeviceCreateOnResize = options.m_bForceDeviceCreateOnResize,
                gpuPreference = options.m_gpuPreference,
                HeadlessMode = options.HeadlessMode,
                waitForVSync = options.m_bVSync
                };
            }

        internal static ElvaRo.RenderingDefinitions.ShadeMode ToShading(this ShadeMode mode)
            {
            switch(mode)
                {
                // Only Flat maps to Flat; every other mode becomes Gouraud.
                case ShadeMode.Flat: return ElvaRo.RenderingDefinitions.ShadeMode.Flat;
                default: return ElvaRo.RenderingDefinitions.ShadeMode.Gouraud;
                }
            }

        internal static RenderingDefinitions.PointFloat3D IndexedToPoint3D(this PointFloat3DWithIndex point)
            {
            // Drops the index and keeps only the coordinates.
            return new RenderingDefinitions.PointFloat3D(point.X, point.Y, point.Z);
            }

        internal static RenderingDefinitions.PointFloat3D PointDouble3DToFloat3DRD(this PointDouble3D point)
            {
            // Narrows each axis to float. ToPointDouble3DRD below keeps doubles.
            return new RenderingDefinitions.PointFloat3D((float)point.X, (float)point.Y, (float)point.Z);
            }

        internal static RenderingDefinitions.PointDouble3D ToPointDouble3DRD(this PointDouble3D point)
            {
            return new RenderingDefinitions.PointDouble3D(point.X, point.Y, point.Z);
            }

        internal static RenderingDefinitions.PointFloat3D CoordToPoint3DRD(this CoordXYZ coord)
            {
            return new RenderingDefinitions.PointFloat3D(coord.X, coord.Y, coord.Z);
            }

        internal static Vector2 PointRDToVector2(this RenderingDefinitions.PointFloat point)
            {
            return new Vector2(point.X, point.Y);
            }

        internal static SharedFont CloneFont(this SharedFont font)
            {
            // Strikeout and Underline are set after construction because the constructor call
            // shown takes only family, size, style, weight and height.
            return new SharedFont(font.Family, font.Size, font.Style, font.Weight, font.Height)
                {
                Strikeout = font.Strikeout,
                Underline = font.Underline
                };
            }

        internal static bool FontEquals(this SharedFont font, SharedFont other)
            {
            // Two nulls compare equal, and exactly one null compares unequal. Only then are the
            // fields read, so neither reference is dereferenced while null.
            if(font == null && other == null) { return true; }
            if(font == null && other != null) { return false; }
            if(font != null && other == null) { return false; }

            // Family is compared with ordinal, case-sensitive string.Equals, so "Arial" and
            // "arial" differ.
            return
                string.Equals(font.Family, other.Family) &&
                font.Height == other.Height &&
                font.Size == other.Size &&
                font.Strikeout == other.Strikeout &&
                other.Style == font.Style &&
                font.Underline == other.Underline &&
                font.Weight == other.Weight;
            }

        internal static PointIntXY FloatXYToIntXY(this PointFloatXY point)
            {
            // The int cast truncates toward zero: 2.7 becomes 2 and −2.7 becomes −2. CoordToIntXY
            // below does the same.
            return new PointIntXY((int)(point.X), (int)(point.Y));
            }

        internal static PointIntXY CoordToIntXY(this CoordXY coord)
            {
            return new PointIntXY((int)(coord.X), (int)(coord.Y));
            }

        internal static Vector3 FloatXYZToVector3(this PointFloatXYZ point)
            {
            return new Vector3(point.m_fX, point.m_fY, point.m_fZ);
            }

        internal static Vector3 DoubleXYZToVector3(this PointDoubleXYZ point)
            {
            // Narrows each double field to float for SharpDX.
            return new Vector3((float)point.m_dX, (float)point.m_dY, (float)point.m_dZ);
            }

        internal static Vector2 IntToVector2(this PointInt point)
            {
            return new Vector2(point.X, point.Y);
            }

        /// <summary>
        /// int to double is exact, so no precision is lost here.
        /// </summary>
        internal static RenderingDefinitions.Double2 IntToDouble2(this PointInt point)
            {
            return new RenderingDefinitions.Double2(point.X, point.Y);
            }

        internal static PointInt ToPointInt(this RenderingDefinitions.Double2 point, gtaww rounding)
            {
            switch(rounding)
                {
                case gtaww.rcjfi:
                    // rcjfi truncates toward zero: (2.7, −2.7) becomes (2, −2).
                    return new PointInt((int)(point.X), (int)(point.Y));
                case gtaww.rcjfj:
                    // Math.Round defaults to round-half-to-even, so 2.5 becomes 2 and 3.5 becomes
                    // 4.
                    return new PointInt((int)Math.Round(point.X), (int)Math.Round(point.Y));
                }
            // Any other rounding value throws NotImplementedException.
            throw new NotImplementedException(gtbbp.ljpln(28285));
            }

        internal static Vector2 Double2ToVector2(this RenderingDefinitions.Double2 point)
            {
            return new Vector2((float)point.X, (float)point.Y);
            }

        internal static PointShapeData ToShapeSettings(this PointShapeStyle style)
            {
            // Colours are packed with ToArgb into ints, and the enum fields are cast by numeric
            // value. The source and target enums must therefore stay aligned.
            PointShapeData settings = new PointShapeData
                {
                angle = (float)style.m_dAngle,
                antialiasing = style.m_bAntialiasing,
                bodyThickness = (float)style.m_dBodyThickness,
                borderWidth = (float)style.m_dBorderWidth,
                color1 = style.m_color1.ToArgb(),
                color2 = style.m_color2.ToArgb(),
                color3 = style.m_color3.ToArgb(),
                colorBitmapTint = style.m_colorBitmapImageTint.ToArgb(),
                colorBorder = style.m_colorBorder.ToArgb(),
                gradientDirection = (ElvaRo.RenderingDefinitions.Direction)style.m_enumLinearGradientDirection,
                gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)style.m_enumGradientFill,
                height = (float)style.m_dHeight,
                shape = (ElvaRo.RenderingDefinitions.Shape)style.m_enumShape,
                textureID = style.m_iTextureResourceImage,
                width = (float)style.m_dWidth
                };
            // With image sizing enabled and a texture present (non-negative id), the bitmap's own
            // width and height replace the style's size.
            if(style.m_bUseImageSize && 0 <= settings.textureID)
                {
                settings.width = style.m_iBitmapImageWidth;
                settings.height = style.m_iBitmapImageHeight;
                }
            return settings;
            }

        internal static PointShapeData ToShapeSettings3D(this Views.View3D.PointStyle3D style)
            {
            PointShapeData settings = new PointShapeData();
            // Starts from the 2D settings when a 2D shape exists, otherwise from a default
            // PointShapeData. The 3D fields below are then written over either one.
            if(style.m_shape2D != null) { settings = style.m_shape2D.ToShapeSettings(); }
            settings.DetailLevel = style.m_iDetailLevel;
            settings.Shape3D = (ElvaRo.RenderingDefinitions.PointShape3D)style.m_shape;
            settings.ShapeType = (ElvaRo.RenderingDefinitions.ShapeType)style.m_shapeType;
            // Size3D is set only when a size object exists; otherwise it keeps the value from the
            // 2D settings or the default.
            if(style.m_size != null) { settings.Size3D = new SizeFloat3D((float)style.m_size.m_dWidth, (float)style.m_size.m_dHeight, (float)style.m_size.m_dDepth); }
            settings.RotateX = style.m_rotation.m_dX;
            settings.RotateY = style.m_rotation.m_dY;
            settings.RotateZ = style.m_rotation.m_dZ;
            return settings;
            }

        internal static PointShapeData BasicToShapeSettings3D(this Views.View3D.PointStyleBasic3D style)
            {
            PointShapeData settings = new PointShapeData();
            settings.DetailLevel = style.m_iDetailLevel;
            settings.Shape3D = (ElvaRo.RenderingDefinitions.PointShape3D)style.m_shape;
            // Unlike ToShapeSettings3D, the shape type is always Shape3D and no 2D fields are
            // filled.
            settings.ShapeType = ElvaRo.RenderingDefinitions.ShapeType.Shape3D;
            if(style.m_size != null) { settings.Size3D = new SizeFloat3D((float)style.m_size.m_dWidth, (float)style.m_size.m_dHeight, (float)style.m_size.m_dDepth); }
            settings.RotateX = style.m_rotation.m_dX;
            settings.RotateY = style.m_rotation.m_dY;
            settings.RotateZ = style.m_rotation.m_dZ;
            return settings;
            }

        internal static PointShapeData ShapeSettingsFrom(this MarkerSymbolData style, Shape shape, int imageId)
            {
            // Matches the field mapping of ToShapeSettings, except that the caller supplies the
            // shape and texture id. No image-size override is applied.
            return new PointShapeData
                {
                angle = (float)style.m_dAngle,
                antialiasing = style.m_bAntialiasing,
                bodyThickness = (float)style.m_dBodyThickness,
                borderWidth = (float)style.m_dBorderWidth,
                color1 = style.m_color1.ToArgb(),
                color2 = style.m_color2.ToArgb(),
                color3 = style.m_color3.ToArgb(),
                colorBitmapTint = style.m_colorBitmapImageTint.ToArgb(),
                colorBorder = style.m_colorBorder.ToArgb(),
                gradientDirection = (ElvaRo.RenderingDefinitions.Direction)style.m_enumLinearGradientDirection,
                gradientFillPoint = (ElvaRo.RenderingDefinitions.GradientFillPoint)style.m_enumGradientFill,
                height = (float)style.m_dHeight,
                shape = (ElvaRo.RenderingDefinitions.Shape)shape,
                textureID = imageId,
                width = (float)style.m_dWidth
                };
            }

        internal static bool IsEmpty(System.Windows.Forms.Padding padding)
            {
            // Not an extension method; it must be called as ChartExtensions.IsEmpty(padding). It
            // is true only when all four sides are zero.
            return (
                padding.Left == 0 &&
                padding.Right == 0 &&
                padding.Top == 0 &&
                padding.Bottom == 0);
            }

        internal static Vector3 Point3DToVector3(this PointFloat3D point)
            {
            return new Vector3(point.X, point.Y, point.Z);
            }

        internal static RenderingDefinitions.PointFloat TotalSize(this Padding padding)
            {
            // Sums opposite sides. Left 1, top 2, right 3 and bottom 4 give (4, 6).
            return new RenderingDefinitions.PointFloat(padding.Left + padding.Right, padding.Top + padding.Bottom);
            }

        internal static float AspectRatio(this RectangleRD rect)
            {
            // Float division: a zero height gives Infinity or NaN rather than throwing.
            return rect.Width / rect.Height;
            }

        internal static LegendBoxPositionXY ToPositionXY(this LegendBoxPosition position)
            {
            switch(position)
                {
                // The Graph* positions map to the Segment* positions. Any unlisted value falls
                // back to Manual.
                case LegendBoxPosition.BottomCenter: return LegendBoxPositionXY.BottomCenter;
                case LegendBoxPosition.BottomLeft: return LegendBoxPositionXY.BottomLeft;
                case LegendBoxPosition.BottomRight: return LegendBoxPositionXY.BottomRight;
                case LegendBoxPosition.GraphBottomCenter: return LegendBoxPositionXY.SegmentBottomCenter;
                case LegendBoxPosition.GraphBottomLeft: return LegendBoxPositionXY.SegmentBottomLeft;
                case LegendBoxPosition.GraphBottomRight: return LegendBoxPositionXY.SegmentBottomRight;
                case LegendBoxPosition.GraphLeftMarginCenter: return LegendBoxPositionXY.SegmentLeftMarginCenter;
                case LegendBoxPosition.GraphRightMarginCenter: return LegendBoxPositionXY.SegmentRightMarginCenter;
                case LegendBoxPosition.GraphTopCenter: return LegendBoxPositionXY.SegmentTopCenter;
                case LegendBoxPosition.GraphTopLeft: return LegendBoxPositionXY.SegmentTopLeft;
                case LegendBoxPosition.GraphTopRight: return LegendBoxPositionXY.SegmentTopRight;
                case LegendBoxPosition.LeftCenter: return LegendBoxPositionXY.LeftCenter;
                case LegendBoxPosition.Manual: return LegendBoxPositionXY.Manual;
                case LegendBoxPosition.RightCenter: return LegendBoxPositionXY.RightCenter;
                case LegendBoxPosition.TopCenter: return LegendBoxPositionXY.TopCenter;
                case LegendBoxPosition.TopLeft: return LegendBoxPositionXY.TopLeft;
                case LegendBoxPosition.TopRight: return LegendBoxPositionXY.TopRight;
                default: return LegendBoxPositionXY.Manual;
                }
            }

        internal static ElvaRo.RenderingDefinitions.BitmapSaveFormat ToImageFileFormat(this TargetImageFormat format)
            {
            // This mapping and ToImageFormat differ: here Emf falls to Bmp and Svg to Png, while
            // ToImageFormat maps both to Emf.
            switch(format)
                {
                case TargetImageFormat.Bmp: return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp;
                case TargetImageFormat.Gif: return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Gif;
                case TargetImageFormat.Jpg: return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg;
                case TargetImageFormat.Png: return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png;
                case TargetImageFormat.Tif: return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Tif;
                // Svg has no matching member here. It breaks into an attached debugger and then
                // falls back to ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png.
                case TargetImageFormat.Svg: { System.Diagnostics.Debugger.Break(); return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png; }
                }
            // Unlisted formats, Emf among them, fall back to ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp.
            return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp;
            }

        internal static System.Drawing.Imaging.ImageFormat ToImageFormat(this TargetImageFormat format)
            {
            switch(format)
                {
                case TargetImageFormat.Bmp: return System.Drawing.Imaging.ImageFormat.Bmp;
                case TargetImageFormat.Gif: return System.Drawing.Imaging.ImageFormat.Gif;
                case TargetImageFormat.Jpg: return System.Drawing.Imaging.ImageFormat.Jpeg;
                case TargetImageFormat.Png: return System.Drawing.Imaging.ImageFormat.Png;
                case TargetImageFormat.Tif: return System.Drawing.Imaging.ImageFormat.Tiff;
                case TargetImageFormat.Emf: return System.Drawing.Imaging.ImageFormat.Emf;
                // Svg shares Emf's format. Unlisted values fall back to Bmp.
                case TargetImageFormat.Svg: return System.Drawing.Imaging.ImageFormat.Emf;
                }
            return System.Drawing.Imaging.ImageFormat.Bmp;
            }

        internal static MarkerSymbolData ToShapeStyleData(this PointShapeStyle style)
            {
            // Builds a fresh MarkerSymbolData and fills it through CopyTo.
            MarkerSymbolData data = new MarkerSymbolData();
            style.CopyTo(ref data);
            return data;
            }

        internal static void CopyTo(this PointShapeStyle style, ref MarkerSymbolData data)
            {
            // Because data is passed by ref, a null argument is replaced with a new instance that
            // the caller then receives.
            if(data == null) { data = new MarkerSymbolData(); }
            data.m_bAntialiasing = style.m_bAntialiasing;
            data.m_bitmapImage = style.m_bitmapImageRd;
            data.m_iBitmapAlphaLevel = style.m_iBitmapAlphaLevel;
            data.m_bUseImageSize = style.m_bUseImageSize;
            // Both the colour and its UI twin are copied for each colour slot, so the two stay
            // paired in the result.
            data.m_color1 = style.m_color1;
            data.m_color1UI = style.m_color1UI;
            data.m_color2 = style.m_color2;
            data.m_color2UI = style.m_color2UI;
            data.m_color3 = style.m_color3;
            data.m_color3UI = style.m_color3UI;
            data.m_colorBitmapImageTint = style.m_colorBitmapImageTint;
            data.m_colorBitmapImageTintUI = style.m_colorBitmapImageTintUI;
            data.m_colorBorder = style.m_colorBorder;
            data.m_colorBorderUI = style.m_colorBorderUI;
            data.m_enumGradientFill = style.m_enumGradientFill;
            data.m_enumLinearGradientDirection = style.m_enumLinearGradientDirection;
            data.m_enumShape = style.m_enumShape;
            data.m_dAngle = style.m_dAngle;
            data.m_dBodyThickness = style.m_dBodyThickness;
            data.m_dBorderWidth = style.m_dBorderWidth;
            data.m_dHeight = style.m_dHeight;
            data.m_dWidth = style.m_dWidth;
            data.m_iBitmapImageWidth = style.m_iBitmapImageWidth;
            data.m_iBitmapImageHeight = style.m_iBitmapImageHeight;
            }

        internal static int PackBytes(this int[] bytes)
            {
            // Exactly four entries are required; any other length throws ArgumentException.
            if(bytes.Length != 4)
                {
                throw new ArgumentException(gtbbp.ljpln(29113));
                }
            // Little-endian: entry 0 becomes the lowest byte, so [0x10, 0x20, 0x30, 0x40] packs to
            // 0x40302010. Entries are not masked, so each must lie between 0 and 255 or it bleeds
            // into the next byte.
            return bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24);
            }

        internal static int[] UnpackBytes(this int value)
            {
            // Each byte cast keeps the low 8 bits after shifting. 0x40302010 unpacks to [0x10,
            // 0x20, 0x30, 0x40], and negative values work because the top byte is truncated too.
            return new int[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
            }

        internal static int BlendPacked(this int from, int to, double percent)
            {
            int[] fromBytes = UnpackBytes(from);
            int[] toBytes = to.UnpackBytes();
            for(int index = 0; index < 4; index++)
                {
                // Percent runs from 0 to 100, and each channel moves that share of the way toward
                // the target. A channel going 100→200 at 25 gives 125, and 200→100 at 25 gives
                // 175; the int cast truncates toward zero.
                toBytes[index] = fromBytes[index] + (int)(percent * (toBytes[index] - fromBytes[index]) / 100);
                }
            // The toBytes array is reused as the output buffer before repacking.
            return toBytes.PackBytes();
            }

        internal static MessageBoxButtons ToMessageBoxButtons(this ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon buttons)
            {
            switch(buttons)
                {
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.OK: return MessageBoxButtons.OK;
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.OKCancel: return MessageBoxButtons.OKCancel;
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.AbortRetryIgnore: return MessageBoxButtons.AbortRetryIgnore;
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.YesNoCancel: return MessageBoxButtons.YesNoCancel;
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.YesNo: return MessageBoxButtons.YesNo;
                case ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.RetryCancel: return MessageBoxButtons.RetryCancel;
                }
            // Unlisted values fall back to OK; the icon and dialog-result mappings below fall back
            // to None.
            return MessageBoxButtons.OK;
            }

        internal static MessageBoxIcon ToMessageBoxIcon(this ElvaRo.Common.InternalEnums.MessageBoxIconCommon icon)
            {
            switch(icon)
                {
                case ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Asterisk: return MessageBoxIcon.Asterisk;
                case ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Hand: return MessageBoxIcon.Hand;
                case ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Exclamation: return MessageBoxIcon.Exclamation;
                case ElvaRo.Common.InternalEnums.MessageBoxIconCommon.None: return MessageBoxIcon.None;
                case ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Question: return MessageBoxIcon.Question;
                }
            return MessageBoxIcon.None;
            }

        internal static ElvaRo.Common.InternalEnums.DialogResultCommon ToDialogAnswer(this DialogResult result)
            {
            switch(result)
                {
                case DialogResult.Abort: return ElvaRo.Common.InternalEnums.DialogResultCommon.Abort;
                case DialogResult.Cancel: return ElvaRo.Common.InternalEnums.DialogResultCommon.Cancel;
                case DialogResult.Ignore: return ElvaRo.Common.InternalEnums.DialogResultCommon.Ignore;
                case DialogResult.No: return ElvaRo.Common.InternalEnums.DialogResultCommon.No;
                case DialogResult.None: return ElvaRo.Common.InternalEnums.DialogResultCommon.None;
                case DialogResult.OK: return ElvaRo.Common.InternalEnums.DialogResultCommon.OK;
                case DialogResult.Retry: return ElvaRo.Common.InternalEnums.DialogResultCommon.Retry;
                case DialogResult.Yes: return ElvaRo.Common.InternalEnums.DialogResultCommon.Yes;
                }
            return ElvaRo.Common.InternalEnums.DialogResultCommon.None;
            }

        internal static ElvaRo.Common.InternalEnums.ModKeys ToModifiers(this ModifierKeys keys)
            {
            ElvaRo.Common.InternalEnums.ModKeys modifiers = ElvaRo.Common.InternalEnums.ModKeys.None;
            // Tests each WPF modifier flag separately, so Alt+Shift yields Alt | Shift in the
            // result.
            if(keys.HasFlag(ModifierKeys.Alt)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Alt; }
            if(keys.HasFlag(ModifierKeys.Control)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Control; }
            if(keys.HasFlag(ModifierKeys.Shift)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Shift; }
            if(keys.HasFlag(ModifierKeys.Windows)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Windows; }
            return modifiers;
            }

        internal static ElvaRo.Common.InternalEnums.CommonKey ToKeyCode(this Key key)
            {
            switch(key)
                {
                case Key.G: return ElvaRo.Common.InternalEnums.CommonKey.G;
                case Key.X: return ElvaRo.Common.InternalEnums.CommonKey.X;
                case Key.Y: return ElvaRo.Common.InternalEnums.CommonKey.Y;
                case Key.Left: return ElvaRo.Common.InternalEnums.CommonKey.Left;
                case Key.Right: return ElvaRo.Common.InternalEnums.CommonKey.Right;
                // Left and right Alt, Ctrl and Shift collapse to the same key. Next and Prior
                // become PageDown and PageUp. Keys not listed return None.
                case Key.Next: return ElvaRo.Common.InternalEnums.CommonKey.PageDown;
                case Key.Prior: return ElvaRo.Common.InternalEnums.CommonKey.PageUp;
                case Key.Up: return ElvaRo.Common.InternalEnums.CommonKey.Up;
                case Key.Down: return ElvaRo.Common.InternalEnums.CommonKey.Down;
                case Key.LeftAlt: return ElvaRo.Common.InternalEnums.CommonKey.Alt;
                case Key.LeftCtrl: return ElvaRo.Common.InternalEnums.CommonKey.Control;
                case Key.LeftShift: return ElvaRo.Common.InternalEnums.CommonKey.Shift;
                case Key.RightAlt: return ElvaRo.Common.InternalEnums.CommonKey.Alt;
                case Key.RightCtrl: return ElvaRo.Common.InternalEnums.CommonKey.Control;
                case Key.RightShift: return ElvaRo.Common.InternalEnums.CommonKey.Shift;
                case Key.F1: return ElvaRo.Common.InternalEnums.CommonKey.F1;
                case Key.F2: return ElvaRo.Common.InternalEnums.CommonKey.F2;
                case Key.F3: return ElvaRo.Common.InternalEnums.CommonKey.F3;
                case Key.F4: return ElvaRo.Common.InternalEnums.CommonKey.F4;
                case Key.F5: return ElvaRo.Common.InternalEnums.CommonKey.F5;
                case Key.F6: return ElvaRo.Common.InternalEnums.CommonKey.F6;
                case Key.F7: return ElvaRo.Common.InternalEnums.CommonKey.F7;
                case Key.F8: return ElvaRo.Common.InternalEnums.CommonKey.F8;
                case Key.F9: return ElvaRo.Common.InternalEnums.CommonKey.F9;
                case Key.F10: return ElvaRo.Common.InternalEnums.CommonKey.F10;
                case Key.F11: return ElvaRo.Common.InternalEnums.CommonKey.F11;
                case Key.F12: return ElvaRo.Common.InternalEnums.CommonKey.F12;
                case Key.System: return ElvaRo.Common.InternalEnums.CommonKey.System;
                }
            return ElvaRo.Common.InternalEnums.CommonKey.None;
            }

        internal static ElvaRo.RenderingDefinitions.IBitmapData ToImageResource(this System.Drawing.Image image)
            {
            // The Image is cast to Bitmap, so any other Image subtype throws InvalidCastException.
            return new ElvaRo.RenderingEngine.BitmapDataWinForms((System.Drawing.Bitmap)image, false);
            }

        internal static System.Drawing.Rectangle ToRectangle(this RectangleRD rect)
            {
            // The int casts truncate toward zero, so 1.9 becomes 1 and −1.9 becomes −1 on every
            // field.
            return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
            }

        internal static RectangleRD RectangleFToRD(this System.Drawing.RectangleF rect)
            {
            // float to float, so no precision is lost. RectangleToRD below widens ints the same
            // way.
            return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
            }

        internal static UserInteractiveDeviceButton ToDeviceButton(this MouseButtons buttons)
            {
            bool none = buttons == MouseButtons.None;
            // Each WinForms button bit is tested on its own, so Left | Right yields Primary |
            // Secondary.
            bool left = (buttons & MouseButtons.Left) == MouseButtons.Left;
            bool right = (buttons & MouseButtons.Right) == MouseButtons.Right;
            bool middle = (buttons & MouseButtons.Middle) == MouseButtons.Middle;
            bool extra1 = (buttons & MouseButtons.XButton1) == MouseButtons.XButton1;
            bool extra2 = (buttons & MouseButtons.XButton2) == MouseButtons.XButton2;
            return
                0
                | (none ? UserInteractiveDeviceButton.None : 0)
                | (left ? UserInteractiveDeviceButton.Primary : 0)
                | (right ? UserInteractiveDeviceButton.Secondary : 0)
                | (middle ? UserInteractiveDeviceButton.Tertiary : 0)
                | (extra1 ? UserInteractiveDeviceButton.Other1 : 0)
                | (extra2 ? UserInteractiveDeviceButton.Other2 : 0);
            }

        internal static CoordXY ToCoordXY(this System.Drawing.Point point)
            {
            return new CoordXY(point.X, point.Y);
            }

        internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this System.Windows.Forms.MouseEventArgs args, System.Windows.Forms.Control control, UserInteractiveDeviceEventType eventType)
            {
            // Only ButtonUp reports Released; down, move and wheel events all report Pressed.
            return new UserInteractiveDeviceEventArgs(
                new ButtonState(args.Button.ToDeviceButton(), eventType == UserInteractiveDeviceEventType.ButtonUp ? UserInteractiveDeviceButtonState.Released : UserInteractiveDeviceButtonState.Pressed),
                args.Location.ToCoordXY(),
                args.Delta,
                eventType,
                0,
                false)
                {
                // The original WinForms arguments are kept in Arg so handlers can reach them.
                Arg = args
                };
            }

        internal static System.Drawing.Bitmap ToBitmap(this ElvaRo.RenderingDefinitions.IBitmapData image)
            {
            // Delegates to BitmapDataWinForms.GetImage.
            return ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(image);
            }

        internal static SharedFont ToFontInfo(this System.Drawing.Font font)
            {
            if(font == null) { return null; }
            // Italic becomes Oblique and Bold becomes Bold. Underline and strikeout are not
            // carried over.
            return new SharedFont(font.FontFamily.Name, font.Size, font.Italic ? SharedFontStyle.Oblique : SharedFontStyle.Normal, font.Bold ? SharedFontWeight.Bold : SharedFontWeight.Normal, font.Height);
            }

        internal static System.Drawing.FontStyle ToFontStyle(this SharedFont font)
            {
            System.Drawing.FontStyle style;
            switch(font.Style)
                {
                case SharedFontStyle.Italic: style = System.Drawing.FontStyle.Italic; break;
                case SharedFontStyle.Normal: style = System.Drawing.FontStyle.Regular; break;
                // Italic and Oblique both map to Italic, so ToFontInfo followed by ToFontStyle
                // keeps an italic font italic.
                case SharedFontStyle.Oblique: style = System.Drawing.FontStyle.Italic; break;
                default: style = System.Drawing.FontStyle.Regular; break;
                }
            if(font.Strikeout) { style |= System.Drawing.FontStyle.Strikeout; }
            if(font.Underline) { style |= System.Drawing.FontStyle.Underline; }
            // The core's SharedFontWeight has no heavier weight.
            if(font.Weight == SharedFontWeight.Bold) { style |= System.Drawing.FontStyle.Bold; }

            return style;
            }

        internal static System.Drawing.Font ToFont(this SharedFont font, IChartNodeInt owner = null)
            {
            if(font == null) { return null; }

            // The size is read in points, and a null font returns null.
            return new System.Drawing.Font(font.Family, font.Size, font.ToFontStyle(), System.Drawing.GraphicsUnit.Point);
            }

        internal static System.Drawing.Font ToScaledFont(this SharedFont font, float scale = 1f)
            {
            if(font == null) { return null; }

            // Multiplies the point size by the scale: size 10 at scale 1.5 gives a 15 pt font.
            return new System.Drawing.Font(font.Family, font.Size * scale, font.ToFontStyle(), System.Drawing.GraphicsUnit.Point);
            }

        internal static ElvaRo.Common.InternalEnums.ModKeys KeysToModifiers(this System.Windows.Forms.Keys keys)
            {
            // Keys.None returns early with no modifiers set.
            if(System.Windows.Forms.Keys.None == keys) { return ElvaRo.Common.InternalEnums.ModKeys.None; };

            ElvaRo.Common.InternalEnums.ModKeys modifiers = ElvaRo.Common.InternalEnums.ModKeys.None;
            if(keys.HasFlag(System.Windows.Forms.Keys.Alt)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Alt; }
            if(keys.HasFlag(System.Windows.Forms.Keys.Control)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Control; }
            if(keys.HasFlag(System.Windows.Forms.Keys.Shift)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Shift; }
            if(keys.HasFlag(System.Windows.Forms.Keys.LWin) || keys.HasFlag(System.Windows.Forms.Keys.RWin)) { modifiers |= ElvaRo.Common.InternalEnums.ModKeys.Windows; }
            return modifiers;
            }

        internal static ElvaRo.Common.InternalEnums.CommonKey KeysToKeyCode(this System.Windows.Forms.Keys keys)
            {
            // The switch matches the whole value, so a key combined with modifier bits, such as
            // Control | G, matches no case and returns None. Shift and ShiftKey both map to Shift.
            switch(keys)
                {
                case System.Windows.Forms.Keys.G: return ElvaRo.Common.InternalEnums.CommonKey.G;
                case System.Windows.Forms.Keys.X: return ElvaRo.Common.InternalEnums.CommonKey.X;
                case System.Windows.Forms.Keys.Y: return ElvaRo.Common.InternalEnums.CommonKey.Y;
                case System.Windows.Forms.Keys.Left: return ElvaRo.Common.InternalEnums.CommonKey.Left;
                case System.Windows.Forms.Keys.Right: return ElvaRo.Common.InternalEnums.CommonKey.Right;
                case System.Windows.Forms.Keys.Next: return ElvaRo.Common.InternalEnums.CommonKey.PageDown;
                case System.Windows.Forms.Keys.Prior: return ElvaRo.Common.InternalEnums.CommonKey.PageUp;
                case System.Windows.Forms.Keys.Up: return ElvaRo.Common.InternalEnums.CommonKey.Up;
                case System.Windows.Forms.Keys.Down: return ElvaRo.Common.InternalEnums.CommonKey.Down;
                case System.Windows.Forms.Keys.Tab: return ElvaRo.Common.InternalEnums.CommonKey.Tab;
                case System.Windows.Forms.Keys.F1: return ElvaRo.Common.InternalEnums.CommonKey.F1;
                case System.Windows.Forms.Keys.F2: return ElvaRo.Common.InternalEnums.CommonKey.F2;
                case System.Windows.Forms.Keys.F3: return ElvaRo.Common.InternalEnums.CommonKey.F3;
                case System.Windows.Forms.Keys.F4: return ElvaRo.Common.InternalEnums.CommonKey.F4;
                case System.Windows.Forms.Keys.F5: return ElvaRo.Common.InternalEnums.CommonKey.F5;
                case System.Windows.Forms.Keys.F6: return ElvaRo.Common.InternalEnums.CommonKey.F6;
                case System.Windows.Forms.Keys.F7: return ElvaRo.Common.InternalEnums.CommonKey.F7;
                case System.Windows.Forms.Keys.F8: return ElvaRo.Common.InternalEnums.CommonKey.F8;
                case System.Windows.Forms.Keys.F9: return ElvaRo.Common.InternalEnums.CommonKey.F9;
                case System.Windows.Forms.Keys.F10: return ElvaRo.Common.InternalEnums.CommonKey.F10;
                case System.Windows.Forms.Keys.F11: return ElvaRo.Common.InternalEnums.CommonKey.F11;
                case System.Windows.Forms.Keys.F12: return ElvaRo.Common.InternalEnums.CommonKey.F12;
                case System.Windows.Forms.Keys.Oemplus: return ElvaRo.Common.InternalEnums.CommonKey.OemPlus;
                case System.Windows.Forms.Keys.Shift: return ElvaRo.Common.InternalEnums.CommonKey.Shift;
                case System.Windows.Forms.Keys.ShiftKey: return ElvaRo.Common.InternalEnums.CommonKey.Shift;
                }
            return ElvaRo.Common.InternalEnums.CommonKey.None;
            }

        internal static ColorRD ColorToRD(this System.Drawing.Color color)
            {
            // The arguments are passed as alpha, red, green, blue, in that order.
            return new ColorRD(color.A, color.R, color.G, color.B);
            }

        // The theme's colour sets (ThemeBasics.Create*Colors) as the ColorRD arrays that the theme code assigns.
        internal static ColorRD[] ToTypedArray(this System.Drawing.Color[] colors)
            {
            // Array.ConvertAll returns a new array of the same length and throws
            // ArgumentNullException for a null array.
            return Array.ConvertAll(colors, ColorToRD);
            }

        internal static System.Drawing.Color ToColor(this ColorRD color)
            {
            System.Drawing.ColorConverter converter = new System.Drawing.ColorConverter();
            // Goes through text: ColorRD.ToString must produce a string that ColorConverter can
            // parse, or ConvertFrom throws.
            return (System.Drawing.Color)converter.ConvertFrom(color.ToString());
            }

        internal static System.Drawing.Color ToDrawingColor(this ColorRD color)
            {
            // Same result as ToColor.
            return color.ToColor();
            }

        internal static System.Drawing.RectangleF ToRectangleF(this RectangleRD rect)
            {
            return new System.Drawing.RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
            }

        internal static RectangleRD RectangleToRD(this System.Drawing.Rectangle rect)
            {
            return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
            }

        internal static System.Drawing.Rectangle CopyRectangle(this System.Drawing.Rectangle rect)
            {
            // Builds a new Rectangle from the same four values.
            return new System.Drawing.Rectangle(rect.X, rect.Y, rect.Width, rect.Height);
            }

        internal static ElvaRo.RenderingDefinitions.LinePattern ToLineDash(this LinePattern pattern)
            {
            switch(pattern)
                {
                case LinePattern.Solid: return ElvaRo.RenderingDefinitions.LinePattern.Solid;
                case LinePattern.Dash: return ElvaRo.RenderingDefinitions.LinePattern.Dash;
                case LinePattern.DashDot: return ElvaRo.RenderingDefinitions.LinePattern.DashDot;
                case LinePattern.Dot: return ElvaRo.RenderingDefinitions.LinePattern.Dot;
                case LinePattern.SmallDot: return ElvaRo.RenderingDefinitions.LinePattern.SmallDot;
                }
            // Unlisted patterns map to Solid.
            return ElvaRo.RenderingDefinitions.LinePattern.Solid;
            }

        internal static ElvaRo.RenderingDefinitions.LinePattern ToLineDashAlt(this LinePattern pattern)
            {
            switch(pattern)
                {
                case LinePattern.Solid: return ElvaRo.RenderingDefinitions.LinePattern.Solid;
                // This mapping is not the same as ToLineDash: Dash becomes Dot, DashDot becomes
                // DashDotDot and Dot becomes SparseDot; only Solid and SmallDot keep their names.
                case LinePattern.Dash: return ElvaRo.RenderingDefinitions.LinePattern.Dot;
                case LinePattern.DashDot: return ElvaRo.RenderingDefinitions.LinePattern.DashDotDot;
                case LinePattern.Dot: return ElvaRo.RenderingDefinitions.LinePattern.SparseDot;
                case LinePattern.SmallDot: return ElvaRo.RenderingDefinitions.LinePattern.SmallDot;
                }
            return ElvaRo.RenderingDefinitions.LinePattern.Solid;
            }

        internal static gtaxf ToLegendGrouping(this LegendBoxCategorization categorization)
            {
            switch(categorization)
                {
                case LegendBoxCategorization.None: return gtaxf.yhsbp;
                case LegendBoxCategorization.SeriesType: return gtaxf.yhsbr;
                // YAxes maps to yhsbs; the polar mapping below sends its Axes to yhsbq instead.
                // Unlisted values become yhsbp.
                case LegendBoxCategorization.YAxes: return gtaxf.yhsbs;
                }
            return gtaxf.yhsbp;
            }

        internal static gtaxf PolarToLegendGrouping(this PolarLegendBoxCategorization categorization)
            {
            switch(categorization)
                {
                case PolarLegendBoxCategorization.None: return gtaxf.yhsbp;
                case PolarLegendBoxCategorization.SeriesType: return gtaxf.yhsbr;
                // Polar Axes maps to yhsbq. Unlisted values become yhsbp.
                case PolarLegendBoxCategorization.Axes: return gtaxf.yhsbq;
                }
            return gtaxf.yhsbp;
            }

        internal static gtaxf ToLegendGrouping3D(this LegendBox3DCategorization categorization)
            {
            switch(categorization)
                {
                case LegendBox3DCategorization.None: return gtaxf.yhsbp;
                // The 3D categorization has only None and SeriesType, and everything else falls
                // back to yhsbp.
                case LegendBox3DCategorization.SeriesType: return gtaxf.yhsbr;
                }
            return gtaxf.yhsbp;
            }

        internal static ElvaRo.RenderingDefinitions.BorderType ToBorderKind(this BorderType border)
            {
            switch(border)
                {
                case BorderType.None: return ElvaRo.RenderingDefinitions.BorderType.None;
                case BorderType.Inner: return ElvaRo.RenderingDefinitions.BorderType.Inner;
                // Inner and Outer map by name to the rendering enum.
                case BorderType.Outer: return ElvaRo.RenderingDefinitions.BorderType.Outer;
                }
            // Unlisted border types map to None.
            return ElvaRo.RenderingDefinitions.BorderType.None;
            }

        }

    }
