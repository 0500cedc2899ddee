/*
 * Extension methods that translate values between the charting layer's types, the
 * rendering-definition types, SharpDX vectors, WPF input and colour types, and the System.Drawing
 * and WinForms types, along with small geometry helpers on points and rectangles and helpers that
 * dispose list contents. Nearly every method is a pure function of its arguments. Some build on
 * each other: the Convert overloads call ToChartPoint and ToRenderingPoint, the GetFloatValue
 * overloads go through ToAlignment, Blend goes through ToColorComponents and ToColorInt, and
 * ToDeviceEventArgs goes through ToCoordXY and ToDeviceButton. The only state the methods change
 * lies outside the class, in the rbjbh counter and the m_rd member of a LightningChart.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ElvaRo.WPF.Charting;
using ElvaRo.RenderingDefinitions;
using ElvaRo.RenderingEngine;

using ColorRD = ElvaRo.RenderingDefinitions.ColorRD;
using Double2 = ElvaRo.RenderingDefinitions.Double2;
using PointDouble2D = ElvaRo.RenderingDefinitions.PointDouble2D;
using PointDouble3D = ElvaRo.RenderingDefinitions.PointDouble3D;
using PointFloat = ElvaRo.RenderingDefinitions.PointFloat;
using PointFloat3D = ElvaRo.RenderingDefinitions.PointFloat3D;
using PointFloat3DWithIndex = ElvaRo.RenderingDefinitions.PointFloat3DWithIndex;
using RectangleRD = ElvaRo.RenderingDefinitions.RectangleRD;
using RectangleRDD = ElvaRo.RenderingDefinitions.RectangleRDD;
using SizeFloat = ElvaRo.RenderingDefinitions.SizeFloat;
using SizeFloat3D = ElvaRo.RenderingDefinitions.SizeFloat3D;

using ChartPointDouble2D = ElvaRo.WPF.Charting.PointDouble2D;
using ChartPointDouble3D = ElvaRo.WPF.Charting.PointDouble3D;
using ChartPointFloat = ElvaRo.WPF.Charting.PointFloat;
using ChartPointFloat3D = ElvaRo.WPF.Charting.PointFloat3D;
using ChartSizeFloat = ElvaRo.WPF.Charting.SizeFloat;
using Extensions = ElvaRo.WPF.Charting.Extensions.Extensions;

using Vector2 = SharpDX.Vector2;
using Vector3 = SharpDX.Vector3;
using Vector4 = SharpDX.Vector4;

using Key = System.Windows.Input.Key;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using MouseButton = System.Windows.Input.MouseButton;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using MouseButtonState = System.Windows.Input.MouseButtonState;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;
using MouseWheelEventArgs = System.Windows.Input.MouseWheelEventArgs;
using MediaColor = System.Windows.Media.Color;

using CommonProperties = tavwu;
using ControlKey = taway;
using ControlModifierKeys = tawas;
using ChartMessageBoxButton = tawbb;
using ChartMessageBoxImage = tawbc;
using ChartMessageBoxResult = tawbd;
using EFontStyle = tavxp;
using EFontWeight = tavxq;
using EGradientFill = tavvv;
using ELinearGradientDirection = tavvs;
using ELinePattern = tavvz;
using EPointShape = tavvq;
using EShadeMode = tavva;
using EShape = tavvw;
using EShapeType = tavvx;
using ETargetImageFormat = tavwq;
using ETextRenderingMode = tavvc;
using FontRD = tavxo;
using IScreenImage = tavws;
using ParallelConfig = tavrp;
using RenderEngineType = tawep;
using RoundingMode = tawav;
using ShapeProperties = tawdz;
using Strings = tawgm;
using SystemDrawingImageContainer = tawbh;
using TShapeProperties = tavxn;

internal static class ConversionExtensions
{

  // 2D convenience definitions.
  internal static ColorRD ToColorRD(this ColorRD color)
  {
    // Identity overload that returns its argument unchanged, so callers can write ToColorRD()
    // whether they hold a ColorRD or one of the colour types converted further down.
    return color;
  }

  internal static PointFloat ToPointFloat(this CoordXY point)
  {
    // Narrows both coordinates to float, so values beyond float precision are rounded, and values
    // beyond float range become infinity.
    return new PointFloat((float)point.X, (float)point.Y);
  }

  internal static PointFloat ToPointFloat(this PointDouble point)
  {
    return new PointFloat((float)point.X, (float)point.Y);
  }

  internal static ChartPointFloat ToChartPointFloat(this PointDouble point)
  {
    return new ChartPointFloat((float)point.X, (float)point.Y);
  }

  internal static ChartPointFloat ToChartPointFloat(this PointFloat point)
  {
    return new ChartPointFloat(point.X, point.Y);
  }

  internal static PointFloat ToPointFloat(this ChartPointFloat point)
  {
    return new PointFloat(point.X, point.Y);
  }

  /// <summary>
  /// Converts each axis separately through Extensions.PxToDip, passing true for X and false for Y.
  /// ToPx below makes the opposite call with the same flags.
  /// </summary>
  internal static PointFloat ToDip(this PointFloat point)
  {
    return new PointFloat(Extensions.PxToDip(point.X, true), Extensions.PxToDip(point.Y, false));
  }

  internal static PointFloat ToPx(this PointFloat point)
  {
    return new PointFloat(Extensions.DipToPx(point.X, true), Extensions.DipToPx(point.Y, false));
  }

  internal static ChartSizeFloat ToChartSizeFloat(this SizeFloat size)
  {
    return new ChartSizeFloat(size.Width, size.Height);
  }

  internal static PointFloat[] Corners(this RectangleRD rect, bool closed = false)
  {
    // Corners are filled in the order top-left, top-right, bottom-right, bottom-left. When closed
    // is true a fifth slot repeats the first corner so a polyline returns to its start. For
    // example, (0,0,10,5) closed gives (0,0),(10,0),(10,5),(0,5),(0,0).
    PointFloat[] ret = new PointFloat[closed ? 5 : 4];
    ret[0] = new PointFloat(rect.Left, rect.Top);
    ret[1] = new PointFloat(rect.Right, rect.Top);
    ret[2] = new PointFloat(rect.Right, rect.Bottom);
    ret[3] = new PointFloat(rect.Left, rect.Bottom);

    if (closed)
    {
      ret[4] = ret[0];
    }
    return ret;
  }

  internal static PointFloat TopLeft(this RectangleRD rect)
  {
    // Reads X and Y for the corner, while TopRight and BottomRight read Top, Right and Bottom.
    return new PointFloat(rect.X, rect.Y);
  }

  internal static PointFloat TopRight(this RectangleRD rect)
  {
    return new PointFloat(rect.Right, rect.Top);
  }

  internal static PointFloat BottomRight(this RectangleRD rect)
  {
    return new PointFloat(rect.Right, rect.Bottom);
  }

  internal static PointFloat BottomLeft(this RectangleRD rect)
  {
    return new PointFloat(rect.X, rect.Bottom);
  }

  internal static PointFloat TopLeft(this RectangleXYF rect)
  {
    return new PointFloat(rect.X, rect.Y);
  }

  internal static PointFloat BottomRight(this RectangleXYF rect)
  {
    // Computes the far corner from X+Width and Y+Height: a RectangleXYF at (2,3) sized 4x5 gives
    // (6,8).
    return new PointFloat(rect.X + rect.Width, rect.Y + rect.Height);
  }

  internal static double DistTo(this ChartPointFloat a, PointFloat b)
  {
    // Returns the squared distance and takes no square root. For (0,0) to (3,4) it returns 25,
    // which is enough for comparing distances. This overload subtracts in float and squares in
    // double through Math.Pow.
    return Math.Pow((double)(b.X - a.X), 2) + Math.Pow((double)(b.Y - a.Y), 2);
  }

  internal static double DistTo(this PointFloat a, PointFloat b)
  {
    // Same squared distance as the overload above, but the products are worked out in float
    // arithmetic and only the float result is widened to double.
    return (b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y);
  }

  // Applies an inner margin.
  internal static RectangleRD Inflate(this RectangleRD r, double innerMargin)
  {
    // For a non-negative width, innerMargin - Width/2 is never larger than innerMargin, so Max
    // picks innerMargin itself. Example: (0,0,10,6) with margin 2 gives (2,2,6,2). A margin larger
    // than half a side makes that side negative: a margin of 4 on height 6 gives height -2.
    float margin0 = (float)Math.Max(innerMargin, innerMargin - r.Width / 2f);
    float margin1 = (float)Math.Max(innerMargin, innerMargin - r.Height / 2f);
    return new RectangleRD(r.X + margin0, r.Y + margin1, r.Width - 2f * margin0, r.Height - 2f * margin1);
  }

  internal static RectangleRD Inflate(this RectangleRD r, PointFloat innerMargin)
  {
    // Same shrink as the overload above, but X and Y take separate margins. Example: (0,0,10,6)
    // with margin (1,2) gives (1,2,8,2).
    float margin0 = (float)Math.Max(innerMargin.X, innerMargin.X - r.Width / 2f);
    float margin1 = (float)Math.Max(innerMargin.Y, innerMargin.Y - r.Height / 2f);
    return new RectangleRD(r.X + margin0, r.Y + margin1, r.Width - 2f * margin0, r.Height - 2f * margin1);
  }

  internal static RectangleRD CenteredAt(this RectangleRD r, PointFloat location)
  {
    // Moves the rectangle so that its centre lands on location, keeping its size: a 10x4 rectangle
    // centred at (50,20) gets X=45 and Y=18. Size() returns a PointFloat, so the arithmetic here
    // uses PointFloat operators.
    PointFloat loc = location - r.Size() / 2f;
    r.X = loc.X;
    r.Y = loc.Y;
    return r;
  }


  // Point conversions.

  internal static ChartPointFloat ToChartPoint(this PointFloat p)
  {
    return new ChartPointFloat(p.X, p.Y);
  }

  internal static PointFloat ToRenderingPoint(this ChartPointFloat p)
  {
    return new PointFloat(p.X, p.Y);
  }

  internal static PointFloat ToRenderingPoint(this PointDouble p)
  {
    return new PointFloat((float)p.X, (float)p.Y);
  }

  internal static ChartPointFloat Convert(this PointFloat p)
  {
    // Convert is a shorter alias for ToChartPoint. The same name with the opposite argument type
    // maps back through ToRenderingPoint, so overload resolution picks the direction.
    return ToChartPoint(p);
  }

  internal static PointFloat Convert(this ChartPointFloat p)
  {
    return ToRenderingPoint(p);
  }

  internal static PointFloat[] Convert(this ChartPointFloat[] pts)
  {
    // Allocates a result of the same length and converts element by element. An empty array gives
    // an empty result, and the source array is left unchanged.
    PointFloat[] ret = new PointFloat[pts.Length];
    for (int i = 0; i < pts.Length; i++)
    {
      ret[i] = Convert(pts[i]);
    }
    return ret;
  }

  internal static PointFloat[] Convert(this Array pts)
  {
    // Untyped overload for arrays whose static type is only Array. A ChartPointFloat[] argument
    // binds to the typed overload above instead, because that one is more specific. Every element
    // is read with GetValue and cast to ChartPointFloat, so an element of any other type makes the
    // cast throw.
    PointFloat[] ret = new PointFloat[pts.Length];
    for (int i = 0; i < pts.Length; i++)
    {
      ret[i] = Convert((ChartPointFloat)pts.GetValue(i));
    }
    return ret;
  }

  // Point2D conversions.
  internal static PointDouble2D TopLeftDouble(this RectangleRDD r)
  {
    return new PointDouble2D(r.X, r.Y);
  }
  internal static PointDouble2D BottomRightDouble(this RectangleRDD r)
  {
    return new PointDouble2D(r.Right, r.Bottom);
  }
  internal static PointDouble2D TopLeftDouble(this RectangleXYF r)
  {
    return new PointDouble2D(r.X, r.Y);
  }
  internal static PointDouble2D BottomRightDouble(this RectangleXYF r)
  {
    // Builds the far corner from X+Width and Y+Height, as the float version above does, but in
    // double precision.
    return new PointDouble2D(r.X + r.Width, r.Y + r.Height);
  }

  // Size convenience.
  internal static PointDouble2D SizeDouble(this RectangleRDD r)
  {
    return new PointDouble2D(r.Width, r.Height);
  }
  internal static PointDouble2D SizeDouble(this RectangleXYF r)
  {
    return new PointDouble2D(r.Width, r.Height);
  }
  internal static PointDouble2D HalfSize(this RectangleRDD r)
  {
    // HalfSize and Center divide by 2.0 in double. Center adds the half sizes to Left and Top:
    // (10,20,4,6) gives (12,23).
    return new PointDouble2D(r.Width / 2.0, r.Height / 2.0);
  }
  internal static PointDouble2D Center(this RectangleRDD r)
  {
    return new PointDouble2D(r.Width / 2.0 + r.Left, r.Height / 2.0 + r.Top);
  }

  // Misc.
  internal static RectangleRD Normalized(this RectangleRD r)
  {
    // Hands the rectangle to MathRoutines.rblev by reference and returns whatever that call leaves
    // in the local copy.
    MathRoutines.rblev(ref r);
    return r;
  }

  internal static PointFloat Size(this RectangleRD r)
  {
    return new PointFloat(r.Width, r.Height);
  }
  internal static PointFloat Size(this RectangleXYF r)
  {
    return new PointFloat(r.Width, r.Height);
  }

  internal static PointFloat HalfSize(this RectangleRD r)
  {
    // A 10x6 rectangle gives (5,3). Center below adds that to Left and Top, so (10,20,10,6) has
    // its centre at (15,23).
    return new PointFloat(r.Width / 2f, r.Height / 2f);
  }
  internal static PointFloat Center(this RectangleRD r)
  {
    return new PointFloat(r.Width / 2f + r.Left, r.Height / 2f + r.Top);
  }

  internal static double DistTo(this PointDouble2D a, PointDouble2D b)
  {
    // Squared distance in double, with no square root, as in the float overloads: (1,1) to (4,5)
    // gives 25.
    return (b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y);
  }

  internal static RectangleRDD Inflate(this RectangleRDD r, double innerMargin)
  {
    // Double-precision twin of the float Inflate. Margins are subtracted from both sides, so a
    // margin of m takes 2m from each dimension.
    double margin0 = Math.Max(innerMargin, innerMargin - r.Width / 2.0);
    double margin1 = Math.Max(innerMargin, innerMargin - r.Height / 2.0);
    return new RectangleRDD(r.X + margin0, r.Y + margin1, r.Width - 2.0 * margin0, r.Height - 2.0 * margin1);
  }

  internal static RectangleRDD Inflate(this RectangleRDD r, PointDouble2D innerMargin)
  {
    double margin0 = Math.Max(innerMargin.X, innerMargin.X - r.Width / 2.0);
    double margin1 = Math.Max(innerMargin.Y, innerMargin.Y - r.Height / 2.0);
    return new RectangleRDD(r.X + margin0, r.Y + margin1, r.Width - 2.0 * margin0, r.Height - 2.0 * margin1);
  }

  internal static RectangleRDD CenteredAt(this RectangleRDD r, PointDouble2D location)
  {
    // Uses SizeDouble, halved, as the offset from location: a 6x8 rectangle centred at (0,0) gets
    // X=-3 and Y=-4.
    PointDouble2D loc = location - r.SizeDouble() / 2.0;
    r.X = loc.X;
    r.Y = loc.Y;
    return r;
  }

  internal static ChartPointDouble2D ToChartPoint(this PointDouble2D p)
  {
    return new ChartPointDouble2D(p.X, p.Y);
  }

  internal static PointDouble2D ToRenderingPoint(this ChartPointDouble2D p)
  {
    // Reads the m_X and m_Y members of the chart point directly instead of going through
    // properties.
    return new PointDouble2D(p.m_X, p.m_Y);
  }

  internal static ChartPointDouble2D Convert(this PointDouble2D p)
  {
    return ToChartPoint(p);
  }

  internal static PointDouble2D Convert(this ChartPointDouble2D p)
  {
    return ToRenderingPoint(p);
  }

  // Series list conversions.
  internal static List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ToBlockSeriesList(this List<ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries> list)
  {
    // Copies each series into a new list typed as the base class, with capacity preset to the
    // source count. The source list is not changed, and both lists hold the same series objects.
    // The next three overloads repeat this for other series types.
    List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ret = new List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase>(list.Count);
    foreach (ElvaRo.WPF.Charting.SeriesXY.SampleDataBlockSeries series in list)
    {
      ret.Add(series);
    }
    return ret;
  }

  internal static List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ToBlockSeriesList(this List<ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries> list)
  {
    List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ret = new List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase>(list.Count);
    foreach (ElvaRo.WPF.Charting.SeriesXY.LiteLineSeries series in list)
    {
      ret.Add(series);
    }
    return ret;
  }

  internal static List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ToBlockSeriesList(this List<ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries> list)
  {
    List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ret = new List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase>(list.Count);
    foreach (ElvaRo.WPF.Charting.SeriesXY.LiteFreeformLineSeries series in list)
    {
      ret.Add(series);
    }
    return ret;
  }

  internal static List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ToBlockSeriesList(this List<ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries> list)
  {
    List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase> ret = new List<ElvaRo.WPF.Charting.SeriesXY.BlockSeriesBase>(list.Count);
    foreach (ElvaRo.WPF.Charting.SeriesXY.DigitalLineSeries series in list)
    {
      ret.Add(series);
    }
    return ret;
  }

  // Disposing of lists.
  internal static void DisposeItemsAndClear<T>(this List<T> list) where T : IDisposable
  {
    // A null list is ignored. count records the list size so the loop can notice when Dispose
    // removes entries from the list itself.
    if (list == null) return;
    int count = list.Count;
    for (int i = 0; i < list.Count; i++)
    {
      // Null entries are skipped but still cleared at the end.
      if ((object)list[i] != null)
      {
        list[i].Dispose();
        // If disposing item i shrank the list, the loop steps back one index so the item that slid
        // into slot i is still visited. Example: with [a,b,c], if a's Dispose removes a, the count
        // drops from 3 to 2 and i returns to 0, so b, now at index 0, is disposed next.
        if (count != list.Count)
        {
          i--;
          count = list.Count;
        }
      }
    }
    // Clears whatever is left after every entry has been visited, including null entries.
    list.Clear();
  }

  internal static void DisposeAllAndClear<T>(this List<T> list) where T : IDisposable
  {
    if (list == null) return;
    // Disposes a snapshot made by ToArray, so a Dispose that changes the list cannot break the
    // enumeration. The list is cleared afterwards.
    DisposeAll<T>(list.ToArray());
    list.Clear();
  }

  internal static void DisposeAll<T>(this IEnumerable<T> items) where T : IDisposable
  {
    if (items == null) return;
    // Each item is assigned to an IDisposable local so the null check also covers reference-type
    // items. Null items are skipped, and a null sequence does nothing.
    foreach (T item in items)
    {
      IDisposable disposable = item;
      if (disposable != null)
      {
        disposable.Dispose();
      }
    }
  }

  internal static RectangleRD SquareAround(this PointFloat center, float size)
  {
    // Builds a size-by-size rectangle centred on the point: center (10,10) with size 4 gives
    // (8,8,4,4).
    float half = size / 2f;
    return new RectangleRD(center.X - half, center.Y - half, size, size);
  }

  internal static List<PointFloat> GetPointsClosestToRectangleINNER(this RectangleRD r, PointFloat center,
    double circleDiameter)
  {
    // Passes center, circleDiameter and the rectangle on to MathRoutines.rblec and returns its
    // list unchanged.
    return MathRoutines.rblec(center, circleDiameter, r);
  }
  internal static List<PointFloat> GetPointsClosestToRectangle(this RectangleRD r, PointFloat center, double p,
    double minDiameter, double alpha)
  {
    // Same routine as above, reached through its longer overload that also takes minDiameter and
    // alpha.
    return MathRoutines.rblec(center, p, r, minDiameter, alpha);
  }

  internal static List<PointFloat> GetPointsClosestToLINE(this RectangleRD r, PointFloat p1, PointFloat p2)
  {
    // Hands the rectangle and the two points to MathRoutines.rbleb and returns its result as is.
    return MathRoutines.rbleb(r, p1, p2);
  }

  internal static PointFloat Closest(this List<PointFloat> arr, PointFloat toCompare)
  {
    int count = arr.Count;
    // An empty list returns toCompare itself. Otherwise the search starts from the first element
    // and keeps the element whose rbgwg value against toCompare is lowest.
    PointFloat ret = toCompare;
    if (count > 0)
    {
      ret = arr[0];
      double dis;
      double disSmallest = toCompare.rbgwg(ret);
      for (int i = 1; i < count; i++)
      {
        dis = toCompare.rbgwg(arr[i]);
        // A strict less-than keeps the earliest element when two values tie.
        if (dis < disSmallest)
        {
          disSmallest = dis;
          ret = arr[i];
        }
      }
    }

    return ret;
  }


  internal static Vector3 ToNormalized(this Vector3 v)
  {
#pragma warning disable 618
    v.Normalize();
#pragma warning restore 618
    return v;
  }

  internal static Vector4 ToNormalized(this Vector4 v)
  {
#pragma warning disable 618
    // Normalises all four components, including W: (3,0,0,4) becomes (0.6,0,0,0.8).
    v.Normalize();
#pragma warning restore 618
    return v;
  }

  internal static Vector3 ToNormalizedVector3(this Vector4 v)
  {
    // The explicit conversion keeps X, Y and Z and drops W before normalising. (3,0,0,4) therefore
    // gives (1,0,0), unlike ToNormalized on the Vector4.
    Vector3 ret = (Vector3)v;
    ret.Normalize();
    return ret;
  }

  internal static double AngleTo(this Vector3 a, Vector3 b)
  {
    // The angle from MathRoutines.rblfb comes back in radians (AngleToRad below returns it
    // directly), and Extensions.RadToDeg turns it into degrees here.
    return Extensions.RadToDeg(MathRoutines.rblfb(a, b));
  }


  /// <summary>
  ///   Calculates the angle between two given vectors, in rad.
  /// </summary>
  internal static double AngleToRad(this Vector3 a, Vector3 b)
  {
    return MathRoutines.rblfb(a, b);
  }

  internal static bool Collinear(this Vector3 p, Vector3 q)
  {
    // Passes both vectors to MathRoutines.rblfc and returns its answer.
    return MathRoutines.rblfc(p, q);
  }

  internal static Vector3 CrossProduct(this Vector3 p, Vector3 q)
  {
    // Forwards to MathRoutines.rblex, keeping p and q in the same order.
    return MathRoutines.rblex(p, q);
  }


  [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
  internal static bool IsValid(this LightningChart lcj, bool checkConfiguration = false)
  {
    // The result depends only on whether lcj is null.
    return lcj != null;
  }

  internal static void DisposeObject(this IDisposable disposableObject)
  {
    // Skips null, so callers can pass fields that may never have been set.
    if (disposableObject != null)
    {
      disposableObject.Dispose();
    }
  }

  internal static ELinePattern ToLinePattern3D(this LinePattern ap)
  {
    // Same mapping as ToELinePattern, under a name used by 3D code.
    return ap.ToELinePattern();
  }

  internal static LinePattern ToLinePattern2D(this ELinePattern ap)
  {
    // Inverse of ToELinePattern for the five shared patterns. Any other ELinePattern member,
    // including those that only ToLegacyELinePattern produces, falls back to Solid.
    switch (ap)
    {
      case ELinePattern.rbgsl:
        return LinePattern.Solid;

      case ELinePattern.rbgtl:
        return LinePattern.Dash;

      case ELinePattern.rbgtm:
        return LinePattern.DashDot;

      case ELinePattern.rbgtj:
        return LinePattern.Dot;

      case ELinePattern.rbgto:
        return LinePattern.SmallDot;

      default:
        return LinePattern.Solid;
    }
  }

  internal static int AsInt(this RenderEngineType engineType)
  {
    // Gives 0 for rbmft and 1 for every other engine type.
    return engineType != RenderEngineType.rbmft ? 1 : 0;
  }

  internal static int AsUint(this RenderEngineType engineType)
  {
    // Gives 0 only for the enum's default (zero) value and 1 otherwise, which tests against a
    // different constant than AsInt.
    return engineType != default(RenderEngineType) ? 1 : 0;
  }

  internal static RenderEngineType Other(this RenderEngineType type)
  {
    // Maps rbmft to rbmfs and every other value to rbmft, so applying it twice returns rbmft
    // whatever the input was.
    return type == RenderEngineType.rbmft ? RenderEngineType.rbmfs : RenderEngineType.rbmft;
  }

  internal static PointFloat ToPointFloat(this PointIntXY p)
  {
    return new PointFloat(p.X, p.Y);
  }

  internal static void AddNewChart(this LightningChart lcj)
  {
    // AddNewChart and RemoveChart move the chart's rbjbh counter up and down by one. Calls have to
    // pair up for the counter to return to its starting value, and a null chart is ignored.
    if (lcj != null) lcj.rbjbh++;
  }

  internal static void RemoveChart(this LightningChart lcj)
  {
    if (lcj != null) lcj.rbjbh--;
  }

  internal static bool Contains<T>(this T[] items, T value) where T : IComparable
  {
    // Linear scan that returns on the first element equal to value under value.Equals. An empty
    // array gives false.
    foreach (var item in items)
    {
      if (value.Equals(item))
      {
        return true;
      }
    }

    return false;
  }

  internal static void Remove(this LightningChart lcj, ref int lindex)
  {
    // Calls m_rd.rbhtj only for a non-negative index on a chart whose m_rd is set.
    if (0 <= lindex && lcj != null && lcj.m_rd != null)
    {
      lcj.m_rd.rbhtj(lindex);
    }
    // The index is reset to -1 on every path, so a second call with the same variable does
    // nothing.
    lindex = -1;
  }

  internal static bool ContainsDuplicates<T>(this List<T> tx)
  {
    // Compares every pair once with Equals, which takes quadratic time. Lists with fewer than two
    // items give false.
    for (int i = 0; i < tx.Count - 1; i++)
    {
      for (int j = i + 1; j < tx.Count; j++)
      {
        if (tx[i].Equals(tx[j]))
        {
          return true;
        }
      }
    }
    return false;
  }

  // 3D convenience definitions.
  internal static SurfaceWireframeType3D ToSurfaceWireframeType3D(this SurfaceWireframeType wt)
  {
    // One-to-one mapping by member name, except that DotsPaletted becomes DotsPalettedByValue.
    // Unlisted values become None.
    switch (wt)
    {
      case SurfaceWireframeType.None:
        return SurfaceWireframeType3D.None;

      case SurfaceWireframeType.Dots:
        return SurfaceWireframeType3D.Dots;

      case SurfaceWireframeType.DotsPaletted:
        return SurfaceWireframeType3D.DotsPalettedByValue;

      case SurfaceWireframeType.Wireframe:
        return SurfaceWireframeType3D.Wireframe;

      case SurfaceWireframeType.WireframePalettedByValue:
        return SurfaceWireframeType3D.WireframePalettedByValue;

      case SurfaceWireframeType.WireframeSourcePointColored:
        return SurfaceWireframeType3D.WireframeSourcePointColored;

      case SurfaceWireframeType.DotsSourcePointColored:
        return SurfaceWireframeType3D.DotsSourcePointColored;

      default:
        return SurfaceWireframeType3D.None;
    }
  }

  internal static PointFloat ToPointFloat(this Vector2 vector)
  {
    return new PointFloat(vector.X, vector.Y);
  }

  //
  //  Alignment.
  //
  internal static double GetFloatValue(this Alignment alignment)
  {
    // Center gives 0.5, Near gives 1, and Far and every other value give 0. With the ToAlignment
    // overloads below, Left and Bottom give 1, while Right and Top give 0.
    switch (alignment)
    {
      case Alignment.Center:
        return 0.5;

      case Alignment.Near:
        return 1;

      default:
        return 0;
    }
  }
  internal static double GetFloatValue(this YAxisTitleAlignmentHorizontal alignment)
  {
    // Reaches GetFloatValue through ToAlignment, which for this type is a plain numeric cast.
    return ToAlignment(alignment).GetFloatValue();
  }
  internal static double GetFloatValue(this AlignmentHorizontal alignment)
  {
    return ToAlignment(alignment).GetFloatValue();
  }

  internal static Alignment ToAlignment(this YAxisTitleAlignmentHorizontal alignment)
  {
    // Numeric cast, so this works only while both enums share member values.
    // ToYAxisTitleAlignmentHorizontal below casts back the same way.
    return (Alignment)alignment;
  }
  internal static Alignment ToAlignment(this AlignmentHorizontal alignment)
  {
    // Left maps to Near, Center to Center and Right to Far.
    switch (alignment)
    {
      case AlignmentHorizontal.Left:
        return Alignment.Near;

      case AlignmentHorizontal.Center:
        return Alignment.Center;

      case AlignmentHorizontal.Right:
        return Alignment.Far;

      default:
        // An unlisted value signals a break to the debugger and is then cast numerically into
        // Alignment.
        System.Diagnostics.Debugger.Break();
        return (Alignment)alignment;
    }
  }

  internal static Alignment ToAlignment(this AlignmentVertical alignment)
  {
    // The vertical mapping runs the other way from the horizontal one: Top maps to Far and Bottom
    // to Near.
    switch (alignment)
    {
      case AlignmentVertical.Top:
        return Alignment.Far;

      case AlignmentVertical.Center:
        return Alignment.Center;

      case AlignmentVertical.Bottom:
        return Alignment.Near;

      default:
        System.Diagnostics.Debugger.Break();
        return (Alignment)alignment;
    }
  }

  internal static YAxisTitleAlignmentHorizontal ToYAxisTitleAlignmentHorizontal(this Alignment alignment)
  {
    return (YAxisTitleAlignmentHorizontal)alignment;
  }

  internal static double RadToCycle(this double radians)
  {
    // Divides by a full turn of 2π radians: π gives 0.5 and 2π gives 1.
    return radians / (2 * Math.PI);
  }

  internal static void DisposeItems(this object[] items)
  {
    // Null arrays are ignored. Elements that are null or that don't implement IDisposable are
    // skipped, because the is-test fails for them.
    if (items == null) return;

    for (int i = 0; i < items.Length; i++)
    {
      var item = items[i];
      if (item is IDisposable)
      {
        (item as IDisposable).Dispose();
      }
    }
  }

  internal static void FreeAllDrawData<T>(this IList<T> data) where T : IDDContainer
  {
    // Calls FreeDrawData on each element. A null list is ignored.
    if (data == null) return;
    foreach (var item in data)
    {
      item.FreeDrawData();
    }
  }

  internal static bool IsSameAs(this SeriesPoint point, SeriesPoint p)
  {
    // Exact == comparison with no tolerance, so points that differ only by rounding are not the
    // same, and NaN coordinates never match.
    return point.X == p.X && point.Y == p.Y;
  }

  internal static bool IsSameAs(this ChartPointDouble2D point, ChartPointDouble2D p)
  {
    return point.m_X == p.m_X && point.m_Y == p.m_Y;
  }

  internal static double DistanceTo(this SeriesPoint p, SeriesPoint v)
  {
    // Squared distance, like DistTo: (0,0) and (6,8) give 100.
    return Math.Pow(p.X - v.X, 2) + Math.Pow(p.Y - v.Y, 2);
  }

  internal static double DistanceTo(this ChartPointDouble2D p, ChartPointDouble2D v)
  {
    return Math.Pow(p.m_X - v.m_X, 2) + Math.Pow(p.m_Y - v.m_Y, 2);
  }

  internal static T[] ToTypedArray<T>(this System.Collections.IList arr)
  {
    // A null list gives an empty array.
    if (arr == null) return new T[0];
    int count = arr.Count;
    T[] ret = new T[count];
    // Lists longer than one million items are copied with Parallel.For using the
    // ParallelConfig.rbegm settings. Each index is written by exactly one iteration, so the writes
    // don't overlap.
    if (count > 1000000)
    {
      // The cast through dynamic converts according to each element's runtime type. A boxed int
      // can therefore become a double, where a direct unboxing cast from object would throw.
      Parallel.For(0, count, ParallelConfig.rbegm, index => ret[index] = (T)(dynamic)arr[index]);
    }
    else
    {
      for (int i = 0; i < count; i++)
        ret[i] = (T)(dynamic)arr[i];
    }
    return ret;
  }

  internal static bool IsCountableAs(this RendererDeviceType type, RendererDeviceType subtype)
  {
    // Type values 0 to 2 accept any subtype other than None, values 3 to 7 accept only themselves,
    // and any other value throws ArgumentException with a message from Strings.rbqwg.
    int value = (int)type;
    if (0 <= value && value <= 2)
    {
      return subtype != RendererDeviceType.None;
    }
    if (3 <= value && value <= 7)
    {
      return subtype == type;
    }
    throw new ArgumentException(Strings.rbqwg(24714));
  }

  internal static EngineWarning[] ToWarningArray(this List<EngineWarning> wlist)
  {
    // A null list gives an empty array. Otherwise the elements are copied into a new array in the
    // same order.
    if (wlist == null) return new EngineWarning[0];
    int len = wlist.Count;
    EngineWarning[] ret = new EngineWarning[len];
    for (int i = 0; i < len; i++)
    {
      ret[i] = wlist[i];
    }
    return ret;
  }

  internal static CommonProperties ToCommonProperties(this ElvaRo.WPF.Charting.Views.RenderOptionsCommon roo)
  {
    // Copies the render options into a new CommonProperties. The font quality value is cast
    // numerically to ETextRenderingMode, so the two enums must line up by value.
    return new CommonProperties()
    {
      rbgvg = roo.AntiAliasLevel,
      rbgvq = roo.m_bD2DEnabled,
      rbgvo = (ETextRenderingMode)roo.m_fontsQuality,
      rbgvi = roo.m_bForceDeviceCreateOnResize,
      rbgvp = roo.m_gpuPreference,
      rbgvr = roo.HeadlessMode,
      rbgvh = roo.m_bVSync,
    };
  }

  internal static EShadeMode ToEShadeMode(this ShadeMode sm)
  {
    // Only Flat maps to rbgpd. Gouraud and any unlisted value share the rbgpe branch.
    switch (sm)
    {
      case ShadeMode.Flat:
        return EShadeMode.rbgpd;

      case ShadeMode.Gouraud:
      default:
        return EShadeMode.rbgpe;

    }
  }


  //
  //  3D point conversions.
  //
  internal static PointFloat3D ToPointFloat3D(this PointFloat3DWithIndex point)
  {
    return new PointFloat3D(point.X, point.Y, point.Z);
  }

  internal static PointFloat3D ToPointFloat3D(this Vector3 point)
  {
    return new PointFloat3D(point.X, point.Y, point.Z);
  }

  internal static PointFloat3D ToPointFloat3D(this ChartPointDouble3D point)
  {
    // Each double coordinate is narrowed to float, so precision beyond float is lost.
    return new PointFloat3D((float)point.X, (float)point.Y, (float)point.Z);
  }

  internal static PointDouble3D ToPointDouble3D(this ChartPointDouble3D point)
  {
    return new PointDouble3D(point.X, point.Y, point.Z);
  }

  internal static PointFloat3D ToPointFloat3D(this CoordXYZ point)
  {
    return new PointFloat3D(point.X, point.Y, point.Z);
  }


  //
  //  2D and 3D points and vectors.
  //
  internal static Vector3 ToVector3(this PointFloat3D point)
  {
    return new Vector3(point.X, point.Y, point.Z);
  }

  internal static Vector2 ToVector2(this PointFloat point)
  {
    return new Vector2(point.X, point.Y);
  }

  //
  //  Fonts.
  //
  internal static FontRD CopyFont(this FontRD font)
  {
    // Rebuilds the font from five constructor arguments, then sets rbhbv and rbhbu. These are the
    // same seven members that IsSameFont compares.
    return new FontRD(font.rbhbr, font.rbegt, font.rbhbs, font.rbhbt, font.rbgfm) { rbhbv = font.rbhbv, rbhbu = font.rbhbu };
  }

  internal static bool IsSameFont(this FontRD font, FontRD other)
  {
    // Returns true when both arguments are null and false when only one is. Fields are compared
    // only when both are present.
    if (font == null && other == null) return true;
    if (font == null && other != null) return false;
    if (font != null && other == null) return false;
    // string.Equals compares the names ordinally and treats case as significant.
    return string.Equals(font.rbhbr, other.rbhbr) && font.rbgfm == other.rbgfm && font.rbegt == other.rbegt
      && font.rbhbv == other.rbhbv && other.rbhbs == font.rbhbs && font.rbhbu == other.rbhbu && font.rbhbt == other.rbhbt;
  }

  internal static PointIntXY ToPointIntXY(this PointFloatXY point)
  {
    // The int casts truncate toward zero: (2.9,-2.9) becomes (2,-2).
    return new PointIntXY((int)point.X, (int)point.Y);
  }

  internal static PointIntXY ToPointIntXY(this CoordXY point)
  {
    return new PointIntXY((int)point.X, (int)point.Y);
  }

  internal static Vector3 ToVector3(this PointFloatXYZ point)
  {
    return new Vector3(point.m_fX, point.m_fY, point.m_fZ);
  }

  internal static Vector3 ToVector3(this PointDoubleXYZ point)
  {
    // The double coordinates are narrowed to float as they go into the SharpDX vector.
    return new Vector3((float)point.m_dX, (float)point.m_dY, (float)point.m_dZ);
  }

  internal static Vector2 ToVector2(this PointInt point)
  {
    return new Vector2(point.X, point.Y);
  }

  internal static Double2 ToDouble2(this PointInt point)
  {
    return new Double2(point.X, point.Y);
  }

  internal static PointInt ToPointInt(this Double2 point, RoundingMode rounding)
  {
    // The default rounding mode truncates toward zero. rbhsu uses Math.Round, which rounds halves
    // to even, so 2.5 becomes 2 and 3.5 becomes 4. Any other mode throws NotImplementedException.
    if (rounding == default(RoundingMode))
    {
      return new PointInt((int)point.X, (int)point.Y);
    }
    if (rounding == RoundingMode.rbhsu)
    {
      return new PointInt((int)Math.Round(point.X), (int)Math.Round(point.Y));
    }
    throw new NotImplementedException(Strings.rbqwg(24747));
  }

  internal static Vector2 ToVector2(this Double2 point)
  {
    return new Vector2((float)point.X, (float)point.Y);
  }

  /// <summary>
  ///  From ShapeStyle to TShapeProperties
  /// </summary>
  internal static TShapeProperties ToTShapeProperties(this PointShapeStyle pstyle)
  {
    // Copies the style field by field. Angles, thicknesses and sizes are narrowed to float,
    // colours go through rbhbh, and enums are cast by numeric value.
    TShapeProperties so = new TShapeProperties()
    {
      rbhau = (float)pstyle.m_dAngle,
      rbhap = pstyle.m_bAntialiasing,
      rbhaw = (float)pstyle.m_dBodyThickness,
      borderWidth = (float)pstyle.m_dBorderWidth,
      color1 = pstyle.m_color1.rbhbh(),
      color2 = pstyle.m_color2.rbhbh(),
      color3 = pstyle.m_color3.rbhbh(),
      rbhav = pstyle.rbkqz.rbhbh(),
      rbhat = pstyle.rbkqy.rbhbh(),
      rbhas = (ELinearGradientDirection)pstyle.m_enumLinearGradientDirection,
      rbhar = (EGradientFill)pstyle.m_enumGradientFill,
      rbhaq = (float)pstyle.m_dHeight,
      rbhan = (EShape)pstyle.m_enumShape,
      rbhao = pstyle.rbfbk,
      rbewf = (float)pstyle.m_dWidth
    };
    // When the style asks for the image size and rbhao is not negative, the image dimensions rbkra
    // and rbkrb replace the style's width and height.
    if (pstyle.m_bUseImageSize && so.rbhao >= 0)
    {
      so.rbewf = pstyle.rbkra;
      so.rbhaq = pstyle.rbkrb;
    }
    return so;
  }
  /// <summary>
  ///  From Point3DStyle to TShapeProperties
  /// </summary>
  internal static TShapeProperties ToTShapeProperties(this ElvaRo.WPF.Charting.Views.View3D.PointStyle3D pstyle)
  {
    TShapeProperties so = new TShapeProperties();
    // Starts from the 2D shape conversion when m_shape2D is set, so its fields carry over, and
    // then overwrites the 3D-specific members.
    if (pstyle.m_shape2D != null) so = pstyle.m_shape2D.ToTShapeProperties();
    so.rbhba = pstyle.m_iDetailLevel;
    so.rbgth = (EPointShape)pstyle.m_shape;
    so.rbhay = (EShapeType)pstyle.m_shapeType;
    // rbhaz is assigned only when m_size is present. Otherwise it keeps the value it had after
    // construction or after the 2D conversion.
    if (pstyle.m_size != null) so.rbhaz = new SizeFloat3D((float)pstyle.m_size.m_dWidth, (float)pstyle.m_size.m_dHeight, (float)pstyle.m_size.m_dDepth);
    so.rbhbb = pstyle.m_rotation.m_dX;
    so.rbhbc = pstyle.m_rotation.m_dY;
    so.rbhbd = pstyle.m_rotation.m_dZ;
    return so;
  }
  /// <summary>
  ///  From Point3DStyleBasic to TShapeProperties.
  /// </summary>
  internal static TShapeProperties ToTShapeProperties(this ElvaRo.WPF.Charting.Views.View3D.PointStyleBasic3D pstyle)
  {
    TShapeProperties so = new TShapeProperties();
    so.rbhba = pstyle.m_iDetailLevel;
    so.rbgth = (EPointShape)pstyle.m_shape;
    // This basic style has no shape-type member of its own, so rbhay is always EShapeType.rbgth.
    so.rbhay = EShapeType.rbgth;
    if (pstyle.m_size != null) so.rbhaz = new SizeFloat3D((float)pstyle.m_size.m_dWidth, (float)pstyle.m_size.m_dHeight, (float)pstyle.m_size.m_dDepth);
    so.rbhbb = pstyle.m_rotation.m_dX;
    so.rbhbc = pstyle.m_rotation.m_dY;
    so.rbhbd = pstyle.m_rotation.m_dZ;
    return so;
  }
  /// <summary>
  ///  From a ShapeProperties to a TShapeProperties
  ///  Includes imagesourceindex from the argument.
  /// </summary>
  internal static TShapeProperties ToTShapeProperties(this ShapeProperties pstyle, EShape scapeType, int imageSourceIndex)
  {
    // The shape and the image-source index come from the arguments rather than from pstyle, so no
    // image-size substitution happens in this overload.
    TShapeProperties so = new TShapeProperties()
    {
      rbhau = (float)pstyle.m_dAngle,
      rbhap = pstyle.rblat,
      rbhaw = (float)pstyle.rblau,
      borderWidth = (float)pstyle.rblan,
      color1 = pstyle.m_color1.rbhbh(),
      color2 = pstyle.m_color2.rbhbh(),
      color3 = pstyle.m_color3.rbhbh(),
      rbhav = pstyle.rbkqz.rbhbh(),
      rbhat = pstyle.rbkqy.rbhbh(),
      rbhas = (ELinearGradientDirection)pstyle.rblal,
      rbhar = (EGradientFill)pstyle.rblam,
      rbhaq = (float)pstyle.rblah,
      rbhan = scapeType,
      rbhao = imageSourceIndex,
      rbewf = (float)pstyle.rblag,
    };
    return so;
  }

  internal static bool IsZero(System.Windows.Thickness thickness)
  {
    // True only when all four sides are exactly 0. Unlike the other members, it is not an
    // extension method.
    return thickness.Left == 0 && thickness.Right == 0 && thickness.Top == 0 && thickness.Bottom == 0;
  }

  internal static Vector3 ToVector3(this ChartPointFloat3D v)
  {
    return new Vector3(v.X, v.Y, v.Z);
  }

  // Thickness conversion.
  internal static PointFloat TotalThickness(this System.Windows.Thickness t)
  {
    // Adds the opposite sides: a Thickness of left 1, top 2, right 3, bottom 4 gives (4,6).
    return new PointFloat((float)t.Left + (float)t.Right, (float)t.Top + (float)t.Bottom);
  }

  /// <summary>
  /// Calculates the aspect ratio of the rectangle.
  /// </summary>
  /// <param name="r"> Rectangle. </param>
  /// <returns> Aspect ratio of the rectangle. </returns>
  internal static float AspectRatio(this RectangleRD r)
  {
    // Float division, so a zero height gives infinity, or NaN when the width is also zero, and no
    // exception is thrown.
    return r.Width / r.Height;
  }

  internal static LegendBoxPositionXY ToLegendBoxPositionXY(this LegendBoxPosition lbp)
  {
    // Positions named Graph... map to the Segment... members, and the others map to members of the
    // same name. Unlisted values become Manual.
    switch (lbp)
    {
      case LegendBoxPosition.BottomCenter:
        return LegendBoxPositionXY.BottomCenter;

      case LegendBoxPosition.BottomLeft:
        return LegendBoxPositionXY.BottomLeft;

      case LegendBoxPosition.BottomRight:
        return LegendBoxPositionXY.BottomRight;

      case LegendBoxPosition.GraphBottomCenter:
        return LegendBoxPositionXY.SegmentBottomCenter;

      case LegendBoxPosition.GraphBottomLeft:
        return LegendBoxPositionXY.SegmentBottomLeft;

      case LegendBoxPosition.GraphBottomRight:
        return LegendBoxPositionXY.SegmentBottomRight;

      case LegendBoxPosition.GraphLeftMarginCenter:
        return LegendBoxPositionXY.SegmentLeftMarginCenter;

      case LegendBoxPosition.GraphRightMarginCenter:
        return LegendBoxPositionXY.SegmentRightMarginCenter;

      case LegendBoxPosition.GraphTopCenter:
        return LegendBoxPositionXY.SegmentTopCenter;

      case LegendBoxPosition.GraphTopLeft:
        return LegendBoxPositionXY.SegmentTopLeft;

      case LegendBoxPosition.GraphTopRight:
        return LegendBoxPositionXY.SegmentTopRight;

      case LegendBoxPosition.LeftCenter:
        return LegendBoxPositionXY.LeftCenter;

      case LegendBoxPosition.Manual:
        return LegendBoxPositionXY.Manual;

      case LegendBoxPosition.RightCenter:
        return LegendBoxPositionXY.RightCenter;

      case LegendBoxPosition.TopCenter:
        return LegendBoxPositionXY.TopCenter;

      case LegendBoxPosition.TopLeft:
        return LegendBoxPositionXY.TopLeft;

      case LegendBoxPosition.TopRight:
        return LegendBoxPositionXY.TopRight;

      default:
        return LegendBoxPositionXY.Manual;
    }
  }

  internal static ETargetImageFormat ToETargetImageFormat(this TargetImageFormat tif)
  {
    // Each raster format has its own target. Svg signals a debugger break and then falls back to
    // the same target as Png, and unlisted formats use the Bmp target.
    switch (tif)
    {
      case TargetImageFormat.Bmp:
        return ETargetImageFormat.rbgva;

      case TargetImageFormat.Gif:
        return ETargetImageFormat.rbgvb;

      case TargetImageFormat.Jpg:
        return ETargetImageFormat.rbgvc;

      case TargetImageFormat.Png:
        return ETargetImageFormat.rbgvd;

      case TargetImageFormat.Tif:
        return ETargetImageFormat.rbgve;

      case TargetImageFormat.Svg:
        Debugger.Break();
        return ETargetImageFormat.rbgvd;

      default:
        return ETargetImageFormat.rbgva;
    }
  }

  /// <summary>
  ///   Converts strongly typed ShapeStyle to strongly typed ShapeProperties.
  /// </summary>
  /// <returns> ShapeProperties instance converted from ShapeStyle instance. </returns>
  internal static ShapeProperties ToShapeProperties(this PointShapeStyle source)
  {
    // Create destination.
    ShapeProperties dest = new ShapeProperties();

    // Convert values.
    source.ToShapeProperties(ref dest);

    // Return converted values.
    return dest;
  }

  /// <summary>
  ///   Converts strongly typed ShapeStyle to strongly typed ShapeProperties.
  /// </summary>
  /// <param name="source"> Source instance. </param>
  /// <param name="dest"> Converted values will be filled to this, if null new instance will be used. </param>
  internal static void ToShapeProperties(this PointShapeStyle source, ref ShapeProperties dest)
  {
    // A null destination is replaced with a new instance that the caller receives through ref. An
    // existing destination keeps any members not listed below.
    if (dest == null) dest = new ShapeProperties();

    // Plain copy with no conversion. Each source member goes straight into the matching
    // destination member.
    dest.rblat = source.m_bAntialiasing;
    dest.rbkre = source.rbikd;
    dest.rblaq = source.m_iBitmapAlphaLevel;
    dest.rblas = source.m_bUseImageSize;
    dest.m_color1 = source.m_color1;
    dest.rblai = source.m_color1UI;
    dest.m_color2 = source.m_color2;
    dest.rblaj = source.m_color2UI;
    dest.m_color3 = source.m_color3;
    dest.rblak = source.m_color3UI;
    dest.rbkqz = source.rbkqz;
    dest.rblar = source.m_colorBitmapImageTintUI;
    dest.rbkqy = source.rbkqy;
    dest.rblao = source.m_colorBorderUI;
    dest.rblam = source.m_enumGradientFill;
    dest.rblal = source.m_enumLinearGradientDirection;
    dest.rblap = source.m_enumShape;
    dest.m_dAngle = source.m_dAngle;
    dest.rblau = source.m_dBodyThickness;
    dest.rblan = source.m_dBorderWidth;
    dest.rblah = source.m_dHeight;
    dest.rblag = source.m_dWidth;
    dest.rbkra = source.rbkra;
    dest.rbkrb = source.rbkrb;
  }

  ///   Combines four byte components into an integer.
  internal static int ToColorInt(this int[] color)
  {
    // Any array that does not have exactly four elements throws ArgumentException.
    if (color.Length != 4) throw new ArgumentException(Strings.rbqwg(24687));
    // Element 0 goes into the low byte: {0x10,0x20,0x30,0x40} gives 0x40302010. The components are
    // OR-ed in without masking, so each one has to lie in 0..255 for ToColorComponents to recover
    // it.
    return color[0] | (color[1] << 8) | (color[2] << 16) | (color[3] << 24);
  }

  ///   Splits an integer color into its four byte components.
  internal static int[] ToColorComponents(this int color)
  {
    // The byte casts keep the low eight bits of each shifted value, so this undoes ToColorInt:
    // 0x40302010 gives {0x10,0x20,0x30,0x40}.
    return new int[] { (byte)(color), (byte)(color >> 8), (byte)(color >> 16), (byte)((color >> 24)) };
  }

  /// <summary>
  ///   Blends two values together.
  /// </summary>
  internal static int Blend(this int color, int b, double alpha)
  {
    var clr0 = ToColorComponents(color);
    var clr1 = ToColorComponents(b);

    for (int i = 0; i < 4; i++)
    {
      // alpha is a percentage: 0 keeps color, 100 gives b. For channels 100 and 200 at alpha 50
      // the result is 100 + (int)(50*100/100) = 150. The int cast truncates toward zero, so 200
      // toward 100 at alpha 33 gives 167.
      clr1[i] = clr0[i] + (int)(alpha * (clr1[i] - clr0[i]) / 100.0);
    }
    return ToColorInt(clr1);
  }

  // Converts the wrapper type to MessageBox type.
  internal static System.Windows.Forms.MessageBoxButtons ToMessageBoxButtons(this ChartMessageBoxButton buttons)
  {
    // Each member maps to one WinForms button set, and anything unlisted falls back to OK alone.
    switch (buttons)
    {
      case ChartMessageBoxButton.rbgip:
        return System.Windows.Forms.MessageBoxButtons.OK;

      case ChartMessageBoxButton.rbhxv:
        return System.Windows.Forms.MessageBoxButtons.OKCancel;

      case ChartMessageBoxButton.rbhxw:
        return System.Windows.Forms.MessageBoxButtons.AbortRetryIgnore;

      case ChartMessageBoxButton.rbhxx:
        return System.Windows.Forms.MessageBoxButtons.YesNoCancel;

      case ChartMessageBoxButton.rbhxy:
        return System.Windows.Forms.MessageBoxButtons.YesNo;

      case ChartMessageBoxButton.rbhxz:
        return System.Windows.Forms.MessageBoxButtons.RetryCancel;

      default:
        return System.Windows.Forms.MessageBoxButtons.OK;
    }
  }

  internal static System.Windows.Forms.MessageBoxIcon ToMessageBoxIcon(this ChartMessageBoxImage image)
  {
    // rbfla and any unlisted value both produce no icon.
    switch (image)
    {
      case ChartMessageBoxImage.rbhyg:
        return System.Windows.Forms.MessageBoxIcon.Asterisk;

      case ChartMessageBoxImage.rbhya:
        return System.Windows.Forms.MessageBoxIcon.Hand;

      case ChartMessageBoxImage.rbhyd:
        return System.Windows.Forms.MessageBoxIcon.Question;

      case ChartMessageBoxImage.rbhye:
        return System.Windows.Forms.MessageBoxIcon.Exclamation;

      case ChartMessageBoxImage.rbfla:
        return System.Windows.Forms.MessageBoxIcon.None;

      default:
        return System.Windows.Forms.MessageBoxIcon.None;
    }
  }

  internal static ChartMessageBoxResult ToChartMessageBoxResult(this System.Windows.Forms.DialogResult result)
  {
    // Every DialogResult member has a case, and unknown values map to rbfla, the same as None.
    switch (result)
    {
      case System.Windows.Forms.DialogResult.Abort:
        return ChartMessageBoxResult.rbhyj;

      case System.Windows.Forms.DialogResult.Cancel:
        return ChartMessageBoxResult.rbhyi;

      case System.Windows.Forms.DialogResult.Ignore:
        return ChartMessageBoxResult.rbhyl;

      case System.Windows.Forms.DialogResult.No:
        return ChartMessageBoxResult.rbhyn;

      case System.Windows.Forms.DialogResult.None:
        return ChartMessageBoxResult.rbfla;

      case System.Windows.Forms.DialogResult.OK:
        return ChartMessageBoxResult.rbgip;

      case System.Windows.Forms.DialogResult.Retry:
        return ChartMessageBoxResult.rbhyk;

      case System.Windows.Forms.DialogResult.Yes:
        return ChartMessageBoxResult.rbhym;

      default:
        return ChartMessageBoxResult.rbfla;
    }
  }


  // Converts WPF modifier to the old modifier type.

  internal static ControlModifierKeys ToControlModifierKeys(this ModifierKeys modifiers)
  {
    // Starts from rbfla and ORs in one flag per WPF modifier that is set, so Ctrl+Shift yields
    // both flags together.
    ControlModifierKeys ret = ControlModifierKeys.rbfla;
    if (modifiers.HasFlag(ModifierKeys.Alt)) ret |= ControlModifierKeys.rbhvr;
    if (modifiers.HasFlag(ModifierKeys.Control)) ret |= ControlModifierKeys.rbhvs;
    if (modifiers.HasFlag(ModifierKeys.Shift)) ret |= ControlModifierKeys.rbhvt;
    if (modifiers.HasFlag(ModifierKeys.Windows)) ret |= ControlModifierKeys.rbhvu;
    return ret;
  }

  // Converts WPF key to the old modifier key type.

  internal static ControlKey ToControlKey(this Key key)
  {
    // Left and right variants of Alt, Ctrl and Shift map to the same value. Any key not listed
    // becomes rbfla.
    switch (key)
    {
      case Key.System:
        return ControlKey.rbhwv;

      case Key.G:
        return ControlKey.rbhwr;

      case Key.X:
        return ControlKey.rbejo;

      case Key.Y:
        return ControlKey.rbejp;

      case Key.Left:
        return ControlKey.rbgfj;

      case Key.Right:
        return ControlKey.rbgsf;

      case Key.Next:
        return ControlKey.rbhws;

      case Key.Prior:
        return ControlKey.rbhwt;

      case Key.Up:
        return ControlKey.rbgsg;

      case Key.Down:
        return ControlKey.rbgsh;

      case Key.LeftAlt:
        return ControlKey.rbhvr;

      case Key.LeftCtrl:
        return ControlKey.rbhvs;

      case Key.LeftShift:
        return ControlKey.rbhvt;

      case Key.RightAlt:
        return ControlKey.rbhvr;

      case Key.RightCtrl:
        return ControlKey.rbhvs;

      case Key.RightShift:
        return ControlKey.rbhvt;

      case Key.F1:
        return ControlKey.rbhxc;

      case Key.F2:
        return ControlKey.rbhxd;

      case Key.F3:
        return ControlKey.rbhxe;

      case Key.F4:
        return ControlKey.rbhxf;

      case Key.F5:
        return ControlKey.rbhxg;

      case Key.F6:
        return ControlKey.rbhxh;

      case Key.F7:
        return ControlKey.rbhxi;

      case Key.F8:
        return ControlKey.rbhxj;

      case Key.F9:
        return ControlKey.rbhxk;

      case Key.F10:
        return ControlKey.rbhxl;

      case Key.F11:
        return ControlKey.rbhxm;

      case Key.F12:
        return ControlKey.rbhxn;

      default:
        return ControlKey.rbfla;
    }
  }

  // Converts the old Image instance to a ScreenImage instance.

  internal static IScreenImage ToScreenImage(this System.Drawing.Image img)
  {
    // The image is cast to Bitmap, so any other Image subclass throws InvalidCastException. The
    // second constructor argument is false.
    return new SystemDrawingImageContainer((System.Drawing.Bitmap)img, false);
  }

  internal static System.Drawing.Rectangle ToSystemRectangle(this RectangleRD r)
  {
    // Each member is truncated on its own, so edges can move: X=1.7 with Width=2.6 gives X=1 and
    // Width=2, a right edge at 3 instead of 4.3.
    return new System.Drawing.Rectangle((int)r.X, (int)r.Y, (int)r.Width, (int)r.Height);
  }

  internal static RectangleRD ToRectangleRD(this System.Drawing.RectangleF rf)
  {
    return new RectangleRD(rf.X, rf.Y, rf.Width, rf.Height);
  }

  internal static UserInteractiveDeviceButton ToDeviceButton(this MouseButton mb)
  {
    // Left, right and middle map to Primary, Secondary and Tertiary, and the two extra buttons map
    // to Other1 and Other2.
    switch (mb)
    {
      case MouseButton.Left:
        return UserInteractiveDeviceButton.Primary;

      case MouseButton.Middle:
        return UserInteractiveDeviceButton.Tertiary;

      case MouseButton.Right:
        return UserInteractiveDeviceButton.Secondary;

      case MouseButton.XButton1:
        return UserInteractiveDeviceButton.Other1;

      case MouseButton.XButton2:
        return UserInteractiveDeviceButton.Other2;

      default:
        return UserInteractiveDeviceButton.None;
    }
  }

  /// <summary>
  ///  Converts Point to CoordXY.
  /// </summary>
  internal static CoordXY ToCoordXY(this System.Windows.Point p, bool asDip = false)
  {
    // With asDip set, each axis goes through DpiHelper.DipToPx, with true for X and false for Y.
    // Otherwise the coordinates are copied as they are.
    if (asDip)
      return new CoordXY(DpiHelper.DipToPx(p.X, true), DpiHelper.DipToPx(p.Y, false));
    else
      return new CoordXY(p.X, p.Y);
  }

  internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseEventArgs mea,
    System.Windows.IInputElement windowsFormsHostPictureBox, UserInteractiveDeviceEventType type)
  {
    ButtonState button;
    // The state starts as Pressed, so event types not listed below keep Pressed with no button
    // flags.
    button = new ButtonState { State = UserInteractiveDeviceButtonState.Pressed };

    switch (type)
    {
      case UserInteractiveDeviceEventType.ButtonDown:
      case UserInteractiveDeviceEventType.Moved:
      case UserInteractiveDeviceEventType.ButtonClicked:
      case UserInteractiveDeviceEventType.ButtonDoubleClicked:
      case UserInteractiveDeviceEventType.WheelScrolled:
        // For press, move, click and wheel events, the flags collect every button that is
        // currently down.
        button.State = UserInteractiveDeviceButtonState.Pressed;
        if (mea.LeftButton == MouseButtonState.Pressed)
          button.Button |= UserInteractiveDeviceButton.Primary;
        if (mea.RightButton == MouseButtonState.Pressed)
          button.Button |= UserInteractiveDeviceButton.Secondary;
        if (mea.MiddleButton == MouseButtonState.Pressed)
          button.Button |= UserInteractiveDeviceButton.Tertiary;
        if (mea.XButton1 == MouseButtonState.Pressed)
          button.Button |= UserInteractiveDeviceButton.Other1;
        if (mea.XButton2 == MouseButtonState.Pressed)
          button.Button |= UserInteractiveDeviceButton.Other2;
        break;

      case UserInteractiveDeviceEventType.ButtonUp:
        // For ButtonUp, the flags collect every button that is currently up. Releasing left while
        // right is still held gives Primary, Tertiary, Other1 and Other2, but not Secondary.
        button.State = UserInteractiveDeviceButtonState.Released;
        if (mea.LeftButton == MouseButtonState.Released)
          button.Button |= UserInteractiveDeviceButton.Primary;
        if (mea.RightButton == MouseButtonState.Released)
          button.Button |= UserInteractiveDeviceButton.Secondary;
        if (mea.MiddleButton == MouseButtonState.Released)
          button.Button |= UserInteractiveDeviceButton.Tertiary;
        if (mea.XButton1 == MouseButtonState.Released)
          button.Button |= UserInteractiveDeviceButton.Other1;
        if (mea.XButton2 == MouseButtonState.Released)
          button.Button |= UserInteractiveDeviceButton.Other2;
        break;
    }
    // Only wheel events carry a delta. All others report 0.
    double delta = mea is MouseWheelEventArgs ? (mea as MouseWheelEventArgs).Delta : 0.0;
    // The position is taken relative to the given element and then passed through ToCoordXY with
    // asDip set. The original WPF arguments are kept in rblbx.
    var point = mea.GetPosition(windowsFormsHostPictureBox).ToCoordXY(true);
    return new UserInteractiveDeviceEventArgs(button, point, delta, type, 0, mea.Handled) { rblbx = mea };
  }

  internal static UserInteractiveDeviceEventArgs ToDeviceEventArgs(this MouseButtonEventArgs mea,
    System.Windows.IInputElement windowsFormsHostPictureBox, UserInteractiveDeviceEventType type)
  {
    // Reports only the button that changed, as Released for ButtonUp and as Pressed for every
    // other event type.
    ButtonState button = new ButtonState(
      mea.ChangedButton.ToDeviceButton(),
      type == UserInteractiveDeviceEventType.ButtonUp
        ? UserInteractiveDeviceButtonState.Released
        : UserInteractiveDeviceButtonState.Pressed);
    var point = mea.GetPosition(windowsFormsHostPictureBox).ToCoordXY(true);
    return new UserInteractiveDeviceEventArgs(button, point, 0, type, 0, mea.Handled) { rblbx = mea };
  }

  /// <summary>
  ///   Copies a Bitmap instance.
  /// </summary>
  internal static System.Drawing.Bitmap ToBitmap(this IScreenImage src)
  {
    // Delegates to SystemDrawingImageContainer.rbhyo with the source image.
    return SystemDrawingImageContainer.rbhyo(src);
  }

  /// <summary>
  ///   Returns a Rectangle instance from the Rect instance.
  /// </summary>
  internal static System.Drawing.Rectangle ToSystemRectangle(this System.Windows.Rect rect)
  {
    // Each member is truncated toward zero on its own, as in the RectangleRD overload.
    return new System.Drawing.Rectangle((int)rect.X, (int)rect.Y, (int)rect.Width, (int)rect.Height);
  }



  internal static System.Drawing.Color ToDrawingColor(this ColorRD color)
  {
    // The channels are passed in A, R, G, B order. The two overloads below copy them the same way,
    // so conversions between the three colour types keep all four channels.
    return System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
  }

  internal static ColorRD ToColorRD(this MediaColor color)
  {
    return ColorRD.FromArgb(color.A, color.R, color.G, color.B);
  }

  internal static MediaColor ToMediaColor(this ColorRD color)
  {
    return MediaColor.FromArgb(color.A, color.R, color.G, color.B);
  }

  internal static ColorRD ToColorRD(this System.Drawing.Color color)
  {
    return new ColorRD(color.A, color.R, color.G, color.B);
  }

  internal static FontRD ToFontRD(this System.Drawing.Font font)
  {
    if (font == null) return null;

    // The size is scaled by 72/96, so 12 becomes 9. Italic gives style value 2 and bold gives
    // weight 700, otherwise 0 and 400. The Font.Height line spacing is passed as the last
    // argument.
    return
      new FontRD(font.FontFamily.Name, font.Size * 72 / 96f,
        (EFontStyle)(font.Italic ? 2 : 0),
        (EFontWeight)(font.Bold ? 700 : 400),
        font.Height);
  }

  internal static FontRD ToFontRD(this WpfFont font)
  {
    if (font == null) return null;

    // Same scaling as above, but the unscaled size is passed as the last argument instead of a
    // line height.
    return
      new FontRD(font.Family.Source, (float)font.Size * 72 / 96f,
        (EFontStyle)(font.Italic ? 2 : 0),
        (EFontWeight)(font.Bold ? 700 : 400),
        (float)font.Size);
  }

  internal static WpfFont ToWpfFont(this FontRD font, IChartNodeInt owner = null)
  {
    if (font == null) return null;
    // Dividing by 0.75 undoes the 72/96 scaling in ToFontRD, so 9 becomes 12. Bold and italic are
    // set only for the rbhch weight and the rbhbx style.
    var ret = new WpfFont(font.rbhbr, font.rbegt / 0.75f,
      font.rbhbt == EFontWeight.rbhch, font.rbhbs == EFontStyle.rbhbx);
    // The font is attached to the owner only when one is given.
    if (owner != null) ret.SetNewParent(owner);
    return ret;
  }

  internal static System.Drawing.Font ToDrawingFont(this FontRD f)
  {
    if (f == null) return null;
    // The size is passed without scaling. Any non-default style gives Italic alone, so the bold
    // check applies only to upright fonts, and a bold italic font becomes italic only.
    return new System.Drawing.Font(f.rbhbr, (float)f.rbegt, (f.rbhbs != default(EFontStyle) ? System.Drawing.FontStyle.Italic : ((int)f.rbhbt >= 700 ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular)));
  }

  internal static ELinePattern ToELinePattern(this LinePattern ap)
  {
    // ToLinePattern2D reverses this mapping, so these five patterns survive a round trip, and
    // unknown values become Solid.
    switch (ap)
    {
      case LinePattern.Solid:
        return ELinePattern.rbgsl;

      case LinePattern.Dash:
        return ELinePattern.rbgtl;

      case LinePattern.DashDot:
        return ELinePattern.rbgtm;

      case LinePattern.Dot:
        return ELinePattern.rbgtj;

      case LinePattern.SmallDot:
        return ELinePattern.rbgto;

      default:
        return ELinePattern.rbgsl;
    }
  }

  internal static ELinePattern ToLegacyELinePattern(this LinePattern ap)
  {
    // Differs from ToELinePattern for Dash, DashDot and Dot. Passing the result to ToLinePattern2D
    // gives Dot for Dash and Solid for DashDot and Dot.
    switch (ap)
    {
      case LinePattern.Solid:
        return ELinePattern.rbgsl;

      case LinePattern.Dash:
        return ELinePattern.rbgtj;

      case LinePattern.DashDot:
        return ELinePattern.rbgtn;

      case LinePattern.Dot:
        return ELinePattern.rbgtk;

      case LinePattern.SmallDot:
        return ELinePattern.rbgto;

      default:
        return ELinePattern.rbgsl;
    }
  }
}
