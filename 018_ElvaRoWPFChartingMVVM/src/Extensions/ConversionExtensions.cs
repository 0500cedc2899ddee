/*
 * Stateless extension methods that convert between the chart's geometry, color, enum and input
 * types and handle small geometric and collection tasks. Point, rectangle, vector and color
 * converters map between the rendering-definitions types, the WPF-side types, SharpDX vectors and
 * System.Drawing or System.Windows.Media types, casting doubles down to float or int where the
 * target needs it. Dispose-and-clear helpers dispose a collection's items before emptying it. Enum
 * mappers cover alignment, legend, wireframe, message-box and mouse values, and most of them fall
 * back to a neutral value on unknown input. WPF mouse arguments become the chart's device event
 * arguments, with positions converted from DIPs to pixels; no method reads or writes static
 * fields, so calls can come in any order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using SharpDX;
using Forms = System.Windows.Forms;
using PointRD = ElvaRo.RenderingDefinitions.PointFloat;
using PointWpf = ElvaRo.WPF.ChartingMVVM.PointFloat;
using PointDoubleRD = ElvaRo.RenderingDefinitions.PointDouble2D;
using PointDoubleWpf = ElvaRo.WPF.ChartingMVVM.PointDouble2D;
using SizeRD = ElvaRo.RenderingDefinitions.SizeFloat;
using SizeWpf = ElvaRo.WPF.ChartingMVVM.SizeFloat;
using Point3DRD = ElvaRo.RenderingDefinitions.PointFloat3D;
using Point3DWpf = ElvaRo.WPF.ChartingMVVM.PointFloat3D;

namespace ElvaRo.WPF.ChartingMVVM.Extensions
{
	using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;
	internal static partial class ConversionExtensions
	{
		#region Type conversion representations

		/// <summary>
		/// Identity overload: a ColorRD passes through unchanged, so callers can write .RD()
		/// whichever color type they hold.
		/// </summary>
		internal static ColorRD RD(this ColorRD color)
		{
			return color;
		}

		internal static ColorRD RD(this System.Windows.Media.Color color)
		{
			return ColorRD.FromArgb(color.A, color.R, color.G, color.B);
		}

		internal static ColorRD RD(this System.Drawing.Color color)
		{
			return new ColorRD(color.A, color.R, color.G, color.B);
		}

		/// <summary>
		/// Converts CoordXY to PointFloat
		/// </summary>
		internal static PointRD ToPointRD(this CoordXY cxy)
		{
			// Each double coordinate is narrowed to float, so very large or very precise values
			// lose digits.
			return new PointRD((float) cxy.X, (float) cxy.Y);
		}

		internal static PointRD ToPointFloatRD(this PointDouble point)
		{
			return new PointRD((float) point.X, (float) point.Y);
		}

		internal static PointRD ToPointFloatRD(this PointWpf point)
		{
			return new PointRD(point.X, point.Y);
		}

		internal static PointWpf ToPointFloat(this PointDouble point)
		{
			return new PointWpf((float) point.X, (float) point.Y);
		}

		internal static PointWpf ToPointFloat(this PointRD point)
		{
			return new PointWpf(point.X, point.Y);
		}

		internal static PointRD ToPointFloat(this Vector2 vector)
		{
			return new PointRD(vector.X, vector.Y);
		}

		/// <summary>
		/// Converts a point from device units (pixels) to device-independent units.
		/// </summary>
		internal static PointRD ToDip(this PointRD point)
		{
			// The boolean passed to the unit converter is true for X and false for Y, and ToPx
			// below uses the same pairing.
			return new PointRD(Extensions.PxToDip(point.X, true), Extensions.PxToDip(point.Y, false));
		}

		/// <summary>
		/// Converts a point from device-independent units to device units (pixels).
		/// </summary>
		internal static PointRD ToPx(this PointRD point)
		{
			return new PointRD(Extensions.DipToPx(point.X, true), Extensions.DipToPx(point.Y, false));
		}

		internal static SizeWpf ToSizeFloat(this SizeRD size)
		{
			return new SizeWpf(size.Width, size.Height);
		}

		/// <summary>
		/// Returns corners points of the rectangle as array of points.
		/// </summary>
		/// <param name="loop">Whether to "close" the loop by adding to the end of result array a duplicate of its first element.</param>
		internal static PointRD[] ToPoints(this RectangleRD @this, bool loop = false)
		{
			// With loop set, the array gets a fifth slot that repeats the first corner. Corners
			// run top-left, top-right, bottom-right, bottom-left, so the looped array traces a
			// closed outline.
			var result = new PointRD[loop ? 5 : 4];
			result[0] = new PointRD(@this.Left, @this.Top);
			result[1] = new PointRD(@this.Right, @this.Top);
			result[2] = new PointRD(@this.Right, @this.Bottom);
			result[3] = new PointRD(@this.Left, @this.Bottom);
			if(loop)
				result[4] = result[0];

			return result;
		}

		internal static PointRD Point_TopLeft(this RectangleRD @this)
		{
			return new PointRD(@this.X, @this.Y);
		}

		internal static PointRD Point_TopRight(this RectangleRD @this)
		{
			return new PointRD(@this.Right, @this.Top);
		}

		internal static PointRD Point_BottomRight(this RectangleRD @this)
		{
			return new PointRD(@this.Right, @this.Bottom);
		}

		internal static PointRD Point_BottomLeft(this RectangleRD @this)
		{
			return new PointRD(@this.X, @this.Bottom);
		}

		internal static PointRD Point_TopLeft(this RectangleXYF @this)
		{
			return new PointRD(@this.X, @this.Y);
		}

		internal static PointRD Point_BottomRight(this RectangleXYF @this)
		{
			return new PointRD(@this.X + @this.Width, @this.Y + @this.Height);
		}

		/// <summary>
		/// Squared euclidean distance between two points
		/// </summary>
		internal static double DistanceSquared(this PointWpf @this, PointRD point)
		{
			// Gives the squared distance, with no square root, so it is only suitable for
			// comparing distances or checking them against a squared threshold.
			return Math.Pow(point.X - @this.X, 2) + Math.Pow(point.Y - @this.Y, 2);
		}

		internal static double DistanceSquared(this PointRD @this, PointRD point)
		{
			return (point.X - @this.X) * (point.X - @this.X) + (point.Y - @this.Y) * (point.Y - @this.Y);
		}

		internal static double DistanceSquared(this PointDoubleRD @this, PointDoubleRD point)
		{
			return (point.X - @this.X) * (point.X - @this.X) + (point.Y - @this.Y) * (point.Y - @this.Y);
		}

		internal static RectangleRD Inflate(this RectangleRD @this, double by)
		{
			// A positive value moves every edge inward. When the width is not negative, the second
			// term never exceeds by, so dx equals by. Example: a rectangle (0,0,10,4) with by = 1
			// becomes (1,1,8,2).
			float dx = (float)Math.Max(by, by - @this.Width / 2f);
			float dy = (float)Math.Max(by, by - @this.Height / 2f);
			return new RectangleRD(@this.X + dx, @this.Y + dy, @this.Width - 2f * dx, @this.Height - 2f * dy);
		}

		internal static RectangleRD Inflate(this RectangleRD @this, PointRD by)
		{
			// Same as the scalar overload, but with separate horizontal and vertical amounts: by.X
			// acts on the left and right edges, by.Y on the top and bottom.
			float dx = (float)Math.Max(by.X, by.X - @this.Width / 2f);
			float dy = (float)Math.Max(by.Y, by.Y - @this.Height / 2f);
			return new RectangleRD(@this.X + dx, @this.Y + dy, @this.Width - 2f * dx, @this.Height - 2f * dy);
		}

		/// <summary>
		/// Moves the rectangle so that its center is at the given point.
		/// </summary>
		internal static RectangleRD CenterAt(this RectangleRD @this, PointRD center)
		{
			// Keeps the width and height and sets only X and Y. Example: a 10x4 rectangle centered
			// at (5,5) gets its top-left corner at (0,3).
			PointRD topLeft = center - SizeVector(@this) / 2f;
			@this.X = topLeft.X;
			@this.Y = topLeft.Y;
			return @this;
		}

		internal static PointWpf ToWpf(this PointRD @this)
		{
			return new PointWpf(@this.X, @this.Y);
		}

		internal static PointRD ToRD(this PointWpf @this)
		{
			return new PointRD(@this.X, @this.Y);
		}

		internal static PointRD ToRD(this PointDouble @this)
		{
			return new PointRD((float)@this.X, (float)@this.Y);
		}

		/// <summary>
		/// Convert overloads pick their direction from the argument type, PointRD to PointWpf or
		/// back, and delegate to ToWpf/ToRD.
		/// </summary>
		internal static PointWpf Convert(this PointRD @this)
		{
			return ToWpf(@this);
		}

		internal static PointRD Convert(this PointWpf @this)
		{
			return ToRD(@this);
		}

		internal static PointRD[] Convert(this PointWpf[] @this)
		{
			var result = new PointRD[@this.Length];
			for(int i = 0; i < @this.Length; i++)
				result[i] = Convert(@this[i]);
			return result;
		}

		/// <summary>
		/// Takes an untyped Array, and each element is unboxed as PointWpf, so any element of
		/// another type makes the cast throw.
		/// </summary>
		internal static PointRD[] Convert(this Array @this)
		{
			var result = new PointRD[@this.Length];
			for(int i = 0; i < @this.Length; i++)
				result[i] = Convert((PointWpf)@this.GetValue(i));
			return result;
		}

		internal static PointDoubleRD TopLeftDouble(this RectangleRDD @this)
		{
			return new PointDoubleRD(@this.X, @this.Y);
		}

		internal static PointDoubleRD BottomRightDouble(this RectangleRDD @this)
		{
			return new PointDoubleRD(@this.Right, @this.Bottom);
		}

		internal static PointDoubleRD TopLeftDouble(this RectangleXYF @this)
		{
			return new PointDoubleRD(@this.X, @this.Y);
		}

		internal static PointDoubleRD BottomRightDouble(this RectangleXYF @this)
		{
			return new PointDoubleRD(@this.X + @this.Width, @this.Y + @this.Height);
		}

		internal static PointDoubleRD SizeVectorDouble(this RectangleRDD @this)
		{
			return new PointDoubleRD(@this.Width, @this.Height);
		}

		internal static PointDoubleRD SizeVectorDouble(this RectangleXYF @this)
		{
			return new PointDoubleRD(@this.Width, @this.Height);
		}

		internal static PointDoubleRD HalfSizeDouble(this RectangleRDD @this)
		{
			return new PointDoubleRD(@this.Width / 2d, @this.Height / 2d);
		}

		internal static PointDoubleRD CenterDouble(this RectangleRDD @this)
		{
			// The center is half the size added to the top-left corner, computed in double
			// precision.
			return new PointDoubleRD(@this.Width / 2d + @this.Left, @this.Height / 2d + @this.Top);
		}


		internal static PointRD SizeVector(this RectangleRD @this)
		{
			return new PointRD(@this.Width, @this.Height);
		}

		internal static PointRD SizeVector(this RectangleXYF @this)
		{
			return new PointRD(@this.Width, @this.Height);
		}

		internal static PointRD HalfSizeVector(this RectangleRD @this)
		{
			return new PointRD(@this.Width / 2f, @this.Height / 2f);
		}

		internal static PointRD CenterPoint(this RectangleRD @this)
		{
			// Float counterpart of CenterDouble. Example: a rectangle (2,4,10,6) has its center at
			// (7,7).
			return new PointRD(@this.Width / 2f + @this.Left, @this.Height / 2f + @this.Top);
		}

		internal static RectangleRDD InflateDouble(this RectangleRDD @this, double by)
		{
			// Double-precision version of Inflate, with the same behavior: a positive by shrinks
			// each side by that amount when the size is not negative.
			double dx = Math.Max(by, by - @this.Width / 2d);
			double dy = Math.Max(by, by - @this.Height / 2d);
			return new RectangleRDD(@this.X + dx, @this.Y + dy, @this.Width - 2d * dx, @this.Height - 2d * dy);
		}

		internal static RectangleRDD InflateDouble(this RectangleRDD @this, PointDoubleRD by)
		{
			double dx = Math.Max(by.X, by.X - @this.Width / 2d);
			double dy = Math.Max(by.Y, by.Y - @this.Height / 2d);
			return new RectangleRDD(@this.X + dx, @this.Y + dy, @this.Width - 2d * dx, @this.Height - 2d * dy);
		}


		internal static PointDoubleWpf ToWpf(this PointDoubleRD @this)
		{
			return new PointDoubleWpf(@this.X, @this.Y);
		}

		internal static PointDoubleRD ToRD(this PointDoubleWpf @this)
		{
			return new PointDoubleRD(@this.X, @this.Y);
		}

		internal static PointDoubleWpf Convert(this PointDoubleRD @this)
		{
			return ToWpf(@this);
		}

		internal static PointDoubleRD Convert(this PointDoubleWpf @this)
		{
			return ToRD(@this);
		}
		#endregion

		internal static void ClearChildObjects<T>(this ChildObjectCollection<T> @this) where T : Freezable
		{
			// Null or empty collections are left untouched. Otherwise every item is disposed
			// before the collection is emptied.
			if(@this == null || @this.Count == 0)
				return;

			foreach(T o in @this) {
				((IDisposable)o).Dispose();
			}
			@this.Clear();
		}

		internal static List<BlockSeriesBase> ForCalculations(this SampleDataBlockSeriesCollection @this) {
			// Copies the series into a new list typed by their common base class, so one
			// calculation routine can handle each collection kind. The source collection is not
			// changed.
			var result = new List<BlockSeriesBase>(@this.Count);
			foreach(SampleDataBlockSeries s in @this) {
				result.Add(s);
			}
			return result;
		}

		internal static List<BlockSeriesBase> ForCalculations(this LiteLineSeriesCollection @this) {
			var result = new List<BlockSeriesBase>(@this.Count);
			foreach(LiteLineSeries s in @this) {
				result.Add(s);
			}
			return result;
		}

		internal static List<BlockSeriesBase> ForCalculations(this LiteFreeformLineSeriesCollection @this) {
			var result = new List<BlockSeriesBase>(@this.Count);
			foreach(LiteFreeformLineSeries s in @this) {
				result.Add(s);
			}
			return result;
		}

		internal static List<BlockSeriesBase> ForCalculations(this DigitalLineSeriesCollection @this) {
			var result = new List<BlockSeriesBase>(@this.Count);
			foreach(DigitalLineSeries s in @this) {
				result.Add(s);
			}
			return result;
		}

		/// <summary>
		/// Returns list of chart nodes that satisfy user defined criteria.
		/// </summary>
		internal static List<T> ListWhere<T>(this ChildObjectCollection<T> @this, Predicate<T> t_predicate) where T : ChartNode
		{
			// Works on a copy, and FindAll returns another new list, so removing items from the
			// result leaves the collection unchanged.
			var result = new List<T>(@this.ToList());
			return result.FindAll(t_predicate);
		}

		internal static void ClearChildObjects<T>(this List<T> t_list) where T : IDisposable
		{
			if(t_list == null)
				return;

			foreach (T t in t_list)
			{
				IDisposable t1 = t;
				// Null entries are skipped rather than throwing. The list is cleared afterwards
				// either way.
				t1?.Dispose();
			}
			t_list.Clear();
		}

		/// <summary>
		/// Disposes all items in list, and then clears the list.
		/// </summary>
		internal static void DisposeAndClear<T>(this List<T> @this) where T : IDisposable
		{
			if(@this == null)
				return;

			// The items are disposed from an array snapshot, so if a Dispose call alters the list,
			// the enumeration being walked is not invalidated.
			DisposeAll(@this.ToArray());
			@this.Clear();
		}

		internal static void DisposeAll<T>(this IEnumerable<T> t_collection) where T : IDisposable
		{
			if(t_collection == null)
				return;

			foreach(T t in t_collection) {
				IDisposable t1 = t;
				// Null items are skipped. Disposal stops at the first Dispose call that throws,
				// and later items stay undisposed.
				t1?.Dispose();
			}
		}

		/// <summary>
		/// Returns new rectangle with center having specified size.
		/// </summary>
		internal static RectangleRD RectGivenCenter(this PointRD @this, float pointSize)
		{
			float size = pointSize / 2F;
			// Builds a square of side pointSize centered on the point. Example: point (10,10) with
			// size 4 gives (8,8,4,4).
			return new RectangleRD(@this.X - size, @this.Y - size, pointSize, pointSize);
		}




		/// <summary>
		/// Returns the element of the list closest to the given point.
		/// </summary>
		internal static PointRD Closest(this List<PointRD> @this, PointRD point)
		{
			int count = @this.Count;
			// An empty list returns the query point itself, so callers cannot tell "no candidates"
			// apart from a match located exactly at the point.
			var result = point;
			if(0 < count)
			{
				result = @this[0];
				double distance;
				double minDistanceSq = point.DistanceSquared(result);
				for(int i = 1; i < count; ++i)
				{
					distance = point.DistanceSquared(@this[i]);
					// The comparison is strict, so on a tie the element that appears earlier in
					// the list wins.
					if(distance < minDistanceSq)
					{
						minDistanceSq = distance;
						result = @this[i];
					}
				}
			}

			return result;
		}

		internal static Vector3 UnitVector(this Vector3 @this)
		{
			// SharpDX vectors are structs, so Normalize acts on the parameter and the caller's
			// vector is left as it was.
			@this.Normalize();
			return @this;
		}

		internal static Vector4 UnitVector(this Vector4 @this)
		{
			@this.Normalize();
			return @this;
		}

		internal static Vector3 ToUnitVector3(this Vector4 position4)
		{
			// The explicit cast keeps X, Y and Z and drops W before normalizing.
			var position = (Vector3)position4;

			position.Normalize();

			return position;
		}





		internal static bool AssertAA(this LightningChart @this, bool logOnlyOnce = false)
		{
			// Only checks that the chart is not null. The flag parameter does not affect the
			// result.
			return @this != null;
		}

		internal static void Dispose(this IDisposable t)
		{
			// Does nothing when t is null.
			t?.Dispose();
		}

		internal static PointRD AsPointFloat(this PointIntXY @this)
		{
			return new PointRD(@this.X, @this.Y);
		}



		/// <summary>
		/// Tests element rather than array container for null handling.
		/// </summary>
		internal static bool Contains<T>(this T[] @this, T valueIn) where T : IComparable
		{
			foreach(T t in @this) {
				// Equals is called on valueIn, so null elements in the array are fine, but a null
				// valueIn throws.
				if(valueIn.Equals(t))
					return true;
			}
			return false;
		}


		/// <summary>
		/// See if the container has duplicate elements.
		/// </summary>
		internal static bool AreDuplicates<T>(this List<T> @this)
		{
			// Compares every pair, O(n²). A list with zero or one item returns false. Equals is
			// called on the earlier item of each pair, so a null there throws.
			for(int i = 0; i < @this.Count - 1; ++i)
				for(int j = i + 1; j < @this.Count; ++j)
					if(@this[i].Equals(@this[j]))
						return true;
			return false;
		}

		internal static SurfaceWireframeType3D ToWireframeType3D(this SurfaceWireframeType @this)
		{
			switch(@this)
			{
				case SurfaceWireframeType.Dots:
					return SurfaceWireframeType3D.Dots;
				case SurfaceWireframeType.DotsPaletted:
					// DotsPaletted is the one case whose 3D name differs, mapping to
					// DotsPalettedByValue. Values not listed map to None.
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

		internal static double ToFactor(this Alignment @this)
		{
			// Center gives 0.5, Near gives 1, and every other value, including Far, gives 0.
			if(@this == Alignment.Center)
				return 0.5;
			if(@this == Alignment.Near)
				return 1d;
			return 0d;
		}

		internal static double ToFactor(this YAxisTitleAlignmentHorizontal @this)
		{
			return ToFactor(ToAlignment(@this));
		}

		internal static double ToFactor(this AlignmentHorizontal @this)
		{
			return ToFactor(ToAlignment(@this));
		}

		internal static Alignment ToAlignment(this YAxisTitleAlignmentHorizontal @this)
		{
			// Converts by numeric value, so each YAxisTitleAlignmentHorizontal member becomes the
			// Alignment with the same underlying number.
			return (Alignment)@this;
		}

		internal static Alignment ToAlignment(this AlignmentHorizontal @this)
		{
			switch(@this)
			{
				case AlignmentHorizontal.Left:
					// Left maps to Near and Right to Far, so through ToFactor, Left gives 1 and
					// Right gives 0.
					return Alignment.Near;
				case AlignmentHorizontal.Center:
					return Alignment.Center;
				case AlignmentHorizontal.Right:
					return Alignment.Far;
				default:
					// Stops in an attached debugger for a value not listed, then falls back to
					// converting the numeric value.
					Debugger.Break();
					return (Alignment)@this;
			}
		}

		internal static Alignment ToAlignment(this AlignmentVertical @this)
		{
			switch(@this)
			{
				case AlignmentVertical.Top:
					// The vertical mapping is reversed: Top is Far (factor 0) and Bottom is Near
					// (factor 1).
					return Alignment.Far;
				case AlignmentVertical.Center:
					return Alignment.Center;
				case AlignmentVertical.Bottom:
					return Alignment.Near;
				default:
					Debugger.Break();
					return (Alignment)@this;
			}
		}

		internal static YAxisTitleAlignmentHorizontal ToYAxisTitleAlignment(this Alignment @this)
		{
			return (YAxisTitleAlignmentHorizontal)@this;
		}

		/// <summary>
		/// Converts an angle in radians to full turns.
		/// </summary>
		internal static double RadToTurns(this double @this)
		{
			// Example: π radians gives 0.5 turns and 2π gives 1.
			return @this / (2 * Math.PI);
		}

		internal static void DisposeItems(this object[] @this)
		{
			if(@this == null)
				return;

			for(int i = 0; i < @this.Length; i++)
			{
				// Only elements that implement IDisposable are disposed. Nulls and other objects
				// fail the type test and are skipped.
				if(@this[i] is IDisposable disposable)
					disposable.Dispose();
			}
		}

		internal static void FreeAllDrawData<T>(this IList<T> @this) where T : IDDContainer
		{
			if(@this == null)
				return;

			// Every item must be non-null, because FreeDrawData is called on each item without a
			// check.
			foreach(T item in @this)
				item.FreeDrawData();
		}

		internal static bool IsSameAs(this SeriesPoint @this, SeriesPoint other)
		{
			// Exact floating-point equality with no tolerance, so values that differ only by
			// rounding count as different.
			return @this.X == other.X && @this.Y == other.Y;
		}

		internal static bool IsSameAs(this PointDoubleWpf @this, PointDoubleWpf other)
		{
			return @this.X == other.X && @this.Y == other.Y;
		}

		internal static double SquaredDistance(this SeriesPoint @this, SeriesPoint other)
		{
			// Same as DistanceSquared but uses Math.Pow.
			return Math.Pow(@this.X - other.X, 2) + Math.Pow(@this.Y - other.Y, 2);
		}

		internal static double SquaredDistance(this PointDoubleWpf @this, PointDoubleWpf other)
		{
			return Math.Pow(@this.X - other.X, 2) + Math.Pow(@this.Y - other.Y, 2);
		}


		internal static bool IsCompatibleWith(this RendererDeviceType @this, RendererDeviceType other)
		{
			// The cast to uint makes negative enum values very large, so they fall through to the
			// exception.
			uint type = (uint)(int)@this;
			// Underlying values 0 to 2 are compatible with any type except None. Values 3 to 7
			// (type - 3 from 0 to 4) are compatible only with the same value. Any other value
			// throws.
			if(type <= 2u)
				return other != RendererDeviceType.None;
			if(type - 3u <= 4u)
				return other == @this;
			throw new ArgumentException(StringTable.Get(15125));
		}

		internal static EngineWarning[] ToWarningArray(this List<EngineWarning> @this)
		{
			if(@this == null)
				return new EngineWarning[0];

			int count = @this.Count;
			var result = new EngineWarning[count];
			for(int i = 0; i < count; i++)
				result[i] = @this[i];
			return result;
		}

		internal static Point3DRD ToPointFloat3D(this PointFloat3DWithIndex this_)
		{
			return new Point3DRD(this_.X, this_.Y, this_.Z);
		}

		internal static Point3DRD ToPointFloat3D(this Vector3 this_)
		{
			return new Point3DRD(this_.X, this_.Y, this_.Z);
		}

		internal static Point3DRD ToPointFloat3D(this PointDouble3D this_)
		{
			// Each double component is narrowed to float.
			return new Point3DRD((float) this_.X, (float) this_.Y, (float) this_.Z);
		}

		internal static Point3DRD ToPointFloat3D(this CoordXYZ this_)
		{
			return new Point3DRD(this_.X, this_.Y, this_.Z);
		}

		internal static Vector3 ToVector3(this Point3DRD @this)
		{
			return new Vector3(@this.X, @this.Y, @this.Z);
		}

		internal static Vector3 ToVector3(this PointFloatXYZ this_)
		{
			return new Vector3(this_.m_fX, this_.m_fY, this_.m_fZ);
		}

		internal static Vector3 ToVector3(this PointDoubleXYZ this_)
		{
			return new Vector3((float) this_.m_dX, (float) this_.m_dY, (float) this_.m_dZ);
		}

		internal static Vector3 ToVector3(this Point3DWpf @this)
		{
			return new Vector3(@this.X, @this.Y, @this.Z);
		}

		internal static Vector2 ToVector2(this PointRD @this)
		{
			return new Vector2(@this.X, @this.Y);
		}

		internal static Vector2 ToVector2(this PointInt this_)
		{
			return new Vector2(this_.X, this_.Y);
		}

		internal static Vector2 ToVector2(this ElvaRo.RenderingDefinitions.Double2 this_)
		{
			return new Vector2((float) this_.X, (float) this_.Y);
		}

		internal static PointIntXY ToPointInt(this PointFloatXY this_)
		{
			// The (int) cast truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2.
			return new PointIntXY((int) this_.X, (int) this_.Y);
		}

		internal static PointIntXY ToPointInt(this CoordXY this_)
		{
			return new PointIntXY((int) this_.X, (int) this_.Y);
		}

		internal static ElvaRo.RenderingDefinitions.Double2 ToDouble2(this PointInt this_)
		{
			return new ElvaRo.RenderingDefinitions.Double2(this_.X, this_.Y);
		}

		/// <summary>
		/// Indicates whether no margin for this <see cref="Thickness"/>
		/// </summary>
		internal static bool HasNoMargin(Thickness @this)
		{
			// Exact comparison with zero: a side of 0.0001 already counts as a margin. This method
			// is static, not an extension, so it is called with the Thickness as an argument.
			return @this.Left == 0 && @this.Right == 0 && @this.Top == 0 && @this.Bottom == 0;
		}

		/// <summary>
		/// Returns the horizontal and vertical sums of the thickness as a point.
		/// </summary>
		internal static PointRD MarginSum(this Thickness @this)
		{
			// X holds Left + Right and Y holds Top + Bottom. Example: Thickness(1,2,3,4) gives
			// (4,6).
			return new PointRD((float) @this.Left + (float) @this.Right, (float) @this.Top + (float) @this.Bottom);
		}

		internal static float Ratio(this RectangleRD @this)
		{
			// Float division, so a zero height gives infinity, or NaN when the width is zero too,
			// rather than throwing.
			return @this.Width / @this.Height;
		}

		internal static LegendBoxPositionXY ToLegendBoxPositionXY(this LegendBoxPosition this_)
		{
			switch(this_)
			{
				case LegendBoxPosition.BottomCenter: {
					return LegendBoxPositionXY.BottomCenter;
				}
				case LegendBoxPosition.BottomLeft: {
					return LegendBoxPositionXY.BottomLeft;
				}
				case LegendBoxPosition.BottomRight: {
					return LegendBoxPositionXY.BottomRight;
				}
				case LegendBoxPosition.GraphBottomCenter: {
					// The Graph* positions map to the Segment* names of the XY view. All other
					// names match one to one, and unknown values fall back to Manual.
					return LegendBoxPositionXY.SegmentBottomCenter;
				}
				case LegendBoxPosition.GraphBottomLeft: {
					return LegendBoxPositionXY.SegmentBottomLeft;
				}
				case LegendBoxPosition.GraphBottomRight: {
					return LegendBoxPositionXY.SegmentBottomRight;
				}
				case LegendBoxPosition.GraphLeftMarginCenter: {
					return LegendBoxPositionXY.SegmentLeftMarginCenter;
				}
				case LegendBoxPosition.GraphRightMarginCenter: {
					return LegendBoxPositionXY.SegmentRightMarginCenter;
				}
				case LegendBoxPosition.GraphTopCenter: {
					return LegendBoxPositionXY.SegmentTopCenter;
				}
				case LegendBoxPosition.GraphTopLeft: {
					return LegendBoxPositionXY.SegmentTopLeft;
				}
				case LegendBoxPosition.GraphTopRight: {
					return LegendBoxPositionXY.SegmentTopRight;
				}
				case LegendBoxPosition.LeftCenter: {
					return LegendBoxPositionXY.LeftCenter;
				}
				case LegendBoxPosition.Manual: {
					return LegendBoxPositionXY.Manual;
				}
				case LegendBoxPosition.RightCenter: {
					return LegendBoxPositionXY.RightCenter;
				}
				case LegendBoxPosition.TopCenter: {
					return LegendBoxPositionXY.TopCenter;
				}
				case LegendBoxPosition.TopLeft: {
					return LegendBoxPositionXY.TopLeft;
				}
				case LegendBoxPosition.TopRight: {
					return LegendBoxPositionXY.TopRight;
				}
				default: {
					return LegendBoxPositionXY.Manual;
				}
			}
		}

		/// <summary>
		/// Packs four byte values (lowest first) into one integer.
		/// </summary>
		internal static int PackBytes(this int[] @this)
		{
			// The array must have exactly four entries, or an ArgumentException is thrown.
			if(@this.Length != 4)
				throw new ArgumentException(StringTable.Get(14471));
			// Shifts bind tighter than |, so element i lands in byte i. Example:
			// {0x10,0x20,0x30,0x40} gives 0x40302010. Values are not masked, so an entry outside 0
			// to 255 overlaps the neighboring byte.
			return @this[0] | @this[1] << 8 | @this[2] << 16 | @this[3] << 24;
		}

		/// <summary>
		/// Splits an integer into its four bytes, lowest first.
		/// </summary>
		internal static int[] UnpackBytes(this int @this)
		{
			// The byte casts keep only the low eight bits, which removes the sign extension that
			// >> leaves on negative values. Example: 0x40302010 gives {0x10,0x20,0x30,0x40}.
			return new int[] { (byte)@this, (byte)(@this >> 8), (byte)(@this >> 16), (byte)(@this >> 24) };
		}

		/// <summary>
		/// Blends two packed colors byte by byte; <paramref name="percent"/> 0 gives the first, 100 the second.
		/// </summary>
		internal static int BlendArgb(this int @this, int target, double percent)
		{
			int[] from = UnpackBytes(@this);
			int[] result = UnpackBytes(target);
			for(int i = 0; i < 4; i++)
				result[i] = from[i] + (int)(percent * (result[i] - from[i]) / 100d);
			return PackBytes(result);
		}

		internal static Forms.MessageBoxButtons ToMessageBoxButtons(this MessageButtons @this)
		{
			switch(@this)
			{
				case MessageButtons.OKCancel:
					return Forms.MessageBoxButtons.OKCancel;
				case MessageButtons.AbortRetryIgnore:
					return Forms.MessageBoxButtons.AbortRetryIgnore;
				case MessageButtons.YesNoCancel:
					return Forms.MessageBoxButtons.YesNoCancel;
				case MessageButtons.YesNo:
					return Forms.MessageBoxButtons.YesNo;
				case MessageButtons.RetryCancel:
					return Forms.MessageBoxButtons.RetryCancel;
				case MessageButtons.OK:
				default:
					// OK and any value not listed both map to a plain OK button.
					return Forms.MessageBoxButtons.OK;
			}
		}

		internal static Forms.MessageBoxIcon ToMessageBoxIcon(this MessageIcon @this)
		{
			switch(@this)
			{
				case MessageIcon.Information:
					return Forms.MessageBoxIcon.Information;
				case MessageIcon.Error:
					return Forms.MessageBoxIcon.Error;
				case MessageIcon.Warning:
					return Forms.MessageBoxIcon.Warning;
				case MessageIcon.None:
					return Forms.MessageBoxIcon.None;
				case MessageIcon.Question:
					return Forms.MessageBoxIcon.Question;
				default:
					return Forms.MessageBoxIcon.None;
			}
		}

		internal static MessageResult ToMessageResult(this Forms.DialogResult @this)
		{
			switch(@this)
			{
				case Forms.DialogResult.Abort:
					return MessageResult.Abort;
				case Forms.DialogResult.Cancel:
					return MessageResult.Cancel;
				case Forms.DialogResult.Ignore:
					return MessageResult.Ignore;
				case Forms.DialogResult.No:
					return MessageResult.No;
				case Forms.DialogResult.None:
					return MessageResult.None;
				case Forms.DialogResult.OK:
					return MessageResult.OK;
				case Forms.DialogResult.Retry:
					return MessageResult.Retry;
				case Forms.DialogResult.Yes:
					return MessageResult.Yes;
				default:
					// DialogResult values not listed map to None.
					return MessageResult.None;
			}
		}

		internal static System.Drawing.Rectangle ToDrawingRectangle(this RectangleRD rect)
		{
			// Each field is truncated on its own, so (1.6,1.6,2.6,2.6) becomes (1,1,2,2) and the
			// right edge moves from 4.2 to 3.
			return new System.Drawing.Rectangle((int) rect.X, (int) rect.Y, (int) rect.Width, (int) rect.Height);
		}

		internal static RectangleRD ToRectangleRD(this System.Drawing.RectangleF rect)
		{
			return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
		}

		internal static UserInteractiveDeviceButton ToDeviceButton(this MouseButton this_)
		{
			switch(this_)
			{
				case MouseButton.Left: {
					// Left, Right and Middle map to Primary, Secondary and Tertiary. The two extra
					// buttons map to Other1 and Other2.
					return UserInteractiveDeviceButton.Primary;
				}
				case MouseButton.Middle: {
					return UserInteractiveDeviceButton.Tertiary;
				}
				case MouseButton.Right: {
					return UserInteractiveDeviceButton.Secondary;
				}
				case MouseButton.XButton1: {
					return UserInteractiveDeviceButton.Other1;
				}
				case MouseButton.XButton2: {
					return UserInteractiveDeviceButton.Other2;
				}
				default: {
					return UserInteractiveDeviceButton.None;
				}
			}
		}

		// IsProcessed: the chart's mouse handlers (LanneRen.InputAndLifetime) test it per button while ChartOptions.m_bCaptureMouse is set:
		// true when that button's state in the args is Pressed (the map above).
		internal static bool IsProcessed(this MouseEventArgs this_, UserInteractiveDeviceButton button)
		{
			switch(button)
			{
				case UserInteractiveDeviceButton.Primary: return this_.LeftButton == MouseButtonState.Pressed;
				case UserInteractiveDeviceButton.Secondary: return this_.RightButton == MouseButtonState.Pressed;
				case UserInteractiveDeviceButton.Tertiary: return this_.MiddleButton == MouseButtonState.Pressed;
				case UserInteractiveDeviceButton.Other1: return this_.XButton1 == MouseButtonState.Pressed;
				case UserInteractiveDeviceButton.Other2: return this_.XButton2 == MouseButtonState.Pressed;
				default: return false;
			}
		}

		internal static CoordXY ToCoordXY(this System.Windows.Point point, bool toPixels = false)
		{
			if(toPixels)
				return new CoordXY(DpiHelper.DipToPx(point.X, true), DpiHelper.DipToPx(point.Y, false));
			return new CoordXY(point.X, point.Y);
		}

		internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseEventArgs this_, IInputElement inputelement, UserInteractiveDeviceEventType args_type)
		{
			// The state starts as Pressed with no buttons, and event types not listed below keep
			// that empty state.
			var state = default(ButtonState);
			state.State = UserInteractiveDeviceButtonState.Pressed;
			switch(args_type)
			{
				case UserInteractiveDeviceEventType.ButtonDown:
				case UserInteractiveDeviceEventType.Moved:
				case UserInteractiveDeviceEventType.ButtonClicked:
				case UserInteractiveDeviceEventType.ButtonDoubleClicked:
				case UserInteractiveDeviceEventType.WheelScrolled:{
					state.State = UserInteractiveDeviceButtonState.Pressed;
					if(this_.LeftButton == MouseButtonState.Pressed)
						state.Button |= UserInteractiveDeviceButton.Primary;
					if(this_.RightButton == MouseButtonState.Pressed)
						state.Button |= UserInteractiveDeviceButton.Secondary;
					if(this_.MiddleButton == MouseButtonState.Pressed)
						state.Button |= UserInteractiveDeviceButton.Tertiary;
					if(this_.XButton1 == MouseButtonState.Pressed)
						state.Button |= UserInteractiveDeviceButton.Other1;
					if(this_.XButton2 == MouseButtonState.Pressed)
						state.Button |= UserInteractiveDeviceButton.Other2;
					break;
				}
				case UserInteractiveDeviceEventType.ButtonUp:{
					// On ButtonUp, every button currently released is flagged, which can include
					// buttons that were not part of this event.
					state.State = UserInteractiveDeviceButtonState.Released;
					if(this_.LeftButton == MouseButtonState.Released)
						state.Button |= UserInteractiveDeviceButton.Primary;
					if(this_.RightButton == MouseButtonState.Released)
						state.Button |= UserInteractiveDeviceButton.Secondary;
					if(this_.MiddleButton == MouseButtonState.Released)
						state.Button |= UserInteractiveDeviceButton.Tertiary;
					if(this_.XButton1 == MouseButtonState.Released)
						state.Button |= UserInteractiveDeviceButton.Other1;
					if(this_.XButton2 == MouseButtonState.Released)
						state.Button |= UserInteractiveDeviceButton.Other2;
					break;
				}
			}
			// Only wheel events carry a delta. Every other event reports 0.
			double delta = this_ is MouseWheelEventArgs wheelArgs ? wheelArgs.Delta : 0;
			// The position is taken relative to the given element and converted to pixels.
			CoordXY point = this_.GetPosition(inputelement).ToCoordXY(true);
			// Handled is copied from the WPF arguments, and the original arguments are attached so
			// handlers can reach them.
			return new UserInteractiveDeviceEventArgs(state, point, delta, args_type, 0u, this_.Handled)
			{
				mouseEventArgs = this_
			};
		}

		internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseButtonEventArgs this_, IInputElement inputelement, UserInteractiveDeviceEventType args_type)
		{
			// Button arguments report only the button that changed. ButtonUp gives Released, and
			// every other event type gives Pressed.
			var state = new ButtonState(this_.ChangedButton.ToDeviceButton(),
				(args_type == UserInteractiveDeviceEventType.ButtonUp ? UserInteractiveDeviceButtonState.Released : UserInteractiveDeviceButtonState.Pressed));
			CoordXY point = this_.GetPosition(inputelement).ToCoordXY(true);
			return new UserInteractiveDeviceEventArgs(state, point, 0d, args_type, 0u, this_.Handled)
			{
				mouseEventArgs = this_
			};
		}

		internal static System.Drawing.Rectangle ToRectangle(this Rect r)
		{
			// Truncates each field separately, the same way as ToDrawingRectangle.
			return new System.Drawing.Rectangle((int) r.X, (int) r.Y, (int) r.Width, (int) r.Height);
		}

		internal static System.Drawing.Color ToDrawingColor(this ColorRD this_)
		{
			return System.Drawing.Color.FromArgb(this_.A, this_.R, this_.G, this_.B);
		}

		internal static System.Windows.Media.Color ToMediaColor(this ColorRD this_)
		{
			return System.Windows.Media.Color.FromArgb(this_.A, this_.R, this_.G, this_.B);
		}

	}
}
