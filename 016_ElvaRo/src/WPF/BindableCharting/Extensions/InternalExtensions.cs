using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;
using ElvaRo.WPF.BindableCharting;
using ElvaRo.WPF.BindableCharting.Extensions;
using ElvaRo.WPF.BindableCharting.SeriesXY;
using ElvaRo.WPF.BindableCharting.Views;
using ElvaRo.WPF.BindableCharting.Views.View3D;
using ElvaRo.Common.InternalEnums;

using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;

using RDPoint = ElvaRo.RenderingDefinitions.PointFloat;
using PointFloat = ElvaRo.WPF.BindableCharting.PointFloat;
using PointInt = ElvaRo.WPF.BindableCharting.PointInt;
using Alignment = ElvaRo.WPF.BindableCharting.Alignment;
using SurfaceWireframeType3D = ElvaRo.WPF.BindableCharting.SurfaceWireframeType3D;
using RendererDeviceType = ElvaRo.WPF.BindableCharting.RendererDeviceType;
using LightningChart = ElvaRo.WPF.BindableCharting.LightningChart;
using IDDContainer = ElvaRo.WPF.BindableCharting.IDDContainer;
using PointDouble3D = ElvaRo.WPF.BindableCharting.PointDouble3D;
using RDSize = ElvaRo.RenderingDefinitions.SizeFloat;
using SizeFloat = ElvaRo.WPF.BindableCharting.SizeFloat;

using PointDouble2D = ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D;
using RDPoint3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using RDLinePattern = ElvaRo.RenderingDefinitions.LinePattern;
using LinePattern = ElvaRo.WPF.BindableCharting.LinePattern;
using RDShadeMode = ElvaRo.RenderingDefinitions.ShadeMode;
using ShadeMode = ElvaRo.WPF.BindableCharting.ShadeMode;
using Shape = ElvaRo.RenderingDefinitions.Shape;
using Direction = ElvaRo.RenderingDefinitions.Direction;
using GradientFillPoint = ElvaRo.RenderingDefinitions.GradientFillPoint;
using ShapeType = ElvaRo.RenderingDefinitions.ShapeType;
using PointShape3D = ElvaRo.RenderingDefinitions.PointShape3D;
using FontsRenderingQuality = ElvaRo.RenderingDefinitions.FontsRenderingQuality;
using GridLineType = ElvaRo.WPF.BindableCharting.Views.ViewSmith.GridLineType;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

using Platform = System.Drawing;
using BitmapPlat = System.Drawing.Bitmap;
using ColorPlat = System.Drawing.Color;
using RectanglePlat = System.Drawing.Rectangle;
using RectangleFPlat = System.Drawing.RectangleF;

namespace ElvaRo.Common.InternalExtensions
{
    internal static class InternalExtensions
    {
        internal static ColorRD ToColorRD(this ColorRD color) { return color; }

        #region DimensionConversion


        static internal RDPoint ToRDPointFloat(this CoordXY coordXY)
        {
            return new RDPoint((float)coordXY.X, (float)coordXY.Y);
        }

        /// <summary>
        /// Converts platform dependent 2D floating point structure to 
        /// engine's float structure
        /// </summary>
        /// <param name="src">Value to convert</param>
        static internal RDPoint ToPointFloatRD(this PointDouble src)
        {
            return new RDPoint((float)src.X, (float)src.Y);
        }

        static internal PointFloat ToPointFloat(this PointDouble src)
        {
            return new PointFloat((float)src.X, (float)src.Y);
        }

        static internal PointFloat ToPointFloat(this RDPoint px)
        {
            return new PointFloat(px.X, px.Y);
        }

        static internal RDPoint ToPointFloatRD(this PointFloat px)
        {
            return new RDPoint(px.X, px.Y);
        }

        /// <summary>
        /// Convert unit to dips
        /// </summary>
        static internal RDPoint PxToDip(this RDPoint px)
        {
            // The true/false flag selects the horizontal or vertical DPI axis, so X and Y may
            // scale differently.
            return new RDPoint(ElvaRo.WPF.BindableCharting.Extensions.Extensions.PxToDip(px.X, true),
                               ElvaRo.WPF.BindableCharting.Extensions.Extensions.PxToDip(px.Y, false));
        }

        static internal RDPoint DipToPx(this RDPoint dip)
        {
            return new RDPoint(ElvaRo.WPF.BindableCharting.Extensions.Extensions.DipToPx(dip.X, true),
                               ElvaRo.WPF.BindableCharting.Extensions.Extensions.DipToPx(dip.Y, false));
        }

        static internal SizeFloat ToSizeFloat(this RDSize size)
        {
            return new SizeFloat(size.Width, size.Height);
        }

        /// <summary>
        /// Returns an array of points in the following order: 
        /// LeftTop, RightTop, RightBottom, LeftBottom, FirstTwiceIfAsked.
        /// </summary>
        static internal RDPoint[] Corners(this RectangleRD src, bool FirstTwice = false)
        {
            // There are four corners in clockwise screen order starting at the left-top. The
            // optional fifth repeats the first to close a polyline.
            var dest = new RDPoint[FirstTwice ? 5 : 4];
            dest[0] = new RDPoint(src.Left, src.Top);
            dest[1] = new RDPoint(src.Right, src.Top);
            dest[2] = new RDPoint(src.Right, src.Bottom);
            dest[3] = new RDPoint(src.Left, src.Bottom);
            if (FirstTwice)
                dest[4] = dest[0];

            return dest;
        }

        static internal RDPoint LTC(this RectangleRD src)
        {
            return new RDPoint(src.X, src.Y);
        }

        static internal RDPoint RTC(this RectangleRD src)
        {
            return new RDPoint(src.Right, src.Top);
        }

        static internal RDPoint RBC(this RectangleRD src)
        {
            return new RDPoint(src.Right, src.Bottom);
        }

        static internal RDPoint LBC(this RectangleRD src)
        {
            return new RDPoint(src.X, src.Bottom);
        }

        static internal RDPoint LTC(this RectangleXYF src)
        {
            return new RDPoint(src.X, src.Y);
        }

        static internal RDPoint RBC(this RectangleXYF src)
        {
            return new RDPoint(src.X + src.Width,  src.Y + src.Height);
        }

        static internal double DistanceSquareTo
        (this PointFloat from, RDPoint dest)
        {
            // The squared distance avoids a square root and is meant only for comparing distances.
            return Math.Pow(dest.X - from.X, 2.0) + Math.Pow(dest.Y - from.Y, 2.0);
        }

        static internal double DistanceSquareTo
        (this RDPoint from, RDPoint dest)
        {
            return (dest.X - from.X) * (dest.X - from.X) +
                   (dest.Y - from.Y) * (dest.Y - from.Y);
        }

        /// <summary> The same squared distance to a double-precision point (ViewPolarBase compares against the drawing centre). </summary>
        static internal double DistanceSquareTo
        (this RDPoint from, Double2 dest)
        {
            return (dest.X - from.X) * (dest.X - from.X) +
                   (dest.Y - from.Y) * (dest.Y - from.Y);
        }

        /// <summary>
        /// Computes new rectangle that is centered in the original
        /// and input points are now on one of it's corners.
        /// Use if points represent marker centres.
        /// </summary>
        static internal RectangleRD ReducedBySize(this RectangleRD src, double Length)
        {
            // Math.Max returns Length whenever the width is non-negative. The shrink is therefore
            // Length on each side, e.g. X=0, W=10, Length=2 gives X=2, W=6. If the width is
            // smaller than 2*Length, the result has a negative width.
            float ReductionAxisX = (float)Math.Max(Length, Length - src.Width / 2.0f);
            float ReductionAxisY = (float)Math.Max(Length, Length - src.Height / 2.0f);
            return new RectangleRD(src.X + ReductionAxisX,
                                                 src.Y + ReductionAxisY,
                                                 src.Width - 2 * ReductionAxisX,
                                                 src.Height - 2 * ReductionAxisY);
        }

