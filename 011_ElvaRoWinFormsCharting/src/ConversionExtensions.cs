/*
 * Converts values between the chart's own point, rectangle, style, font and input types, the
 * rendering-definition types, SharpDX vectors and System.Drawing/WinForms/WPF types, almost all as
 * static extension methods that copy or narrow fields one at a time. Besides plain copies there
 * are small geometry helpers (corners, centres, deflating, squared distances), disposal helpers
 * for lists and arrays, enum translations, and packing of four byte values into one int. Several
 * methods build on others here: ToAlignment feeds ToFactor, UnpackBytes and PackBytes feed
 * BlendBytes, ToShapeData calls CopyToShapeData, and ToFont calls ToFontStyle. No fields are kept,
 * so calls need no order; the only writes beyond return values go to chart.globalTouchFrameCnt, to
 * a ref handle, and through the render device in ReleaseResource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.SeriesXY;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Views.View3D;
using ElvaRo.WPF.BindableCharting;
using ChartButtonState = ElvaRo.WinForms.Charting.ButtonState;
using ChartPointDouble2D = ElvaRo.WinForms.Charting.PointDouble2D;
using ChartPointFloat = ElvaRo.WinForms.Charting.PointFloat;
using ChartPointFloat3D = ElvaRo.WinForms.Charting.PointFloat3D;
using ChartSizeFloat = ElvaRo.WinForms.Charting.SizeFloat;
using InputKey = System.Windows.Input.Key;
using InputModifierKeys = System.Windows.Input.ModifierKeys;
using PointDouble2D = ElvaRo.RenderingDefinitions.PointDouble2D;
using PointDouble3D = ElvaRo.RenderingDefinitions.PointDouble3D;
using PointInt = ElvaRo.RenderingDefinitions.PointInt;
using Alignment = ElvaRo.RenderingDefinitions.Alignment;
using RendererDeviceType = ElvaRo.RenderingDefinitions.RendererDeviceType;
using ShadeMode = ElvaRo.RenderingDefinitions.ShadeMode;
using SurfaceWireframeType3D = ElvaRo.RenderingDefinitions.SurfaceWireframeType3D;
using LinePattern = ElvaRo.RenderingDefinitions.LinePattern;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;

/// <summary>
/// Holds only static extension methods and no fields, so every method depends solely on its
/// arguments and any chart object passed in.
/// </summary>
internal static class ConversionExtensions
{
	[DebuggerStepThrough]
	internal static ColorRD AsColorRD(this ColorRD color)
	{
		// Identity conversion: the argument comes back with nothing changed.
		return color;
	}

	[DebuggerStepThrough]
	internal static PointFloat CoordToPointFloat(this CoordXY coord)
	{
		// The explicit casts narrow X and Y to float, so large or finely spaced coordinates lose
		// precision.
		return new PointFloat((float)coord.X, (float)coord.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat PointDoubleToPointFloat(this PointDouble point)
	{
		return new PointFloat((float)point.X, (float)point.Y);
	}

	[DebuggerStepThrough]
	internal static ChartPointFloat PointDoubleToChartPointFloat(this PointDouble point)
	{
		return new ChartPointFloat((float)point.X, (float)point.Y);
	}

	[DebuggerStepThrough]
	internal static ChartPointFloat ToChartPointFloat(this PointFloat point)
	{
		return new ChartPointFloat(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat ToPointFloat(this ChartPointFloat point)
	{
		return new PointFloat(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat PointPxToDip(this PointFloat point)
	{
		// X goes through PxToDip with the flag true and Y with false; PointDipToPx uses the same
		// pairing for the reverse direction.
		return new PointFloat(point.X.PxToDip(true), point.Y.PxToDip(false));
	}

	[DebuggerStepThrough]
	internal static PointFloat PointDipToPx(this PointFloat point)
	{
		return new PointFloat(point.X.DipToPx(true), point.Y.DipToPx(false));
	}

	[DebuggerStepThrough]
	internal static ChartSizeFloat ToChartSizeFloat(this SizeFloat size)
	{
		return new ChartSizeFloat(size.Width, size.Height);
	}

	[DebuggerStepThrough]
	internal static PointFloat[] GetCorners(this RectangleRD rect, bool closed = false)
	{
		// Corners are stored top-left, top-right, bottom-right, bottom-left; with closed set a
		// fifth entry repeats the first so a polyline drawn through the array ends where it began.
		// Example: Left 0, Top 0, Right 10, Bottom 5 with closed gives (0,0), (10,0), (10,5),
		// (0,5), (0,0).
		PointFloat[] array = new PointFloat[closed ? 5 : 4];
		array[0] = new PointFloat(rect.Left, rect.Top);
		array[1] = new PointFloat(rect.Right, rect.Top);
		array[2] = new PointFloat(rect.Right, rect.Bottom);
		array[3] = new PointFloat(rect.Left, rect.Bottom);
		if (closed)
		{
			array[4] = array[0];
		}
		return array;
	}

	[DebuggerStepThrough]
	internal static PointFloat GetTopLeft(this RectangleRD rect)
	{
		// Reads X and Y directly rather than Left and Top; GetBottomLeft likewise pairs X with
		// Bottom.
		return new PointFloat(rect.X, rect.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetTopRight(this RectangleRD rect)
	{
		return new PointFloat(rect.Right, rect.Top);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetBottomRight(this RectangleRD rect)
	{
		return new PointFloat(rect.Right, rect.Bottom);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetBottomLeft(this RectangleRD rect)
	{
		return new PointFloat(rect.X, rect.Bottom);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetMinPoint(this RectangleXYF rect)
	{
		return new PointFloat(rect.X, rect.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetMaxPoint(this RectangleXYF rect)
	{
		// The far corner is position plus extent, e.g. X 2 with Width 3 gives 5; a negative Width
		// puts this point below GetMinPoint.
		return new PointFloat(rect.X + rect.Width, rect.Y + rect.Height);
	}

	[DebuggerStepThrough]
	internal static double SquaredDistanceTo(this ChartPointFloat point, PointFloat other)
	{
		// Returns the squared distance without a square root, which is enough for comparing which
		// point is nearer; (0,0) to (3,4) gives 25. Uses Math.Pow where SquaredDistance
		// multiplies.
		return Math.Pow(other.X - point.X, 2.0) + Math.Pow(other.Y - point.Y, 2.0);
	}

	[DebuggerStepThrough]
	internal static double SquaredDistance(this PointFloat point, PointFloat other)
	{
		// With float coordinates the differences and products are computed in float and only the
		// final sum widens to double, so very large differences can reach infinity before the
		// widening.
		return (other.X - point.X) * (other.X - point.X) + (other.Y - point.Y) * (other.Y - point.Y);
	}

	[DebuggerStepThrough]
	internal static RectangleRD Deflate(this RectangleRD rect, double margin)
	{
		// For a non-negative width margin - width/2 is never larger than margin, so num is just
		// margin: Width 10, margin 2 gives X + 2 and Width 6. Only a negative width lets the
		// second argument win, e.g. Width -4 with margin 1 gives 3. A margin above half the width
		// yields a negative result width.
		float num = (float)Math.Max(margin, margin - (double)(rect.Width / 2f));
		float num2 = (float)Math.Max(margin, margin - (double)(rect.Height / 2f));
		return new RectangleRD(rect.X + num, rect.Y + num2, rect.Width - 2f * num, rect.Height - 2f * num2);
	}

	[DebuggerStepThrough]
	internal static RectangleRD DeflateXY(this RectangleRD rect, PointFloat margin)
	{
		// Same per-axis rule as Deflate, but with separate X and Y margins, so horizontal and
		// vertical insets can differ.
		float num = (float)Math.Max(margin.X, margin.X - rect.Width / 2f);
		float num2 = (float)Math.Max(margin.Y, margin.Y - rect.Height / 2f);
		return new RectangleRD(rect.X + num, rect.Y + num2, rect.Width - 2f * num, rect.Height - 2f * num2);
	}

	[DebuggerStepThrough]
	internal static RectangleRD CenterAt(this RectangleRD rect, PointFloat center)
	{
		// Subtracting half the size from the target puts the rectangle's middle on it; only X and
		// Y change. Size 10x4 centred at (20,20) gives X 15, Y 18.
		PointFloat pointFloat = center - rect.GetSize() / 2f;
		rect.X = pointFloat.X;
		rect.Y = pointFloat.Y;
		return rect;
	}

	[DebuggerStepThrough]
	internal static ChartPointFloat ConvertToChartPointFloat(this PointFloat point)
	{
		return new ChartPointFloat(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat ConvertToPointFloat(this ChartPointFloat point)
	{
		return new PointFloat(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointFloat ToRenderPoint(this PointDouble point)
	{
		return new PointFloat((float)point.X, (float)point.Y);
	}

	[DebuggerStepThrough]
	internal static ChartPointFloat AsChartPointFloat(this PointFloat point)
	{
		// Gives the same result as ToChartPointFloat, routed through ConvertToChartPointFloat.
		return point.ConvertToChartPointFloat();
	}

	[DebuggerStepThrough]
	internal static PointFloat AsPointFloat(this ChartPointFloat point)
	{
		return point.ConvertToPointFloat();
	}

	[DebuggerStepThrough]
	internal static PointFloat[] ToPointFloatArray(this ChartPointFloat[] points)
	{
		// Output keeps the input's order and length; an empty array gives an empty array and a
		// null array throws at points.Length.
		PointFloat[] array = new PointFloat[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			array[i] = points[i].AsPointFloat();
		}
		return array;
	}

	[DebuggerStepThrough]
	internal static PointFloat[] ArrayToPointFloats(this Array points)
	{
		// Accepts any Array, but each element is cast to ChartPointFloat, so elements of another
		// type throw InvalidCastException; GetValue(int) also throws for arrays with more than one
		// dimension.
		PointFloat[] array = new PointFloat[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			array[i] = ((ChartPointFloat)points.GetValue(i)).AsPointFloat();
		}
		return array;
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetLocationDouble(this RectangleRDD rect)
	{
		return new PointDouble2D(rect.X, rect.Y);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetBottomRightDouble(this RectangleRDD rect)
	{
		return new PointDouble2D(rect.Right, rect.Bottom);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetMinPointDouble(this RectangleXYF rect)
	{
		return new PointDouble2D(rect.X, rect.Y);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetMaxPointDouble(this RectangleXYF rect)
	{
		return new PointDouble2D(rect.X + rect.Width, rect.Y + rect.Height);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetSizeDouble(this RectangleRDD rect)
	{
		return new PointDouble2D(rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetSizeAsDouble(this RectangleXYF rect)
	{
		return new PointDouble2D(rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetHalfSizeDouble(this RectangleRDD rect)
	{
		return new PointDouble2D(rect.Width / 2.0, rect.Height / 2.0);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D GetCenterDouble(this RectangleRDD rect)
	{
		// Centre is half the extent added to the near edge: Left 10 with Width 6 gives X 13.
		return new PointDouble2D(rect.Width / 2.0 + rect.Left, rect.Height / 2.0 + rect.Top);
	}

	[DebuggerStepThrough]
	internal static RectangleRD Normalized(this RectangleRD rect)
	{
		// kjldl adjusts rect through its ref parameter, and that adjusted value is what is
		// returned.
		MathRoutines.kjldl(ref rect);
		return rect;
	}

	[DebuggerStepThrough]
	internal static PointFloat GetSize(this RectangleRD rect)
	{
		return new PointFloat(rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetSizeFloat(this RectangleXYF rect)
	{
		return new PointFloat(rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetHalfSize(this RectangleRD rect)
	{
		return new PointFloat(rect.Width / 2f, rect.Height / 2f);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetCenter(this RectangleRD rect)
	{
		// Float counterpart of GetCenterDouble: Top 4 with Height 2 gives Y 5.
		return new PointFloat(rect.Width / 2f + rect.Left, rect.Height / 2f + rect.Top);
	}

	[DebuggerStepThrough]
	internal static double SquaredDistanceDouble(this PointDouble2D point, PointDouble2D other)
	{
		return (other.X - point.X) * (other.X - point.X) + (other.Y - point.Y) * (other.Y - point.Y);
	}

	[DebuggerStepThrough]
	internal static RectangleRDD DeflateDouble(this RectangleRDD rect, double margin)
	{
		// Double-precision form of Deflate with the same Math.Max rule and no narrowing casts.
		double num = Math.Max(margin, margin - rect.Width / 2.0);
		double num2 = Math.Max(margin, margin - rect.Height / 2.0);
		return new RectangleRDD(rect.X + num, rect.Y + num2, rect.Width - 2.0 * num, rect.Height - 2.0 * num2);
	}

	[DebuggerStepThrough]
	internal static RectangleRDD DeflateXYDouble(this RectangleRDD rect, PointDouble2D margin)
	{
		// Per-axis double form of DeflateXY; margin.X insets the sides and margin.Y the top and
		// bottom.
		double num = Math.Max(margin.X, margin.X - rect.Width / 2.0);
		double num2 = Math.Max(margin.Y, margin.Y - rect.Height / 2.0);
		return new RectangleRDD(rect.X + num, rect.Y + num2, rect.Width - 2.0 * num, rect.Height - 2.0 * num2);
	}

	[DebuggerStepThrough]
	internal static RectangleRDD CenterAtDouble(this RectangleRDD rect, PointDouble2D center)
	{
		// Double-precision form of CenterAt: the half size from GetSizeDouble is subtracted from
		// the target centre.
		PointDouble2D pointDouble2D = center - rect.GetSizeDouble() / 2.0;
		rect.X = pointDouble2D.X;
		rect.Y = pointDouble2D.Y;
		return rect;
	}

	[DebuggerStepThrough]
	internal static ChartPointDouble2D ToChartPointDouble2D(this PointDouble2D point)
	{
		return new ChartPointDouble2D(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointDouble2D ToPointDouble2D(this ChartPointDouble2D point)
	{
		return new PointDouble2D(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static ChartPointDouble2D AsChartPointDouble2D(this PointDouble2D point)
	{
		return point.ToChartPointDouble2D();
	}

	[DebuggerStepThrough]
	internal static PointDouble2D AsPointDouble2D(this ChartPointDouble2D point)
	{
		return point.ToPointDouble2D();
	}

	[DebuggerStepThrough]
	internal static List<BlockSeriesBase> ToBlockSeriesList(this List<SampleDataBlockSeries> seriesList)
	{
		// Builds a separate list with its capacity preset to the input count and the items in the
		// same order, so adding to or removing from the result leaves seriesList unchanged. A null
		// seriesList throws at Count.
		List<BlockSeriesBase> list = new List<BlockSeriesBase>(seriesList.Count);
		foreach (SampleDataBlockSeries item in seriesList)
		{
			list.Add(item);
		}
		return list;
	}

	[DebuggerStepThrough]
	internal static List<BlockSeriesBase> ToBlockSeriesList(this List<LiteLineSeries> seriesList)
	{
		// One overload per element type is needed because List<T> is not covariant: a
		// List<LiteLineSeries> cannot be passed where a List<BlockSeriesBase> is expected.
		List<BlockSeriesBase> list = new List<BlockSeriesBase>(seriesList.Count);
		foreach (LiteLineSeries item in seriesList)
		{
			list.Add(item);
		}
		return list;
	}

	[DebuggerStepThrough]
	internal static List<BlockSeriesBase> ToBlockSeriesList(this List<LiteFreeformLineSeries> seriesList)
	{
		List<BlockSeriesBase> list = new List<BlockSeriesBase>(seriesList.Count);
		foreach (LiteFreeformLineSeries item in seriesList)
		{
			list.Add(item);
		}
		return list;
	}

	[DebuggerStepThrough]
	internal static List<BlockSeriesBase> ToBlockSeriesList(this List<DigitalLineSeries> seriesList)
	{
		List<BlockSeriesBase> list = new List<BlockSeriesBase>(seriesList.Count);
		foreach (DigitalLineSeries item in seriesList)
		{
			list.Add(item);
		}
		return list;
	}

	[DebuggerStepThrough]
	internal static void DisposeAndClear<T>(this List<T> items) where T : IDisposable
	{
		// A null list is ignored and null entries are skipped by the ?. call. Items are disposed
		// in list order and the list is cleared only afterwards; if a Dispose throws, the loop
		// stops and the list keeps all its entries.
		if (items == null)
		{
			return;
		}
		foreach (IDisposable item in items)
		{
			item?.Dispose();
		}
		items.Clear();
	}

	[DebuggerStepThrough]
	internal static void DisposeCopyAndClear<T>(this List<T> items) where T : IDisposable
	{
		if (items != null)
		{
			// ToArray snapshots the items first, so a Dispose that adds to or removes from this
			// same list cannot break the loop, which enumerating the List directly would do with
			// InvalidOperationException.
			ConversionExtensions.DisposeAll(items.ToArray());
			items.Clear();
		}
	}

	[DebuggerStepThrough]
	internal static void DisposeAll<T>(this IEnumerable<T> items) where T : IDisposable
	{
		// Works on any sequence and only disposes; unlike DisposeAndClear it leaves the
		// collection's contents alone. Null sequence and null entries are skipped.
		if (items == null)
		{
			return;
		}
		foreach (IDisposable item in items)
		{
			item?.Dispose();
		}
	}

	[DebuggerStepThrough]
	internal static RectangleRD SquareAround(this PointFloat center, float size)
	{
		// Half the size is taken off each coordinate so the point sits in the middle: centre (5,5)
		// with size 4 gives X 3, Y 3, 4x4.
		float num = size / 2f;
		return new RectangleRD(center.X - num, center.Y - num, size, size);
	}

	[DebuggerStepThrough]
	internal static List<PointFloat> IntersectionsAtAngle(this RectangleRD rect, PointFloat point, double angle)
	{
		// kjlcj takes the point and angle first and the rectangle last, the reverse of this
		// method's receiver-first order.
		return MathRoutines.kjlcj(point, angle, rect);
	}

	[DebuggerStepThrough]
	internal static List<PointFloat> IntersectionsInRange(this RectangleRD rect, PointFloat point, double angle, double first, double second)
	{
		// Same argument order as kjlcj, with first and second appended after the rectangle.
		return MathRoutines.kjlci(point, angle, rect, first, second);
	}

	[DebuggerStepThrough]
	internal static List<PointFloat> IntersectionsWithLine(this RectangleRD rect, PointFloat start, PointFloat end)
	{
		// kjlch, unlike the two calls above, takes the rectangle first, followed by the segment
		// ends.
		return MathRoutines.kjlch(rect, start, end);
	}

	[DebuggerStepThrough]
	internal static PointFloat Nearest(this List<PointFloat> points, PointFloat target)
	{
		// An empty list returns target itself. Otherwise a linear scan keeps the point with the
		// lowest dwlms value; the strict < means that of equal values the earliest point stays. A
		// null list throws at Count.
		int count = points.Count;
		PointFloat result = target;
		if (count > 0)
		{
			result = points[0];
			double num = target.dwlms(result);
			for (int i = 1; i < count; i++)
			{
				double num2 = target.dwlms(points[i]);
				if (num2 < num)
				{
					num = num2;
					result = points[i];
				}
			}
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static Vector3 NormalizedVector3(this Vector3 vector)
	{
		// SharpDX Vector3 is a struct passed by value, so Normalize changes only this copy and the
		// caller's vector stays as it was.
		vector.Normalize();
		return vector;
	}

	[DebuggerStepThrough]
	internal static Vector4 NormalizedVector4(this Vector4 vector)
	{
		vector.Normalize();
		return vector;
	}

	[DebuggerStepThrough]
	internal static Vector3 ToNormalizedVector3(this Vector4 vector)
	{
		// The explicit cast keeps X, Y and Z and drops W, so W has no part in the length:
		// (3,4,0,9) becomes (0.6,0.8,0).
		Vector3 result = (Vector3)vector;
		result.Normalize();
		return result;
	}

	[DebuggerStepThrough]
	internal static double AngleDegreesTo(this Vector3 vector, Vector3 other)
	{
		// Chains AngleRadiansTo, so both methods report the same angle in different units.
		return vector.AngleRadiansTo(other).RadToDeg();
	}

	[DebuggerStepThrough]
	internal static double AngleRadiansTo(this Vector3 vector, Vector3 other)
	{
		return MathRoutines.kjldu(vector, other);
	}

	[DebuggerStepThrough]
	internal static bool MatchesDirection(this Vector3 vector, Vector3 other)
	{
		return MathRoutines.kjldv(vector, other);
	}

	[DebuggerStepThrough]
	internal static Vector3 CombineWith(this Vector3 vector, Vector3 other)
	{
		return MathRoutines.kjldp(vector, other);
	}

	[DebuggerStepThrough]
	internal static bool IsAvailable(this LightningChart chart, bool unused = false)
	{
		// Returns true for any non-null chart.
		return chart != null;
	}

	[DebuggerStepThrough]
	internal static void DisposeIfNotNull(this IDisposable disposable)
	{
		disposable?.Dispose();
	}

	[DebuggerStepThrough]
	internal static LinePattern ToRenderLinePattern(this LinePattern pattern)
	{
		// Both the parameter and the result are the RenderingDefinitions LinePattern alias, so the
		// cast hands back the same value; ToLinePattern below does the same.
		return (LinePattern)pattern;
	}

	[DebuggerStepThrough]
	internal static LinePattern ToLinePattern(this LinePattern pattern)
	{
		return (LinePattern)pattern;
	}

	[DebuggerStepThrough]
	internal static int ToIndex(this tcxat value)
	{
		// pipvd maps to 0 and every other value to 1, so the result always indexes a two-element
		// array within range.
		if (value == tcxat.pipvd)
		{
			return 0;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static int ToNonZeroFlag(this tcxat value)
	{
		// Compares with the underlying zero rather than a named member; any nonzero value gives 1.
		if (value != 0)
		{
			return 1;
		}
		return 0;
	}

	[DebuggerStepThrough]
	internal static tcxat Toggle(this tcxat value)
	{
		// pipvd becomes pipvc and any other value becomes pipvd, so two calls give back the input
		// only when it is pipvd or pipvc.
		if (value == tcxat.pipvd)
		{
			return tcxat.pipvc;
		}
		return tcxat.pipvd;
	}

	[DebuggerStepThrough]
	internal static PointFloat PointIntXYToPointFloat(this PointIntXY point)
	{
		return new PointFloat(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static void IncrementCounter(this LightningChart chart)
	{
		// A null chart is ignored. The ++ is not atomic, so increments from several threads at
		// once can be lost; DecrementCounter undoes one call.
		if (chart != null)
		{
			++chart.globalTouchFrameCnt;
		}
	}

	[DebuggerStepThrough]
	internal static void DecrementCounter(this LightningChart chart)
	{
		if (chart != null)
		{
			--chart.globalTouchFrameCnt;
		}
	}

	[DebuggerStepThrough]
	internal static bool ContainsValue<T>(this T[] items, T value) where T : IComparable
	{
		// Linear search that tests with value.Equals rather than CompareTo; a null value throws
		// when Equals is called on it, and a null items array throws in the foreach.
		foreach (T other in items)
		{
			if (value.Equals(other))
			{
				return true;
			}
		}
		return false;
	}

	[DebuggerStepThrough]
	internal static void ReleaseResource(this LightningChart chart, ref int handle)
	{
		// A negative handle counts as already released; mcrii runs only for a non-negative handle
		// with chart and chart.m_rd both present. handle becomes -1 in every case, so a second
		// call with the same variable does nothing.
		if (0 <= handle && chart != null && chart.m_rd != null)
		{
			chart.m_rd.mcrii(handle);
		}
		handle = -1;
	}

	[DebuggerStepThrough]
	internal static bool HasDuplicates<T>(this List<T> items)
	{
		// Tests each pair once with Equals, quadratic in the count: 4 items take up to 6
		// comparisons (3+2+1). Lists of zero or one item return false because the outer loop never
		// runs; a null item at position i throws on Equals.
		for (int i = 0; i < items.Count - 1; i++)
		{
			for (int j = i + 1; j < items.Count; j++)
			{
				if (items[i].Equals(items[j]))
				{
					return true;
				}
			}
		}
		return false;
	}

	[DebuggerStepThrough]
	internal static SurfaceWireframeType3D ToWireframeType3D(this SurfaceWireframeType wireframeType)
	{
		// Members map by name, DotsPaletted going to DotsPalettedByValue; any unmatched value
		// falls back to None.
		return wireframeType switch
		{
			SurfaceWireframeType.Dots => SurfaceWireframeType3D.Dots, 
			SurfaceWireframeType.DotsPaletted => SurfaceWireframeType3D.DotsPalettedByValue, 
			SurfaceWireframeType.DotsSourcePointColored => SurfaceWireframeType3D.DotsSourcePointColored, 
			SurfaceWireframeType.None => SurfaceWireframeType3D.None, 
			SurfaceWireframeType.Wireframe => SurfaceWireframeType3D.Wireframe, 
			SurfaceWireframeType.WireframePalettedByValue => SurfaceWireframeType3D.WireframePalettedByValue, 
			SurfaceWireframeType.WireframeSourcePointColored => SurfaceWireframeType3D.WireframeSourcePointColored, 
			_ => SurfaceWireframeType3D.None, 
		};
	}

	[DebuggerStepThrough]
	internal static PointFloat VectorToPointFloat(this Vector2 vector)
	{
		return new PointFloat(vector.X, vector.Y);
	}

	[DebuggerStepThrough]
	internal static double ToFactor(this Alignment alignment)
	{
		// Center gives 0.5, Near 1.0, and every other value, Far included, 0.0.
		return alignment switch
		{
			Alignment.Center => 0.5, 
			Alignment.Near => 1.0, 
			_ => 0.0, 
		};
	}

	[DebuggerStepThrough]
	internal static double ToFactor(this YAxisTitleAlignmentHorizontal alignment)
	{
		// Goes through the numeric cast in ToAlignment, then the same factor table.
		return alignment.ToAlignment().ToFactor();
	}

	[DebuggerStepThrough]
	internal static double ToFactor(this AlignmentHorizontal alignment)
	{
		// Left ends at 1.0, Center at 0.5 and Right at 0.0, through the Near/Center/Far mapping
		// below.
		return alignment.ToAlignment().ToFactor();
	}

	[DebuggerStepThrough]
	internal static Alignment ToAlignment(this YAxisTitleAlignmentHorizontal alignment)
	{
		// Plain numeric cast: each member maps to the Alignment with the same underlying value, so
		// the two enums must keep matching numbers.
		return (Alignment)alignment;
	}

	[DebuggerStepThrough]
	internal static Alignment ToAlignment(this AlignmentHorizontal alignment)
	{
		// Left maps to Near and Right to Far. An unlisted value calls Debugger.Break and is then
		// returned as a numeric cast.
		return alignment switch
		{
			AlignmentHorizontal.Left => Alignment.Near, 
			AlignmentHorizontal.Center => Alignment.Center, 
			AlignmentHorizontal.Right => Alignment.Far, 
			_ => ((Func<Alignment>)delegate
			{
				Debugger.Break();
				return (Alignment)alignment;
			})(), 
		};
	}

	[DebuggerStepThrough]
	internal static Alignment ToAlignment(this AlignmentVertical alignment)
	{
		// Top maps to Far and Bottom to Near, so through ToFactor Top gives 0.0 and Bottom 1.0;
		// unlisted values break into the debugger and pass through by numeric cast.
		return alignment switch
		{
			AlignmentVertical.Top => Alignment.Far, 
			AlignmentVertical.Center => Alignment.Center, 
			AlignmentVertical.Bottom => Alignment.Near, 
			_ => ((Func<Alignment>)delegate
			{
				Debugger.Break();
				return (Alignment)alignment;
			})(), 
		};
	}

	[DebuggerStepThrough]
	internal static YAxisTitleAlignmentHorizontal ToTitleAlignment(this Alignment alignment)
	{
		// Reverse of the numeric cast in ToAlignment(YAxisTitleAlignmentHorizontal), so a round
		// trip gives back the same value.
		return (YAxisTitleAlignmentHorizontal)alignment;
	}

	[DebuggerStepThrough]
	internal static double ToFullTurns(this double radians)
	{
		// Divides by 2π with no wrapping: π gives 0.5, 3π gives 1.5 and negative angles give
		// negative turns.
		return radians / 6.2831853071795862;
	}

	[DebuggerStepThrough]
	internal static void DisposeItems(this object[] items)
	{
		// A null array is ignored; the is test is false for null and for non-disposable objects,
		// so only IDisposable entries are disposed, in array order.
		if (items == null)
		{
			return;
		}
		for (int i = 0; i < items.Length; i++)
		{
			object obj = items[i];
			if (obj is IDisposable)
			{
				(obj as IDisposable).Dispose();
			}
		}
	}

	[DebuggerStepThrough]
	internal static void FreeAllDrawData<T>(this IList<T> items) where T : IDDContainer
	{
		// A null list is ignored; FreeDrawData runs on each item in order, and a null element
		// makes that call throw.
		if (items == null)
		{
			return;
		}
		foreach (T item in items)
		{
			((IDDContainer)item).FreeDrawData();
		}
	}

	[DebuggerStepThrough]
	internal static bool SamePosition(this SeriesPoint point, SeriesPoint other)
	{
		// Exact equality with no tolerance; with floating-point coordinates a NaN makes the result
		// false even against the same point.
		if (point.X == other.X)
		{
			return point.Y == other.Y;
		}
		return false;
	}

	[DebuggerStepThrough]
	internal static bool SamePoint(this ChartPointDouble2D point, ChartPointDouble2D other)
	{
		if (point.X == other.X)
		{
			return point.Y == other.Y;
		}
		return false;
	}

	[DebuggerStepThrough]
	internal static double SeriesSquaredDistance(this SeriesPoint point, SeriesPoint other)
	{
		// Squared distance with no root, so it only suits comparisons: (1,1) to (4,5) gives 25.
		return Math.Pow(point.X - other.X, 2.0) + Math.Pow(point.Y - other.Y, 2.0);
	}

	[DebuggerStepThrough]
	internal static double ChartSquaredDistance(this ChartPointDouble2D point, ChartPointDouble2D other)
	{
		return Math.Pow(point.X - other.X, 2.0) + Math.Pow(point.Y - other.Y, 2.0);
	}

	[DebuggerStepThrough]
	internal static T[] ToTypedArray<T>(this IList list)
	{
		if (list == null)
		{
			return new T[0];
		}
		int count = list.Count;
		T[] result = new T[count];
		// Exactly 1,000,000 items still copy on one thread; larger lists are split by Parallel.For
		// with tcwnw.ctisa as its ParallelOptions. Each index is written by exactly one iteration,
		// so the threads never write the same slot.
		if (count <= 1000000)
		{
			for (int i = 0; i < count; i++)
			{
				result[i] = (T)(dynamic)list[i];
			}
		}
		else
		{
			Parallel.For(0, count, tcwnw.ctisa, i =>
			{
				result[i] = (T)(dynamic)list[i];
			});
		}
		return result;
	}

	[DebuggerStepThrough]
	internal static bool IsCompatibleWith(this RendererDeviceType deviceType, RendererDeviceType other)
	{
		// Automatic, Direct3DD9 and None accept any type except None; the rest accept only an
		// identical type. Automatic against OpenGL2 is true while OpenGL2 against Automatic is
		// false, so argument order matters. Values outside the listed members throw
		// ArgumentException.
		switch (deviceType)
		{
		case RendererDeviceType.Automatic:
		case RendererDeviceType.Direct3DD9:
		case RendererDeviceType.None:
			return other != RendererDeviceType.None;
		case RendererDeviceType.Custom:
		case RendererDeviceType.Direct2D1:
		case RendererDeviceType.Direct3D11:
		case RendererDeviceType.Direct3D11_1:
		case RendererDeviceType.OpenGL2:
			return other == deviceType;
		default:
			throw new ArgumentException(tcxcn.pwimw(2796));
		}
	}

	[DebuggerStepThrough]
	internal static EngineWarning[] ToWarningArray(this List<EngineWarning> warnings)
	{
		// A null list yields an empty array; otherwise elements are copied in order into an array
		// of exactly Count entries.
		if (warnings == null)
		{
			return new EngineWarning[0];
		}
		int count = warnings.Count;
		EngineWarning[] array = new EngineWarning[count];
		for (int i = 0; i < count; i++)
		{
			array[i] = warnings[i];
		}
		return array;
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.EngineInitSettings ToRenderOptions(this RenderOptionsCommon options)
	{
		// fontQuality is a numeric enum cast, so the two quality enums must share values; the
		// other settings are copied as they are.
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

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.ShadeMode ToRenderShadeMode(this ShadeMode shadeMode)
	{
		// Flat stays Flat; Gouraud and every other value become Gouraud.
		switch (shadeMode)
		{
		case ShadeMode.Flat:
			return ElvaRo.RenderingDefinitions.ShadeMode.Flat;
		case ShadeMode.Gouraud:
		default:
			return ElvaRo.RenderingDefinitions.ShadeMode.Gouraud;
		}
	}

	[DebuggerStepThrough]
	internal static PointFloat3D ToPointFloat3D(this PointFloat3DWithIndex point)
	{
		return new PointFloat3D(point.X, point.Y, point.Z);
	}

	[DebuggerStepThrough]
	internal static PointFloat3D VectorToPointFloat3D(this Vector3 vector)
	{
		return new PointFloat3D(vector.X, vector.Y, vector.Z);
	}

	[DebuggerStepThrough]
	internal static PointFloat3D PointDouble3DToPointFloat3D(this PointDouble3D point)
	{
		// Each double coordinate is narrowed to float, losing precision beyond about seven
		// significant digits.
		return new PointFloat3D((float)point.X, (float)point.Y, (float)point.Z);
	}

	[DebuggerStepThrough]
	internal static PointFloat3D CoordToPointFloat3D(this CoordXYZ coord)
	{
		return new PointFloat3D(coord.X, coord.Y, coord.Z);
	}

	[DebuggerStepThrough]
	internal static Vector3 ToVector3(this PointFloat3D point)
	{
		return new Vector3(point.X, point.Y, point.Z);
	}

	[DebuggerStepThrough]
	internal static Vector2 ToVector2(this PointFloat point)
	{
		return new Vector2(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static SharedFont CloneFontInfo(this SharedFont font)
	{
		// Family, size, style, weight and height go through the constructor and Strikeout and
		// Underline are set after it, so the copy carries all seven fields MatchesFontInfo
		// compares. A null font throws.
		return new SharedFont(font.Family, font.Size, font.Style, font.Weight, font.Height)
		{
			Strikeout = font.Strikeout,
			Underline = font.Underline
		};
	}

	[DebuggerStepThrough]
	internal static bool MatchesFontInfo(this SharedFont font, SharedFont other)
	{
		if (font == null && other == null)
		{
			return true;
		}
		if (font == null && other != null)
		{
			return true;
		}
		if (font != null && other == null)
		{
			return true;
		}
		// Family is compared with string.Equals, which is ordinal and case-sensitive; the other
		// six fields use ==.
		return string.Equals(font.Family, other.Family) && font.Height == other.Height && font.Size == other.Size && font.Strikeout == other.Strikeout && other.Style == font.Style && other.Underline == font.Underline && other.Weight == font.Weight;
	}

	[DebuggerStepThrough]
	internal static PointIntXY ToPointIntXY(this PointFloatXY point)
	{
		// The int casts truncate toward zero: 2.7 becomes 2 and -2.7 becomes -2.
		return new PointIntXY((int)point.X, (int)point.Y);
	}

	[DebuggerStepThrough]
	internal static PointIntXY CoordToPointIntXY(this CoordXY coord)
	{
		// Truncates like ToPointIntXY, so (3.9, -0.5) becomes (3, 0).
		return new PointIntXY((int)coord.X, (int)coord.Y);
	}

	[DebuggerStepThrough]
	internal static Vector3 FloatXYZToVector3(this PointFloatXYZ point)
	{
		return new Vector3(point.m_fX, point.m_fY, point.m_fZ);
	}

	[DebuggerStepThrough]
	internal static Vector3 DoubleXYZToVector3(this PointDoubleXYZ point)
	{
		return new Vector3((float)point.m_dX, (float)point.m_dY, (float)point.m_dZ);
	}

	[DebuggerStepThrough]
	internal static Vector2 PointIntToVector2(this PointInt point)
	{
		return new Vector2(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static Double2 PointIntToDouble2(this PointInt point)
	{
		return new Double2(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static PointInt ToPointInt(this Double2 value, gtaww rounding)
	{
		// The default gtaww value truncates toward zero; gtaww.jqcpg uses Math.Round, whose
		// default rounds halves to even: 2.5 gives 2, 3.5 gives 4, -1.7 gives -2. Any other value
		// throws NotImplementedException.
		if (rounding == default(gtaww))
		{
			return new PointInt((int)value.X, (int)value.Y);
		}
		if (rounding == gtaww.jqcpg)
		{
			return new PointInt((int)Math.Round(value.X), (int)Math.Round(value.Y));
		}
		throw new NotImplementedException(tcxcn.pwimw(2934));
	}

	[DebuggerStepThrough]
	internal static Vector2 Double2ToVector2(this Double2 value)
	{
		return new Vector2((float)value.X, (float)value.Y);
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.PointShapeData ToRenderPointStyle(this PointShapeStyle shapeStyle)
	{
		// Doubles are narrowed to float, colours are stored as ToArgb ints, and the enum fields
		// are numeric casts, so each source and target enum must keep matching values.
		ElvaRo.RenderingDefinitions.PointShapeData style = new ElvaRo.RenderingDefinitions.PointShapeData
		{
			wrnxe = (float)shapeStyle.m_dAngle,
			wrnwu = shapeStyle.m_bAntialiasing,
			wrnxg = (float)shapeStyle.m_dBodyThickness,
			wrnxc = (float)shapeStyle.m_dBorderWidth,
			wrnwx = shapeStyle.m_color1.ToArgb(),
			wrnwy = shapeStyle.m_color2.ToArgb(),
			wrnwz = shapeStyle.m_color3.ToArgb(),
			wrnxf = shapeStyle.m_colorBitmapImageTint.ToArgb(),
			wrnxd = shapeStyle.m_colorBorder.ToArgb(),
			wrnxb = (tcwsx)shapeStyle.m_enumLinearGradientDirection,
			wrnxa = (GradientFillPoint)shapeStyle.m_enumGradientFill,
			wrnww = (float)shapeStyle.m_dHeight,
			wrnws = (NibShapeStyle)shapeStyle.m_enumShape,
			wrnwt = shapeStyle.nvjej,
			wrnwv = (float)shapeStyle.m_dWidth
		};
		// style.textureID is read from the value the initializer just built; only when image size
		// is requested and it is non-negative are width and height replaced by natkx and natky.
		if (shapeStyle.m_bUseImageSize && style.textureID >= 0)
		{
			style.width = shapeStyle.natkx;
			style.height = shapeStyle.natky;
		}
		return style;
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.PointShapeData PointStyle3DToRenderStyle(this PointStyle3D pointStyle)
	{
		// When m_shape2D is null the 2D fields keep their default values; the 3D fields below are
		// written in both cases. Size3D stays at its default when m_size is null.
		ElvaRo.RenderingDefinitions.PointShapeData style = default(ElvaRo.RenderingDefinitions.PointShapeData);
		if (pointStyle.m_shape2D != null)
		{
			style = pointStyle.m_shape2D.ToRenderPointStyle();
		}
		style.DetailLevel = pointStyle.m_iDetailLevel;
		style.Shape3D = (gtarq)pointStyle.m_shape;
		style.ShapeType = (gtarx)pointStyle.m_shapeType;
		if (pointStyle.m_size != null)
		{
			style.Size3D = new SizeFloat3D((float)pointStyle.m_size.m_dWidth, (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);
		}
		style.RotateX = pointStyle.m_rotation.m_dX;
		style.RotateY = pointStyle.m_rotation.m_dY;
		style.RotateZ = pointStyle.m_rotation.m_dZ;
		return style;
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.PointShapeData BasicStyle3DToRenderStyle(this PointStyleBasic3D pointStyle)
	{
		// Has no 2D part: only the 3D fields are filled, and ShapeType is always gtarx.ssmaj.
		ElvaRo.RenderingDefinitions.PointShapeData style = default(ElvaRo.RenderingDefinitions.PointShapeData);
		style.DetailLevel = pointStyle.m_iDetailLevel;
		style.Shape3D = (gtarq)pointStyle.m_shape;
		style.ShapeType = gtarx.ssmaj;
		if (pointStyle.m_size != null)
		{
			style.Size3D = new SizeFloat3D((float)pointStyle.m_size.m_dWidth, (float)pointStyle.m_size.m_dHeight, (float)pointStyle.m_size.m_dDepth);
		}
		style.RotateX = pointStyle.m_rotation.m_dX;
		style.RotateY = pointStyle.m_rotation.m_dY;
		style.RotateZ = pointStyle.m_rotation.m_dZ;
		return style;
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.PointShapeData ShapeDataToRenderStyle(this ElvaRo.WinForms.Charting.MarkerSymbolData shapeData, NibShapeStyle shape, int imageIndex)
	{
		// Fills the same fields as ToRenderPointStyle, but from MarkerSymbolData with the shape
		// and image index taken from the arguments; no image-size override is applied here.
		return new ElvaRo.RenderingDefinitions.PointShapeData
		{
			wrnxe = (float)shapeData.qmguu,
			wrnwu = shapeData.qmgvg,
			wrnxg = (float)shapeData.qmgvh,
			wrnxc = (float)shapeData.qmgux,
			wrnwx = shapeData.qmguo.ToArgb(),
			wrnwy = shapeData.qmgup.ToArgb(),
			wrnwz = shapeData.qmguq.ToArgb(),
			wrnxf = shapeData.qmgvd.ToArgb(),
			wrnxd = shapeData.qmguy.ToArgb(),
			wrnxb = (tcwsx)shapeData.qmguv,
			wrnxa = (GradientFillPoint)shapeData.qmguw,
			wrnww = (float)shapeData.m_dHeight,
			wrnws = shape,
			wrnwt = imageIndex,
			wrnwv = (float)shapeData.m_dWidth
		};
	}

	[DebuggerStepThrough]
	internal static bool IsZeroPadding(Padding padding)
	{
		// True only when all four sides are 0. This is not an extension method, so it is called
		// through the class name.
		if (padding.Left == 0 && padding.Right == 0 && padding.Top == 0)
		{
			return padding.Bottom == 0;
		}
		return false;
	}

	[DebuggerStepThrough]
	internal static Vector3 ChartPointToVector3(this ChartPointFloat3D point)
	{
		return new Vector3(point.X, point.Y, point.Z);
	}

	[DebuggerStepThrough]
	internal static PointFloat GetTotalPadding(this Padding padding)
	{
		// X holds the horizontal total and Y the vertical: Left 2, Right 3, Top 1, Bottom 4 gives
		// (5,5).
		return new PointFloat((float)padding.Left + (float)padding.Right, (float)padding.Top + (float)padding.Bottom);
	}

	[DebuggerStepThrough]
	internal static float GetAspectRatio(this RectangleRD rect)
	{
		// Float division does not throw: a zero Height gives infinity, or NaN when Width is also
		// zero.
		return rect.Width / rect.Height;
	}

	[DebuggerStepThrough]
	internal static LegendBoxPositionXY ToLegendBoxPositionXY(this LegendBoxPosition position)
	{
		// Graph* positions map to the matching Segment* members and the rest by name; unmatched
		// values fall back to Manual.
		return position switch
		{
			LegendBoxPosition.BottomCenter => LegendBoxPositionXY.BottomCenter, 
			LegendBoxPosition.BottomLeft => LegendBoxPositionXY.BottomLeft, 
			LegendBoxPosition.BottomRight => LegendBoxPositionXY.BottomRight, 
			LegendBoxPosition.GraphBottomCenter => LegendBoxPositionXY.SegmentBottomCenter, 
			LegendBoxPosition.GraphBottomLeft => LegendBoxPositionXY.SegmentBottomLeft, 
			LegendBoxPosition.GraphBottomRight => LegendBoxPositionXY.SegmentBottomRight, 
			LegendBoxPosition.GraphLeftMarginCenter => LegendBoxPositionXY.SegmentLeftMarginCenter, 
			LegendBoxPosition.GraphRightMarginCenter => LegendBoxPositionXY.SegmentRightMarginCenter, 
			LegendBoxPosition.GraphTopCenter => LegendBoxPositionXY.SegmentTopCenter, 
			LegendBoxPosition.GraphTopLeft => LegendBoxPositionXY.SegmentTopLeft, 
			LegendBoxPosition.GraphTopRight => LegendBoxPositionXY.SegmentTopRight, 
			LegendBoxPosition.LeftCenter => LegendBoxPositionXY.LeftCenter, 
			LegendBoxPosition.Manual => LegendBoxPositionXY.Manual, 
			LegendBoxPosition.RightCenter => LegendBoxPositionXY.RightCenter, 
			LegendBoxPosition.TopCenter => LegendBoxPositionXY.TopCenter, 
			LegendBoxPosition.TopLeft => LegendBoxPositionXY.TopLeft, 
			LegendBoxPosition.TopRight => LegendBoxPositionXY.TopRight, 
			_ => LegendBoxPositionXY.Manual, 
		};
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.BitmapSaveFormat ToRenderImageFormat(this TargetImageFormat format)
	{
		// Emf calls Debugger.Break and then gives Wmf, Svg breaks and gives Png; unmatched values
		// fall back to Bmp.
		return format switch
		{
			TargetImageFormat.Bmp => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp, 
			TargetImageFormat.Gif => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Gif, 
			TargetImageFormat.Jpg => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Jpg, 
			TargetImageFormat.Png => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png, 
			TargetImageFormat.Tif => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Tif, 
			TargetImageFormat.Emf => ((Func<ElvaRo.RenderingDefinitions.BitmapSaveFormat>)delegate
			{
				Debugger.Break();
				return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Wmf;
			})(), 
			TargetImageFormat.Svg => ((Func<ElvaRo.RenderingDefinitions.BitmapSaveFormat>)delegate
			{
				Debugger.Break();
				return ElvaRo.RenderingDefinitions.BitmapSaveFormat.Png;
			})(), 
			TargetImageFormat.Wmf => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Wmf, 
			_ => ElvaRo.RenderingDefinitions.BitmapSaveFormat.Bmp, 
		};
	}

	[DebuggerStepThrough]
	internal static ElvaRo.WinForms.Charting.MarkerSymbolData ToShapeData(this PointShapeStyle shapeStyle)
	{
		// Starts from a new instance, so CopyToShapeData's null check never fires on this path.
		ElvaRo.WinForms.Charting.MarkerSymbolData shapeData = new ElvaRo.WinForms.Charting.MarkerSymbolData();
		shapeStyle.CopyToShapeData(ref shapeData);
		return shapeData;
	}

	[DebuggerStepThrough]
	internal static void CopyToShapeData(this PointShapeStyle shapeStyle, ref ElvaRo.WinForms.Charting.MarkerSymbolData shapeData)
	{
		// Through ref, a null shapeData is replaced by a new instance the caller then sees, while
		// a non-null one is filled in place. Both the plain colours and their UI variants are
		// copied.
		if (shapeData == null)
		{
			shapeData = new ElvaRo.WinForms.Charting.MarkerSymbolData();
		}
		shapeData.qmgvg = shapeStyle.m_bAntialiasing;
		shapeData.m_bitmapImage = shapeStyle.nvjek;
		shapeData.m_iBitmapAlphaLevel = shapeStyle.m_iBitmapAlphaLevel;
		shapeData.qmgvf = shapeStyle.m_bUseImageSize;
		shapeData.qmguo = shapeStyle.m_color1;
		shapeData.qmgur = shapeStyle.m_color1UI;
		shapeData.qmgup = shapeStyle.m_color2;
		shapeData.qmgus = shapeStyle.m_color2UI;
		shapeData.qmguq = shapeStyle.m_color3;
		shapeData.qmgut = shapeStyle.m_color3UI;
		shapeData.qmgvd = shapeStyle.m_colorBitmapImageTint;
		shapeData.qmgve = shapeStyle.m_colorBitmapImageTintUI;
		shapeData.qmguy = shapeStyle.m_colorBorder;
		shapeData.qmguz = shapeStyle.m_colorBorderUI;
		shapeData.qmguw = shapeStyle.m_enumGradientFill;
		shapeData.qmguv = shapeStyle.m_enumLinearGradientDirection;
		shapeData.qmgva = shapeStyle.m_enumShape;
		shapeData.qmguu = shapeStyle.m_dAngle;
		shapeData.qmgvh = shapeStyle.m_dBodyThickness;
		shapeData.qmgux = shapeStyle.m_dBorderWidth;
		shapeData.m_dHeight = shapeStyle.m_dHeight;
		shapeData.m_dWidth = shapeStyle.m_dWidth;
		shapeData.qmgvi = shapeStyle.natkx;
		shapeData.qmgvj = shapeStyle.natky;
	}

	[DebuggerStepThrough]
	internal static int PackBytes(this int[] bytes)
	{
		// Exactly four entries are required, with entry 0 in the lowest byte: {1,2,3,4} gives
		// 0x04030201. Entries are not masked, so {0x1FF,0,0,0} spills into the second byte, and a
		// top entry of 128 or more makes the result negative.
		if (bytes.Length != 4)
		{
			throw new ArgumentException(tcxcn.pwimw(2970));
		}
		return bytes[0] | (bytes[1] << 8) | (bytes[2] << 16) | (bytes[3] << 24);
	}

	[DebuggerStepThrough]
	internal static int[] UnpackBytes(this int value)
	{
		// Each byte is shifted down and masked to 0..255, so negative ints unpack too: 0x04030201
		// gives {1,2,3,4}, the inverse of PackBytes.
		return new int[4]
		{
			(byte)(value & 0xFF),
			(byte)((value >> 8) & 0xFF),
			(byte)((value >> 16) & 0xFF),
			(byte)((value >> 24) & 0xFF)
		};
	}

	[DebuggerStepThrough]
	internal static int BlendBytes(this int from, int to, double percent)
	{
		int[] array = from.UnpackBytes();
		int[] array2 = to.UnpackBytes();
		for (int i = 0; i < 4; i++)
		{
			// Each byte moves percent per cent of the way from from toward to, truncated toward
			// zero: 100 to 200 at 25 gives 125, and 200 to 100 at 25 gives 175. Percent 0 returns
			// from and 100 returns to; values outside 0..100 can leave the 0..255 range, and
			// PackBytes then spills them into neighbouring bytes.
			array2[i] = array[i] + (int)(percent * (double)(array2[i] - array[i]) / 100.0);
		}
		return array2.PackBytes();
	}

	[DebuggerStepThrough]
	internal static MessageBoxButtons ToMessageBoxButtons(this ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon buttons)
	{
		// Members map by name; any unmatched value gives OK.
		return buttons switch
		{
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.OK => MessageBoxButtons.OK, 
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.OKCancel => MessageBoxButtons.OKCancel, 
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.AbortRetryIgnore => MessageBoxButtons.AbortRetryIgnore, 
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.YesNoCancel => MessageBoxButtons.YesNoCancel, 
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.YesNo => MessageBoxButtons.YesNo, 
			ElvaRo.Common.InternalEnums.MessageBoxButtonsCommon.RetryCancel => MessageBoxButtons.RetryCancel, 
			_ => MessageBoxButtons.OK, 
		};
	}

	[DebuggerStepThrough]
	internal static MessageBoxIcon ToMessageBoxIcon(this ElvaRo.Common.InternalEnums.MessageBoxIconCommon icon)
	{
		// Members map by name; any unmatched value gives None.
		return icon switch
		{
			ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Asterisk => MessageBoxIcon.Asterisk, 
			ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Hand => MessageBoxIcon.Hand, 
			ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Exclamation => MessageBoxIcon.Exclamation, 
			ElvaRo.Common.InternalEnums.MessageBoxIconCommon.None => MessageBoxIcon.None, 
			ElvaRo.Common.InternalEnums.MessageBoxIconCommon.Question => MessageBoxIcon.Question, 
			_ => MessageBoxIcon.None, 
		};
	}

	[DebuggerStepThrough]
	internal static ElvaRo.Common.InternalEnums.DialogResultCommon ToDialogAnswer(this DialogResult result)
	{
		// Members map by name; any unmatched value gives None.
		return result switch
		{
			DialogResult.Abort => ElvaRo.Common.InternalEnums.DialogResultCommon.Abort, 
			DialogResult.Cancel => ElvaRo.Common.InternalEnums.DialogResultCommon.Cancel, 
			DialogResult.Ignore => ElvaRo.Common.InternalEnums.DialogResultCommon.Ignore, 
			DialogResult.No => ElvaRo.Common.InternalEnums.DialogResultCommon.No, 
			DialogResult.None => ElvaRo.Common.InternalEnums.DialogResultCommon.None, 
			DialogResult.OK => ElvaRo.Common.InternalEnums.DialogResultCommon.OK, 
			DialogResult.Retry => ElvaRo.Common.InternalEnums.DialogResultCommon.Retry, 
			DialogResult.Yes => ElvaRo.Common.InternalEnums.DialogResultCommon.Yes, 
			_ => ElvaRo.Common.InternalEnums.DialogResultCommon.None, 
		};
	}

	[DebuggerStepThrough]
	internal static ElvaRo.Common.InternalEnums.ModKeys ToModifierFlags(this InputModifierKeys modifiers)
	{
		// Each WPF modifier present adds its own flag, so Alt plus Shift gives Alt | Shift, and
		// none gives None.
		ElvaRo.Common.InternalEnums.ModKeys flags = ElvaRo.Common.InternalEnums.ModKeys.None;
		if (modifiers.HasFlag(InputModifierKeys.Alt))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Alt;
		}
		if (modifiers.HasFlag(InputModifierKeys.Control))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Control;
		}
		if (modifiers.HasFlag(InputModifierKeys.Shift))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Shift;
		}
		if (modifiers.HasFlag(InputModifierKeys.Windows))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Windows;
		}
		return flags;
	}

	[DebuggerStepThrough]
	internal static gtawz ToChartKey(this InputKey key)
	{
		// Left and right variants of Alt, Ctrl and Shift map to the same gtawz member; keys not
		// listed give gtawz.bdpxu.
		switch (key)
		{
		case InputKey.G:
			return gtawz.udemh;
		case InputKey.X:
			return gtawz.udemi;
		case InputKey.Y:
			return gtawz.udemj;
		case InputKey.Left:
			return gtawz.udemk;
		case InputKey.Right:
			return gtawz.udeml;
		case InputKey.PageDown:
			return gtawz.udemo;
		case InputKey.PageUp:
			return gtawz.udemp;
		case InputKey.Up:
			return gtawz.udemm;
		case InputKey.Down:
			return gtawz.udemn;
		case InputKey.LeftAlt:
			return gtawz.udems;
		case InputKey.LeftCtrl:
			return gtawz.udemt;
		case InputKey.LeftShift:
			return gtawz.udemu;
		case InputKey.RightAlt:
			return gtawz.udems;
		case InputKey.RightCtrl:
			return gtawz.udemt;
		case InputKey.RightShift:
			return gtawz.udemu;
		case InputKey.F1:
			return gtawz.bdpyp;
		case InputKey.F2:
			return gtawz.bdpyq;
		case InputKey.F3:
			return gtawz.bdpyr;
		case InputKey.F4:
			return gtawz.bdpys;
		case InputKey.F5:
			return gtawz.bdpyt;
		case InputKey.F6:
			return gtawz.bdpyu;
		case InputKey.F7:
			return gtawz.bdpyv;
		case InputKey.F8:
			return gtawz.bdpyw;
		case InputKey.F9:
			return gtawz.bdpyx;
		case InputKey.F10:
			return gtawz.bdpyy;
		case InputKey.F11:
			return gtawz.bdpyz;
		case InputKey.F12:
			return gtawz.bdpza;
		case InputKey.System:
			return gtawz.udemr;
		default:
			return gtawz.bdpxu;
		}
	}

	[DebuggerStepThrough]
	internal static ElvaRo.RenderingDefinitions.IBitmapData ToRenderImage(this Image image)
	{
		// The Bitmap cast throws InvalidCastException for any other Image subclass, such as a
		// Metafile.
		return new ElvaRo.RenderingEngine.BitmapDataWinForms((Bitmap)image);
	}

	[DebuggerStepThrough]
	internal static Rectangle ToRectangle(this RectangleRD rect)
	{
		// Each value is truncated toward zero, so X 1.9 and Width 2.9 become 1 and 2.
		return new Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
	}

	[DebuggerStepThrough]
	internal static RectangleRD ToRectangleRD(this RectangleF rect)
	{
		return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static UserInteractiveDeviceButton ToDeviceButton(this MouseButtons buttons)
	{
		// Each WinForms button bit is tested on its own and mapped to 1, 2, 4, 8 or 16, so Left
		// plus Right gives 3.
		bool left = (buttons & MouseButtons.Left) == MouseButtons.Left;
		bool right = (buttons & MouseButtons.Right) == MouseButtons.Right;
		bool middle = (buttons & MouseButtons.Middle) == MouseButtons.Middle;
		bool xButton1 = (buttons & MouseButtons.XButton1) == MouseButtons.XButton1;
		bool xButton2 = (buttons & MouseButtons.XButton2) == MouseButtons.XButton2;
		return (UserInteractiveDeviceButton)((left ? 1 : 0) | (right ? 2 : 0) | (middle ? 4 : 0) | (xButton1 ? 8 : 0) | (xButton2 ? 16 : 0));
	}

	[DebuggerStepThrough]
	internal static CoordXY ToCoordXY(this Point point)
	{
		return new CoordXY(point.X, point.Y);
	}

	[DebuggerStepThrough]
	internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseEventArgs args, Control control, UserInteractiveDeviceEventType eventType)
	{
		// The button state is ButtonUp only for ButtonUp events; every other event type reports
		// ButtonDown. The original args are kept in ulfsx.
		return new UserInteractiveDeviceEventArgs(new ChartButtonState(args.Button.ToDeviceButton(), (eventType == UserInteractiveDeviceEventType.ButtonUp) ? UserInteractiveDeviceButtonState.ButtonUp : UserInteractiveDeviceButtonState.ButtonDown), args.Location.ToCoordXY(), args.Delta, eventType)
		{
			ulfsx = args
		};
	}

	[DebuggerStepThrough]
	internal static Bitmap ToBitmap(this ElvaRo.RenderingDefinitions.IBitmapData image)
	{
		return ElvaRo.RenderingEngine.BitmapDataWinForms.GetImage(image);
	}

	[DebuggerStepThrough]
	internal static SharedFont ToFontInfo(this Font font)
	{
		if (font == null)
		{
			return null;
		}
		// Italic and Bold each choose between two enum members; underline and strikeout are not
		// carried over. A null font gives null.
		return new SharedFont(font.FontFamily.Name, font.Size, font.Italic ? SharedFontStyle.ywjxn : SharedFontStyle.ywjxl, font.Bold ? SharedFontWeight.ctnuk : SharedFontWeight.ctnuj, font.Height);
	}

	[DebuggerStepThrough]
	internal static FontStyle ToFontStyle(this SharedFont font)
	{
		// ywjxn and ywjxm both give Italic; ywjxl and any other value give Regular.
		FontStyle fontStyle = font.Style switch
		{
			SharedFontStyle.ywjxn => FontStyle.Italic, 
			SharedFontStyle.ywjxl => FontStyle.Regular, 
			SharedFontStyle.ywjxm => FontStyle.Italic, 
			_ => FontStyle.Regular, 
		};
		if (font.Strikeout)
		{
			fontStyle |= FontStyle.Underline;
		}
		if (font.Underline)
		{
			fontStyle |= FontStyle.Strikeout;
		}
		// Weight ctnun or ioqlh adds Bold; other weights leave it off.
		if (font.Weight == SharedFontWeight.ctnun || font.Weight == SharedFontWeight.ioqlh || font.Weight == SharedFontWeight.ioqlh)
		{
			fontStyle |= FontStyle.Bold;
		}
		return fontStyle;
	}

	[DebuggerStepThrough]
	internal static Font ToFont(this SharedFont font, IChartNodeInt owner = null)
	{
		if (font == null)
		{
			return null;
		}
		// Size is taken in points, and a new Font is created on each call, which the caller must
		// dispose.
		return new Font(font.Family, font.Size, font.ToFontStyle(), GraphicsUnit.Point);
	}

	[DebuggerStepThrough]
	internal static Font ToDrawingFont(this SharedFont font)
	{
		if (font == null)
		{
			return null;
		}
		return new Font(font.Family, font.Size, font.ToFontStyle(), GraphicsUnit.Point);
	}

	[DebuggerStepThrough]
	internal static ElvaRo.Common.InternalEnums.ModKeys KeysToModifierFlags(this Keys keys)
	{
		// Keys.None returns at once; otherwise the Alt, Control and Shift bits each add their
		// flag.
		if (keys == Keys.None)
		{
			return ElvaRo.Common.InternalEnums.ModKeys.None;
		}
		ElvaRo.Common.InternalEnums.ModKeys flags = ElvaRo.Common.InternalEnums.ModKeys.None;
		if (keys.HasFlag(Keys.Alt))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Alt;
		}
		if (keys.HasFlag(Keys.Control))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Control;
		}
		if (keys.HasFlag(Keys.Shift))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Shift;
		}
		if (keys.HasFlag(Keys.LWin) || keys.HasFlag(Keys.RWin))
		{
			flags |= ElvaRo.Common.InternalEnums.ModKeys.Windows;
		}
		return flags;
	}

	[DebuggerStepThrough]
	internal static gtawz ToChartKey(this Keys keys)
	{
		// Matches the whole value, so a key combined with a modifier bit, such as G with Control,
		// falls to the default. Both Keys.Shift and Keys.ShiftKey give udemu.
		switch (keys)
		{
		case Keys.G:
			return gtawz.udemh;
		case Keys.X:
			return gtawz.udemi;
		case Keys.Y:
			return gtawz.udemj;
		case Keys.Left:
			return gtawz.udemk;
		case Keys.Right:
			return gtawz.udeml;
		case Keys.PageDown:
			return gtawz.udemo;
		case Keys.PageUp:
			return gtawz.udemp;
		case Keys.Up:
			return gtawz.udemm;
		case Keys.Down:
			return gtawz.udemn;
		case Keys.Tab:
			return gtawz.bdpye;
		case Keys.F1:
			return gtawz.bdpyp;
		case Keys.F2:
			return gtawz.bdpyq;
		case Keys.F3:
			return gtawz.bdpyr;
		case Keys.F4:
			return gtawz.bdpys;
		case Keys.F5:
			return gtawz.bdpyt;
		case Keys.F6:
			return gtawz.bdpyu;
		case Keys.F7:
			return gtawz.bdpyv;
		case Keys.F8:
			return gtawz.bdpyw;
		case Keys.F9:
			return gtawz.bdpyx;
		case Keys.F10:
			return gtawz.bdpyy;
		case Keys.F11:
			return gtawz.bdpyz;
		case Keys.F12:
			return gtawz.bdpza;
		case Keys.Oemplus:
			return gtawz.bdpzb;
		case Keys.Shift:
			return gtawz.udemu;
		case Keys.ShiftKey:
			return gtawz.udemu;
		default:
			return gtawz.bdpxu;
		}
	}

	[DebuggerStepThrough]
	internal static ColorRD ToColorRD(this Color color)
	{
		// ColorRD takes its channels in A, R, G, B order, matching Color's fields.
		return new ColorRD(color.A, color.R, color.G, color.B);
	}

	[DebuggerStepThrough]
	internal static Color ToColor(this ColorRD color)
	{
		// Converts through the text from ColorRD.ToString, which ColorConverter must be able to
		// parse, or ConvertFrom throws.
		ColorConverter colorConverter = new ColorConverter();
		return (Color)colorConverter.ConvertFrom(color.ToString());
	}

	[DebuggerStepThrough]
	internal static Color ToDrawingColor(this ColorRD color)
	{
		return color.ToColor();
	}

	[DebuggerStepThrough]
	internal static RectangleF ToRectangleF(this RectangleRD rect)
	{
		// Copies all four values unchanged; unlike ToRectangle, nothing is truncated.
		return new RectangleF(rect.X, rect.Y, rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static RectangleRD RectangleToRectangleRD(this Rectangle rect)
	{
		return new RectangleRD(rect.X, rect.Y, rect.Width, rect.Height);
	}

	[DebuggerStepThrough]
	internal static Rectangle AsRectangle(this Rectangle rect)
	{
		// Identity conversion: the argument comes back unchanged.
		return rect;
	}
}
