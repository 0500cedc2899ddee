/*
 * Maps between series values, 3D world coordinates and screen pixels for the 3D view, and frees
 * cached draw data when child objects change. Value-to-world conversion goes through each axis's
 * ValueToCoordinate or CoordinateToValue against the view's width, height and depth.
 * World-to-screen conversion applies the camera's viewPerspMatrix and scales the result into the
 * graph area. The bulk converters copy axis ranges, scales and the matrix into a helper object and
 * let Parallel.For fill its output array. MovePoint keeps a start plane and start value between
 * calls, and the draw-data reset methods clear its cache key rbmrt so that plane is rebuilt.
 */
using System;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using System.Threading.Tasks;

using System.Collections.Generic;

using System.ComponentModel;
using ElvaRo.RenderingDefinitions;
using DpiHelper = ElvaRo.WPF.BindableCharting.DpiHelper;


namespace ElvaRo.WPF.Charting.Views.View3D
{
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// Converts world coordinates to series values.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		public PointDouble3D Convert3DWorldCoordToSeriesValue(SeriesBase3D series, double x, double y, double z)
		{
			//If analyses are null, poll them.
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
			{
				// Any missing axis reference is refreshed first, because the conversion below
				// dereferences all three axes.
				series.UpdateAxisReferences();
			}
			// Each world component is converted on its own axis against the matching view
			// dimension: x against width, y against height and z against depth.
			return new PointDouble3D(series.m_axisX.CoordinateToValue(x, m_dimensions.m_dWidth),
				series.m_axisY.CoordinateToValue(y, m_dimensions.m_dHeight),
				series.m_axisZ.CoordinateToValue(z, m_dimensions.m_dDepth));
		}

		/// <summary>
		/// This overload takes the axes explicitly and skips the axis refresh, so the caller must
		/// pass non-null axes.
		/// </summary>
		internal PointDouble3D Convert3DWorldCoordToSeriesValue(AxisX3D axisX, AxisY3D axisY, AxisZ3D axisZ, SharpDX.Vector3 point)
		{
			return new PointDouble3D(axisX.CoordinateToValue(point.X, m_dimensions.m_dWidth), axisY.CoordinateToValue(point.Y, m_dimensions.m_dHeight), axisZ.CoordinateToValue(point.Z, m_dimensions.m_dDepth));
		}

		/// <summary>
		/// Calculates length of the given value-based range in 3D world coordinates.
		/// </summary>
		/// <param name="series">Series which range should be converted.</param>
		/// <param name="xValueRange">X value range.</param>
		/// <param name="yValueRange">Y value range.</param>
		/// <param name="zValueRange">Z value range.</param>
		/// <returns>Length of the given ranges in 3D world coordinates.</returns>
		public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(SeriesBase3D series, double xValueRange, double yValueRange, double zValueRange)
		{
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
			{
				series.UpdateAxisReferences();
			}
			// The interval below is centred on zero, so its lower end is negative. With linear
			// scales, the world length depends only on the width of the range and not on where the
			// range sits.
			if (series.m_axisX.m_scaleType == ScaleType.Logarithmic || series.m_axisY.m_scaleType == ScaleType.Logarithmic || series.m_axisZ.m_scaleType == ScaleType.Logarithmic)
			{
				throw new Exception("This function does not work with logarithmic scales.");
			}

			// The interval runs from -range/2 to +range/2, and its world length is taken per axis.
			PointDouble3D pointWorldMin = ConvertSeriesValueTo3DWorldCoord(series, -(xValueRange / 2),
				-(yValueRange / 2), -(zValueRange / 2));
			PointDouble3D pointWorldMax = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2,
				yValueRange / 2, zValueRange / 2);

