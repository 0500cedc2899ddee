using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using ElvaRo.WinForms.Charting.Series3D;
using ElvaRo.WinForms.Charting.Views.View3D;
using SharpDX;
using Point = System.Drawing.Point;

using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
  using System;

  using System.Collections.Generic;
    using System.Linq;
  using System.Threading;
  using System.Threading.Tasks;
    using Annotations;
    using Axes;
  using ElvaRo.RenderingDefinitions;
  using PointInt = ElvaRo.WinForms.Charting.PointInt;
  using PointDouble3D = ElvaRo.WinForms.Charting.PointDouble3D;
    using Series3D;
    using SharpDX;
    using Titles;

using SCG = System.Collections.Generic;
using ElvaRo.Common.InternalEnums;

    public partial class View3D : View3DBase
    {
      #region Public methods

    /// <summary>
    /// Converts 3D World Coordinate values of the point to SeriesValue.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="x">Target series x-coordinate.</param>
    /// <param name="y">Target series y-coordinate.</param>
    /// <param name="z">Target series z-coordinate.</param>
    /// <returns>The converted point.</returns>
    public PointDouble3D Convert3DWorldCoordToSeriesValue(SeriesBase3D series, double x, double y, double z)
    {
      // Axes are bound lazily. whdei is expected to fill natwa, natwb and natwc before they are
      // read.
      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }

      return new PointDouble3D(series.m_XAxis.CoordToAxisValue(x, this.m_dimensions.m_dWidth), series.m_YAxis.CoordToAxisValue(y, this.m_dimensions.m_dHeight),
        series.m_ZAxis.CoordToAxisValue(z, this.m_dimensions.m_dDepth));
    }

    /// <summary>
    /// Converts a 3D point from 3D world coordinates to orthogonal coordinates.
    /// </summary>
    /// <param name="axisX">X-axis.</param>
    /// <param name="axisY">Y-axis.</param>
    /// <param name="axisZ">Z-axis.</param>
    /// <param name="coord">Point to be converted.</param>
    /// <returns>The converted point.</returns>
    internal PointDouble3D dgndu(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, Vector3 coord)
    {
      return new PointDouble3D(axisX.CoordToAxisValue(coord.X, this.m_dimensions.m_dWidth), axisY.CoordToAxisValue(coord.Y, this.m_dimensions.m_dHeight),
        axisZ.CoordToAxisValue(coord.Z, this.m_dimensions.m_dDepth));
    }

    /// <summary>
    /// Converts series value ranges of a series to 3D World ranges.
    /// </summary>
    /// <param name="series">The series.</param>
    /// <param name="xValueRange">X-coordinate value range.</param>
    /// <param name="yValueRange">Y-coordinate value range.</param>
    /// <param name="zValueRange">Z-coordinate value range.</param>
    /// <returns>New screen coordinates 3D world ranges.</returns>
    public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(SeriesBase3D series, double xValueRange, double yValueRange,
                                double zValueRange)
    {
      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }

      if (series.m_XAxis.m_scaleType == ScaleType.Logarithmic ||
          series.m_YAxis.m_scaleType == ScaleType.Logarithmic ||
          series.m_ZAxis.m_scaleType == ScaleType.Logarithmic)
      {
        // The range is measured as the span between -range/2 and +range/2, which needs negative
        // values that a logarithmic axis cannot map.
        throw new Exception("Target series' axises' scale type has to be linear.");
      }

      PointDouble3D min = this.ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2, -yValueRange / 2, -zValueRange / 2);
      PointDouble3D max = this.ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2, yValueRange / 2, zValueRange / 2);
      // Abs keeps the result positive on reversed axes, where max maps below min. For example, a
      // linear X axis of 0..100 over width 200 and xValueRange 10 gives X = 20.
      return new PointDouble3D(Math.Abs(min.X - max.X), Math.Abs(min.Y - max.Y), Math.Abs(min.Z - max.Z));
    }

    /// <summary>
    /// Converts a point of a series to screen coordinate.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="x">X-axis value.</param>
    /// <param name="y">Y-axis value.</param>
    /// <param name="z">Z-axis value.</param>
    /// <returns>New screen coordinate.</returns>
    public PointInt ConvertSeriesValueToScreenCoord(SeriesBase3D series, double x, double y, double z)
    {
      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }

      RectangleRD r = this.MarginsRect;
      float width = r.Width;
      float height = r.Height;
      var vectorTransformed = Vector3.TransformCoordinate(new Vector3(series.m_XAxis.AxisValueToCoord(x, this.m_dimensions.m_dWidth),
                                        series.m_YAxis.AxisValueToCoord(y, this.m_dimensions.m_dHeight), series.m_ZAxis.AxisValueToCoord(z, this.m_dimensions.m_dDepth)),
        this.m_camera.matViewProjection);
      // Maps normalized device coordinates in -1..1 to pixels. Y is flipped because screen Y grows
      // downward. For example, with width 800 and left margin 20, X = 0 gives 420 and X = 1 gives
      // 820. This offsets by the margins, while dgndv offsets by the rectangle's Left and Top.
      return new PointInt(MathRoutines.RoundToInt(width / 2 * vectorTransformed.X + width / 2 + this.m_iMarginLeft),
        MathRoutines.RoundToInt(height / 2 + this.m_iMarginTop - vectorTransformed.Y * (height / 2)));
    }

    /// <summary>
    /// Converts a point from 3D World Coordinate to screen coordinate.
    /// </summary>
    /// <param name="axisBinding">Axis binding.</param>
    /// <param name="x">OCS - x-axis coordinate.</param>
    /// <param name="y">OCS - y-axis coordinate.</param>
    /// <param name="z">OCS - z-axis coordinate.</param>
    /// <returns>The converted point.</returns>
    internal PointInt dgndv(Axis3DBinding axisBinding, double x, double y, double z)
    {
      AxisX3D axisX;
      AxisY3D axisY;
      AxisZ3D axisZ;
      if (axisBinding == Axis3DBinding.Primary)
      {
        axisX = this.m_XAxisPrimary3D;
        axisY = this.m_YAxisPrimary3D;
        axisZ = this.m_ZAxisPrimary3D;
      }
      else
      {
        axisX = this.m_XAxisSecondary3D;
        axisY = this.m_YAxisSecondary3D;
        axisZ = this.m_ZAxisSecondary3D;
      }

      RectangleRD r = this.MarginsRect;
      float width = r.Width;
      float height = r.Height;
      float left = r.Left;
      float top = r.Top;
      var vectorTransformed = Vector3.TransformCoordinate(new Vector3(axisX.AxisValueToCoord(x, this.m_dimensions.m_dWidth), 
        axisY.AxisValueToCoord(y, this.m_dimensions.m_dHeight), axisZ.AxisValueToCoord(z, this.m_dimensions.m_dDepth)), this.m_camera.matViewProjection);
      // The same mapping as ConvertSeriesValueToScreenCoord, but offset by the model rectangle's
      // Left and Top instead of the margins.
      return new PointInt(MathRoutines.RoundToInt(width / 2 * vectorTransformed.X + width / 2 + left),
        MathRoutines.RoundToInt(height / 2 + top - vectorTransformed.Y * (height / 2)));
    }

    /// <summary>
    /// Converts a collection of points from 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="points">Points.</param>
    /// <returns>Converted points.</returns>
    internal PointInt[] dgndw<TPoint>(SeriesBase3D series, IList<TPoint> points)
    {
      aebqk<TPoint> b = new aebqk<TPoint>();
      // Null or empty input gives null, not an empty array. Callers must check for null.
      if (points == null || points.Count < 1)
      {
        return null;
      }

      b.tibwj = null;
      b.tibwk = null;
      b.tibwm = null;
      b.tibwl = null;
                
      // Exactly one of the typed lists is set. The worker delegate uses the non-null one to read
      // coordinates without boxing. A list of any other type leaves all four null.
      if(points as IList<SeriesPoint3D> != null)
      {
        b.tibwj = points as IList<SeriesPoint3D>;                
      }
      else if(points as IList<PointLineSeries3D.SortedPoint> != null)
      {
        b.tibwk = points as IList<PointLineSeries3D.SortedPoint>;                
      }
      else if(points as IList<SeriesPointCompact3D> != null)
      {
        b.tibwm = points as IList<SeriesPointCompact3D>;                
      }
      else if(points as IList<SeriesPointCompactColored3D> != null)
      {
        b.tibwl = points as IList<SeriesPointCompactColored3D>;                
      }
        
      int pointCount = points.Count;
      b.tibwq = new PointInt[pointCount];

      RectangleRD b3dModelRectangle = this.MarginsRect;
      b.tibxj = b3dModelRectangle.Width;
      b.tibxl = b3dModelRectangle.Height;
      b.tibxk = b3dModelRectangle.Left;
      b.tibxm = b3dModelRectangle.Top;

      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }
      b.tibww = (AxisX3D)series.m_XAxis;
      AxisY3D b1 = (AxisY3D)series.m_YAxis;
      b.tibxh = (AxisZ3D)series.m_ZAxis;
      b.tibwt = this.m_dimensions.m_dWidth;
      b.tibwz = this.m_dimensions.m_dHeight;
      b.tibxe = this.m_dimensions.m_dDepth;
      b.tibwu = b.tibww.m_dMinimum;
      double maximum = b.tibww.m_dMaximum;
      b.tibxa = b1.m_dMinimum;
      double maximum1 = b1.m_dMaximum;
      b.tibxf = b.tibxh.m_dMinimum;
      double maximum2 = b.tibxh.m_dMaximum;
      // A zero-length axis range leaves the scale at 0, which avoids a division by zero. Every
      // point then lands on the axis minimum edge.
      b.tibwv = 0;
      if (maximum - b.tibwu != 0)
      {
        b.tibwv = b.tibwt / (maximum - b.tibwu);
      }

      b.tibxb = 0;
      if (maximum1 - b.tibxa != 0)
      {
        b.tibxb = b.tibwz / (maximum1 - b.tibxa);
      }

      b.tibxg = 0;
      if (maximum2 - b.tibxf != 0)
      {
        b.tibxg = b.tibxe / (maximum2 - b.tibxf);
      }

      b.tibws = b.tibww.m_bReversed;
      b.tibwy = b1.m_bReversed;
      b.tibxd = b.tibxh.m_bReversed;
      b.tibwr = b.tibww.m_scaleType == ScaleType.Linear;
      b.tibwx = b1.m_scaleType == ScaleType.Linear;
      b.tibxc = b.tibxh.m_scaleType == ScaleType.Linear;
      b.tibwn = false;
      b.tibwo = false;
      b.tibwp = 0d;
      // Data-break values are read only for a point-line series that reports breaking as active.
      // Other series keep the defaults false and 0.
      if (series as PointLineSeries3D != null)
      {
        PointLineSeries3D l = series as PointLineSeries3D;
        b.tibwn = l.IsBreakingEnabled();
        if (b.tibwn)
        {
          b.tibwo = l.m_dataBreaking.m_bNaNValue;
          b.tibwp = l.m_dataBreaking.m_dValue;
        }

      }

      b.tibxi = this.m_camera.matViewProjection;
      // Every per-point input is copied into b before the loop starts. Each iteration writes only
      // its own index of tibwq, so iterations do not share writable state.
      Parallel.For(0, pointCount, global::ElvaRo.SM.DefaultParallelOptions, b.kheak);

      return b.tibwq;
    }

    /// <summary>
    /// Converts a collection of points from 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="points">Points.</param>
    /// <returns>Converted points.</returns>
    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
    {
      return this.dgndw<SeriesPointCompact3D>(series, points);
    }

    /// <summary>
    /// Converts a collection of points from 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="points">Points.</param>
    /// <returns>Converted points.</returns>
    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
    {
      return this.dgndw<SeriesPointCompactColored3D>(series, points);
    }

    /// <summary>
    /// Converts a collection of points from 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="points">Points.</param>
    /// <returns>Converted points.</returns>
    public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPoint3D[] points)
    {
      return this.dgndw<SeriesPoint3D>(series, points);
    }

    /// <summary>
    /// Converts a collection of points from 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="series">Target series.</param>
    /// <param name="points">Points.</param>
    /// <returns>Converted points.</returns>
    internal PointInt[] dgndx(SeriesBase3D series, List<PointLineSeries3D.SortedPoint> points)
    {
      return this.dgndw<PointLineSeries3D.SortedPoint>(series, points);
    }

    /// <summary>
    /// Converts a collection of 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="coordsW">3D World Coordinates.</param>
    /// <returns>Converted points.</returns>
    public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
    {
      ScreenCoordProjector c = new ScreenCoordProjector();
      c.Points = coordsW;
      // Null input gives null. An empty array gives an empty result, because Parallel.For with a
      // count of 0 runs no iterations.
      if (c.Points == null)
      {
        return null;
      }

      int coordsCount = c.Points.Length;
      c.ScreenPoints = new PointInt[coordsCount];

      RectangleRD b3dModelRectangle = this.MarginsRect;
      c.Width = b3dModelRectangle.Width;
      c.Height = b3dModelRectangle.Height;
      c.Left = b3dModelRectangle.Left;
      c.Top = b3dModelRectangle.Top;
      c.Transform = this.m_camera.matViewProjection;
      Parallel.For(0, coordsCount, global::ElvaRo.SM.DefaultParallelOptions, c.ProjectPoint);

      return c.ScreenPoints;
    }

    /// <summary>
    /// Converts 3D World Coordinates to screen coordinates.
    /// </summary>
    /// <param name="points">Points to be converted.</param>
    /// <returns>Converted points.</returns>
    internal PointWithIndex[] dgndy(PointFloat3DWithIndex[] points)
    {
      IndexedPointProjector b = new IndexedPointProjector();
      b.Points = points;
      // Null input gives null. An empty array gives an empty result.
      if (b.Points == null)
      {
        return null;
      }

      int pointCount = b.Points.Length;
      b.ScreenPoints = new PointWithIndex[pointCount];

      RectangleRD b3dModelRectangle = this.MarginsRect;
      b.Width = b3dModelRectangle.Width;
      b.Height = b3dModelRectangle.Height;
      b.Left = b3dModelRectangle.Left;
      b.Top = b3dModelRectangle.Top;
      b.Transform = this.m_camera.matViewProjection;
      Parallel.For(0, pointCount, global::ElvaRo.SM.DefaultParallelOptions,
      b.ProjectPoint);
      return b.ScreenPoints;
    }

    /// <summary>
    /// Waits until all the given events are set.
    /// </summary>
    /// <param name="events">Array of events.</param>
    private void WaitForAllEvents(object events)
    {
      // WaitAll accepts at most 64 handles. With more than one handle it throws on an STA thread,
      // so this must run on an MTA or thread-pool thread.
      WaitHandle[] waitHandles = events as ManualResetEvent[];
      WaitHandle.WaitAll(waitHandles);
    }

    /// <summary>
    /// Converts Surface points to screen space matrix of floats.
    /// </summary>
    /// <param name="points">Points.</param>
    /// <param name="series">Series.</param>
    /// <returns>Converted float matrix.</returns>
    internal float[,] dgnea(SurfacePoint[,] points, SeriesBase3D series)
    {
      // Returns null while natiw is unset. Callers must treat null as "nothing to draw yet".
      if (this.m_Parent == null)
      {
        return null;
      }

      SurfaceValueMapper b = new SurfaceValueMapper();
      b.Data = points;
      b.RowCount = b.Data.GetLength(0);
      b.ColumnCount = b.Data.GetLength(1);
      b.Axis = (AxisY3D)series.m_YAxis;
      b.Dimension = this.m_dimensions.m_dHeight;
      b.Minimum = b.Axis.m_dMinimum;
      // Only the Y axis is mapped here. A zero Y range gives scale 0, which avoids a division by
      // zero.
      b.Scale = (b.Axis.m_dMaximum - b.Axis.m_dMinimum) != 0 ? this.m_dimensions.m_dHeight / (b.Axis.m_dMaximum - b.Axis.m_dMinimum) : 0;
      b.IsLinear = b.Axis.m_scaleType == ScaleType.Linear;
      b.Values = new float[b.RowCount, b.ColumnCount];

      // A reversed axis is handled by negating both the height and the scale, so the mapping
      // mirrors around the center. Offset is taken after the negation and so carries the sign.
      if (b.Axis.m_bReversed)
      {
        b.Dimension = -b.Dimension;
        b.Scale = -b.Scale;
      }

      b.Offset = b.Dimension / 2;
      // The loop runs over whichever dimension is not larger. MapRow loops over dimension 0 and
      // MapColumn over dimension 1.
      if(b.RowCount <= b.ColumnCount)
      {
            Parallel.For(0, b.RowCount, global::ElvaRo.SM.DefaultParallelOptions, b.MapRow);
      }
      else
      {
            Parallel.For(0, b.ColumnCount, global::ElvaRo.SM.DefaultParallelOptions, b.MapColumn);
      }

      return b.Values;
    }

    /// <summary>
    /// Converts Surface points to screen space vector matrix.
    /// </summary>
    /// <param name="points">Points.</param>
    /// <param name="series">Series.</param>
    /// <returns>Converted point array.</returns>
    internal Vector3[][] dgneb(SurfacePoint[,] points, SeriesBase3D series)
    {
      // Returns null while natiw is unset.
      if (this.m_Parent == null)
      {
        return null;
      }

      if (series.m_XAxis == null || series.m_YAxis == null || series.m_ZAxis == null)
      {
        series.PullNodesViewInL();
      }

      SurfaceCoordMapper b = new SurfaceCoordMapper();
      b.Data = points;
      b.AxisX = series.m_XAxis;
      b.AxisY = series.m_YAxis;
      b.AxisZ = series.m_ZAxis;
      b.ScaleX = 0;
      b.ScaleY = 0;
      b.ScaleZ = 0;
      if (b.AxisX.m_dMaximum - b.AxisX.m_dMinimum != 0)
      {
        b.ScaleX = this.m_dimensions.m_dWidth / (b.AxisX.m_dMaximum - b.AxisX.m_dMinimum);
      }

      if (b.AxisY.m_dMaximum - b.AxisY.m_dMinimum != 0)
      {
        b.ScaleY = this.m_dimensions.m_dHeight / (b.AxisY.m_dMaximum - b.AxisY.m_dMinimum);
      }

      if (b.AxisZ.m_dMaximum - b.AxisZ.m_dMinimum != 0)
      {
        b.ScaleZ = this.m_dimensions.m_dDepth / (b.AxisZ.m_dMaximum - b.AxisZ.m_dMinimum);
      }

      int xTicks = b.Data.GetLength(0);
      b.Count = b.Data.GetLength(1);
      bool bXReversed = b.AxisX.m_bReversed;
      bool bYReversed = b.AxisY.m_bReversed;
      bool bZReversed = b.AxisZ.m_bReversed;
      b.LinearX = b.AxisX.m_scaleType == ScaleType.Linear;
      b.LinearY = b.AxisY.m_scaleType == ScaleType.Linear;
      b.LinearZ = b.AxisZ.m_scaleType == ScaleType.Linear;
      b.Width = this.m_dimensions.m_dWidth;
      b.Height = this.m_dimensions.m_dHeight;
      b.Depth = this.m_dimensions.m_dDepth;
      b.MinX = b.AxisX.m_dMinimum;
      b.MinY = b.AxisY.m_dMinimum;
      b.MinZ = b.AxisZ.m_dMinimum;
      b.Result = new SharpDX.Vector3[xTicks][];
      // As in dgnea, reversing negates both the extent and the scale of that axis.
      if (bXReversed)
      {
        b.Width = -b.Width;
        b.ScaleX = -b.ScaleX;
      }

      if (bYReversed)
      {
        b.Height = -b.Height;
        b.ScaleY = -b.ScaleY;
      }

      if (bZReversed)
      {
        b.Depth = -b.Depth;
        b.ScaleZ = -b.ScaleZ;
      }

      // The all-linear case uses MapRowLinear. Any logarithmic axis sends every row through MapRow. The
      // result has one array per dimension-0 index.
      if (b.LinearX & b.LinearY & b.LinearZ)
      {
        Parallel.For(0, xTicks, global::ElvaRo.SM.DefaultParallelOptions, b.MapRowLinear);
      }
      else
      {
        Parallel.For(0, xTicks, global::ElvaRo.SM.DefaultParallelOptions, b.MapRow);
      }

      return b.Result;
    }

    /// <summary>
    /// Moves a screen space point to the other screen space position
    /// </summary>
    /// <param name="axisBinding">View3DAxisBinding</param>
    /// <param name="startPoint"> Start point in 3D world coordinates</param>
    /// <param name="destinationScreenCoordinate">Destination point in screen coordinates</param>
    /// <param name="dimension">MovementDimension</param>
    /// <param name="useDIP">If false, screen coordinates are in device pixel's</param>
    /// <returns>New point position in 3D world coordinates</returns>
    public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
    {
      AxisX3D axisX;
      AxisY3D axisY;
      AxisZ3D axisZ;
      if (axisBinding == Axis3DBinding.Primary) {
        axisX = this.m_XAxisPrimary3D;
        axisY = this.m_YAxisPrimary3D;
        axisZ = this.m_ZAxisPrimary3D;
      } else {
        axisX = this.m_XAxisSecondary3D;
        axisY = this.m_YAxisSecondary3D;
        axisZ = this.m_ZAxisSecondary3D;
      }

      // The drag anchor is rebuilt only when the start point differs from the cached natxr. Across
      // moves of one drag the same start point is passed, so the plane and the grab offset in
      // natxs stay fixed. wsnvw and dgneh reset natxr to double.MinValue, which forces a rebuild
      // after axis, wall or camera changes.
      if (startPoint.X != this.m_movePointLast.X || startPoint.Y != this.m_movePointLast.Y || startPoint.Z != this.m_movePointLast.Z)
      {
        float startX = axisX.AxisValueToCoord(startPoint.X, this.m_dimensions.m_dWidth);
        float startY = axisY.AxisValueToCoord(startPoint.Y, this.m_dimensions.m_dHeight);
        float startZ = axisZ.AxisValueToCoord(startPoint.Z, this.m_dimensions.m_dDepth);
        Vector3 start = new Vector3(startX, startY, startZ);
        PointInt iniScreenPoint = this.dgndv(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);
        this.m_rayInteraction = this.CreatePickRay(new Vector2(iniScreenPoint.X, iniScreenPoint.Y));
        this.m_fInteractionDistance = Vector3.Distance(start, this.m_camera.relativeViewPos);
        // The plane passes through the start point with its normal along the camera-to-point line,
        // so it faces the camera. This is the plane used for single-axis and all-axis moves.
        Vector3 normal = start - (this.m_camera.relativeViewPos);
        this.m_planeInteraction = new Plane(start, normal);
        // natxs keeps the axis values of the point under the cursor, not of the start point. Later
        // moves add only the difference from natxs, so the offset between cursor and point stays
        // the same while dragging.
        bool hit = this.m_planeInteraction.Intersects(ref this.m_rayInteraction, out this.m_vec3InteractionStart);
        if (hit) {
          this.m_ptInteractionStart.X = axisX.CoordToAxisValue(this.m_vec3InteractionStart.X, this.m_dimensions.m_dWidth);
          this.m_ptInteractionStart.Y = axisY.CoordToAxisValue(this.m_vec3InteractionStart.Y, this.m_dimensions.m_dHeight);
          this.m_ptInteractionStart.Z = axisZ.CoordToAxisValue(this.m_vec3InteractionStart.Z, this.m_dimensions.m_dDepth);
          this.m_movePointLast.X = startPoint.X;
          this.m_movePointLast.Y = startPoint.Y;
          this.m_movePointLast.Z = startPoint.Z;
        }
      }

      float finalX = (float) destinationScreenCoordinate.X;
      float finalY = (float) destinationScreenCoordinate.Y;
      // Only the destination is converted from DIPs. The start point is projected through dgndv,
      // which already yields device pixels. The default of true here differs from
      // IsPositionOverGraphArea, whose default is false.
      if (useDIP) {
        finalX = DpiHelper.DipToPx(finalX, true);
        finalY = DpiHelper.DipToPx(finalY, true);
      }

      Ray ray = this.CreatePickRay(new Vector2(finalX, finalY));
      // The NaN values are never returned. Every path below overwrites them with the start point
      // or the moved point.
      PointDouble3D pointNew = new PointDouble3D(double.NaN, double.NaN, double.NaN);
      // With exactly two axes chosen, the ray is cut with an axis-aligned plane through the grab
      // hit point natxw, so the third axis cannot change. With one axis or all three, the
      // camera-facing plane is used.
      Plane plane = this.m_planeInteraction;
      if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z)) {
        plane = new Plane(this.m_vec3InteractionStart, new Vector3(0, 0, 1));
      }
      else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z)) {
        plane = new Plane(this.m_vec3InteractionStart, new Vector3(0, 1, 0));
      }
      else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z)) {
        plane = new Plane(this.m_vec3InteractionStart, new Vector3(1, 0, 0));
      }
      
      Vector3 newCoordinates;
      bool datachanged = plane.Intersects(ref ray, out newCoordinates);
      if (datachanged) {
        // With all three axes, the hit is pushed along the camera ray until its distance from the
        // camera equals natxv, the distance of the start point. For example, with natxv 10 and a
        // hit 8 away, the point moves 2 units further from the camera.
        if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z)) {
          float length = Vector3.Distance(newCoordinates, this.m_camera.relativeViewPos);
          Vector3 dir = newCoordinates - (this.m_camera.relativeViewPos);
          dir.Normalize();
          newCoordinates += dir * (this.m_fInteractionDistance - length);
        }

        pointNew.X = startPoint.X;
        pointNew.Y = startPoint.Y;
        pointNew.Z = startPoint.Z;
        if (dimension.HasFlag(MovementDimension.X)) {
          pointNew.X += axisX.CoordToAxisValue(newCoordinates.X, this.m_dimensions.m_dWidth) - this.m_ptInteractionStart.X;
        }

        if (dimension.HasFlag(MovementDimension.Y)) {
          pointNew.Y += axisY.CoordToAxisValue(newCoordinates.Y, this.m_dimensions.m_dHeight) - this.m_ptInteractionStart.Y;
        }

        if (dimension.HasFlag(MovementDimension.Z)) {
          pointNew.Z += axisZ.CoordToAxisValue(newCoordinates.Z, this.m_dimensions.m_dDepth) - this.m_ptInteractionStart.Z;
        }

        // If a NaN or infinite value comes out, for example from a logarithmic axis given a
        // non-positive world value, the start point is returned unchanged.
        if (double.IsNaN(pointNew.X) || double.IsNaN(pointNew.Y) || double.IsNaN(pointNew.Z) || double.IsInfinity(pointNew.X) || double.IsInfinity(pointNew.Y) || double.IsInfinity(pointNew.Z))
        {
          pointNew.X = startPoint.X;
          pointNew.Y = startPoint.Y;
          pointNew.Z = startPoint.Z;
        }
      }
      else
      {
        pointNew.X = startPoint.X;
        pointNew.Y = startPoint.Y;
        pointNew.Z = startPoint.Z;
      }

      return pointNew;
    }
    #endregion

    #region Internal methods

    /// <summary>
    /// Handles property changed event.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="changedProperty">Changed property.</param>
    /// <param name="propertyFlags">Property flags.</param>
    /// <param name="callerPropertyName">Name of property that called this method.</param>
    internal override void ExecPropertyChanged(object sender, object changedProperty, uint propertyFlags, string callerPropertyName)
    {
      bool canResetDataCursor = false;
      if (sender is Axis3DBase)
      {
        // Flag bits 2048 or 128 from an axis clear the polygon, mesh and volume caches bound to
        // that axis. All other axis changes still reach dgndo and allow a cursor reset.
        if ((propertyFlags & 2048U) == 2048 || (propertyFlags & 128U) == 128)
        {
          this.InvalidateSeriesForAxis((Axis3DBase) sender);
          this.FreePolygonsOfAxis((Axis3DBase) sender);
          this.FreeMeshModelsOfAxis((Axis3DBase) sender);
          this.FreeVolumeModelsOfAxis((Axis3DBase) sender);
        }

        this.InvalidateGridWallsForAxis((Axis3DBase) sender);
        canResetDataCursor = true;
      }

      if (sender is SeriesBase3D)
      {
        // Flag bit 32 from a series discards that series' cached draw data.
        if ((propertyFlags & 32U) == 32)
        {
          // Free draw datas
          ((SeriesBase3D) sender).FreeDrawData();
        }
      }

      if (changedProperty is WallBase)
      {
        this.dgneh();
        // kpbty is set again on camera and dimension changes below, so all three cases mark the
        // view for redraw.
        this.m_bSortingDirty = true;
      }

      if (changedProperty is SeriesTitle3D || changedProperty is LegendBox3D)
      {
        if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible)
        {
          this.FreeAllLegendBoxIconData();
        }
      }

      if (sender is Camera3D)
      {
        this.wsnvw();
        // Camera changes clear axis and wall caches, because both depend on the view matrix.
        this.FreeObjectsInternalBitmap(FreeDrawDataReason.PropertyChanged);
        this.dgneh();
        canResetDataCursor = true;
        if (((ChildPropertyChangedFlags) propertyFlags).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
        {
          // Add event trigger when the view is rotated and/or zoomed
          this.ValidateSeriesZAndTransparencyOrder();
        }
      }

      if (changedProperty is BarViewOptions3D)
      {
        this.InvalidateDrawData(false);
      }

      if (changedProperty == this.m_dimensions)
      {
        // A change in dimensions alters every world-to-value scale. Axis, wall and series caches
        // are cleared, surface series are told through UpdatePaletteRange, and point-line series are flagged
        // through m_bPositionsChanged.
        this.wsnvw();
        this.dgneh();
        this.InvalidateDrawData(false);
        this.FreeAllMeshModelBuffers();
        this.FreeObjectsInternalBitmap(FreeDrawDataReason.PropertyChanged);
        this.FreeAllPolygonObjectsData();
        this.FreeAllRectangleObjectsData();
        foreach (SeriesBase3D s in this.GetAll3DSeries())
        {
          if (s is SurfaceSeries3DBase)
          {
            ((SurfaceSeries3DBase) s).UpdatePaletteRange();
          }
          else if (s is PointLineSeries3D)
          {
            (s as PointLineSeries3D).m_bPositionsChanged = true;
          }
        }

        canResetDataCursor = true;
      }

      if (sender is Annotation3D)
      {
        Annotation3D annot = (Annotation3D) sender;
        // Flag bit 8192 routes the annotation to RecalculateAnnotationsOrder. Any other annotation change only frees its
        // cached objects.
        if ((propertyFlags & 8192U) == 8192)
        {
          this.RecalculateAnnotationsOrder(annot, callerPropertyName, this);
        }
        else
        {
          // Free cached control/paint objects
          annot.FreeDrawData(FreeDrawDataReason.None);
        }
      }

      if (this.m_legendBox3D != null && this.m_legendBox3D.m_bVisible)
      {
        if (this.HasSeriesChangedShadow()) // Legend needs recalculation
        {
          this.FreeAllLegendBoxIconData();
        }
      }

      // Flag bit 16 forces the legend to be rebuilt even when it is hidden or dgnes reports no
      // need.
      if ((propertyFlags & 16U) == 16)
      {
        this.FreeAllLegendBoxIconData();
      }

      if (sender is Camera3D)
      {
        // natyd is cleared after the cache work above. The natub handler receives camera, view and
        // natiw, and is invoked through natiy only when a handler is set.
        this.natyd = null;
        this.m_bSortingDirty = true;
        if (this.m_cameraViewChangedHandler != null)
        {
          this.m_Chart.RaiseChartEvent(this.m_cameraViewChangedHandler, new object[] {this.m_camera, this, this.m_Parent});
        }
      }

      if (changedProperty == this.m_dimensions)
      {
        this.natyd = null;
        this.m_bSortingDirty = true;
        if (this.m_dimensionsChangedHandler != null)
        {
          // The natuc handler receives width, height and depth followed by the view and natiw.
          this.m_Chart.RaiseChartEvent(this.m_dimensionsChangedHandler,
            new object[] {this.m_dimensions.m_dWidth, this.m_dimensions.m_dHeight, this.m_dimensions.m_dDepth, this, this.m_Parent});
        }
      }

      if (canResetDataCursor && this.m_listPointLineSeries3D != null)
      {
        // DataCursor position may need refresh due to camera or view size change: update all cursors to make sure they display correct values
        foreach (PointLineSeries3D l in this.m_listPointLineSeries3D)
        {
          l.m_bPositionsChanged = true;
        }
      }

      // The view passes itself as sender, not the original sender, so the base sees every change
      // as coming from the view.
      base.ExecPropertyChanged(this, changedProperty, propertyFlags, callerPropertyName);
    }

    /// <summary>
    /// Assigns the control.
    /// </summary>
    /// <param name="control">The control.</param>
    internal void dgnec(FreeDrawDataReason control)
    {
      // The control is assigned before freeing, because FreeDrawData passes natol to ysdbm and to
      // the data cursor.
      this.natol = control;
      this.FreeDrawData();
    }

    /// <summary>
    /// Frees all the drawing resources used by the view.
    /// </summary>
    internal override void FreeDrawData()
    {
      if (this.m_legendBox3D != null)
      {
        this.m_legendBox3D.FreeDrawData();
      }
      // Free draw data of 3D Axes.
      this.wsnvw();
      // Free draw data of walls.
      this.dgneh();
      this.FreeAllLegendBoxIconData();
      this.PendingFreeLegendBoxIconData();

      this.FreeAllMeshModelBuffers();
      this.InvalidateDrawData(false);
      this.FreeAllPolygonObjectsData();
      this.FreeAllRectangleObjectsData();
      this.FreeObjectsInternalBitmap(natol);
      
      // Free ping pong background image
      if (this.natxx != null)
      {
        this.natxx.FreeDrawData();
      }

      // Free previously allocated bitmap or RenderTarget
      if (this.natxj != null)
      {
        // Each field is set to null after Dispose, so a later call to FreeDrawData skips it.
        this.natxj.Dispose();
        this.natxj = null;
      }

      if (this.natxk != null)
      {
        this.natxk.Dispose();
        this.natxk = null;
      }

      if (this.m_dataCursor != null)
      {
        this.m_dataCursor.FreeDrawData(this.natol);
      }
      
      // The base runs last, after every resource owned by this view has been released.
      base.FreeDrawData();
    }

    #region Axis-specific caches

    /// <summary>
    /// Frees polygon cache when parent axis changes.
    /// </summary>
    /// <param name="axis">Axis.</param>
    private void FreePolygonsOfAxis(Axis3DBase axis)
    {
      if (this.m_listPolygons != null)
      {
        foreach (Polygon3D p in this.m_listPolygons)
        {
          if (p != null)
          {
            // Items not yet bound to axes are bound first. Otherwise the reference comparison
            // below could never match. Null entries are skipped.
            if (p.mtywy == null || p.mtywz == null || p.mtyxa == null)
            {
              p.ChangeParentChartNode(this);
            }

            if (p.mtywy == axis || p.mtywz == axis || p.mtyxa == axis)
            {
              p.mtuov();
            }
          }
        }
      }
    }

    /// <summary>
    /// Frees mesh model cache when parent axis changes.
    /// </summary>
    /// <param name="axis">Axis.</param>
    private void FreeMeshModelsOfAxis(Axis3DBase axis)
    {
      if (this.m_listMeshModels != null)
      {
        foreach (MeshModel m in this.m_listMeshModels)
        {
          if (m != null)
          {
            // Items not yet bound to axes are bound first so the comparison can match.
            if (m.m_xAxis == null || m.m_yAxis == null || m.m_zAxis == null)
            {
              m.ChangeParentChartNode(this);
            }

            if (m.m_xAxis == axis || m.m_yAxis == axis || m.m_zAxis == axis)
            {
              m.FreeDrawData();
            }
          }
        }
      }
    }

    /// <summary>
    /// Frees volume model data when parent axis changes.
    /// </summary>
    /// <param name="axis">Axis.</param>
    private void FreeVolumeModelsOfAxis(Axis3DBase axis)
    {
      if (this.m_listVolumeModels != null)
      {
        foreach (VolumeModel v in this.m_listVolumeModels)
        {
          if (v != null)
          {
            // Items not yet bound to axes are bound first so the comparison can match.
            if (v.m_XAxisFinal == null || v.m_YAxisFinal == null || v.m_ZAxisFinal == null)
            {
              v.ChangeParentChartNode(this);
            }

            if (v.m_XAxisFinal == axis || v.m_YAxisFinal == axis || v.m_ZAxisFinal == axis)
            {
              v.DisposeVolume();
            }
          }
        }
      }
    }

    #endregion // Axis-specific caches

    /// <summary>
    /// Frees axis cache.
    /// </summary>
    internal override void wsnvw()
    {
      // Free 3D axes' draw data.
      this.FreeAxisDrawData(this.m_XAxisPrimary3D);
      // Null axes are skipped by FreeAxisDrawData, so unset secondary axes are allowed.
      this.FreeAxisDrawData(this.m_XAxisSecondary3D);
      this.FreeAxisDrawData(this.m_YAxisPrimary3D);
      this.FreeAxisDrawData(this.m_YAxisSecondary3D);
      this.FreeAxisDrawData(this.m_ZAxisPrimary3D);
      this.FreeAxisDrawData(this.m_ZAxisSecondary3D);

      // Reset data cursor camera control values.
      this.m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
    }

    private void FreeAxisDrawData(Axis3DBase axis)
    {
      if (axis != null)
      {
        axis.FreeDrawData();
      }
    }

    /// <summary>
    /// Clears 3D planes.
    /// </summary>
    internal void dgneh()
    {
      // Back wall.
      if (this.m_wallBack != null)
      {
        this.m_wallBack.Resources_Dispose();
      }

      // Front wall.
      if (this.m_wallFront != null)
      {
        this.m_wallFront.Resources_Dispose();
      }

      // Left wall.
      if (this.m_wallLeft != null)
      {
        this.m_wallLeft.Resources_Dispose();
      }

      // Right wall.
      if (this.m_wallRight != null)
      {
        this.m_wallRight.Resources_Dispose();
      }

      // Top wall.
      if (this.m_wallTop != null)
      {
        this.m_wallTop.Resources_Dispose();
      }

      // Bottom wall.
      if (this.m_wallBottom != null)
      {
        this.m_wallBottom.Resources_Dispose();
      }

      // Reset data cursor camera control values.
      this.m_movePointLast = new PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
    }

    /// <summary>
    /// Returns a list of walls of the view.
    /// </summary>
    /// <returns>List of existing walls.</returns>
    public SCG.List<WallBase> GetWalls()
    {
      // A new list is built on each call, in the order back, front, bottom, top, left, right.
      // Missing walls are left out, so the list can be empty.
      SCG.List<WallBase> listWalls = new SCG.List<WallBase>();
      if (m_wallBack != null) {
        listWalls.Add(m_wallBack);
      }
      
      if (m_wallFront != null) {
        listWalls.Add(m_wallFront);
      }
      
      if (m_wallBottom != null) {
        listWalls.Add(m_wallBottom);
      }

      if (m_wallTop != null) {
        listWalls.Add(m_wallTop);
      }

      if (m_wallLeft != null) {
        listWalls.Add(m_wallLeft);
      }

      if (m_wallRight != null) {
        listWalls.Add(m_wallRight);
      }

      return listWalls;
    }

    #endregion

    /// <summary>
    /// Finds out if the given position is over graph area
    /// Position must be given as CONTROL COORDINATES.
    /// </summary>
    /// <param name="x">X-coordinate.</param>
    /// <param name="y">Y-coordinate.</param>
    /// <param name="useDIP">True if input coordinates are in device independent pixels; otherwise false.</param>
    /// <returns>True - position is over graph area; False - is not over graph area.</returns>
    [System.ComponentModel.Description("Finds out if the given position is over graph area")]
    public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
    {
      if (useDIP) {
        // Converts the DIP input to device pixels in place before the test.
        UserInteractiveObject.DipToPixels(ref x, ref y);
      }

      return this.PositionOverGraph(new CoordXY(x, y));
    }

    /// <summary>
    /// Finds out if the given position is over graph area.
    /// Position must be given as CONTROL COORDINATES.
    /// </summary>
    /// <param name="coord">X and Y coordinates.</param>
    /// <returns>True - position is over graph area; False - is not over graph area.</returns>
    protected override bool PositionOverGraph(CoordXY coord)
    {
      // The rest of the test works in device pixels. The margin check assumes lmtct and lmtcs are
      // on the same scale as the margins.
      PointInt coordCI = ChartExtensions.ToPointInt(new Double2(coord.X, coord.Y), global::gtaww.rcjfg);
      int x = coordCI.X;
      int y = coordCI.Y;

      // Can't compare directly to 3D model rectangle because rotated 3D model is often larger.
      if (this.m_iMarginLeft > x || x > this.m_Chart.lmtct - this.m_iMarginRight 
                                 || this.m_iMarginTop > y || y > this.m_Chart.lmtcs - this.m_iMarginBottom)
      {
        return false;
      }else
      {
        // Calculate 3D ray that originates from the camera position and the mouse cursor position.
        Ray r = this.CreatePickRay(new Vector2(x, y));

        // Check ray intersection with X=0 plane.
        Vector3 p;
        // Box half-extents. For example, width 100 accepts X in -50..50 on each center plane.
        float wHalf = (float) (this.m_dimensions.m_dWidth / 2);
        float hHalf = (float) (this.m_dimensions.m_dHeight / 2);
        float dHalf = (float) (this.m_dimensions.m_dDepth / 2);
        if (this.RayZoomPlaneIntersectionZ3D(ref r, out p) &&
            -wHalf <= p.X && p.X <= wHalf &&
            -hHalf <= p.Y && p.Y <= hHalf)
        {
          return true;
        }
        else
        {
          // Check ray intersection with Y=0 plane.
          if (this.RayZoomPlaneIntersectionY3D(ref r, out p) &&
              -wHalf <= p.X && p.X <= wHalf &&
              -dHalf <= p.Z && p.Z <= dHalf)
          {
            return true;
          }
          else
          {
            // Check ray intersection with Z=0 plane.
            if (this.RayZoomPlaneIntersectionX3D(ref r, out p) &&
                -hHalf <= p.Y && p.Y <= hHalf &&
                -dHalf <= p.Z && p.Z <= dHalf)
            {
              return true;
            }
            else
            {
              return false;
            }
          }
        }
      }
    }
  }
}
