/*
 * Converts between axis values, world coordinates of the 3D scene and integer or float screen
 * positions for a 3D chart view. It also finds the series and annotations bound to a given axis so
 * their cached draw data can be released. Value-to-world mapping scales each axis range onto the
 * scene's width, height or depth, centred on zero; reversed axes flip the direction, and
 * logarithmic axes hand the work to the axis itself. World-to-screen mapping transforms through
 * the camera's combined view and projection matrix, then maps the result onto the margin area
 * rectangle with y pointing down. Many methods first ask a series to refresh its axes from its
 * owner when any of its three axis references is null. Point-line series with data breaking have
 * their matching points marked with NaN or int.MinValue instead of converted.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Collections;
using ElvaRo.RenderingDefinitions;
using ElvaRo.Common;


using ElvaRo.WPF.BindableCharting.Axes;
using WBB = ElvaRo.WPF.BindableCharting;
using InternalEnums = ElvaRo.Common.InternalEnums;

namespace ElvaRo.WPF.BindableCharting.Views.View3D
{
	public partial class View3D : View3DBase
	{
		/// <summary>
		/// Gets a list of all 3D series of which drawing affects to the certain axis given. Uses AxisBindings of the series to check
		/// resulting axis affectation.
		/// Result is tested for NULL-Axes using the UpdateAxes-methods.
		/// </summary>
		/// <param name="axis">axis from which the list of affected series will evolve</param>
		/// <returns></returns>
		public List<WPF.BindableCharting.Series3D.SeriesBase3D> Get3DSeriesOfAxis(WPF.BindableCharting.Axes.Axis3DBase axis)
		{
			// Five series lists are scanned with the same steps, in this order: surface grid,
			// surface mesh, waterfall, point-line, bar. For each series, sub-node owners are set,
			// axes are refreshed if any is missing, and the series is kept when any of its three
			// axes is this exact axis object. A series appears at most once per list because the
			// three comparisons are joined by OR in a single test.
			List<WPF.BindableCharting.Series3D.SeriesBase3D> series = new List<WPF.BindableCharting.Series3D.SeriesBase3D>();

			// A null list is skipped, so a view with no series of a kind adds nothing from it.
			if (m_listSurfaceGridSeries3D != null)
				foreach (WPF.BindableCharting.Series3D.SurfaceGridSeries3D s in m_listSurfaceGridSeries3D)
				{
					if (s != null){
						s.SetSubNodeOwners(this);
					}

					// Axes are only refreshed when one of them is unset. This lets the comparison
					// below work for series whose axis links have not yet been resolved.
					if ((s.m_xAxis == null) || (s.m_yAxis == null) || (s.m_zAxis == null)){
						s.UpdateAxesFromOwner();
					}

					// Comparison is by reference, so only the same axis instance matches, not an
					// equal-looking one.
					if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
						series.Add(s);
				}

			if (m_listSurfaceMeshSeries3D != null)
				foreach (WPF.BindableCharting.Series3D.SurfaceMeshSeries3D s in m_listSurfaceMeshSeries3D)
				{
					if (s != null){
						s.SetSubNodeOwners(this);
					}

					if ((s.m_xAxis == null) || (s.m_yAxis == null) || (s.m_zAxis == null)){
						s.UpdateAxesFromOwner();
					}

					if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
						series.Add(s);
				}

			if (m_listWaterfallSeries3D != null)
				foreach (WPF.BindableCharting.Series3D.WaterfallSeries3D s in m_listWaterfallSeries3D)
				{
					if (s != null){
						s.SetSubNodeOwners(this);
					}

					if ((s.m_xAxis == null) || (s.m_yAxis == null) || (s.m_zAxis == null)){
						s.UpdateAxesFromOwner();
					}

					if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
						series.Add(s);
				}

			if (m_listPointLineSeries3D != null)
				foreach (WPF.BindableCharting.Series3D.PointLineSeries3D s in m_listPointLineSeries3D)
				{
					if (s != null){
						s.SetSubNodeOwners(this);
					}

					if ((s.m_xAxis == null) || (s.m_yAxis == null) || (s.m_zAxis == null)){
						s.UpdateAxesFromOwner();
					}

					if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
						series.Add(s);
				}

			if (m_listBarSeries3D != null)
				foreach (WPF.BindableCharting.Series3D.BarSeries3D s in m_listBarSeries3D)
				{
					if (s != null){
						s.SetSubNodeOwners(this);
					}

					if ((s.m_xAxis == null) || (s.m_yAxis == null) || (s.m_zAxis == null)){
						s.UpdateAxesFromOwner();
					}

					if (s.m_xAxis == axis || s.m_yAxis == axis || s.m_zAxis == axis)
						series.Add(s);
				}

			return series;
		}

		private void FreeSeriesDrawDataOfAxis3D(WPF.BindableCharting.Axes.Axis3DBase axis3D)
		{
			// Releases cached drawing data for every series and annotation bound to the axis, so
			// they are rebuilt with the new axis mapping on the next render.
			foreach (WPF.BindableCharting.Series3D.SeriesBase3D series in Get3DSeriesOfAxis(axis3D)){

				if (series != null)
				{
					if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
						series.SetSubNodeOwners(this);
					}

					if (series.m_xAxis == axis3D || series.m_yAxis == axis3D || series.m_zAxis == axis3D)
						series.FreeDrawData();

					// Surface series bound to this axis also recompute their palette range when
					// the axis is the Y dimension; changes on X or Z axes do not trigger this.
					if(series is Series3D.SurfaceSeries3DBase && axis3D.m_dimension == AxisDimension3D.Y)
						((Series3D.SurfaceSeries3DBase)series).UpdatePaletteRange();
				}
			}

			// Annotations are matched the same way as series, by reference against their three
			// axes, and freed with reason None.
			foreach (WPF.BindableCharting.Annotations.Annotation3D annotation in m_listAnnotations)
			{
				if (annotation != null)
				{
					if ((annotation.m_xAxis == null) || (annotation.m_yAxis == null) || (annotation.m_zAxis == null)){
						annotation.SetSubNodeOwners(this);
					}

					if (annotation.m_xAxis == axis3D || annotation.m_yAxis == axis3D || annotation.m_zAxis == axis3D)
						annotation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
				}
			}
		}

		private void FreeWallDrawDataOfAxis3D(WPF.BindableCharting.Axes.Axis3DBase axis3D)
		{
			// Each wall the axis returns from GetGridWalls drops its draw data, so gridlines are
			// rebuilt for the changed axis.
			foreach (WallBase wall in axis3D.GetGridWalls())
				wall.FreeDrawData();
		}

		
		/// <summary>
		/// Returns the origin (0,0,0) instead of throwing when the series still has an unset axis
		/// after the refresh attempt. Otherwise it passes the series' three axes to the axis-based
		/// overload.
		/// </summary>
		internal SharpDX.Vector3 Point3DToCoordW(double x,double y,double z, WPF.BindableCharting.Series3D.SeriesBase3D series)
		{
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}

			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null))
				return new SharpDX.Vector3(0,0,0);

			return Point3DToCoordW(x, y, z, series.m_xAxis, series.m_yAxis, series.m_zAxis);

		}

		/// <summary>
		/// Converts the 3D value of a single series (taking into consideration
		/// whether axis x, y, z of the selected series are user-defined 3D axes or standard 3D axes) array to an array of
		/// absolute 3D coordinates.
		/// </summary>
		/// <param name="series">The series which contains the axes that determines the conversion.</param>
		/// <param name="x">x-value.</param>
		/// <param name="y">y-value.</param>
		/// <param name="z">z-value.</param>
		/// <returns></returns>
		public PointDouble3D ConvertSeriesValueTo3DWorldCoord(WPF.BindableCharting.Series3D.SeriesBase3D series, double x, double y,double z)
		{
			// After the refresh, each component is mapped by its own axis against the matching
			// scene extent: x against width, y against height, z against depth.
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}
            return new PointDouble3D(series.m_xAxis.ValueToCoordW(x, m_dimensions.m_dWidth), series.m_yAxis.ValueToCoordW(y, m_dimensions.m_dHeight), series.m_zAxis.ValueToCoordW(z, m_dimensions.m_dDepth));
		}

		internal PointDouble3D ConvertPolygonValueTo3DWorldCoord(Polygon3D polygon, PointDouble3D value)
		{
			if ((polygon.m_xAxis == null) || (polygon.m_yAxis == null) || (polygon.m_zAxis == null)){
                // Polygons get no owner refresh here. An unset axis yields PointDouble3D.NaN,
                // which callers must be ready to receive.
                return PointDouble3D.NaN;
			}
			return new PointDouble3D(polygon.m_xAxis.ValueToCoordW(value.X, m_dimensions.m_dWidth), polygon.m_yAxis.ValueToCoordW(value.Y, m_dimensions.m_dHeight), polygon.m_zAxis.ValueToCoordW(value.Z, m_dimensions.m_dDepth));
		}

		internal SharpDX.Vector3 ConvertValueTo3DWorldCoord(WPF.BindableCharting.Axes.AxisX3D axisX, WPF.BindableCharting.Axes.AxisY3D axisY, WPF.BindableCharting.Axes.AxisZ3D axisZ, double x, double y, double z)
		{
			// The caller supplies the three axes directly, so no refresh or null handling happens
			// here.
			return new SharpDX.Vector3(axisX.ValueToCoordW(x, m_dimensions.m_dWidth), axisY.ValueToCoordW(y, m_dimensions.m_dHeight), axisZ.ValueToCoordW(z, m_dimensions.m_dDepth));
		}

		internal SharpDX.Vector3 ConvertValueTo3DWorldCoord(WPF.BindableCharting.Axes.AxisX3D axisX, WPF.BindableCharting.Axes.AxisY3D axisY, WPF.BindableCharting.Axes.AxisZ3D axisZ, PointDouble3D point)
		{
			// Same mapping as the overload above, reading the components from a PointDouble3D.
			return new SharpDX.Vector3(axisX.ValueToCoordW(point.X, m_dimensions.m_dWidth), axisY.ValueToCoordW(point.Y, m_dimensions.m_dHeight), axisZ.ValueToCoordW(point.Z, m_dimensions.m_dDepth));
		}

		/// <summary>
		/// Converts array of SeriesPoint3D type points to an array of absolute 3D coordinates.
		/// </summary>
		/// <param name="series">The series containing the given points.</param>
		/// <param name="points">The the series' values.</param>
		/// <returns></returns>
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(WPF.BindableCharting.Series3D.SeriesBase3D series, WPF.BindableCharting.Series3D.SeriesPoint3D[] points)
		{
			// Forwards to the generic helper, with the point type inferred as SeriesPoint3D.
			return ConvertSeriesPointsTo3DWorldCoordsInternal(series, points);
		}

		/// <summary>
		/// Inner conversion methods
		/// </summary>
		/// <typeparam name="POINTTYPE"></typeparam>
		/// <param name="series"></param>
		/// <param name="inputPoints"></param>
		/// <returns></returns>
		private CoordXYZ[] ConvertSeriesPointsTo3DWorldCoordsInternal<POINTTYPE>(WPF.BindableCharting.Series3D.SeriesBase3D series, POINTTYPE[] inputPoints)
		{
			// Null or empty input returns null rather than an empty array.
			int pointsCount = inputPoints == null ? 0 : inputPoints.Length;
			if (pointsCount <= 0 || inputPoints == null)
				return null;

			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}

			// Series axes are cast to the concrete X, Y and Z axis types, and their bounds, scale
			// type and reversal flag are read once. This keeps per-point work in the loop free of
			// property lookups.
			CoordXYZ[] convertedPoints = new CoordXYZ[pointsCount];
			AxisX3D axisX = (AxisX3D)series.m_xAxis;
			AxisY3D axisY = (AxisY3D)series.m_yAxis;
			AxisZ3D axisZ = (AxisZ3D)series.m_zAxis;
			double w = m_dimensions.m_dWidth;
            double h = m_dimensions.m_dHeight;
            double d = m_dimensions.m_dDepth;
			double minX = axisX.m_dMinimum;
			double maxX = axisX.m_dMaximum;
			double minY = axisY.m_dMinimum;
			double maxY = axisY.m_dMaximum;
			double minZ = axisZ.m_dMinimum;
			double maxZ = axisZ.m_dMaximum;
			// Each coefficient is world units per value unit. With width 100 and an X axis from 0
			// to 50, coeffX is 2. A zero-span axis leaves the coefficient at 0, so every linear
			// value lands on the axis start edge: -w/2, or +w/2 when reversed.
			double coeffX = 0;
			if (maxX - minX != 0)
				coeffX = w / (maxX - minX);
			double coeffY = 0;
			if (maxY - minY != 0)
				coeffY = h / (maxY - minY);
			double coeffZ = 0;
			if (maxZ - minZ != 0)
				coeffZ = d / (maxZ - minZ);

			bool reversedX = axisX.m_bReversed;
			bool reversedY = axisY.m_bReversed;
			bool reversedZ = axisZ.m_bReversed;

			bool isLinearX = axisX.m_scaleType == ScaleType.Linear;
			bool isLinearY = axisY.m_scaleType == ScaleType.Linear;
			bool isLinearZ = axisZ.m_scaleType == ScaleType.Linear;

            // At most one of these three arrays becomes non-null. Any other element type leaves
            // all three null, and the coordinate arrays below then keep their default zeros.
            WPF.BindableCharting.Series3D.SeriesPoint3D[] points = null;
            WPF.BindableCharting.Series3D.SeriesPointCompact3D[] pointsCompact3D = null;
            WPF.BindableCharting.Series3D.SeriesPointCompactColored3D[] pointsCompactClr3D = null;

            //Cast input points to expected type
            if (inputPoints is WPF.BindableCharting.Series3D.SeriesPoint3D[])
            {
                points = inputPoints as WPF.BindableCharting.Series3D.SeriesPoint3D[];
            }
            else if (inputPoints is WPF.BindableCharting.Series3D.SeriesPointCompact3D[])
            {
                pointsCompact3D = inputPoints as WPF.BindableCharting.Series3D.SeriesPointCompact3D[];
            }
            else if (inputPoints is WPF.BindableCharting.Series3D.SeriesPointCompactColored3D[])
            {
                pointsCompactClr3D = inputPoints as WPF.BindableCharting.Series3D.SeriesPointCompactColored3D[];
            }
            

			// Data breaking applies only to PointLineSeries3D with breaking enabled; other series
			// convert every point.
			bool dbEnabled = false;
			bool dbIsNaN = false;
			double dbValue = 0;

			WPF.BindableCharting.Series3D.PointLineSeries3D pls = series as WPF.BindableCharting.Series3D.PointLineSeries3D;
			if (pls != null)
			{
				dbEnabled = pls.IsDataBreakingEnabled();
				if (dbEnabled)
				{
					dbIsNaN = pls.m_dataBreaking.m_bValueIsNaN;
					dbValue = pls.m_dataBreaking.m_dValue;
				}
			}

            // Coordinates are first copied into three parallel double arrays, so the conversion
            // loop below does not depend on which point type was passed.
            int n = pointsCount;
            double[] arrDXCP3D = new double[n];
            double[] arrDYCP3D = new double[n];
            double[] arrDZCP3D = new double[n];

            for (int i = 0; i < n; i++)
            {
                if (points != null)
                {
                    arrDXCP3D[i] = points[i].X;
                    arrDYCP3D[i] = points[i].Y;
                    arrDZCP3D[i] = points[i].Z;
                }
                else if (pointsCompact3D != null)
                {
                    arrDXCP3D[i] = pointsCompact3D[i].X;
                    arrDYCP3D[i] = pointsCompact3D[i].Y;
                    arrDZCP3D[i] = pointsCompact3D[i].Z;
                }
                else if (pointsCompactClr3D != null)
                {
                    arrDXCP3D[i] = pointsCompactClr3D[i].X;
                    arrDYCP3D[i] = pointsCompactClr3D[i].Y;
                    arrDZCP3D[i] = pointsCompactClr3D[i].Z;
                }
            }


			for (int i = 0; i < pointsCount; i++)
			{
                double dX, dY, dZ;
                {
                    dX = arrDXCP3D[i];
                    dY = arrDYCP3D[i];
                    dZ = arrDZCP3D[i];
                }

                // A point is broken when any component is NaN (NaN mode), or exactly equals the
                // break value. All three output components become float.NaN and the point skips
                // conversion.
                if (dbEnabled)
                {
                    bool isInvalid = false;
                    if (dbIsNaN)
                    {
                        if (ChartTools.IsNaN(dX) || ChartTools.IsNaN(dY) || ChartTools.IsNaN(dZ))
                            isInvalid = true;
                    }
                    else
                    {
                        if ((dX == dbValue) || (dY == dbValue) || (dZ == dbValue))
                            isInvalid = true;
                    }

                    if (isInvalid)
                    {
                        convertedPoints[i].X = float.NaN;
                        convertedPoints[i].Y = float.NaN;
                        convertedPoints[i].Z = float.NaN;
                        continue;
                    }
                }

				#region x
				float convX;

				// Linear example with w = 100, min 0, max 50 and x = 10: the normal result is -50
				// + 10*2 = -30, and the reversed result is 50 - 20 = 30. Logarithmic axes use the
				// axis's own LogAxisValueToCoordW.
				if (isLinearX)
				{
					if (reversedX)
						convX = (float)(w / 2 - (arrDXCP3D[i] - minX) * coeffX);
					else
						convX = (float)(-w / 2 + (arrDXCP3D[i] - minX) * coeffX);
				}
				else
				{
					convX = axisX.LogAxisValueToCoordW(arrDXCP3D[i], w);
				}
				#endregion

				#region y
				float convY;

				// The Y axis uses the same formula as X, against the scene height.
				if (isLinearY)
				{
					if (reversedY)
						convY = (float)(h / 2 - (arrDYCP3D[i] - minY) * coeffY);
					else
						convY = (float)(-h / 2 + (arrDYCP3D[i] - minY) * coeffY);
				}
				else
				{
					convY = axisY.LogAxisValueToCoordW(arrDYCP3D[i], h);
				}
				#endregion

				#region z
				float convZ;

				// The Z axis uses the same formula as X, against the scene depth.
				if (isLinearZ)
				{
					if (reversedZ)
						convZ = (float)(d / 2 - (arrDZCP3D[i] - minZ) * coeffZ);
					else
						convZ = (float)(-d / 2 + (arrDZCP3D[i] - minZ) * coeffZ);
				}
				else
				{
					convZ = axisZ.LogAxisValueToCoordW(arrDZCP3D[i], d);
				}
				#endregion

				convertedPoints[i].X = convX;
				convertedPoints[i].Y = convY;
				convertedPoints[i].Z = convZ;
			}
			return convertedPoints;
		}


		/// <summary>
		/// Converts the absolute 3D coordinate point (x, y, z) of a single series to 3D values.
		/// </summary>
		/// <param name="series">The series which contains the axes that are used for the conversion.</param>
		/// <param name="x">x coordinate.</param>
		/// <param name="y">y coordinate.</param>
		/// <param name="z">z coordinate.</param>
		/// <returns></returns>
		public PointDouble3D Convert3DWorldCoordToSeriesValue(WPF.BindableCharting.Series3D.SeriesBase3D series, double x, double y, double z)
		{
			// This is the inverse direction. Each world component goes back through its axis's
			// CoordWToValue, using the same scene extent that was used when mapping values to
			// world coordinates.
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}
			double w = m_dimensions.m_dWidth;
			double h = m_dimensions.m_dHeight;
			double d = m_dimensions.m_dDepth;
			return new PointDouble3D(series.m_xAxis.CoordWToValue(x, w), series.m_yAxis.CoordWToValue(y, h), series.m_zAxis.CoordWToValue(z, d));
		}

		/// <summary>
		/// Converts the absolute 3D coordinate point (x, y, z) of a single series to 3D values.
		/// </summary>
		/// <param name="axisX">The x axis used for the conversion.</param>
		/// <param name="axisY">The y axis used for the conversion.</param>
		/// <param name="axisZ">The z axis used for the conversion.</param>
		/// <param name="point">The absolute 3D coordinate point (x, y, z).</param>
		/// <returns></returns>
		internal PointDouble3D Convert3DWorldCoordToAxisValue(WPF.BindableCharting.Axes.AxisX3D axisX, WPF.BindableCharting.Axes.AxisY3D axisY, WPF.BindableCharting.Axes.AxisZ3D axisZ, SharpDX.Vector3 point)
		{
			// Axis-based variant of the inverse mapping. Nothing is refreshed, and the caller
			// provides axes that match the point.
			double w = m_dimensions.m_dWidth;
			double h = m_dimensions.m_dHeight;
			double d = m_dimensions.m_dDepth;
			return new PointDouble3D(axisX.CoordWToValue(point.X, w), axisY.CoordWToValue(point.Y, h), axisZ.CoordWToValue(point.Z, d));
		}

		/// <summary>
		/// Converts Series values ranges to absolute 3D coordinate ranges.
		/// </summary>
		/// <param name="series">The series which axes are used for conversion.</param>
		/// <param name="xValueRange">The given value range for x axis.</param>
		/// <param name="yValueRange">The given value range for y axis.</param>
		/// <param name="zValueRange">The given value range for z axis.</param>
		/// <returns></returns>
		public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(WPF.BindableCharting.Series3D.SeriesBase3D series, double xValueRange, double yValueRange, double zValueRange)
		{
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}
			// Logarithmic axes are rejected because on a log scale the world length of a value
			// span depends on where the span sits, so no single size exists.
			if (series.m_xAxis.m_scaleType == ScaleType.Logarithmic || series.m_yAxis.m_scaleType == ScaleType.Logarithmic || series.m_zAxis.m_scaleType == ScaleType.Logarithmic)
				throw new Exception("Range can't be evaluated for logarithmic axes");
			// The range is centred on zero and both ends are converted; absolute differences keep
			// the sizes positive even on reversed axes. With a linear mapping of 2 world units per
			// value unit, an x range of 10 gives 20.
			PointDouble3D p1 = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2, -yValueRange / 2, -zValueRange / 2);
			PointDouble3D p2 = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2, yValueRange / 2, zValueRange / 2);
			double xRange = Math.Abs(p1.X - p2.X);
			double yRange = Math.Abs(p1.Y - p2.Y);
			double zRange = Math.Abs(p1.Z - p2.Z);
			return new PointDouble3D(xRange, yRange, zRange);
		}

		/// <summary>
		/// Converts a value in series coordinates into screen coordinates
		/// </summary>
		/// <param name="series"></param>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <param name="z"></param>
		/// <returns></returns>
		public PointInt ConvertSeriesValueToScreenCoord(WPF.BindableCharting.Series3D.SeriesBase3D series, double x, double y, double z)
		{
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}

			// The margin area rectangle gives the pixel size that normalized device coordinates
			// are spread over.
			RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;

			SharpDX.Vector3 seriesCoordW = new SharpDX.Vector3(series.m_xAxis.ValueToCoordW(x, m_dimensions.m_dWidth), series.m_yAxis.ValueToCoordW(y, m_dimensions.m_dHeight), series.m_zAxis.ValueToCoordW(z, m_dimensions.m_dDepth));
			// TransformCoordinate applies the view-projection matrix and divides by w, giving
			// device coordinates where -1..1 spans the viewport.
			SharpDX.Vector3 seriesCoordWInScreenSpace = SharpDX.Vector3.TransformCoordinate(seriesCoordW, m_camera.m_viewAndProjMtx);

			float Vx, Vy;
			// Device x from -1..1 maps across the margin area width, and y is flipped because
			// screen y grows downward. With w = 400 and device x = 0.5, Vx = 100 + 200 = 300 plus
			// the left margin; with h = 300 and device y = 0.5, Vy = 150 - 75 = 75 plus the top
			// margin.
			Vx = w / 2f * seriesCoordWInScreenSpace.X + w / 2f + m_iMarginLeft;
			Vy = h / 2f + m_iMarginTop - seriesCoordWInScreenSpace.Y * h / 2f;

			return new PointInt(MathRoutines.RoundToInt(Vx), MathRoutines.RoundToInt(Vy));
		}

		internal PointInt ConvertAxisValueToScreenCoord(Axis3DBinding axis, double x, double y, double z)
		{
			AxisX3D axisX;
			AxisY3D axisY;
			AxisZ3D axisZ;
			// Primary selects the primary axis trio. Any other binding value selects the secondary
			// axes.
			if (axis == Axis3DBinding.Primary)
			{
				axisX = m_XAxisPrimary3D;
				axisY = m_YAxisPrimary3D;
				axisZ = m_ZAxisPrimary3D;
			}
			else
			{
				axisX = m_XAxisSecondary3D;
				axisY = m_YAxisSecondary3D;
				axisZ = m_ZAxisSecondary3D;
			}

			RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;


			float seriesCoordWx = axisX.ValueToCoordW(x, m_dimensions.m_dWidth);
			float seriesCoordWy = axisY.ValueToCoordW(y, m_dimensions.m_dHeight);
			float seriesCoordWz = axisZ.ValueToCoordW(z, m_dimensions.m_dDepth);

			SharpDX.Vector3 seriesCoordW = new SharpDX.Vector3(seriesCoordWx, seriesCoordWy, seriesCoordWz);
			SharpDX.Vector3 seriesCoordWInScreenSpace = SharpDX.Vector3.TransformCoordinate(seriesCoordW, m_camera.m_viewAndProjMtx);

			float Vx, Vy;
			// This overload offsets by the margin rectangle's Left and Top, whereas the series
			// overload above adds m_iMarginLeft and m_iMarginTop.
			Vx = w / 2f * seriesCoordWInScreenSpace.X + w / 2f + rect.Left;
			Vy = h / 2f + rect.Top - seriesCoordWInScreenSpace.Y * h / 2f;

			return new PointInt(MathRoutines.RoundToInt(Vx), MathRoutines.RoundToInt(Vy));
		}

		/// <summary>
		/// Makes conversion. Is used for PointLine3D series.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="points"></param>
		/// <returns></returns>
		internal PointInt[] ConvertSeriesPointsToScreenCoordsInner<T>(WPF.BindableCharting.Series3D.SeriesBase3D series, IList<T> points)
		{
			// Null or empty input returns null.
			if (points == null || points.Count < 1)
				return null;

			IList<WBB.Series3D.SeriesPoint3D> tPoints = null;
            IList<WBB.Series3D.PointLineSeries3D.Point3DWithIndex> tptPoints = null;

            // Two element types are recognised: plain series points, and point-line points
            // carrying an index. Any other type makes every point NaN before conversion.
            if (points is IList<WBB.Series3D.SeriesPoint3D>)
			{
                tPoints = points as IList<WBB.Series3D.SeriesPoint3D>;
			}
			else if (points is IList<WBB.Series3D.PointLineSeries3D.Point3DWithIndex>)
			{
                tptPoints = points as IList<WBB.Series3D.PointLineSeries3D.Point3DWithIndex>;
			}

			int pointsCount = points.Count;
			PointInt[] convertedPoints = new PointInt[pointsCount];

			RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;
			float offsetX = rect.Left;
			float offsetY = rect.Top;

			// The axis refresh runs before the casts below, because the casts read the series'
			// axis fields directly.
			if ((series.m_xAxis == null) || (series.m_yAxis == null) || (series.m_zAxis == null)){
				series.UpdateAxesFromOwner();
			}
			AxisX3D axisX = (AxisX3D)series.m_xAxis;
			AxisY3D axisY = (AxisY3D)series.m_yAxis;
			AxisZ3D axisZ = (AxisZ3D)series.m_zAxis;
			double xw = m_dimensions.m_dWidth;
            double h2 = m_dimensions.m_dHeight;
			double d = m_dimensions.m_dDepth;
			double minX = axisX.m_dMinimum;
			double maxX = axisX.m_dMaximum;
			double minY = axisY.m_dMinimum;
			double maxY = axisY.m_dMaximum;
			double minZ = axisZ.m_dMinimum;
			double maxZ = axisZ.m_dMaximum;

			double coeffX = 0;
			if (maxX - minX != 0)
				coeffX = xw / (maxX - minX);
			double coeffY = 0;
			if (maxY - minY != 0)
				coeffY = h2 / (maxY - minY);
			double coeffZ = 0;
			if (maxZ - minZ != 0)
				coeffZ = d / (maxZ - minZ);

			bool reversedX = axisX.m_bReversed;
			bool reversedY = axisY.m_bReversed;
			bool reversedZ = axisZ.m_bReversed;
			bool isLinearX = axisX.m_scaleType == ScaleType.Linear;
			bool isLinearY = axisY.m_scaleType == ScaleType.Linear;
			bool isLinearZ = axisZ.m_scaleType == ScaleType.Linear;

			bool dbEnabled = false;
			bool dbIsNaN = false;
			double dbValue = 0.0;

			WBB.Series3D.PointLineSeries3D pls = null;
			if (series is WBB.Series3D.PointLineSeries3D)
			{
				pls = series as WBB.Series3D.PointLineSeries3D;
				dbEnabled = pls.IsDataBreakingEnabled();
				if (dbEnabled)
				{
					dbIsNaN = pls.m_dataBreaking.m_bValueIsNaN;
					dbValue = pls.m_dataBreaking.m_dValue;
				}
			}

			// The view-projection matrix is read once into a local variable and used for every
			// point in the loop.
			SharpDX.Matrix viewAndProjMtx = m_camera.m_viewAndProjMtx;
            double dCX;
            double dCY;
            double dCZ;

            for (int i = 0; i < pointsCount; i++)
			{
				if (tPoints != null)
				{
					dCX = tPoints[i].X;
					dCY = tPoints[i].Y;
					dCZ = tPoints[i].Z;
				}
				else if (tptPoints != null)
				{
					dCX = tptPoints[i].Point.X;
					dCY = tptPoints[i].Point.Y;
					dCZ = tptPoints[i].Point.Z;
				}
				else
				{
					dCX = Double.NaN;
					dCY = Double.NaN;
					dCZ = Double.NaN;
				}

				// check data breaking
				if (dbEnabled)
				{
					bool isInvalid = false;
					if (dbIsNaN)
					{
						if (ChartTools.IsNaN(dCX) || ChartTools.IsNaN(dCY) || ChartTools.IsNaN(dCZ))
							isInvalid = true;
					}
					else
					{
						if ((dCX == dbValue) || (dCY == dbValue) || (dCZ == dbValue))
							isInvalid = true;
					}

					if (isInvalid)
					{
						// Broken points get int.MinValue in both X and Y instead of a screen
						// position, and the loop moves on to the next point.
						convertedPoints[i].X = int.MinValue;
						convertedPoints[i].Y = int.MinValue;

						continue;
					}
				}


				float x;
				float y;
				float z;

				// The linear and logarithmic mapping here is the same as in the world-coordinate
				// helper, applied inline so the world point never has to be stored.
				if (isLinearX)
				{
					if (reversedX)
						x = (float)(xw / 2 - (dCX - minX) * coeffX);
					else
						x = (float)(-xw / 2 + (dCX - minX) * coeffX);
				}
				else
				{
					x = axisX.LogAxisValueToCoordW(dCX, xw);
				}


				if (isLinearY)
				{
					if (reversedY)
						y = (float)(h2 / 2 - (dCY - minY) * coeffY);
					else
						y = (float)(-h2 / 2 + (dCY - minY) * coeffY);
				}
				else
				{
					y = axisY.LogAxisValueToCoordW(dCY, h2);
				}


				if (isLinearZ)
				{
					if (reversedZ)
						z = (float)(d / 2 - (dCZ - minZ) * coeffZ);
					else
						z = (float)(-d / 2 + (dCZ - minZ) * coeffZ);
				}
				else
				{
					z = axisZ.LogAxisValueToCoordW(dCZ, d);
				}

				float Vx, Vy;
				SharpDX.Vector3 coordScreen = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(x, y, z), viewAndProjMtx);

				// Rounding adds 0.5 and truncates toward zero, and negative values subtract 0.5
				// instead. So 2.5 gives 3, -2.5 gives -3, and -2.4 gives (int)(-2.9) = -2.
				Vx = w / 2f * coordScreen.X + offsetX + w / 2f;
				convertedPoints[i].X = (int)(Vx + 0.5f); // rounding away from zero
				if (Vx < 0)
				{
					convertedPoints[i].X = (int)(Vx - 0.5f); // rounding away from zero
				}

				// Same rounding for y, after flipping device y so larger values move up the
				// screen.
				Vy = h / 2f + offsetY - coordScreen.Y * h / 2f;
				convertedPoints[i].Y = (int)(Vy + 0.5f); // rounding away from zero
				if (Vy < 0)
				{
					convertedPoints[i].Y = (int)(Vy - 0.5f); // rounding away from zero
				}
			}
			return convertedPoints;
		}

		/// <summary>
		/// Makes conversion. Is used for PointLine3D series.
		/// </summary>
		/// <param name="series"></param>
		/// <param name="points"></param>
		/// <returns></returns>
		public PointInt[] ConvertSeriesPointsToScreenCoords(WPF.BindableCharting.Series3D.SeriesBase3D series, WPF.BindableCharting.Series3D.SeriesPoint3D[] points)
		{
			// Forwards to the generic helper with SeriesPoint3D elements.
			return ConvertSeriesPointsToScreenCoordsInner(series, points);
		}

		internal PointInt[] ConvertPoints3DWithIndexToScreenCoords(WBB.Series3D.SeriesBase3D series, List<WBB.Series3D.PointLineSeries3D.Point3DWithIndex> points)
		{
			// Forwards to the generic helper with indexed point-line points, so the type check in
			// the helper reads each point through its Point member.
			return ConvertSeriesPointsToScreenCoordsInner(series, points);
		}



		/// <summary>
		/// Converts array of 3D coordinate points (x, y, z) to screen coordinates.
		/// </summary>
		/// <param name="coordsW">Array of 3D coordinate points (x, y, z).</param>
		/// <returns></returns>
		public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
		{
			// Null input returns null, while an empty array returns an empty result. The world
			// coordinates are used as given, with no axis conversion or data-breaking check.
			if (coordsW == null)
				return null;

			int pointsCount = coordsW.Length;
			PointInt[] convertedCoords = new PointInt[pointsCount];

			RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;
			float offsetX = rect.Left;
			float offsetY = rect.Top;

			// Each point goes through the same projection, viewport mapping and away-from-zero
			// rounding as the series-based conversion.
			SharpDX.Matrix viewAndProjMtx = m_camera.m_viewAndProjMtx;
			for (int i = 0; i < pointsCount; i++)
			{
				float Vx, Vy;
				SharpDX.Vector3 seriesCoordWInScreenSpace = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(coordsW[i].X, coordsW[i].Y, coordsW[i].Z), viewAndProjMtx);

				Vx = w / 2f * seriesCoordWInScreenSpace.X + offsetX + w / 2f;

				convertedCoords[i].X = (int)(Vx + 0.5f); // rounding away from zero
				if (Vx < 0)
				{
					convertedCoords[i].X = (int)(Vx - 0.5f); // rounding away from zero
				}

				Vy = h / 2f + offsetY - seriesCoordWInScreenSpace.Y * h / 2f;

				convertedCoords[i].Y = (int)(Vy + 0.5f); // rounding away from zero
				if (Vy < 0)
				{
					convertedCoords[i].Y = (int)(Vy - 0.5f); // rounding away from zero
				}
			}
			return convertedCoords;
		}

        /// <summary>
        /// Converts array of 3D coordinate points (x, y, z) to screen coordinates.
        /// </summary>
        /// <param name="coordsW">Array of 3D coordinate points (x, y, z).</param>
        /// <returns></returns>
        internal PointWithIndex[] Convert3DWorldCoordsToScreenCoords(PointFloat3DWithIndex[] coordsW)
        {
            // Null input returns null. Each output keeps its source Index, so callers can match
            // screen points back to their data.
            if (coordsW == null)
                return null;

            int pointsCount = coordsW.Length;
            PointWithIndex[] convertedCoords = new PointWithIndex[pointsCount];

            RectangleRD rect = m_rectfMarginArea;
            float w = rect.Width;
            float h = rect.Height;
            float offsetX = rect.Left;
            float offsetY = rect.Top;

            SharpDX.Matrix viewAndProjMtx = m_camera.m_viewAndProjMtx;
            for (int i = 0; i < pointsCount; i++)
            {
                float Vx, Vy;
                SharpDX.Vector3 seriesCoordWInScreenSpace = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(coordsW[i].X, coordsW[i].Y, coordsW[i].Z), viewAndProjMtx);

                Vx = w / 2f * seriesCoordWInScreenSpace.X + offsetX + w / 2f;
                
                // rounding away from zero
                if (Vx < 0)
                {
                    convertedCoords[i].X = Vx - 0.5f; 
                }
                else
                {
                    convertedCoords[i].X = Vx + 0.5f;
                }

                Vy = h / 2f + offsetY - seriesCoordWInScreenSpace.Y * h / 2f;

                // rounding away from zero
                if (Vy < 0)
                {
                    convertedCoords[i].Y = Vy - 0.5f;
                }
                else
                {
                    convertedCoords[i].Y = Vy + 0.5f;
                }

                convertedCoords[i].Index = coordsW[i].Index;
            }
            return convertedCoords;
        }

        private void QuitPoolThread(object o)
        {
            // Expects an array of ManualResetEvent and blocks the calling thread until every event
            // in it is signalled.
            System.Threading.WaitHandle[] mreArray = o as System.Threading.ManualResetEvent[];
            System.Threading.WaitHandle.WaitAll(mreArray);
        }
        
        /// <summary>
		/// Converts surface values to coordinates that can be used with DIRECTX_PAINTER.
		/// </summary>
		/// <param name="points">Surface values.</param>
		/// <param name="series">Owner series (axes needed for conversion)</param>
		/// <returns></returns>
		internal float[,] ValuesToCoordsW(WBB.Series3D.SurfacePointMatrix points, WBB.Series3D.SeriesBase3D series)
		{
			// Returns null when the view has no owner. Only the Y axis is used: each matrix cell's
			// Value becomes a world Y coordinate.
			if (m_owner == null)
				return null;

			int rows = points.Count;
			// The column count is read from the first row and used for every row.
			int columns = points[0].Count;
			WBB.Axes.Axis3DBase axisY = series.m_yAxis;
            double hh = m_dimensions.m_dHeight;
			double min = axisY.m_dMinimum;
			double coeff = 0;
			if (axisY.m_dMaximum - axisY.m_dMinimum != 0)
				coeff = m_dimensions.m_dHeight / (axisY.m_dMaximum - axisY.m_dMinimum);
			bool isLinearY = axisY.m_scaleType == ScaleType.Linear;
			float[,] convY = new float[rows, columns];
			// Reversal is handled by negating both the height and the coefficient, so the single
			// formula below yields h/2 - (v - min)*|coeff|. With h = 100, an axis from 0 to 10 and
			// v = 2, that gives 50 - 20 = 30. Log axes receive the negated height.
			if (axisY.m_bReversed)
			{
				hh = -hh;
				coeff = -coeff;
			}
            double half_hh = hh / 2;
            double temp;

			for (int r = 0; r < rows; r++)
			{
				for (int c = 0; c < columns; c++)
				{
                    //here do conversion of value
                    temp = points[r][c].Value;
                    // Linear cells use the precomputed offset and coefficient. Logarithmic cells
                    // go through the axis with the possibly negated height.
                    convY[r, c] = isLinearY ? (float)(-half_hh + (temp - min) * coeff) : axisY.LogAxisValueToCoordW(temp, hh);
				}
			}
			return convY;
		}
	}
}