        static internal RectangleRD ReducedBySize(this RectangleRD src, RDPoint pf)
        {
            // This is the per-axis form of the reduction above. pf.X and pf.Y give the inset on
            // each side, so W=10 with pf.X=3 gives W=4.
            float ReductionAxisX = (float)Math.Max(pf.X, pf.X - src.Width / 2.0f);
            float ReductionAxisY = (float)Math.Max(pf.Y, pf.Y - src.Height / 2.0f);
            return new RectangleRD(src.X + ReductionAxisX,
                                                 src.Y + ReductionAxisY,
                                                 src.Width - 2 * ReductionAxisX,
                                                 src.Height - 2 * ReductionAxisY);
        }

        static internal RectangleRD Centered(this RectangleRD src, RDPoint Center)
        {
            // The rectangle keeps its size and only its top-left corner moves. For example, a 10x4
            // rectangle centred at (50,20) gets its corner at (45,18).
            RDPoint LeftTop = Center - SizeToPF(src) / 2.0f;
            src.X = LeftTop.X;
            src.Y = LeftTop.Y;
            return src;
        }

        static internal PointFloat ToChart(this RDPoint pf)
        {
            return new PointFloat(pf.X, pf.Y);
        }

        static internal RDPoint ToRD(this PointFloat pf)
        {
            return new RDPoint(pf.X, pf.Y);
        }

        static internal RDPoint ToRD(this PointDouble pf)
        {
            return new RDPoint((float)pf.X, (float)pf.Y);
        }

        static internal PointFloat RDConv(this RDPoint pf)
        {
            return ToChart(pf);
        }

        static internal RDPoint RDConv(this PointFloat pf)
        {
            return ToRD(pf);
        }

        /// <summary> The series-side double point as the engine-side one (MathRoutines' RD wrappers). </summary>
        static internal ElvaRo.RenderingDefinitions.PointDouble2D RDConv(this ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D p)
        {
            return new ElvaRo.RenderingDefinitions.PointDouble2D(p.X, p.Y);
        }

        /// <summary> The engine-side double point as the series-side one. </summary>
        static internal ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D RDConv(this ElvaRo.RenderingDefinitions.PointDouble2D p)
        {
            return new ElvaRo.WPF.BindableCharting.SeriesXY.PointDouble2D(p.X, p.Y);
        }

        static internal RDPoint[] RDConv(this PointFloat[] pf)
        {
            var Dest = new RDPoint[pf.Length];
            for (int i = 0; i < pf.Length; i++) Dest[i] = RDConv(pf[i]);
            return Dest;
        }

        static internal RDPoint[] RDConv(this Array pf)
        {
            var Dest = new RDPoint[pf.Length];
            // Each element has to be a chart PointFloat, otherwise the unboxing cast throws.
            for (int i = 0; i < pf.Length; i++) Dest[i] = RDConv((PointFloat)pf.GetValue(i));
            return Dest;
        }

        #endregion

        #region ChartingDimensionConversion









        static internal RectangleRD Positive(this RectangleRD src)
        {
            MathRoutines.MakeRectPositive(ref src);
            return src;
        }

        static internal RDPoint SizeToPF(this RectangleRD src)
        {
            return new RDPoint(src.Width, src.Height);
        }

        static internal RDPoint SizeToPF(this RectangleXYF src)
        {
            return new RDPoint(src.Width, src.Height);
        }

        /// <summary>
        /// The result is half the size measured from the rectangle's own origin, not the absolute
        /// centre. CenterWithOffset adds Left/Top, so X=100, W=20 gives 10 here and 110 there.
        /// </summary>
        static internal RDPoint Center(this RectangleRD src)
        {
            return new RDPoint(src.Width / 2.0f, src.Height / 2.0f);
        }

        static internal RDPoint CenterWithOffset(this RectangleRD src)
        {
            return new RDPoint(src.Width / 2.0f + src.Left, src.Height / 2.0f + src.Top);
        }