			// Abs keeps each length positive even when an axis maps the higher value to the lower
			// coordinate. Example: an x range of 10 gives ends -5 and 5, and an axis mapping
			// 0..100 onto a width of 200 puts them 20 world units apart.
			return new PointDouble3D(
				Math.Abs(pointWorldMin.X - pointWorldMax.X),
				Math.Abs(pointWorldMin.Y - pointWorldMax.Y),
				Math.Abs(pointWorldMin.Z - pointWorldMax.Z));
		}

		/// <summary>
		/// Converts the Series coordinates to screen coordinates.
		/// </summary>
		/// <param name="series">Series which coordinates should be converted.</param>
		/// <param name="x">X value.</param>
		/// <param name="y">Y value.</param>
		/// <param name="z">Z value.</param>
		/// <returns>PointInt which represents the screen coordinates.</returns>
		public PointInt ConvertSeriesValueToScreenCoord(SeriesBase3D series, double x, double y, double z)
		{
			//If analyses are null, poll them.
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
			{
				// Missing axis references are refreshed for the same reason as in
				// Convert3DWorldCoordToSeriesValue.
				series.UpdateAxisReferences();
			}

			// The graph area is read once, and its width and height are the pixel extent the
			// projected point is spread over.
			ElvaRo.RenderingDefinitions.RectangleRD chartArea = graphArea;
			float viewWidth = chartArea.Width;
			float viewHeight = chartArea.Height;

			// TransformCoordinate applies the view-perspective matrix and divides by w, and the
			// returned pixel maps -1..1 to the full width and height. Example: a width of 800,
			// margin left of 40 and projected X of 0.5 give 400*0.5+400+40 = 640. A height of 600,
			// margin top of 20 and projected Y of 0.5 give 300+20-150 = 170, because screen y
			// grows downward.
			SharpDX.Vector3 point3DScaled = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(
				series.m_axisX.ValueToCoordinate(x, m_dimensions.m_dWidth),
				series.m_axisY.ValueToCoordinate(y, m_dimensions.m_dHeight),
				series.m_axisZ.ValueToCoordinate(z, m_dimensions.m_dDepth)), m_camera.viewPerspMatrix);

			//Convert the scaled coordinates to screen coordinates.
			return new PointInt(MathRoutines.RoundToInt((viewWidth / 2) * point3DScaled.X + viewWidth / 2 + m_iMarginLeft), MathRoutines.RoundToInt(viewHeight / 2 + m_iMarginTop - point3DScaled.Y * viewHeight / 2));
		}

		/// <summary>
		/// Despite the name, the inputs are axis values rather than world coordinates, and they go
		/// through the chosen axes before projection. Any binding other than Primary selects the
		/// secondary axes.
		/// </summary>
		internal PointInt Convert3DWorldCoordToScreenCoords(Axis3DBinding axisBinding, double xAxisValue, double yAxisValue, double zAxisValue)
		{
			AxisX3D XAxis;
			AxisY3D YAxis;
			AxisZ3D ZAxis;

			if (axisBinding == Axis3DBinding.Primary)
			{
				XAxis = m_XAxisPrimary3D;
				YAxis = m_YAxisPrimary3D;
				ZAxis = m_ZAxisPrimary3D;
			}
			else
			{
				XAxis = m_XAxisSecondary3D;
				YAxis = m_YAxisSecondary3D;
				ZAxis = m_ZAxisSecondary3D;
			}

			// Unlike ConvertSeriesValueToScreenCoord, this offsets by the graph area's own Left
			// and Top rather than by the margin fields.
			ElvaRo.RenderingDefinitions.RectangleRD chartArea = graphArea;
			float viewWidth = chartArea.Width;
			float viewHeight = chartArea.Height;
			float viewLeft = chartArea.Left;
			float viewTop = chartArea.Top;

			SharpDX.Vector3 point3DScaled = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(XAxis.ValueToCoordinate(xAxisValue, m_dimensions.m_dWidth), YAxis.ValueToCoordinate(yAxisValue, m_dimensions.m_dHeight), ZAxis.ValueToCoordinate(zAxisValue, m_dimensions.m_dDepth)), m_camera.viewPerspMatrix);
			// This uses the same mapping as ConvertSeriesValueToScreenCoord: X from -1..1 spans
			// Left to Left+Width, and Y is flipped so +1 lands at Top. Results are rounded to
			// whole pixels.
			return new PointInt(MathRoutines.RoundToInt((viewWidth / 2) * point3DScaled.X + viewWidth / 2 + viewLeft), MathRoutines.RoundToInt(viewHeight / 2 + viewTop - point3DScaled.Y * viewHeight / 2));
		}

		/// <summary>
		/// Converts a chart's axis values to screen coordinates.
		/// </summary>
		/// <typeparam name="T">One of the following types:
		/// <list type="bullet">
		/// <item>
		/// <description><see cref="SeriesPoint3D"/></description>
		/// </item>
		/// <item>
		/// <description><see cref="PointLineSeries3D.InternalPoint"/></description>
		/// </item>
		/// <item>
		/// <description><see cref="SeriesPointCompact3D"/></description>
		/// </item>
		/// <item>
		/// <description><see cref="SeriesPointCompactColored3D"/></description>
		/// </item>
		/// </list>
		/// </typeparam>
		/// <param name="series">Series which the points belong to.</param>
		/// <param name="points">Array of <typeparamref name="T"/> objects to convert.</param>
		/// <returns><see cref="PointInt"/> array that represents screen coordinates.</returns>
		internal PointInt[] ConvertPoints<T>(SeriesBase3D series, IList<T> points)
		{
			GenericObject<T> generic = new GenericObject<T>();
			// Null or empty input yields null rather than an empty array.
			if (points == null || points.Count < 1)
				return null;

			generic.seriesPoints = null;
			generic.internalPoints = null;
			generic.seriesPointCompactPoints = null;
			generic.seriesPointCompactColoredPoints = null;

			// Only one typed view of the list is set, chosen by the runtime type of points. If T
			// matches none of the four types, all four fields stay null.
			if (points is IList<SeriesPoint3D>)
				generic.seriesPoints = points as IList<SeriesPoint3D>;
			else if (points is IList<PointLineSeries3D.NearestPointStructMod>)
				generic.internalPoints = points as IList<PointLineSeries3D.NearestPointStructMod>;
			else if (points is IList<SeriesPointCompact3D>)
				generic.seriesPointCompactPoints = points as IList<SeriesPointCompact3D>;
			else if (points is IList<SeriesPointCompactColored3D>)
				generic.seriesPointCompactColoredPoints = points as IList<SeriesPointCompactColored3D>;

			int pointCount = points.Count;
			generic.screenPoints = new PointInt[pointCount];

			// The graph area, axis ranges and camera matrix are copied into the helper, so every
			// parallel call to Func reads this one snapshot instead of the view's fields.
			ElvaRo.RenderingDefinitions.RectangleRD chartArea = graphArea;
			generic.viewWidth = chartArea.Width;
			generic.viewHeight = chartArea.Height;
			generic.viewLeft = chartArea.Left;
			generic.viewTop = chartArea.Top;

			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
			{
				// Missing axis references are refreshed before the casts below read them.
				series.UpdateAxisReferences();
			}
			generic.XAxis = (AxisX3D)series.m_axisX;
			AxisY3D YAxis = (AxisY3D)series.m_axisY;
			generic.ZAxis = (AxisZ3D)series.m_axisZ;

			generic.viewWidth3D = m_dimensions.m_dWidth;
			generic.viewHeight3D = m_dimensions.m_dHeight;
			generic.viewDepth3D = m_dimensions.m_dDepth;

			generic.xMin = generic.XAxis.m_dMinimum;
			double xMax = generic.XAxis.m_dMaximum;

			generic.yMin = YAxis.m_dMinimum;
			double yMax = YAxis.m_dMaximum;

			generic.zMin = generic.ZAxis.m_dMinimum;
			double zMax = generic.ZAxis.m_dMaximum;
			generic.xAxisScale = 0;

			// A zero-width axis range leaves the scale at 0 instead of dividing by zero. Example:
			// a width of 100 with x from 0 to 20 gives an xAxisScale of 5 world units per value.
			if (xMax - generic.xMin != 0)
			{
				generic.xAxisScale = generic.viewWidth3D / (xMax - generic.xMin);
			}
			generic.yAxisScale = 0;

			if (yMax - generic.yMin != 0)
			{
				generic.yAxisScale = generic.viewHeight3D / (yMax - generic.yMin);
			}
			generic.zAxisScale = 0;

			if (zMax - generic.zMin != 0)
			{
				generic.zAxisScale = generic.viewDepth3D / (zMax - generic.zMin);
			}
			// Reversal and linearity flags are passed along, so the per-point work can pick its
			// mapping without reading the axes again.
			generic.reverseXAxis = generic.XAxis.m_bReversed;
			generic.reverseYAxis = YAxis.m_bReversed;
			generic.reverseZAxis = generic.ZAxis.m_bReversed;
			generic.isXAxisLinear = generic.XAxis.m_scaleType == ScaleType.Linear;
			generic.isYAxisLinear = YAxis.m_scaleType == ScaleType.Linear;
			generic.isZAxisLinear = generic.ZAxis.m_scaleType == ScaleType.Linear;

			// Data breaking defaults to off and is read only for a PointLineSeries3D whose
			// breaking is active.
			generic.breaking = false;
			generic.breakingVisible = false;
			generic.breakingDisplayed = 0;

			if (series is PointLineSeries3D)
			{
				PointLineSeries3D pointLineSeries = series as PointLineSeries3D;
				generic.breaking = pointLineSeries.DataBreakingIsActive();
				if (generic.breaking)
				{
					generic.breakingVisible = pointLineSeries.m_dataBreaking.m_bValueIsNaN;
					generic.breakingDisplayed = pointLineSeries.m_dataBreaking.m_dValue;
				}
			}

			generic.m_world = m_camera.viewPerspMatrix;

			// Func is called once for each index from 0 to pointCount-1, using the shared
			// multithreading options. The returned array has one slot per input point and holds
			// whatever those calls wrote.
			Parallel.For(0, pointCount, global::ElvaRo.LCMultiThreading.Options, generic.Func);

			return generic.screenPoints;
		}

		/// <summary>
		/// Converts the <see cref="SeriesPointCompact3D"/> coordinates to screen coordinates.
		/// </summary>
		/// <param name="series">Series which points should be converted.</param>
		/// <param name="points">Array of points in <paramref name="series"/> that will be converted to screen coordinates.</param>
		/// <returns>Array of screen coordinates.</returns>
		public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompact3D[] points)
		{
			// An array implements IList<T>, so the type tests in ConvertPoints match this
			// argument. The same holds for the other array overloads.
			return ConvertPoints(series, points);
		}

		/// <summary>
		/// Converts the <see cref="SeriesPointCompactColored3D"/> coordinates to screen coordinates.
		/// </summary>
		/// <param name="series">Series which points should be converted.</param>
		/// <param name="points">Array of points in <paramref name="series"/> that will be converted to screen coordinates.</param>
		/// <returns>Array of screen coordinates.</returns>
		public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPointCompactColored3D[] points)
		{
			return ConvertPoints(series, points);
		}

		/// <summary>
		/// Converts the <see cref="SeriesPoint3D"/> coordinates to screen coordinates.
		/// </summary>
		/// <param name="series">Series which points should be converted.</param>
		/// <param name="points">Array of points in <paramref name="series"/> that will be converted to screen coordinates.</param>
		/// <returns>Array of screen coordinates.</returns>
		public PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, SeriesPoint3D[] points)
		{
			return ConvertPoints(series, points);
		}

		/// <summary>
		/// This internal overload passes a List, which ConvertPoints matches in its
		/// NearestPointStructMod branch.
		/// </summary>
		internal PointInt[] ConvertSeriesPointsToScreenCoords(SeriesBase3D series, List<PointLineSeries3D.NearestPointStructMod> points)
		{
			return ConvertPoints(series, points);
		}

		/// <summary>
		/// Converts the given array of world coordinates to screen coordinates.
		/// </summary>
		/// <param name="coordsW">The world coordinates to be converted.</param>
		/// <returns>Screen coordinates, or null, if <paramref name="coordsW"/> is <see langword="null"/>.</returns>
		public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
		{
			// The input is already in world space, so no axis work is done; only the graph area
			// and camera matrix are captured.
			GenericObject2 generic = new GenericObject2();

			generic.coordsW = coordsW;
			// Null input returns null. An empty array yields an empty result, because Parallel.For
			// then runs no iterations.
			if (generic.coordsW == null)
				return null;

			int pointCount = generic.coordsW.Length;
			generic.screenPoints = new PointInt[pointCount];

			ElvaRo.RenderingDefinitions.RectangleRD chartArea = graphArea;
			generic.viewWidth = chartArea.Width;
			generic.viewHeight = chartArea.Height;
			generic.viewLeft = chartArea.Left;
			generic.viewTop = chartArea.Top;

			generic.m_world = m_camera.viewPerspMatrix;

			Parallel.For(0, pointCount, global::ElvaRo.LCMultiThreading.Options, generic.Func);

			return generic.screenPoints;
		}

		/// <summary>
		/// This follows the same flow as Convert3DWorldCoordsToScreenCoords, but for indexed float
		/// points, producing PointWithIndex results.
		/// </summary>
		internal PointWithIndex[] Convert3DWorldCoordToScreenCoords(RenderingDefinitions.PointFloat3DWithIndex[] coordsW)
		{
			GenericObject3 generic = new GenericObject3();

			generic.coordsW = coordsW;
			if (generic.coordsW == null)
				return null;

			int pointCount = generic.coordsW.Length;
			generic.screenPoints = new PointWithIndex[pointCount];

			ElvaRo.RenderingDefinitions.RectangleRD chartArea = graphArea;
			generic.viewWidth = chartArea.Width;
			generic.viewHeight = chartArea.Height;
			generic.viewLeft = chartArea.Left;
			generic.viewTop = chartArea.Top;

			generic.m_world = m_camera.viewPerspMatrix;

			Parallel.For(0, pointCount, global::ElvaRo.LCMultiThreading.Options, generic.Func);

			return generic.screenPoints;
		}

		private void WaitForEvents(object events)
		{
			// The argument is cast to ManualResetEvent[], and the call blocks until every handle
			// in that array is signalled.
			System.Threading.WaitHandle[] waitHandles = events as System.Threading.ManualResetEvent[];
			System.Threading.WaitHandle.WaitAll(waitHandles);
		}

		/// <summary>
		/// Converts 2D surface points to 3D world coordinates.
		/// </summary>
		/// <param name="pnts">Points</param>
		/// <param name="surface">Surface.</param>
		/// <returns>3D world y coordinates.</returns>
		internal float[,] Convert2DSurfaceTo3DWorldHeights(SurfacePoint[,] pnts, SeriesBase3D surface)
		{
			// Only the Y axis is captured, so the result holds one world height per grid cell of
			// pnts.
			GenericObject4 generic = new GenericObject4();
			generic.pnts = pnts;
			// Without a chart, nothing is converted and null is returned.
			if (m_Chart == null)
				return null;


			generic.xLength = generic.pnts.GetLength(0);
			generic.zLength = generic.pnts.GetLength(1);

			generic.yAxis = (AxisY3D)surface.m_axisY;

			generic.viewHeight3D = m_dimensions.m_dHeight;
			generic.yMin = generic.yAxis.m_dMinimum;
			// Equal minimum and maximum give a scale of 0, the same zero-range guard used in
			// ConvertPoints.
			generic.yAxisScale = generic.yAxis.m_dMaximum - generic.yAxis.m_dMinimum != 0 ? m_dimensions.m_dHeight / (generic.yAxis.m_dMaximum - generic.yAxis.m_dMinimum) : 0;
			generic.isYAxisLinear = generic.yAxis.m_scaleType == ScaleType.Linear;



			generic.returnPoints = new float[generic.xLength, generic.zLength];

			// For a reversed axis, both the height and the scale are negated, so the same
			// arithmetic in the workers mirrors the axis. Example: a height of 100 over 0..50
			// gives scale 2 and half-height 50, which become -2 and -50 when reversed.
			if (generic.yAxis.m_bReversed)
			{
				generic.viewHeight3D = -generic.viewHeight3D;
				generic.yAxisScale = -generic.yAxisScale;
			}
			// The half-height is taken after the reversal, so it carries the reversed sign.
			generic.height = generic.viewHeight3D / 2;

			// Work is split along x with Func when x is not longer than z, and along z with Func2
			// otherwise. Example: a 100 by 500 grid runs 100 parallel iterations through Func.
			if (generic.xLength <= generic.zLength)
			{
				Parallel.For(0, generic.xLength, global::ElvaRo.LCMultiThreading.Options, generic.Func);
			}
			else
			{
				Parallel.For(0, generic.zLength, global::ElvaRo.LCMultiThreading.Options, generic.Func2);
			}

			return generic.returnPoints;
		}

		/// <summary>
		/// Converts two-dimentional data to 3D coordinates.
		/// </summary>
		/// <param name="pnts">Data points to convert.</param>
		/// <param name="surface">Series (<see cref="SeriesBase3D"/>) whose coordinates the data will use after conversion.</param>
		/// <returns>Converted data.</returns>
		internal SharpDX.Vector3[][] Convert2DSurfaceTo3DWorldCoords(SurfacePoint[,] pnts, SeriesBase3D surface)
		{
			GenericObject5 generic = new GenericObject5();
			generic.pnts = pnts;
			// Without a chart, null is returned before any axis is touched.
			if (m_Chart == null)
				return null;

			//If analyses are null, poll them.
			if (surface.m_axisX == null || surface.m_axisY == null || surface.m_axisZ == null)
			{
				// Missing axis references are refreshed, because all three axes are read below.
				surface.UpdateAxisReferences();
			}

			generic.xAxis = surface.m_axisX;
			generic.yAxis = surface.m_axisY;
			generic.zAxis = surface.m_axisZ;


			generic.xAxisScale = 0;
			generic.yAxisScale = 0;
			generic.zAxisScale = 0;
			// Each axis keeps a scale of 0 when its range is empty, avoiding a division by zero.
			if (generic.xAxis.m_dMaximum - generic.xAxis.m_dMinimum != 0)
			{
				generic.xAxisScale = m_dimensions.m_dWidth / (generic.xAxis.m_dMaximum - generic.xAxis.m_dMinimum);
			}
			if (generic.yAxis.m_dMaximum - generic.yAxis.m_dMinimum != 0)
			{
				generic.yAxisScale = m_dimensions.m_dHeight / (generic.yAxis.m_dMaximum - generic.yAxis.m_dMinimum);
			}
			if (generic.zAxis.m_dMaximum - generic.zAxis.m_dMinimum != 0)
			{
				generic.zAxisScale = m_dimensions.m_dDepth / (generic.zAxis.m_dMaximum - generic.zAxis.m_dMinimum);
			}

			int xLength = generic.pnts.GetLength(0);
			generic.zLength = generic.pnts.GetLength(1);

			bool reverseXAxis = generic.xAxis.m_bReversed;
			bool reverseYAxis = generic.yAxis.m_bReversed;
			bool reverseZAxis = generic.zAxis.m_bReversed;
			generic.isXAxisLinear = generic.xAxis.m_scaleType == ScaleType.Linear;
			generic.isYAxisLinear = generic.yAxis.m_scaleType == ScaleType.Linear;
			generic.isZAxisLinear = generic.zAxis.m_scaleType == ScaleType.Linear;



			generic.viewWidth3D = m_dimensions.m_dWidth;
			generic.viewHeight3D = m_dimensions.m_dHeight;
			generic.viewDepth3D = m_dimensions.m_dDepth;

			generic.xMin = generic.xAxis.m_dMinimum;
			generic.yMin = generic.yAxis.m_dMinimum;
			generic.zMin = generic.zAxis.m_dMinimum;
			// Only the outer array of xLength rows is created here; zLength is stored in the
			// helper for the per-row work.
			generic.returnPoints = new SharpDX.Vector3[xLength][];

			// Negating both the view extent and the scale mirrors each reversed axis without
			// changing the worker arithmetic.
			if (reverseXAxis)
			{
				generic.viewWidth3D = -generic.viewWidth3D;
				generic.xAxisScale = -generic.xAxisScale;
			}
			if (reverseYAxis)
			{
				generic.viewHeight3D = -generic.viewHeight3D;
				generic.yAxisScale = -generic.yAxisScale;
			}
			if (reverseZAxis)
			{
				generic.viewDepth3D = -generic.viewDepth3D;
				generic.zAxisScale = -generic.zAxisScale;
			}

			// Func runs when every axis is linear, and Func2 runs when any axis is not. Both run
			// one iteration per x row.
			if (generic.isXAxisLinear && generic.isYAxisLinear && generic.isZAxisLinear)
			{
				Parallel.For(0, xLength, global::ElvaRo.LCMultiThreading.Options, generic.Func);
			}
			else
			{
				Parallel.For(0, xLength, global::ElvaRo.LCMultiThreading.Options, generic.Func2);
			}

			return generic.returnPoints;
		}

		/// <summary>
		/// Returns Point that represents point where cursor should be positioned to specified point.
		/// </summary>
		/// <param name="axisBinding">Axes the point values are bound to.</param>
		/// <param name="startPoint">Point where the movement was started.</param>
		/// <param name="destinationScreenCoordinate">Screen coordinate the point is moved to.</param>
		/// <param name="dimension">Dimensions in which the point may move.</param>
		/// <param name="useDIP">Whether the screen coordinate is in device independent pixels.</param>
		/// <returns>Point that represent where cursor should be positioned to specified point.</returns>
		public PointDouble3D MovePoint(Axis3DBinding axisBinding, PointDouble3D startPoint, PointFloatXY destinationScreenCoordinate, MovementDimension dimension, bool useDIP = true)
		{
			AxisX3D XAxis;
			AxisY3D YAxis;
			AxisZ3D ZAxis;
			// Any binding other than Primary selects the secondary axes.
			if (axisBinding == Axis3DBinding.Primary)
			{
				XAxis = m_XAxisPrimary3D;
				YAxis = m_YAxisPrimary3D;
				ZAxis = m_ZAxisPrimary3D;
			}
			else
			{
				XAxis = m_XAxisSecondary3D;
				YAxis = m_YAxisSecondary3D;
				ZAxis = m_ZAxisSecondary3D;
			}

			// rbmrt holds the start point that the cached plane was built for. The plane, start
			// distance and m_movePointStart are rebuilt only when the start point differs from it.
			// FreeAxesDrawData and ResetPerfWallLines set it to double.MinValue, which makes the
			// next call rebuild them.
			if (startPoint.X != rbmrt.X || startPoint.Y != rbmrt.Y || startPoint.Z != rbmrt.Z)
			{
				//Calculate start point in world coordinates
				float x = XAxis.ValueToCoordinate(startPoint.X, m_dimensions.m_dWidth);
				float y = YAxis.ValueToCoordinate(startPoint.Y, m_dimensions.m_dHeight);
				float z = ZAxis.ValueToCoordinate(startPoint.Z, m_dimensions.m_dDepth);

				SharpDX.Vector3 MoveOr = new SharpDX.Vector3(x, y, z);

				// The start point is projected to a whole-pixel screen position and a pick ray is
				// cast back through it. This way the start is measured the same way as the
				// destination pick below.
				PointInt cntr = Convert3DWorldCoordToScreenCoords(axisBinding, startPoint.X, startPoint.Y, startPoint.Z);
				//Get ray
				this.m_rayOnMovePoint = CreatePickRay(new SharpDX.Vector2(cntr.X, cntr.Y));

				// The camera distance is kept for the free three-axis move, which holds the point
				// on a sphere of this radius around the camera.
				m_fDistanceMovePoint = SharpDX.Vector3.Distance(MoveOr, m_camera.cameraLocation);

				SharpDX.Vector3 Direction = MoveOr - m_camera.cameraLocation;
				// The plane passes through the start point with the viewing direction as its
				// normal, so it faces the camera.
				this.m_planeOnMovePointLast = new SharpDX.Plane(MoveOr, Direction);

				// m_movePointStart is the value under the start ray. It can differ from
				// startPoint, because the projection was rounded to whole pixels. The move later
				// adds only the difference from it, so that offset cancels. If the ray misses the
				// plane, rbmrt is left unchanged and the next call tries again.
				if (this.m_planeOnMovePointLast.Intersects(ref this.m_rayOnMovePoint, out this.m_pointIntersectStartW))
				{
					//Convert back
					m_movePointStart.X = XAxis.CoordinateToValue(this.m_pointIntersectStartW.X, m_dimensions.m_dWidth);
					m_movePointStart.Y = YAxis.CoordinateToValue(this.m_pointIntersectStartW.Y, m_dimensions.m_dHeight);
					m_movePointStart.Z = ZAxis.CoordinateToValue(this.m_pointIntersectStartW.Z, m_dimensions.m_dDepth);

					rbmrt.X = startPoint.X;
					rbmrt.Y = startPoint.Y;
					rbmrt.Z = startPoint.Z;
				}
			}

			//Calculate destination point
			float xx = (float)destinationScreenCoordinate.X;
			float yy = (float)destinationScreenCoordinate.Y;

			// With useDIP, the destination is converted from device-independent to physical pixels
			// before the pick ray is built.
			if (useDIP)
			{
				xx = DpiHelper.DipToPx(xx, true);
				yy = DpiHelper.DipToPx(yy, true);
			}
			SharpDX.Ray ray = CreatePickRay(new SharpDX.Vector2(xx, yy));
			//Convert destination point from result
			PointDouble3D destination = new PointDouble3D(double.NaN, double.NaN, double.NaN);

			//Find plane to intersect
			SharpDX.Plane usedPlane = this.m_planeOnMovePointLast;
			// With exactly two allowed axes, the point moves on an axis-aligned plane through the
			// start intersection. X with Y uses a Z normal, X with Z uses a Y normal, and Y with Z
			// uses an X normal. A single axis or all three keep the camera-facing plane.
			if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && !dimension.HasFlag(MovementDimension.Z))
			{
				usedPlane = new SharpDX.Plane(this.m_pointIntersectStartW, new SharpDX.Vector3(0, 0, 1));
			}
			else if (dimension.HasFlag(MovementDimension.X) && !dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
			{
				usedPlane = new SharpDX.Plane(this.m_pointIntersectStartW, new SharpDX.Vector3(0, 1, 0));
			}
			else if (!dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
			{
				usedPlane = new SharpDX.Plane(this.m_pointIntersectStartW, new SharpDX.Vector3(1, 0, 0));
			}

			SharpDX.Vector3 collisionPoint;
			if (usedPlane.Intersects(ref ray, out collisionPoint))
			{
				// For a free move in all three axes, the hit is pushed along the camera ray so its
				// distance to the camera equals m_fDistanceMovePoint. Example: a saved distance of
				// 10 and a hit at 12 shift the hit by -2 along the unit ray, landing it 10 away.
				if (dimension.HasFlag(MovementDimension.X) && dimension.HasFlag(MovementDimension.Y) && dimension.HasFlag(MovementDimension.Z))
				{
					float newdistanceToStartPoint = SharpDX.Vector3.Distance(collisionPoint, m_camera.cameraLocation);
					SharpDX.Vector3 movement = collisionPoint - m_camera.cameraLocation;
					movement.Normalize();

					collisionPoint += movement * (this.m_fDistanceMovePoint - newdistanceToStartPoint);
				}

				// The result starts from startPoint, and each allowed axis adds how far the hit
				// moved from m_movePointStart in value terms. Axes that are not allowed keep their
				// start values.
				destination.X = startPoint.X;
				destination.Y = startPoint.Y;
				destination.Z = startPoint.Z;

				if (dimension.HasFlag(MovementDimension.X))
				{
					//Convert back
					destination.X += XAxis.CoordinateToValue(collisionPoint.X, m_dimensions.m_dWidth) - m_movePointStart.X;
				}

				if (dimension.HasFlag(MovementDimension.Y))
				{
					//Convert back
					destination.Y += YAxis.CoordinateToValue(collisionPoint.Y, m_dimensions.m_dHeight) - m_movePointStart.Y;
				}

				if (dimension.HasFlag(MovementDimension.Z))
				{
					//Convert back
					destination.Z += ZAxis.CoordinateToValue(collisionPoint.Z, m_dimensions.m_dDepth) - m_movePointStart.Z;
				}

				// Sometimes the camera angle is so small that rounding errors occur and distance becomes NaN
				if (double.IsNaN(destination.X) || double.IsNaN(destination.Y) || double.IsNaN(destination.Z) || double.IsInfinity(destination.X) || double.IsInfinity(destination.Y) || double.IsInfinity(destination.Z))
				{
					// Any NaN or infinite component makes the whole result fall back to
					// startPoint, not just the affected axis.
					destination.X = startPoint.X;
					destination.Y = startPoint.Y;
					destination.Z = startPoint.Z;
				}
			}
			else
			{
				// When the ray is parallel to the chosen plane, there is no hit and the point
				// stays at startPoint.
				destination.X = startPoint.X;
				destination.Y = startPoint.Y;
				destination.Z = startPoint.Z;
			}

			return destination;
		}
		/// <summary>
		/// The checks below run in sequence, so one call can match several branches, such as a
		/// camera sender with a flag mask. The method ends by forwarding to the base
		/// implementation.
		/// </summary>
		internal override void OnPropertyChanged(object sender, object child, UInt32 UPDATEFLAGMASK, string UPDATEFLAGEXTRACTION)
		{
			bool drawingStructureChanged = false;

			if (sender is ElvaRo.WPF.Charting.Axes.Axis3DBase)
			{
				// Annotations, the axis's polygons, meshes and volume models are freed only when
				// the structure flag or the camera-auto flag is set in the mask. Walls are freed
				// on any axis change.
				if ((UPDATEFLAGMASK & (uint)ChildPropertyChangedFlags.DrawingStructureChanged) == (uint)ChildPropertyChangedFlags.DrawingStructureChanged ||
					(UPDATEFLAGMASK & (uint)ChildPropertyChangedFlags.View3DCameraMovedAutoInCertainBehaviour) == (uint)ChildPropertyChangedFlags.View3DCameraMovedAutoInCertainBehaviour)
				{
					FreeMemoryOnlyAnnotations((ElvaRo.WPF.Charting.Axes.Axis3DBase)sender);
					ResetPerfAxisLines((ElvaRo.WPF.Charting.Axes.Axis3DBase)sender);
					ResetMeshModels((ElvaRo.WPF.Charting.Axes.Axis3DBase)sender);
					ResetVolumeModels((ElvaRo.WPF.Charting.Axes.Axis3DBase)sender);
				}

				FreeMemoryOnlyWalls((ElvaRo.WPF.Charting.Axes.Axis3DBase)sender);

				// This flag makes every PointLineSeries3D get marked for a model rebuild near the
				// end.
				drawingStructureChanged = true;
			}

			if (sender is ElvaRo.WPF.Charting.Series3D.SeriesBase3D)
			{
				// A series frees its draw data only when the mask carries the invalidate-graphics
				// flag.
				if ((UPDATEFLAGMASK & (uint)ChildPropertyChangedFlags.InvalidateGraphicsOnPropertyChange) == (uint)ChildPropertyChangedFlags.InvalidateGraphicsOnPropertyChange)
				{
					((ElvaRo.WPF.Charting.Series3D.SeriesBase3D)sender).FreeDrawData();
				}
			}

			if (child is WallBase)
			{
				// A wall child frees all six walls and requests a draw-data update.
				ResetPerfWallLines();

				m_bDrawDataNeedUpdate = true;
			}

			if (child is ElvaRo.WPF.Charting.Titles.SeriesTitle3D || child is LegendBox3D)
			{
				// Legend icon data is freed only when a visible legend box exists.
				if (m_legendBox3D != null && m_legendBox3D.m_bVisible)
				{
					FreeAllLegendBoxIconData();
				}
			}

			if (sender is Camera3D)
			{
				// A camera change frees axis, annotation and wall draw data, because their
				// projected positions depend on the camera.
				FreeAxesDrawData();
				FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				ResetPerfWallLines();

				drawingStructureChanged = true;

				// Transparency is refreshed only when the mask reports a rotation or zoom change.
				if (((ChildPropertyChangedFlags)UPDATEFLAGMASK).HasFlag(ChildPropertyChangedFlags.View3DRotationAndOrZoomChanged))
				{
					UpdateTransparencyForce3D();
				}
			}

			if (child is BarViewOptions3D)
			{
				FreeAllSeriesDrawData(false);
			}

			// A change of the view's dimensions alters every world coordinate. It therefore frees
			// axes, walls, series, meshes, annotations, polygons and rectangles, and resets
			// per-series drawing state according to the series type.
			if (child == m_dimensions)
			{
				FreeAxesDrawData();
				ResetPerfWallLines();
				FreeAllSeriesDrawData(false);
				FreeMemoryOnlyMeshModels();
				FreeAnnotationsDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.PropertyChanged);
				FreeMemoryOnlyPolygons();
				FreeMemoryOnlyRectangles();

				List<SeriesBase3D> all3DSeries = GetAll3DSeries();
				foreach (SeriesBase3D series in all3DSeries)
				{

					if (series is ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)
					{
						((ElvaRo.WPF.Charting.Series3D.SurfaceSeries3DBase)series).ResetDrawingData();
					}
					else if (series is ElvaRo.WPF.Charting.Series3D.PointLineSeries3D)
					{
						(series as ElvaRo.WPF.Charting.Series3D.PointLineSeries3D).needModelUpdate = true;
					}
				}


				drawingStructureChanged = true;
			}

			if (sender is ElvaRo.WPF.Charting.Annotations.Annotation3D)
			{
				ElvaRo.WPF.Charting.Annotations.Annotation3D annotation = (ElvaRo.WPF.Charting.Annotations.Annotation3D)sender;
				// A text or point change reorders the annotation through ChangeAnnotationOrder;
				// any other annotation change just frees its draw data.
				if ((UPDATEFLAGMASK & (uint)ChildPropertyChangedFlags.Annotation_TextOrPointChanged) == (uint)ChildPropertyChangedFlags.Annotation_TextOrPointChanged)
				{
					ChangeAnnotationOrder(annotation, UPDATEFLAGEXTRACTION, this);
				}
				else
				{
					annotation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
				}
			}


			// UpdateViewItemCount is evaluated only when a visible legend exists, because && stops
			// at the first false operand.
			if (m_legendBox3D != null && m_legendBox3D.m_bVisible && UpdateViewItemCount())
			{
				FreeAllLegendBoxIconData();
			}

			// The legend-refresh flag frees icon data regardless of the sender.
			if ((UPDATEFLAGMASK & (uint)ChildPropertyChangedFlags.LegendRefreshChildren) == (uint)ChildPropertyChangedFlags.LegendRefreshChildren)
			{
				FreeAllLegendBoxIconData();
			}

			// A camera change clears m_ddCamTargetPoint, requests a draw-data update and raises
			// rbmkj with the camera, view and chart when rbmkj is set.
			if (sender is Camera3D)
			{
				m_ddCamTargetPoint = null;
				m_bDrawDataNeedUpdate = true;

				if (rbmkj != null)
				{
					m_Chart.RaiseChartEvent(rbmkj, new object[] { m_camera, this, m_Chart });
				}
			}

			// A dimensions change clears m_ddCamTargetPoint in the same way, and rbmkk receives
			// the new width, height and depth followed by the view and chart.
			if (child == m_dimensions)
			{
				m_ddCamTargetPoint = null;
				m_bDrawDataNeedUpdate = true;

				if (rbmkk != null)
				{
					m_Chart.RaiseChartEvent(rbmkk, new object[] { m_dimensions.m_dWidth, m_dimensions.m_dHeight, m_dimensions.m_dDepth, this, m_Chart });
				}
			}

			// Every PointLineSeries3D is marked when an axis, the camera or the dimensions
			// changed.
			if (drawingStructureChanged && m_listPointLineSeries3D != null)
			{

				foreach (PointLineSeries3D pointLineSeries3D in m_listPointLineSeries3D)
				{
					pointLineSeries3D.needModelUpdate = true;
				}
			}


			// The base call receives this view as sender, not the original sender.
			base.OnPropertyChanged(this, child, UPDATEFLAGMASK, UPDATEFLAGEXTRACTION);
		}
		internal void FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason refresh)
		{
			// The reason stays in m_freeDrawDataReason, where the parameterless FreeDrawData
			// passes it to annotations and the data cursor, including on later calls.
			m_freeDrawDataReason = refresh;
			FreeDrawData();
		}
		/// <summary>
		/// Frees everything the view draws. The zoom box and its edge are disposed and set to null,
		/// so a repeated call skips them.
		/// </summary>
		internal override void FreeDrawData()
		{
			if (m_legendBox3D != null)
			{
				m_legendBox3D.FreeDrawData();
			}
			FreeAxesDrawData();
			ResetPerfWallLines();
			FreeAllLegendBoxIconData();
			PendingFreeLegendBoxIconData();
			FreeMemoryOnlyMeshModels();
			FreeAllSeriesDrawData(false);
			FreeMemoryOnlyPolygons();
			FreeMemoryOnlyRectangles();
			FreeAnnotationsDrawData(m_freeDrawDataReason);

			if (_boundingBox != null)
			{
				_boundingBox.FreeDrawData();
			}
			if (m_ddZoomBox != null)
			{
				m_ddZoomBox.Dispose();
				m_ddZoomBox = null;
			}
			if (m_ddZoomBoxEdge != null)
			{
				m_ddZoomBoxEdge.Dispose();
				m_ddZoomBoxEdge = null;
			}

			if (m_dataCursor != null)
			{
				m_dataCursor.FreeDrawData(m_freeDrawDataReason);
			}

			base.FreeDrawData();
		}

		/// <summary>
		/// Polygons with any unset axis reference are re-parented to this view before the check.
		/// Only polygons bound to the given axis on any of their three axes are invalidated.
		/// </summary>
		private void ResetPerfAxisLines(ElvaRo.WPF.Charting.Axes.Axis3DBase axis3D)
		{
			if (m_listPolygons != null)
			{
				foreach (Polygon3D currentPolygon in m_listPolygons)
				{
					if (currentPolygon != null)
					{
						if (currentPolygon.m_axisXUsed == null || currentPolygon.m_axisYUsed == null || currentPolygon.m_axisZUsed == null)
						{
							currentPolygon.SetNewParent(this);
						}

						if (currentPolygon.m_axisXUsed == axis3D || currentPolygon.m_axisYUsed == axis3D || currentPolygon.m_axisZUsed == axis3D)
						{
							currentPolygon.InvalidateDrawableObject();
						}
					}
				}
			}
		}
		/// <summary>
		/// Mesh models are scanned the same way as polygons, and each match has its draw data
		/// freed.
		/// </summary>
		private void ResetMeshModels(ElvaRo.WPF.Charting.Axes.Axis3DBase axis3D)
		{
			if (m_listMeshModels != null)
			{
				foreach (MeshModel currentModel in m_listMeshModels)
				{
					if (currentModel != null)
					{
						if (currentModel.m_xAxis == null || currentModel.m_yAxis == null || currentModel.m_zAxis == null)
						{
							currentModel.SetNewParent(this);
						}

						if (currentModel.m_xAxis == axis3D || currentModel.m_yAxis == axis3D || currentModel.m_zAxis == axis3D)
						{
							currentModel.FreeDrawData();
						}
					}
				}
			}
		}
		/// <summary>
		/// Volume models are scanned like meshes, but each match is deleted with DeleteModel rather
		/// than just having its draw data freed.
		/// </summary>
		private void ResetVolumeModels(ElvaRo.WPF.Charting.Axes.Axis3DBase axis3D)
		{
			if (m_listVolumeModels != null)
			{
				foreach (VolumeModel currentModel in m_listVolumeModels)
				{
					if (currentModel != null)
					{
						if (currentModel.m_xAxis == null || currentModel.m_yAxis == null || currentModel.m_zAxis == null)
						{
							currentModel.SetNewParent(this);
						}

						if (currentModel.m_xAxis == axis3D || currentModel.m_yAxis == axis3D || currentModel.m_zAxis == axis3D)
						{
							currentModel.DeleteModel();
						}
					}
				}
			}

		}
		/// <summary>
		/// Frees both axis sets, skipping null axes, and resets rbmrt to double.MinValue so the
		/// next MovePoint rebuilds its start plane.
		/// </summary>
		internal override void FreeAxesDrawData()
		{
			ResetLineGDC(m_XAxisPrimary3D);
			ResetLineGDC(m_XAxisSecondary3D);
			ResetLineGDC(m_YAxisPrimary3D);
			ResetLineGDC(m_YAxisSecondary3D);
			ResetLineGDC(m_ZAxisPrimary3D);
			ResetLineGDC(m_ZAxisSecondary3D);

			rbmrt = new ElvaRo.RenderingDefinitions.PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
		}
		private void ResetLineGDC(ElvaRo.WPF.Charting.Axes.Axis3DBase axis3D)
		{
			if (axis3D != null)
			{
				axis3D.FreeDrawData();
			}

		}
		/// <summary>
		/// Frees each existing wall and resets rbmrt in the same way as FreeAxesDrawData.
		/// </summary>
		internal void ResetPerfWallLines()
		{
			if (m_wallBack != null)
			{
				m_wallBack.FreeDrawData();
			}
			if (m_wallFront != null)
			{
				m_wallFront.FreeDrawData();
			}
			if (m_wallLeft != null)
			{
				m_wallLeft.FreeDrawData();
			}
			if (m_wallRight != null)
			{
				m_wallRight.FreeDrawData();
			}
			if (m_wallTop != null)
			{
				m_wallTop.FreeDrawData();
			}
			if (m_wallBottom != null)
			{
				m_wallBottom.FreeDrawData();
			}

			rbmrt = new ElvaRo.RenderingDefinitions.PointDouble3D(double.MinValue, double.MinValue, double.MinValue);
		}
		/// <summary>
		/// Gets a list that contains all the walls of the 3D-chart.
		/// </summary>
		/// <returns>A <see cref="List{WallBase}"/> that contains all 3D-chart walls.</returns>
		public List<WallBase> GetWalls()
		{
			// A new list is built on each call, in the order back, front, bottom, top, left,
			// right, skipping null walls. It is empty when no wall exists.
			List<WallBase> walls = new List<WallBase>();

			if (m_wallBack != null)
			{
				walls.Add(m_wallBack);
			}
			if (m_wallFront != null)
			{
				walls.Add(m_wallFront);
			}
			if (m_wallBottom != null)
			{
				walls.Add(m_wallBottom);
			}
			if (m_wallTop != null)
			{
				walls.Add(m_wallTop);
			}
			if (m_wallLeft != null)
			{
				walls.Add(m_wallLeft);
			}
			if (m_wallRight != null)
			{
				walls.Add(m_wallRight);
			}
			return walls;
		}
		/// <summary>
		/// Finds out if the given position is over graph area
		/// </summary>
		[Description("Finds out if the given position is over graph area")]
		public bool IsPositionOverGraphArea(int x, int y, bool useDIP = false)
		{
			// Here useDIP defaults to false, unlike in MovePoint, and the conversion changes x and
			// y in place before the hit test.
			if (useDIP)
			{
				UserInteractiveObject.ConvertIntPairToPx(ref x, ref y);
			}
			return PositionOverGraph(new CoordXY(x, y));
		}
	}
}