        static internal void DisposeAllAndClear<T>(this List<T> list)
            where T : IDisposable
        {
            // A null list is accepted as a no-op, so callers can dispose fields that were never
            // created.
            if (list == null) return;

            // Count is sampled once, before any Dispose call. If disposing an item removes it from
            // this list, the count changes and i is stepped back so the element that moved into
            // slot i is still visited. Only a change relative to the first count is detected, so
            // once any removal happens every later item also steps i back.
            int Count = list.Count;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] != null)
                {
                    list[i].Dispose();
                    if (Count != list.Count) { i--; Count = list.Count; }
                }
            }
            list.Clear();
        }

        static internal void DisposeAllThroughCopyAndClearInt<T>(this List<T> list)
            where T : IDisposable
        {
            if (list == null) return;
            // Disposing a snapshot array means items that remove themselves from the list during
            // Dispose do not disturb the enumeration. The list is cleared only after every item
            // has been disposed.
            list.ToArray().DisposeAllItems();
            list.Clear();
        }

        static internal void DisposeAllItems<T>(this IEnumerable<T> list)
            where T : IDisposable
        {
            if (list == null) return;
            foreach (T t in list)
            {
                // T is already constrained to IDisposable, so this cast only serves to skip null
                // entries.
                var item = t as IDisposable;
                if (item != null) item.Dispose();
            }

        }

        static internal RectangleRD ToCenteredSquareRect(this RDPoint pf, float SideLen)
        {
            float HalfLen = SideLen / 2.0f;

            return new RectangleRD(pf.X - HalfLen, pf.Y - HalfLen,
                                   SideLen, SideLen);
        }

        static internal List<RDPoint> CircleIntersections
        (this RectangleRD Rect, RDPoint Center, double Radius)
        {
            return MathRoutines.AlignedRectCircleIntersections(Center, Radius, Rect);
        }

        static internal List<RDPoint> CircleIntersections(this RectangleRD Rect,
            RDPoint Center, double Radius, double StartAngle, double EndAngle)
        {
            return MathRoutines.AlignedRectCircleIntersections
                          (Center, Radius, Rect, StartAngle, EndAngle);
        }

        static internal List<RDPoint> LineIntersections
        (this RectangleRD Rect, RDPoint StartPoint, RDPoint EndPoint)
        {
            return MathRoutines.AlignedRectLineIntersections(Rect, StartPoint, EndPoint);
        }

        /// <summary>
        /// MathRoutines.RoundToInt in the method form that LightningChart.MapsGdi calls on coordinates.
        /// </summary>
        static internal int RoundToInt(this double x) { return MathRoutines.RoundToInt(x); }
        static internal int RoundToInt(this float x) { return MathRoutines.RoundToInt(x); }

        /// <summary>
        /// Squared distance between two points (no square root: points 3 and 4 pixels apart give 25),
        /// what Closest, the round views' hit tests and the nearest-point searches compare.
        /// </summary>
        static internal double DistanceCbSquareTo(this RDPoint a, RDPoint b)
        {
            double dx = (double)a.X - b.X, dy = (double)a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        static internal double DistanceCbSquareTo(this RDPoint a, Double2 b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        static internal double DistanceCbSquareTo(this Double2 a, RDPoint b)
        {
            double dx = a.X - b.X, dy = a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        static internal double DistanceCbSquareTo(this PointFloat a, PointFloat b)
        {
            double dx = (double)a.X - b.X, dy = (double)a.Y - b.Y;
            return dx * dx + dy * dy;
        }

        // The public PointFloat's Length/DistanceTo/AngleToPoint/Rotate (PointTypes.cs) for the engine
        // points that the Smith and polar code (GridLineTree, MathRoutines, AxisSmith, Sector) holds.
        static internal float Length(this RDPoint p)
        {
            return (float)Math.Sqrt((double)p.X * p.X + (double)p.Y * p.Y);
        }

        static internal float DistanceTo(this RDPoint a, RDPoint b)
        {
            return new PointFloat(a.X, a.Y).DistanceTo(new PointFloat(b.X, b.Y));
        }

        static internal double AngleToPoint(this RDPoint from, RDPoint to, bool positive)
        {
            return new PointFloat(from.X, from.Y).AngleToPoint(new PointFloat(to.X, to.Y), positive);
        }

        static internal void Rotate(this ref RDPoint p, float sin, float cos)
        {
            float x = p.X, y = p.Y;
            p.X = x * cos - y * sin;
            p.Y = x * sin + y * cos;
        }

        static internal RDPoint Closest(this List<RDPoint> list, RDPoint Point)
        {
            RDPoint cpt;

            int Count = list.Count;
            if (Count <= 0) return Point;

            cpt = list[0];
            // When the list is empty, the query point itself is returned rather than throwing. On
            // equal distances the first point wins, because the comparison is strict.
            double Min = Point.DistanceCbSquareTo(cpt);
            for (int i = 1; i < Count; i++)
            {
                double d = Point.DistanceCbSquareTo(list[i]);
                if (d < Min)
                {
                    Min = d;
                    cpt = list[i];
                }
            }
            return cpt;
        }
        #endregion

        #region VectorRoutines

        static internal Vector3 Normalized(this Vector3 src)
        {
            // A zero-length vector gives a zero or undefined result, and no error is raised.
            src.Normalize();
            return src;
        }

        static internal Vector4 Normalized(this Vector4 src)
        {
            src.Normalize();
            return src;
        }

        static internal Vector3 ToNormalVector3(this Vector4 src)
        {
            // Only X, Y and Z are kept before normalising, and W is dropped.
            var dest = (Vector3)src;
            dest.Normalize();
            return dest;
        }

        static internal double AngleDegToVector(this Vector3 left, Vector3 right)
        {
            return MathRoutines.AngleRadBetweenVectors(left, right).RadToDeg();
        }

        static internal double AngleRadToVector(this Vector3 left, Vector3 right)
        {
            return MathRoutines.AngleRadBetweenVectors(left, right);
        }

        static internal bool IsParallelTo(this Vector3 left, Vector3 right)
        {
            return MathRoutines.AreParallel(left, right);
        }

        static internal Vector3 ProjectTo(this Vector3 source, Vector3 target)
        {
            return MathRoutines.VectorProjection(source, target);
        }

        #endregion VectorRoutines

        static internal bool IsValidRef(this LightningChart chart, bool IgnoreProblems = false)
        {
            return chart != null;
        }

        #region Object Equipment Extensions

        static internal void NullSafeDispose(this IDisposable obj)
        {
            if (obj != null) obj.Dispose();
        }

        static internal RDLinePattern RDConv(this LinePattern linePattern)
        {
            return ToRDLinePattern(linePattern);
        }

        static internal LinePattern RDConv(this RDLinePattern linePattern)
        {
            switch (linePattern)
            {
                case RDLinePattern.Solid:          return LinePattern.Solid;
                case RDLinePattern.Dash:           return LinePattern.Dash;
                case RDLinePattern.DashDot:        return LinePattern.DashDot;
                case RDLinePattern.Dot:            return LinePattern.Dot;
                case RDLinePattern.SmallDot:       return LinePattern.SmallDot;
            }
            // Unmapped patterns fall back to Solid, the same as in the forward mapping.
            return LinePattern.Solid;
        }
        #endregion

        #region View Smith Extensions
        static internal int InverseInt(this GridLineType type)
        {
            // The Img type maps to index 0 and any other type to 1, which is the reverse of Int.
            return type == GridLineType.Img ? 0 : 1;
        }

        static internal int Int(this GridLineType type)
        {
            return type == GridLineType.Real ? 0 : 1;
        }

        static internal GridLineType Inverse(this GridLineType type)
        {
            return type == GridLineType.Img ? GridLineType.Real : GridLineType.Img;
        }
        #endregion View Smith Extensions

        #region Point Structures Extensions
        static internal RDPoint ToPF(this PointIntXY src)
        {
            return new RDPoint(src.X, src.Y);
        }
        #endregion Point Structures Extensions

        #region Utilities Extensions

        /// <summary>
        /// Each call increments a nesting counter on the chart. It has to be paired with
        /// EndUpdateInternal, and a null chart is ignored.
        /// </summary>
        static internal void BeginUpdateInternal(this LightningChart chart)
        {
            if (chart != null)
                chart.m_iBeginEndUpdateCount++;
        }

        static internal void EndUpdateInternal(this LightningChart chart)
        {
            if (chart != null)
            {
                chart.m_iBeginEndUpdateCount--;
                // An unbalanced EndUpdate drives the counter negative. This is reported as an
                // error and not silently clamped, so the counter is left at -1 when the exception
                // is thrown.
                if (chart.m_iBeginEndUpdateCount < 0)
                {
                    throw new ChartException(chart, MessageType.BeginUpdateEndUpdateCallCountMismatch,
                        "EndUpdate() called more often than BeginUpdate()", true);
                }
            }
        }
        #endregion Utilities Extensions

        #region Array Extensions

        /// <summary>
        /// The array must not be null, and an empty array gives false.
        /// </summary>
        static internal bool Contains<T>(this T[] arr, T item)
            where T : System.IComparable
        {
            foreach (T c in arr)
            {
                // The element type only needs IComparable, but the match uses Equals. A null item
                // throws here.
                if (item.Equals(c)) return true;
            }
            return false;
        }
        #endregion Array Extensions

        #region RDExt
        static internal void DisposeTexture(this LightningChart chart, ref int texture)
        {
            // Texture handles are non-negative, and -1 means "none". The reference is always reset
            // to -1, even when the chart or renderer is gone, so a second call never disposes the
            // same handle twice.
            if (0 <= texture && chart != null && chart.m_rd != null)
                chart.m_rd.DisposeTexture(texture);
            texture = -1;
        }
        #endregion RDExt

        #region PrimitiveTypesExt
        static internal bool CheckDublicates<T>(this List<T> list)
        {
            // This is an O(n²) pairwise Equals scan, meant for short lists. It returns true on the
            // first duplicate found, and a null element throws when it is compared.
            for (int i= 0; i < list.Count-1; i++)
            {
                for (int j = i+1; j < list.Count; j++)
                {
                    if (list[i].Equals(list[j]))
                        return true;
                }
            }
            return false;
        }
        #endregion PrimitiveTypesExt

        #region ViewWPF Ext

        static internal SurfaceWireframeType3D To3DType(this SurfaceWireframeType source)
        {
            switch (source)
            {
                case SurfaceWireframeType.Dots:
                    return SurfaceWireframeType3D.Dots;
                case SurfaceWireframeType.DotsPaletted:
                    return SurfaceWireframeType3D.DotsPalettedByValue;
                case SurfaceWireframeType.DotsSourcePointColored:
                    return SurfaceWireframeType3D.DotsSourcePointColored;
                case SurfaceWireframeType.None:
                    return SurfaceWireframeType3D.None;
                case SurfaceWireframeType.Wireframe:
                    return SurfaceWireframeType3D.Wireframe;
                case SurfaceWireframeType.WireframePalettedByValue:
                    return SurfaceWireframeType3D.WireframePalettedByValue;
                case SurfaceWireframeType.WireframeSourcePointColored:
                    return SurfaceWireframeType3D.WireframeSourcePointColored;
                default:
                    return SurfaceWireframeType3D.None;
            }
        }
        #endregion ViewWPF Ext

        #region Vector Conversion

        static internal RDPoint ToPointFloat(this Vector2 src)
        {
            return new RDPoint(src.X, src.Y);
        }
        #endregion Vector Conversion

        #region AlignmentExt

        /// <summary>
        /// Converts to relative division coefficient, that  specifies
        /// where to divide available space. Near means to fill in all
        /// available space with the 1st object leaving the 2nd 
        /// fileds empty.
        /// </summary>
        static internal double ToDiv(this Alignment align)
        {
            switch (align)
            {
                case Alignment.Center : return 0.5;
                case Alignment.Near : return 1.0;
                case Alignment.Far : return 0.0; // 2 nd object will fill in space
            }
            return 0.0; // 2 nd object will fill in space
        }

        static internal double ToDiv(this YAxisTitleAlignmentHorizontal align)
        {
            return ToDiv(ToAlign(align));
        }

        static internal double ToDiv(this AlignmentHorizontal align)
        {
            return ToDiv(ToAlign(align));
        }

        static internal Alignment ToAlign(this YAxisTitleAlignmentHorizontal align)
        {
            // This is a raw numeric cast, so it depends on both enums sharing the same underlying
            // values.
            return (Alignment)align;
        }

        static internal Alignment ToAlign(this AlignmentHorizontal align)
        {
            switch (align)
            {
                case AlignmentHorizontal.Left: return Alignment.Near;
                case AlignmentHorizontal.Center: return Alignment.Center;
                case AlignmentHorizontal.Right: return Alignment.Far;
                default:
                    // An unknown value stops an attached debugger and then falls back to a numeric
                    // cast.
                    Debugger.Break();
                    return (Alignment)align;
            }
        }

        static internal Alignment ToAlign(this AlignmentVertical align)
        {
            switch (align)
            {
                // The vertical mapping is inverted, with Top mapping to Far and Bottom to Near. A
                // top-aligned item therefore gets a division coefficient of 0.0.
                case AlignmentVertical.Top: return Alignment.Far;
                case AlignmentVertical.Center: return Alignment.Center;
                case AlignmentVertical.Bottom: return Alignment.Near;
                default:
                    Debugger.Break();
                    return (Alignment)align;
            }
        }


        static internal YAxisTitleAlignmentHorizontal ToYAxisTitleAlignmentHorizontal(this Alignment align)
        {
            return (YAxisTitleAlignmentHorizontal)align;
        }

        static internal double RadToTurns(this double rads)
        {
            return rads / (2.0 * Math.PI);
        }

        #endregion AlignmentExt

        #region Memory Management
        /// <summary>
        /// Non-disposable and null entries are skipped.
        /// </summary>
        static internal void DisposeAll(this object[] list)
        {
            if (list == null) return;

            for (int i = 0; i < list.Length; i++)
            {
                object o = list[i];
                if (o is IDisposable) (o as IDisposable).Dispose();
            }
        }

        static internal void FreeAllDrawData<T>(this IList<T> list)
            where T:IDDContainer
        {
            if (list == null) return;

            // Draw data is freed on each item, while the items themselves stay in the list.
            foreach (T o in list)
            {
                IDDContainer cont = (IDDContainer)o;
                cont.FreeDrawData();
            }
        }

        #endregion Memory Management

        #region SeriesPoint
        static internal bool EqualPosition(this SeriesPoint a, SeriesPoint b)
        {
            // Exact floating-point equality is used with no tolerance.
            return a.X == b.X && a.Y == b.Y;
        }

        static internal bool EqualPosition(this PointDouble2D a, PointDouble2D b)
        {
            return a.m_X == b.m_X && a.m_Y == b.m_Y;
        }

        static internal bool EqualPosition(this RDPoint a, RDPoint b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        static internal double SqSum(this SeriesPoint a, SeriesPoint b)
        {
            // This returns the squared distance, not the distance itself.
            return Math.Pow(a.X - b.X, 2.0) + Math.Pow(a.Y - b.Y, 2.0);
        }

        static internal double SqSum(this PointDouble2D a, PointDouble2D b)
        {
            return Math.Pow(a.m_X - b.m_X, 2.0) + Math.Pow(a.m_Y - b.m_Y, 2.0);
        }

        /// <summary>
        /// Squared length of the point as a vector (its squared distance from the origin): the Smith
        /// views test a unit-circle point against 1 with it.
        /// </summary>
        static internal double SqSum(this RDPoint a)
        {
            return (double)a.X * a.X + (double)a.Y * a.Y;
        }


        #endregion SeriesPoint

        #region DrawDataStructures
        static internal T[] ToArray<T>(this IList list)
        {
            // A null list yields an empty array, so callers never receive null.
            if (list == null) return new T[0];
            int Count = list.Count;
            T[] arr = new T[Count];


            // The conversion is parallelised only above one million items, where the per-item
            // dynamic cast outweighs the cost of scheduling. Each index writes only its own slot,
            // so no locking is needed.
            if (Count > 1000000)
            {                
                Parallel.For(0, Count, SM.DefaultParallelOptions, i =>
                {
                    // The dynamic round trip allows user-defined conversions that a plain unboxing
                    // cast from object would reject. The price is a runtime binder call per
                    // element.
                    arr[i] = (T)(dynamic)list[i];
                });                
            }
            else
            {
                for (int i = 0; i < Count; i++)
                    arr[i] = (T)(dynamic)list[i];
            }

            return arr;
        }
        #endregion DrawDataStructures

        #region SupportLevelExt
        static internal bool IsIncluded(this RendererDeviceType src, RendererDeviceType devicetype)
        {
            switch (src)
            {
                // None and the Auto types all act as wildcards that accept any real device type except
                // None itself. The explicit device types only match themselves.
                case RendererDeviceType.None:
                case RendererDeviceType.Auto:
                case RendererDeviceType.AutoPreferD9:
                case RendererDeviceType.AutoPreferD11:
                    return devicetype != RendererDeviceType.None;
                case RendererDeviceType.HardwareOnlyD9:
                case RendererDeviceType.SoftwareOnlyD9:
                case RendererDeviceType.HardwareOnlyD11:
                case RendererDeviceType.SoftwareOnlyD11:
                    return devicetype == src;
                // Enum values added later must be listed here, otherwise the check throws instead
                // of returning false.
                default:
                    throw new ArgumentException("Unrecognized RendererDeviceType.");
            }
        }

        static internal EngineWarning[] ToPlatArray(this List<EngineWarning> list)
        {
            if (list == null) return new EngineWarning[0];
            int Count = list.Count;
            EngineWarning[] arr = new EngineWarning[Count];

            for (int i = 0; i < Count; i++)
            {
                arr[i] = list[i];
            }

            return arr;
        }

        static internal EngineInitSettings ToEngineInitSettings
        (this RenderOptionsCommon renderOptions)
        {
            var res = new EngineInitSettings()
            {
                antiAliasFactor = (uint)renderOptions.AntiAliasLevel,
                D2DEnabled = renderOptions.m_bD2DEnabled,
                fontQuality = (FontsRenderingQuality)renderOptions.m_fontsQuality,                
                forceDeviceCreateOnResize = renderOptions.m_bForceDeviceCreateOnResize,
                gpuPreference = renderOptions.m_gpuPreference,
                HeadlessMode = renderOptions.HeadlessMode,                
                waitForVSync = renderOptions.m_bVSync,                
            };

            return res;
        }
        #endregion SupportLevelExt

        #region ShadeModeExt
        static internal RDShadeMode ToEngineShadeMode(this ShadeMode source)
        {
            switch (source)
            {
                case ShadeMode.Flat:
                    return RDShadeMode.Flat;
                // Unknown shade modes fall back to Gouraud.
                default:                    
                case ShadeMode.Gouraud:
                    return RDShadeMode.Gouraud;
            }
        }
        #endregion

        #region PointFloat3D
        internal static RDPoint3D ToRDPointFloat3D(this PointFloat3DWithIndex source)
        {
            return new RDPoint3D(source.X, source.Y, source.Z);
        }

        internal static RDPoint3D ToRDPointFloat3D(this Vector3 source)
        {
            return new RDPoint3D(source.X, source.Y, source.Z);
        }

        internal static RDPoint3D ToRDPointFloat3D(this PointDouble3D source)
        {
            return new RDPoint3D((float)source.X, (float)source.Y, (float)source.Z);
        }

        internal static RDPoint3D ToRDPointFloat3D(this CoordXYZ source)
        {
            return new RDPoint3D(source.X, source.Y, source.Z);
        }

        /// <summary> The public 3D point (MeshModel's Create arguments) as a SharpDX vector. </summary>
        internal static Vector3 ToVector3(this ElvaRo.WPF.BindableCharting.PointFloat3D source)
        {
            return new Vector3(source.X, source.Y, source.Z);
        }

        internal static Vector3 ToVector3(this RDPoint3D source)
        {
            return new Vector3(source.X, source.Y, source.Z);
        }

        internal static Vector2 ToVector2(this RDPoint source)
        {
            return new Vector2(source.X, source.Y);
        }
        #endregion

        #region font RD

        internal static SharedFont ToRDSharedFont(this SharedFont font)
        {
            SharedFont rdFont = new SharedFont(font.Family, font.Size, font.Style, font.Weight,
                font.Height);
            rdFont.Strikeout = font.Strikeout;
            rdFont.Underline = font.Underline;

            return rdFont;
        }

        internal static bool SharedFontEquals(this SharedFont font1, SharedFont font2)
        {
            // A null on either side counts as equal, so two fonts compare field by field only when
            // both are present.
            if(font1 == null && font1 == null)
            {
                return true;
            }
            else if (font1 == null && font2 != null)
            {
                return true;
            }
            else if (font1 != null && font2 == null)
            {
                return true;
            }

            return string.Equals(font1.Family, font2.Family)
                && font1.Height == font2.Height
                && font1.Size == font2.Size
                && font1.Strikeout == font2.Strikeout
                && font2.Style == font1.Style
                && font1.Underline == font2.Underline
                && font1.Weight == font2.Weight;
        }
        #endregion

        #region Point Conversion

        internal static PointIntXY ToPointInt(this PointFloatXY point)
        {
            // The coordinates are truncated toward zero, not rounded.
            return new PointIntXY((int)point.X, (int)point.Y);
        }

        internal static PointIntXY ToPointInt(this CoordXY point)
        {
            return new PointIntXY((int)point.X, (int)point.Y);
        }

        // The polar, round and 3D views turn their Double2 event positions into points with it.
        /// <summary>
        /// Only Closest and Direct are supported, and any other rounding type throws.
        /// </summary>
        // Direct is the default: every caller that names a rounding for the device event coordinate
        // (ViewXY.WheelAndHitTest, View3D.MouseButtons, ViewPolar) passes Direct; ViewBase's mouse-down/click copies name none.
        internal static PointInt ToPointInt(this Double2 src, RoundingType roundType = RoundingType.Direct)
        {
            switch (roundType)
            {
                case RoundingType.Closest:
                    // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5
                    // becomes 4. Direct truncates toward zero instead.
                    return new PointInt((int)Math.Round(src.X), (int)Math.Round(src.Y));
                case RoundingType.Direct:
                    return new PointInt((int)src.X, (int)src.Y);
                default:
                    throw new NotImplementedException("Double2.ToPointInt Does not support requested RoundingType.");
            }
        }

        internal static Vector2 ToVector2(this Double2 src)
        {
            return new Vector2((float)src.X, (float)src.Y);
        }

        internal static Vector3 ToVector3(this PointFloatXYZ src)
        {
            return new Vector3(src.m_fX, src.m_fY, src.m_fZ);
        }

        internal static Vector3 ToVector3(this PointDoubleXYZ src)
        {
            return new Vector3((float)src.m_dX, (float)src.m_dY, (float)src.m_dZ);
        }

        internal static Vector2 ToVector2(this PointInt point)
        {
            return new Vector2(point.X, point.Y);
        }



        #endregion

        #region PLATFORM to RDIMPL
        internal static PointShapeData ToPointShapeData(this PointShapeStyle pss)
        {
            var res = new PointShapeData()
            {
                angle = (float)pss.m_dAngle,
                antialiasing = pss.m_bAntialiasing,
                bodyThickness = (float)pss.m_dBodyThickness,
                borderWidth = (float)pss.m_dBorderWidth,                
                color1 = pss.m_color1.ToArgb(),
                color2 = pss.m_color2.ToArgb(),
                color3 = pss.m_color3.ToArgb(),
                colorBitmapTint = pss.m_colorBitmapImageTint.ToArgb(),
                colorBorder = pss.m_colorBorder.ToArgb(),
                gradientDirection = (Direction)pss.m_enumLinearGradientDirection,
                gradientFillPoint = (GradientFillPoint)pss.m_enumGradientFill,
                height = (float)pss.m_dHeight,
                shape = (Shape)pss.m_enumShape,
                textureID = pss.m_texture,
                width = (float)pss.m_dWidth,
            };

            // When the marker uses its bitmap's own size, the pixel dimensions replace the styled
            // width and height. This happens only if a texture was actually assigned, meaning the
            // ID is non-negative.
            if (pss.m_bUseImageSize && 0 <= res.textureID)
            {
                res.width = pss.m_iBitmapImageWidth;
                res.height = pss.m_iBitmapImageHeight;
            }

            return res;
        }

        internal static PointShapeData ToPointShapeData(this PointStyle3D pointStyle)
        {
            PointShapeData res = new PointShapeData();

            // Without a 2D shape, the 2D fields keep the defaults of a new PointShapeData. The 3D
            // fields below are always set.
            if(pointStyle.m_shape2D != null)
                res = pointStyle.m_shape2D.ToPointShapeData();

            // The detail level, 3D shape and rotation are always copied from the 3D style, and the
            // size only when it is set.
            res.DetailLevel = pointStyle.m_iDetailLevel;
            res.Shape3D = (PointShape3D)pointStyle.m_shape;
            res.ShapeType = (ShapeType)pointStyle.m_shapeType;
            if (pointStyle.m_size != null)
                res.Size3D = new SizeFloat3D((float)pointStyle.m_size.m_dWidth,
                    (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);
            res.RotateX = pointStyle.m_rotation.m_dX;
            res.RotateY = pointStyle.m_rotation.m_dY;
            res.RotateZ = pointStyle.m_rotation.m_dZ;

            return res;
        }

        internal static PointShapeData ToPointShapeData(this PointStyleBasic3D pointStyle)
        {
            PointShapeData res = new PointShapeData();            

            res.DetailLevel = pointStyle.m_iDetailLevel;
            res.Shape3D = (PointShape3D)pointStyle.m_shape;
            // The basic 3D style has no 2D part, so the shape type is forced to 3D.
            res.ShapeType = ShapeType.Shape3D;
            if (pointStyle.m_size != null)
                res.Size3D = new SizeFloat3D((float)pointStyle.m_size.m_dWidth,
                    (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);
            res.RotateX = pointStyle.m_rotation.m_dX;
            res.RotateY = pointStyle.m_rotation.m_dY;
            res.RotateZ = pointStyle.m_rotation.m_dZ;

            return res;
        }

        /// <summary>
        /// The basic shape and the texture are supplied by the caller. Unlike the PointShapeStyle
        /// overload, the image size never replaces the width and height.
        /// </summary>
        internal static PointShapeData ToPointShapeData(this MarkerSymbolData symbolData,
            Shape symbolBasicShape, int textureID)
        {
            var res = new PointShapeData()
            {
                angle = (float)symbolData.m_dAngle,
                antialiasing = symbolData.m_bAntialiasing,
                bodyThickness = (float)symbolData.m_dBodyThickness,
                borderWidth = (float)symbolData.m_dBorderWidth,
                color1 = symbolData.m_color1.ToArgb(),
                color2 = symbolData.m_color2.ToArgb(),
                color3 = symbolData.m_color3.ToArgb(),
                colorBitmapTint = symbolData.m_colorBitmapImageTint.ToArgb(),
                colorBorder = symbolData.m_colorBorder.ToArgb(),
                gradientDirection = (Direction)symbolData.m_enumLinearGradientDirection,
                gradientFillPoint = (GradientFillPoint)symbolData.m_enumGradientFill,
                height = (float)symbolData.m_dHeight,
                shape = symbolBasicShape,
                textureID = textureID,
                width = (float)symbolData.m_dWidth,
            };            

            return res;
        }
        #endregion

        #region tool tips block
        /// <summary>
        /// The thickness counts as empty only when all four sides are exactly zero.
        /// </summary>
        internal static bool IsEmpty(System.Windows.Thickness src)
        {
            return src.Left == 0 && src.Right == 0 && src.Top == 0 && src.Bottom == 0;
        }
        #endregion

        #region Direct X

        #endregion

        #region SizeRD
        static internal RDPoint SizeAsRDPF(this System.Windows.Thickness src)
        {
            // The result is the total horizontal and vertical thickness, e.g. Left 2 + Right 3
            // gives X=5.
            return new RDPoint((float)src.Left + (float)src.Right, 
                               (float)src.Top + (float)src.Bottom);
        }

        static internal float GetAspectRatio(this RectangleRD rect)
        {
            // The aspect ratio is width over height. A zero height gives Infinity or NaN under
            // float division and does not throw.
            return rect.Width / rect.Height;
        }
        #endregion

        #region LegendBox

        static internal LegendBoxPositionXY ToLegendBoxPositionXY
        (this LegendBoxPosition lbPos)
        {
            switch (lbPos)
            {
                case LegendBoxPosition.BottomCenter:  return LegendBoxPositionXY.BottomCenter;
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
            }
            // Positions not listed fall back to Manual placement.
            return LegendBoxPositionXY.Manual;
        }

        #endregion


        #region SaveBitmap

        static internal BitmapSaveFormat ToBitmapSaveFormat(this TargetImageFormat srcFormat)
        {
            switch (srcFormat)
            {
                case TargetImageFormat.Bmp: return BitmapSaveFormat.Bmp;
                case TargetImageFormat.Gif: return BitmapSaveFormat.Gif;
                case TargetImageFormat.Jpg: return BitmapSaveFormat.Jpg;
                case TargetImageFormat.Png: return BitmapSaveFormat.Png;
                case TargetImageFormat.Tif: return BitmapSaveFormat.Tif;

                case TargetImageFormat.Emf:
                    // Emf and Svg have no direct counterpart. They break into an attached debugger
                    // and fall back to Wmf and Png respectively.
                    Debugger.Break();
                    return BitmapSaveFormat.Wmf;
                case TargetImageFormat.Svg:
                    Debugger.Break();
                    return BitmapSaveFormat.Png;
                case TargetImageFormat.Wmf: return BitmapSaveFormat.Wmf;
            }

            // Unmapped formats fall back to Bmp.
            return BitmapSaveFormat.Bmp;
        }

        #endregion

        #region MarkerSymbolData
        static internal MarkerSymbolData ToMarkerSymbolData(this PointShapeStyle pss)
        {
            var res = new MarkerSymbolData();
            pss.ToMarkerSymbolData(ref res);
            return res;
        }

        static internal void ToMarkerSymbolData(this PointShapeStyle pss, ref MarkerSymbolData msd)
        {
            // A null target is replaced by a new instance through the ref parameter. The caller's
            // variable then points at the filled object.
            if(msd == null) msd = new MarkerSymbolData();

            msd.m_bAntialiasing = pss.m_bAntialiasing;
            msd.m_bitmapImage = pss.m_bitmapData;
            msd.m_iBitmapAlphaLevel = pss.m_iBitmapAlphaLevel;
            msd.m_bUseImageSize = pss.m_bUseImageSize;
            msd.m_color1 = pss.m_color1;
            msd.m_color1UI = pss.m_color1UI;
            msd.m_color2 = pss.m_color2;
            msd.m_color2UI = pss.m_color2UI;
            msd.m_color3 = pss.m_color3;
            msd.m_color3UI = pss.m_color3UI;
            msd.m_colorBitmapImageTint = pss.m_colorBitmapImageTint;
            msd.m_colorBitmapImageTintUI = pss.m_colorBitmapImageTintUI;
            msd.m_colorBorder = pss.m_colorBorder;
            msd.m_colorBorderUI = pss.m_colorBorderUI;
            msd.m_enumGradientFill = pss.m_enumGradientFill;
            msd.m_enumLinearGradientDirection = pss.m_enumLinearGradientDirection;
            msd.m_enumShape = pss.m_enumShape;
            msd.m_dAngle = pss.m_dAngle;
            msd.m_dBodyThickness = pss.m_dBodyThickness;
            msd.m_dBorderWidth = pss.m_dBorderWidth;
            msd.m_dHeight = pss.m_dHeight;
            msd.m_dWidth = pss.m_dWidth;
            msd.m_iBitmapImageWidth = pss.m_iBitmapImageWidth;
            msd.m_iBitmapImageHeight = pss.m_iBitmapImageHeight;            
        }
        #endregion

        #region Gradient

        /// <summary>
        /// each byte is a color component. 3 of them are the first
        /// bytes and 4th is the most significant byte
        /// </summary>
        static internal int ToArbg(this int[] color)
        {
            // Exactly four components are required, one per channel.
            if (color.Length != 4) throw new ArgumentException("Invalid number of bytes for color");
            // The bytes go least significant first, so color[3] is alpha in the top byte. For
            // example, {0x11,0x22,0x33,0xFF} gives 0xFF332211. Each entry is expected to be in the
            // range 0..255, and larger values spill into the neighbouring bytes.
            return color[0] | (color[1] << 8) | (color[2] << 16) | (color[3] << 24);
        }

        static internal int[] ColorBytes(this int color)
        {
            // The bytes come out in the same low-to-high order that ToArbg expects, so the two
            // methods round-trip.
            int[] bytes = new int[] { (byte)color, (byte)(color >> 8), (byte)(color >> 16), (byte)(color >> 24) };
            return bytes;
        }

        static internal int CalculateGradientColor(this int colorFrom, int colorTo, double positionPercents)
        {
            var c1 = colorFrom.ColorBytes();
            var c2 = colorTo.ColorBytes();
            for (int i = 0; i < 4; i++)
            {
                // Each channel is interpolated separately. positionPercents is on a 0..100 scale
                // and the fraction is truncated toward zero. For example, from 0 to 200 at 25
                // gives 50. Values outside 0..100 can push channels past 0..255, and those spill
                // into the neighbouring bytes.
                c2[i] = c1[i] + (int)(positionPercents * (c2[i] - c1[i]) / 100.0);
            }
            return c2.ToArbg();
        }

        #endregion

        #region MessageBox

        static internal MessageBoxButtons ToMessageBoxButtons(this MessageBoxButtonsCommon common)
        {
            switch (common)
            {
                case MessageBoxButtonsCommon.OK:
                    return MessageBoxButtons.OK;

                case MessageBoxButtonsCommon.OKCancel:
                    return MessageBoxButtons.OKCancel;

                case MessageBoxButtonsCommon.AbortRetryIgnore:
                    return MessageBoxButtons.AbortRetryIgnore;

                case MessageBoxButtonsCommon.YesNoCancel:
                    return MessageBoxButtons.YesNoCancel;

                case MessageBoxButtonsCommon.YesNo:
                    return MessageBoxButtons.YesNo;

                case MessageBoxButtonsCommon.RetryCancel:
                    return MessageBoxButtons.RetryCancel;
            }
            // Button sets not listed fall back to OK alone.
            return MessageBoxButtons.OK;
        }

        static internal MessageBoxIcon ToMessageBoxIcon(this MessageBoxIconCommon common)
        {
            switch (common)
            {
                case MessageBoxIconCommon.Asterisk:
                    return MessageBoxIcon.Asterisk;
                case MessageBoxIconCommon.Hand:
                    return MessageBoxIcon.Hand;
                case MessageBoxIconCommon.Exclamation:
                    return MessageBoxIcon.Exclamation;
                case MessageBoxIconCommon.None:
                    return MessageBoxIcon.None;
                case MessageBoxIconCommon.Question:
                    return MessageBoxIcon.Question;
            }
            // Icons not listed fall back to no icon.
            return MessageBoxIcon.None;
        }

        static internal DialogResultCommon ToDialogResultCommon(this System.Windows.Forms.DialogResult result)
        {
            switch (result)
            {
                case System.Windows.Forms.DialogResult.Abort:
                    return DialogResultCommon.Abort;
                case System.Windows.Forms.DialogResult.Cancel:
                    return DialogResultCommon.Cancel;
                case System.Windows.Forms.DialogResult.Ignore:
                    return DialogResultCommon.Ignore;
                case System.Windows.Forms.DialogResult.No:
                    return DialogResultCommon.No;
                case System.Windows.Forms.DialogResult.None:
                    return DialogResultCommon.None;
                case System.Windows.Forms.DialogResult.OK:
                    return DialogResultCommon.OK;
                case System.Windows.Forms.DialogResult.Retry:
                    return DialogResultCommon.Retry;
                case System.Windows.Forms.DialogResult.Yes:
                    return DialogResultCommon.Yes;
            }

            return DialogResultCommon.None;
        }

        #endregion

        #region Keys
        static internal ModKeys ToModKeys(this ModifierKeys mkeys)
        {
            var mk = ModKeys.None;

            // Each flag is translated separately, so any combination of modifiers is preserved.
            if (mkeys.HasFlag(ModifierKeys.Alt)) mk |= ModKeys.Alt;
            if (mkeys.HasFlag(ModifierKeys.Control)) mk |= ModKeys.Control;
            if (mkeys.HasFlag(ModifierKeys.Shift)) mk |= ModKeys.Shift;
            if (mkeys.HasFlag(ModifierKeys.Windows)) mk |= ModKeys.Windows;

            return mk;
        }

        static internal CommonKey ToCommonKey(this Key key)
        {
            switch (key)
            {
                case Key.G: return CommonKey.G;
                case Key.X: return CommonKey.X;
                case Key.Y: return CommonKey.Y;
                case Key.Left: return CommonKey.Left;
                case Key.Right: return CommonKey.Right;
                // In WPF, Next and Prior are the PageDown and PageUp keys.
                case Key.Next: return CommonKey.PageDown;
                case Key.Prior: return CommonKey.PageUp;
                case Key.Up: return CommonKey.Up;
                case Key.Down: return CommonKey.Down;

                // The left and right modifier keys collapse onto a single common key.
                case Key.LeftAlt: return CommonKey.Alt;
                case Key.LeftCtrl: return CommonKey.Control;
                case Key.LeftShift: return CommonKey.Shift;
                case Key.RightAlt: return CommonKey.Alt;
                case Key.RightCtrl: return CommonKey.Control;
                case Key.RightShift: return CommonKey.Shift;
                case Key.F1: return CommonKey.F1;
                case Key.F2: return CommonKey.F2;
                case Key.F3: return CommonKey.F3;
                case Key.F4: return CommonKey.F4;
                case Key.F5: return CommonKey.F5;
                case Key.F6: return CommonKey.F6;
                case Key.F7: return CommonKey.F7;
                case Key.F8: return CommonKey.F8;
                case Key.F9: return CommonKey.F9;
                case Key.F10: return CommonKey.F10;
                case Key.F11: return CommonKey.F11;
                case Key.F12: return CommonKey.F12;
                case Key.System: return CommonKey.System;

                } 
            // Keys not listed map to None.
            return CommonKey.None;
        }
        #endregion

        #region BitmapData
        static internal IBitmapData ToIBitmapData(this Platform.Image image)
        {                        
            // The image must actually be a Bitmap, because any other Image subclass throws
            // InvalidCastException.
            return new BitmapDataWinForms((BitmapPlat)image, false);
        }        

        /// <summary>
        /// The float coordinates are truncated toward zero, not rounded, so 10.9 becomes 10 and
        /// -0.5 becomes 0.
        /// </summary>
        static internal RectanglePlat ToRectangle(this RectangleRD rect)
        {
            return new RectanglePlat((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
        }

        static internal RectangleRD ToRectangleRD(this RectangleFPlat rect)
        {
            return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
        }
        #endregion

        #region Events
        static internal UserInteractiveDeviceButton ToUserDeviceButton(this MouseButton source)
        {
            switch (source)
            {
                case MouseButton.Left: return UserInteractiveDeviceButton.Primary;                    
                case MouseButton.Middle: return UserInteractiveDeviceButton.Tertiary;
                case MouseButton.Right: return UserInteractiveDeviceButton.Secondary;
                case MouseButton.XButton1: return UserInteractiveDeviceButton.Other1;
                case MouseButton.XButton2: return UserInteractiveDeviceButton.Other2;                
                default: return UserInteractiveDeviceButton.None;
            }
        }

        static internal CoordXY ToCoordXY(this Point source, bool dipToPixels = false)
        {
            // When dipToPixels is set, the X and Y axes are scaled separately by the horizontal
            // and vertical DPI flags.
            if (dipToPixels)
                return new CoordXY(DpiHelper.DipToPx(source.X, true), 
                    DpiHelper.DipToPx(source.Y, false));
            else
                return new CoordXY(source.X, source.Y);
        }        

        static internal UserInteractiveDeviceEventArgs ToUserDeviceEventArgs(this MouseEventArgs source, 
            IInputElement relative, UserInteractiveDeviceEventType eventType)
        {
            ButtonState state = new ButtonState();
            state.State = UserInteractiveDeviceButtonState.Pressed;

            // For press-like and move events the mask lists every button currently down. For
            // ButtonUp it lists every button currently up, not only the one that changed. Event
            // types not listed keep the Pressed state with no buttons.
            switch (eventType)
            {
                case UserInteractiveDeviceEventType.Moved:
                case UserInteractiveDeviceEventType.ButtonClicked:
                case UserInteractiveDeviceEventType.ButtonDoubleClicked:
                case UserInteractiveDeviceEventType.WheelScrolled:
                case UserInteractiveDeviceEventType.ButtonDown:
                    state.State = UserInteractiveDeviceButtonState.Pressed;

                    if (source.LeftButton == MouseButtonState.Pressed)
                        state.Button |= UserInteractiveDeviceButton.Primary;

                    if (source.RightButton == MouseButtonState.Pressed)
                        state.Button |= UserInteractiveDeviceButton.Secondary;

                    if (source.MiddleButton == MouseButtonState.Pressed)
                        state.Button |= UserInteractiveDeviceButton.Tertiary;

                    if (source.XButton1 == MouseButtonState.Pressed)
                        state.Button |= UserInteractiveDeviceButton.Other1;

                    if (source.XButton2 == MouseButtonState.Pressed)
                        state.Button |= UserInteractiveDeviceButton.Other2;
                    break;

                case UserInteractiveDeviceEventType.ButtonUp:
                    state.State = UserInteractiveDeviceButtonState.Released;

                    if (source.LeftButton == MouseButtonState.Released)
                        state.Button |= UserInteractiveDeviceButton.Primary;

                    if (source.RightButton == MouseButtonState.Released)
                        state.Button |= UserInteractiveDeviceButton.Secondary;

                    if (source.MiddleButton == MouseButtonState.Released)
                        state.Button |= UserInteractiveDeviceButton.Tertiary;

                    if (source.XButton1 == MouseButtonState.Released)
                        state.Button |= UserInteractiveDeviceButton.Other1;

                    if (source.XButton2 == MouseButtonState.Released)
                        state.Button |= UserInteractiveDeviceButton.Other2;
                    break;
            }

            // Only wheel events carry a delta, and every other mouse event reports 0.
            double delta = source is MouseWheelEventArgs ? 
                (source as MouseWheelEventArgs).Delta : 0.0;

            // The position is converted from WPF device-independent units to pixels, relative to
            // the given element.
            CoordXY cxy = source.GetPosition(relative).ToCoordXY(true);
            var res = new UserInteractiveDeviceEventArgs(state, cxy, delta, eventType, 0, source.Handled);
            res.OriginalMouseEventArgs = source;
            return res;
        }

        static internal UserInteractiveDeviceEventArgs ToUserDeviceEventArgs(this MouseButtonEventArgs source,
            IInputElement relative, UserInteractiveDeviceEventType eventType)
        {
            // Button events report only the button that changed, and that button counts as
            // released only for ButtonUp.
            ButtonState state = new ButtonState(source.ChangedButton.ToUserDeviceButton(),
                 eventType == UserInteractiveDeviceEventType.ButtonUp ?
                UserInteractiveDeviceButtonState.Released : UserInteractiveDeviceButtonState.Pressed);

            CoordXY cxy = source.GetPosition(relative).ToCoordXY(true);
            var res = new UserInteractiveDeviceEventArgs(state, cxy, 0, eventType, 0, source.Handled);
            res.OriginalMouseEventArgs = source;
            return res;
        }
        #endregion

        #region api conversion ext methods

        internal static BitmapPlat ToBitmap(this IBitmapData data)
        {
            var res = BitmapDataWinForms.GetImage(data);
            return res;
        }

        internal static RectanglePlat ToWFPlat(this Rect src)
        {
            return new RectanglePlat((int)src.X, (int)src.Y, (int)src.Width, (int)src.Height);
        }

        internal static ColorPlat ToWinFormsColor(this ColorRD color)
        {
            // The channels are copied one to one, so alpha is kept.
            return ColorPlat.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static System.Windows.Media.Color ToPlatColor(this ColorRD color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        internal static ColorRD ToColorRD(this ColorPlat color)
        {            
            return new ColorRD(color.A, color.R, color.G, color.B);
        }

        internal static SharedFont ToSharedFont(this Platform.Font font)
        {
            if (font == null) return null;

            // Font creation resources:
            // https://stackoverflow.com/questions/5623079/how-can-generate-font-from-fontstyle-and-fontweight-in-wpf
            // https://www.codeproject.com/Articles/2118/Fonts-in-WPF
            // https://stackoverflow.com/questions/3922160/mapping-windows-drawing-font-to-wpf-font

            return new SharedFont(font.FontFamily.Name,
                font.Size * 72.0f / 96.0f, // converting from points to pixels as E5 does not use DPI aware fonts creation
                font.Italic ? SharedFontStyle.Italic : SharedFontStyle.Normal,
                font.Bold ? SharedFontWeight.Bold : SharedFontWeight.Normal,
                font.Height);
        }

        internal static SharedFont ToSharedFont(this WpfFont font)
        {
            if (font == null) return null;

            return new SharedFont(font.Family.Source,
                (float)font.Size * 72.0f / 96.0f, // converting from points to pixels as E5 does not use DPI aware fonts creation
                font.Italic ? SharedFontStyle.Italic : SharedFontStyle.Normal,
                font.Bold ? SharedFontWeight.Bold : SharedFontWeight.Normal, (float)font.Size);
        }

        internal static WpfFont ToPlatFont(this SharedFont font, IChartNodeInt owner = null)
        {
            if (font == null) return null;

            // Dividing by 0.75 undoes the 72/96 scaling used by the ToSharedFont overloads, so 9
            // becomes 12 again.
            var res = new WpfFont(font.Family, font.Size / 0.75f,
                font.Weight == SharedFontWeight.Bold,
                font.Style == SharedFontStyle.Italic);

            if (owner != null) res.SetSubNodeOwners(owner);

            return res;
        }

        internal static System.Drawing.Font ToSystemDrawingFont(this SharedFont font)
        {
            if (font == null) return null;

            System.Drawing.FontStyle style;

            // System.Drawing gets a single style here. Italic takes precedence and drops bold, and
            // any weight at or above Bold counts as bold.
            if (font.Style == SharedFontStyle.Normal)
            {
                if (font.Weight < SharedFontWeight.Bold)
                    style = Platform.FontStyle.Regular;
                else
                    style = Platform.FontStyle.Bold;
            }
            else
                style = Platform.FontStyle.Italic;

            string family = font.Family;
            float size = (float)font.Size;

            return new Platform.Font(family, size, style);
        }
        #endregion

        #region LinePattern
        /// <summary>
        /// Patterns not listed fall back to Solid.
        /// </summary>
        internal static RDLinePattern ToRDLinePattern(this LinePattern linePattern)
        {
            switch (linePattern)
            {
                case LinePattern.Solid: return RDLinePattern.Solid;
                case LinePattern.Dash: return RDLinePattern.Dash;
                case LinePattern.DashDot: return RDLinePattern.DashDot;
                case LinePattern.Dot: return RDLinePattern.Dot;
                case LinePattern.SmallDot: return RDLinePattern.SmallDot;
            }

            return RDLinePattern.Solid;
        }



        #endregion
    }
}
