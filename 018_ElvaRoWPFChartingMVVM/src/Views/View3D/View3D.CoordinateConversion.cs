using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using ElvaRo.WPF.ChartingMVVM;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using System.Drawing.Design;
using ElvaRo.WPF.ChartingMVVM.Views.View3D;
using ElvaRo.WPF.ChartingMVVM.TypeConverters;
using System.Threading.Tasks;
using System.ComponentModel.Design;
using Vector3 = SharpDX.Vector3;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	#region View3D
	public partial class View3D : View3DBase
	{
		#region Public Methods/Properties
		/// <summary>
		/// Gets the list of all 3D series which are using given axis as one of their scaling axes (axesX, axesY or axesZ). <br></br>
		/// The list can not contain any 3D series if the given axis is not currently used by any of them.
		/// </summary>
		public List<Series3D.SeriesBase3D> Get3DSeriesOfAxis(Axes.Axis3DBase axis)
		{
			// Result order follows the blocks: surface grid, surface mesh, waterfall, point line,
			// then bar series. A null list is skipped, and no match gives an empty list.
			List<Series3D.SeriesBase3D> listResult = new List<Series3D.SeriesBase3D>();

			if (m_listSurfaceGridSeries3D != null)
			{
				foreach (Series3D.SurfaceGridSeries3D sag3D in m_listSurfaceGridSeries3D)
				{
					if (sag3D != null)
						sag3D.SetSubNodeOwners(this);
					// Scaling is resolved first so the axis comparison below sees the series'
					// actual axes.
					if (sag3D.m_axisX == null || sag3D.m_axisY == null || sag3D.m_axisZ == null)
						sag3D.UpdateAxis();

					// A series is included if any of its three axes is the given one; it is added
					// once even if it uses that axis in several dimensions.
					if (sag3D.m_axisX == axis || sag3D.m_axisY == axis || sag3D.m_axisZ == axis)
						listResult.Add(sag3D);
				}
			}

			if (m_listSurfaceMeshSeries3D != null)
			{
				foreach (Series3D.SurfaceMeshSeries3D sam3D in m_listSurfaceMeshSeries3D)
				{
					if (sam3D != null)
						sam3D.SetSubNodeOwners(this);
					if (sam3D.m_axisX == null || sam3D.m_axisY == null || sam3D.m_axisZ == null)
						sam3D.UpdateAxis();

					if (sam3D.m_axisX == axis || sam3D.m_axisY == axis || sam3D.m_axisZ == axis)
						listResult.Add(sam3D);
				}
			}

			if (m_listWaterfallSeries3D != null)
			{
				foreach (Series3D.WaterfallSeries3D waterfall3D in m_listWaterfallSeries3D)
				{
					if (waterfall3D != null)
						waterfall3D.SetSubNodeOwners(this);
					if (waterfall3D.m_axisX == null || waterfall3D.m_axisY == null || waterfall3D.m_axisZ == null)
						waterfall3D.UpdateAxis();

					if (waterfall3D.m_axisX == axis || waterfall3D.m_axisY == axis || waterfall3D.m_axisZ == axis)
						listResult.Add(waterfall3D);
				}
			}

			if (m_listPointLineSeries3D != null)
			{
				foreach (Series3D.PointLineSeries3D series3D in m_listPointLineSeries3D)
				{
					if (series3D != null)
						series3D.SetSubNodeOwners(this);
					if (series3D.m_axisX == null || series3D.m_axisY == null || series3D.m_axisZ == null)
						series3D.UpdateAxis();

					if (series3D.m_axisX == axis || series3D.m_axisY == axis || series3D.m_axisZ == axis)
						listResult.Add(series3D);
				}
			}

			if (m_listBarSeries3D != null)
			{
				foreach (Series3D.BarSeries3D series3D in m_listBarSeries3D)
				{
					if (series3D != null)
						series3D.SetSubNodeOwners(this);
					if (series3D.m_axisX == null || series3D.m_axisY == null || series3D.m_axisZ == null)
						series3D.UpdateAxis();

					if (series3D.m_axisX == axis || series3D.m_axisY == axis || series3D.m_axisZ == axis)
						listResult.Add(series3D);
				}
			}

			return listResult;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Clears cached drawing for every series and annotation that scales against the axis, so
		/// the next draw rebuilds it with the new axis settings.
		/// </summary>
		private void Free3DSeriesOfAxis(Axes.Axis3DBase axis)
		{
			List<Series3D.SeriesBase3D> r_3DSeriesOfAxis = this.Get3DSeriesOfAxis(axis);
			foreach (Series3D.SeriesBase3D series in r_3DSeriesOfAxis)
			{
				if (series != null)
				{
					if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
						series.SetSubNodeOwners(this);

					// series is using scaling axes given as parameter
					if (series.m_axisX == axis || series.m_axisY == axis || series.m_axisZ == axis)
						// Invalidates the series, so that it regenerates drawing information the next time when it is drawn.
						series.FreeDrawData();

					// Intensity grid values are built from the Y axis alone (see
					// CalculateIntensityGrid), so only a Y-dimension axis clears them; X or Z axis
					// changes keep the cached grid.
					if ((series is Series3D.SurfaceSeries3DBase) && (axis.m_dimension == AxisDimension3D.Y))
					{
						((Series3D.SurfaceSeries3DBase)series).InvalidateSurfaceRenderObjects();
					}
				}
			}

			// m_listAnnotations must be non-null here; foreach over null throws.
			foreach (Annotations.Annotation3D annotation in m_listAnnotations)
			{
				if (annotation != null)
				{
					if (annotation.m_xAxis3D == null || annotation.m_yAxis3D == null || annotation.m_zAxis3D == null)
						annotation.SetSubNodeOwners(this);

					// Annotation is using scaling axes given as a parameter
					if (annotation.m_xAxis3D == axis || annotation.m_yAxis3D == axis || annotation.m_zAxis3D == axis)
					{
						// Invalidates the annotation, so that it regenerates drawing information the next time when it is drawn.
						annotation.FreeDrawData(ElvaRo.Common.InternalEnums.FreeDrawDataReason.None);
					}
				}
			}
		}

		/// <summary>
		/// Recomputes where major grid lines start on every wall belonging to the axis.
		/// </summary>
		private void UpdateGridWalls(Axes.Axis3DBase axis)
		{
			List<WallBase> gridWalls = axis.GetGridWalls();
			foreach (WallBase wall in gridWalls)
				wall.Resources_Dispose();
		}
		internal Vector3 Point3DToCoordW(double x, double y, double z, Series3D.SeriesBase3D series3D)
		{
			// Retrieve scaling
			if (series3D.m_axisX == null || series3D.m_axisY == null || series3D.m_axisZ == null)
				series3D.UpdateAxis();
			// If UpdateAxis still leaves an axis unresolved, the origin is returned instead of
			// throwing.
			if (series3D.m_axisX == null || series3D.m_axisY == null || series3D.m_axisZ == null)
				return new Vector3(0, 0, 0);

			return Point3DToCoordW(x, y, z, series3D.m_axisX, series3D.m_axisY, series3D.m_axisZ);

		}

		#endregion

		#region ConvertSeriesValueTo3DWorldCoord
		/// <summary>
		/// Converts series (x, y, z) values into 3D world coordinates (x, y, z).
		/// </summary>
		/// <param name="series">A 3D series, which coordinate values are wanted to be converted.</param>
		/// <param name="x">X-value of the point.</param>
		/// <param name="y">Y-value of the point.</param>
		/// <param name="z">Z-value of the point.</param>
		/// <returns>3D world coordinate (x, y, z) after the conversion</returns>
		public PointDouble3D ConvertSeriesValueTo3DWorldCoord(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();

			// Each axis maps onto its own world extent: X onto width, Y onto height, Z onto depth.
			return new PointDouble3D(
				series.m_axisX.AxisValueToCoord(x, m_dimensions.m_dWidth),
				series.m_axisY.AxisValueToCoord(y, m_dimensions.m_dHeight),
				series.m_axisZ.AxisValueToCoord(z, m_dimensions.m_dDepth)
			);
		}

		/// <summary>
		/// Converts polygon (x, y, z) values into 3D world coordinates (x, y, z).
		/// </summary>
		/// <param name="polygon">A 3D polygon, which scaling axes are used in conversion.</param>
		/// <param name="point">(x, y, z) point to be converted.</param>
		/// <returns>3D world coordinate (x, y, z) after the conversion</returns>
		internal PointDouble3D ConvertSeriesValueTo3DWorldCoord(Polygon3D polygon, PointDouble3D point)
		{
			// Unlike the series overload, scaling is not resolved here; an unbound polygon yields
			// PointDouble3D.Empty.
			if (polygon.mtywy == null || polygon.m_yAxis == null || polygon.mtyxa == null)
				return PointDouble3D.Empty;

			return new PointDouble3D(
				polygon.mtywy.AxisValueToCoord(point.X, m_dimensions.m_dWidth),
				polygon.m_yAxis.AxisValueToCoord(point.Y, m_dimensions.m_dHeight),
				polygon.mtyxa.AxisValueToCoord(point.Z, m_dimensions.m_dDepth)
			);
		}

		internal Vector3 ConvertSeriesValueTo3DWorldCoord(Axes.AxisX3D xAxis, Axes.AxisY3D yAxis, Axes.AxisZ3D zAxis, double x, double y, double z)
		{
			return new Vector3(
				xAxis.AxisValueToCoord(x, m_dimensions.m_dWidth),
				yAxis.AxisValueToCoord(y, m_dimensions.m_dHeight),
				zAxis.AxisValueToCoord(z, m_dimensions.m_dDepth)
			);
		}
		internal Vector3 ConvertSeriesValueTo3DWorldCoord(Axes.AxisX3D xAxis, Axes.AxisY3D yAxis, Axes.AxisZ3D zAxis, PointDouble3D point)
		{
			return new Vector3(
				xAxis.AxisValueToCoord(point.X, m_dimensions.m_dWidth),
				yAxis.AxisValueToCoord(point.Y, m_dimensions.m_dHeight),
				zAxis.AxisValueToCoord(point.Z, m_dimensions.m_dDepth)
			);
		}

		/// <summary>
		/// Converts series points' coordinate values into 3D world coordinates.
		/// </summary>
		/// <param name="series">A 3D series, which points' coordinate values are wanted to be converted.</param>
		/// <param name="points">Coordinate values of the points.</param>
		/// <returns>3D world coordinates of the points after conversion.</returns>
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(Series3D.SeriesBase3D series, SeriesPointCompact3D[] points)
		{
			return ConvertSeriesPointsTo3DWorldCoords<SeriesPointCompact3D>(series, points);
		}
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(Series3D.SeriesBase3D series, SeriesPointCompactColored3D[] points)
		{
			return ConvertSeriesPointsTo3DWorldCoords<SeriesPointCompactColored3D>(series, points);
		}
		public CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords(Series3D.SeriesBase3D series, SeriesPoint3D[] points)
		{
			return ConvertSeriesPointsTo3DWorldCoords<SeriesPoint3D>(series, points);
		}

		/// <summary>
		/// Converts series points' coordinate values into 3D world coordinates.
		/// </summary>
		/// <param name="series">A 3D series, which points' coordinate values are wanted to be converted.</param>
		/// <param name="points">Coordinate values of the points.</param>
		/// <returns>3D world coordinates of the points after conversion.</returns>
		private CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords<T>(Series3D.SeriesBase3D series, T[] points)
		{
			int pointsCount = points == null ? 0 : points.Length;
			if (pointsCount <= 0 || points == null)
				return null;

			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();

			CoordXYZ[] convertedPoints = new CoordXYZ[pointsCount];
			Axes.Axis3DBase axisX = series.m_axisX;
			Axes.Axis3DBase axisY = series.m_axisY;
			Axes.Axis3DBase axisZ = series.m_axisZ;
			double w = m_dimensions.m_dWidth;
			double h = m_dimensions.m_dHeight;
			double d = m_dimensions.m_dDepth;
			double minX = axisX.m_dMinimum;
			double maxX = axisX.m_dMaximum;
			double minY = axisY.m_dMinimum;
			double maxY = axisY.m_dMaximum;
			double minZ = axisZ.m_dMinimum;
			double maxZ = axisZ.m_dMaximum;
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

			SeriesPoint3D[] points3D = (object)points as SeriesPoint3D[];
			SeriesPointCompact3D[] pointsCompact3D = (object)points as SeriesPointCompact3D[];
			SeriesPointCompactColored3D[] pointsCompactClr3D = (object)points as SeriesPointCompactColored3D[];

			bool dbEnabled = false;
			bool dbIsNaN = false;
			double dbValue = 0;

			PointLineSeries3D pls = series as PointLineSeries3D;
			if (pls != null)
			{
				dbEnabled = pls.DataBreakingEnabled();
				if (dbEnabled)
				{
					dbIsNaN = pls.m_dataBreaking.m_bValueIsNaN;
					dbValue = pls.m_dataBreaking.m_dValue;
				}
			}

			int n = pointsCount;
			double[] arrDXCP3D = new double[n];
			double[] arrDYCP3D = new double[n];
			double[] arrDZCP3D = new double[n];

			for (int i = 0; i < n; i++)
			{
				if (points3D != null)
				{
					arrDXCP3D[i] = points3D[i].X;
					arrDYCP3D[i] = points3D[i].Y;
					arrDZCP3D[i] = points3D[i].Z;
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
				double dX = arrDXCP3D[i];
				double dY = arrDYCP3D[i];
				double dZ = arrDZCP3D[i];

				if (dbEnabled)
				{
					bool isInvalid = false;
					if (dbIsNaN)
					{
						if (double.IsNaN(dX) || double.IsNaN(dY) || double.IsNaN(dZ))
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

				float convX;
				if (isLinearX)
				{
					if (reversedX)
						convX = (float)(w / 2 - (arrDXCP3D[i] - minX) * coeffX);
					else
						convX = (float)(-w / 2 + (arrDXCP3D[i] - minX) * coeffX);
				}
				else
				{
					convX = axisX.LogAxisValueToCoord(arrDXCP3D[i], w);
				}

				float convY;
				if (isLinearY)
				{
					if (reversedY)
						convY = (float)(h / 2 - (arrDYCP3D[i] - minY) * coeffY);
					else
						convY = (float)(-h / 2 + (arrDYCP3D[i] - minY) * coeffY);
				}
				else
				{
					convY = axisY.LogAxisValueToCoord(arrDYCP3D[i], h);
				}

				float convZ;
				if (isLinearZ)
				{
					if (reversedZ)
						convZ = (float)(d / 2 - (arrDZCP3D[i] - minZ) * coeffZ);
					else
						convZ = (float)(-d / 2 + (arrDZCP3D[i] - minZ) * coeffZ);
				}
				else
				{
					convZ = axisZ.LogAxisValueToCoord(arrDZCP3D[i], d);
				}

				convertedPoints[i].X = convX;
				convertedPoints[i].Y = convY;
				convertedPoints[i].Z = convZ;
			}
			return convertedPoints;
		}
		#endregion

		#region Convert3DWorldCoordToSeriesValue
		/// <summary>
		/// Converts 3D world coordinate values into series (x, y, z) values.
		/// </summary>
		/// <param name="series">A 3D series, which scaling axes will be used in conversion.</param>
		/// <param name="x">X-coordinate value for the 3D world coordinate.</param>
		/// <param name="y">Y-coordinate value for the 3D world coordinate.</param>
		/// <param name="z">Z-coordinate value for the 3D world coordinate.</param>
		/// <returns>(x, y, z) values after the conversion</returns>
		public PointDouble3D Convert3DWorldCoordToSeriesValue(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();

			return new PointDouble3D(
				series.m_axisX.CoordToAxisValue(x, m_dimensions.m_dWidth),
				series.m_axisY.CoordToAxisValue(y, m_dimensions.m_dHeight),
				series.m_axisZ.CoordToAxisValue(z, m_dimensions.m_dDepth)
			);
		}

		internal PointDouble3D Convert3DWorldCoordToSeriesValue(Axes.AxisX3D xAxis, Axes.AxisY3D yAxis, Axes.AxisZ3D zAxis, Vector3 point)
		{
			return new PointDouble3D(
				xAxis.CoordToAxisValue(point.X, m_dimensions.m_dWidth),
				yAxis.CoordToAxisValue(point.Y, m_dimensions.m_dHeight),
				zAxis.CoordToAxisValue(point.Z, m_dimensions.m_dDepth)
			);
		}

		/// <summary>
		/// Converts series values ranges into 3D world ranges.
		/// </summary>
		/// <param name="series">A 3D series, which scaling axes will be used in conversion.</param>
		/// <param name="xValueRange">Value range on X-axis.</param>
		/// <param name="yValueRange">Value range on Y-axis.</param>
		/// <param name="zValueRange">Value range on Z-axis.</param>
		/// <returns>Value ranges on X, Y, Z-axis after the conversion.</returns>
		public PointDouble3D ConvertSeriesValueRangesTo3DWorldRanges(Series3D.SeriesBase3D series,
			double xValueRange, double yValueRange, double zValueRange)
		{
			// On a logarithmic axis a value range has no fixed world length, because it depends on
			// where the range sits. The range is also centred on zero, which gives negative
			// values.
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();
			if (series.m_axisX.m_scaleType == ScaleType.Logarithmic || series.m_axisY.m_scaleType == ScaleType.Logarithmic
				|| series.m_axisZ.m_scaleType == ScaleType.Logarithmic)
			{
				throw new Exception(ElvaRo.Common.CommonExceptionMessage.ExceptionValueRangeNotSupportedLogAxes);
			}

			// Both ends are converted and the absolute difference is taken, so reversed axes still
			// give positive extents. On a linear X axis 0..100 mapped to width 200, a range of 10
			// gives |(-5) - 5| * 2 = 20 world units.
			PointDouble3D pt1 = ConvertSeriesValueTo3DWorldCoord(series, -xValueRange / 2, -yValueRange / 2, -zValueRange / 2);
			PointDouble3D pt2 = ConvertSeriesValueTo3DWorldCoord(series, xValueRange / 2, yValueRange / 2, zValueRange / 2);

			return new PointDouble3D(Math.Abs(pt1.X - pt2.X), Math.Abs(pt1.Y - pt2.Y), Math.Abs(pt1.Z - pt2.Z));
		}

		#endregion

		#region ConvertSeriesValueToScreenCoord
		/// <summary>
		/// Converts series values (x, y, z) into screen coordinates (x, y).
		/// </summary>
		/// <param name="series">A 3D series, which scaling axes are used in conversion.</param>
		/// <param name="x">X-coordinate of a series value to be converted.</param>
		/// <param name="y">Y-coordinate of a series value to be converted.</param>
		/// <param name="z">Z-coordinate of a series value to be converted.</param>
		/// <returns>Screen coordinates (x, y) after conversion.</returns>
		public PointInt ConvertSeriesValueToScreenCoord(Series3D.SeriesBase3D series, double x, double y, double z)
		{
			// Retrieve scaling
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();

			ElvaRo.RenderingDefinitions.RectangleRD rect = m_rectfMarginArea;
			float width = rect.Width;
			float height = rect.Height;

			Vector3 coordW = new Vector3(
				series.m_axisX.AxisValueToCoord(x, m_dimensions.m_dWidth),
				series.m_axisY.AxisValueToCoord(y, m_dimensions.m_dHeight),
				series.m_axisZ.AxisValueToCoord(z, m_dimensions.m_dDepth)
			);
			// TransformCoordinate divides by w, leaving X and Y in normalized device coordinates
			// from -1 to 1.
			coordW = Vector3.TransformCoordinate(coordW, m_camera.matViewProjection);
			// Maps NDC to pixels: X -1..1 spans the rect width from the left margin, and Y is
			// flipped because NDC Y points up while screen Y points down. Example: width 400,
			// margin 10, X 0.5 gives 200*0.5 + 200 + 10 = 310.
			return new PointInt(MathRoutines.RoundToInt(width / 2 * coordW.X + width / 2 + m_iMarginLeft),
				MathRoutines.RoundToInt(height / 2 + m_iMarginTop - coordW.Y * height / 2));
		}

		/// <summary>
		/// Offsets come from Rect3D's Left/Top here, not from m_iMarginLeft/m_iMarginTop as in the
		/// public overload.
		/// </summary>
		internal PointInt ConvertSeriesValueToScreenCoord(Axis3DBinding axBinding, double x, double y, double z)
		{
			Axes.AxisX3D xAxis;
			Axes.AxisY3D yAxis;
			Axes.AxisZ3D zAxis;

			// Any binding other than Primary selects the secondary axes.
			if (axBinding == Axis3DBinding.Primary)
			{
				xAxis = m_XAxisPrimary3D;
				yAxis = m_YAxisPrimary3D;
				zAxis = m_ZAxisPrimary3D;
			}
			else
			{
				xAxis = m_XAxisSecondary3D;
				yAxis = m_YAxisSecondary3D;
				zAxis = m_ZAxisSecondary3D;
			}

			ElvaRo.RenderingDefinitions.RectangleRD rect = m_rectfMarginArea;
			float width = rect.Width;
			float height = rect.Height;
			float left = rect.Left;
			float top = rect.Top;

			Vector3 coordW = new Vector3(
				xAxis.AxisValueToCoord(x, m_dimensions.m_dWidth),
				yAxis.AxisValueToCoord(y, m_dimensions.m_dHeight),
				zAxis.AxisValueToCoord(z, m_dimensions.m_dDepth));
			coordW = Vector3.TransformCoordinate(coordW, m_camera.matViewProjection);
			return new PointInt(MathRoutines.RoundToInt(width / 2 * coordW.X + width / 2 + left),
				MathRoutines.RoundToInt(height / 2 + top - coordW.Y * height / 2));
		}

		internal PointInt[] ConvertSeriesPointsToScreenCoords<T>(Series3D.SeriesBase3D series, System.Collections.Generic.IList<T> points)
		{
			ConvertSeriesPointsToScreenCoordsClassLocalCopy<T> local = new ConvertSeriesPointsToScreenCoordsClassLocalCopy<T>();

			// Null or empty input returns null, not an empty array.
			if (points == null || points.Count < 1)
				return null;

			local.psp = null;
			local.psp3d = null;
			local.pspc = null;
			local.pcsp = null;
			if (points is System.Collections.Generic.IList<SeriesPoint3D>)
			{
				local.psp = points as System.Collections.Generic.IList<SeriesPoint3D>;
			}
			else if (points is System.Collections.Generic.IList<PointLineSeries3D.m_PointIndex3D2DCoord_mpitc>)
			{
				local.psp3d = points as System.Collections.Generic.IList<PointLineSeries3D.m_PointIndex3D2DCoord_mpitc>;
			}
			else if (points is System.Collections.Generic.IList<SeriesPointCompact3D>)
			{
				local.pspc = points as System.Collections.Generic.IList<SeriesPointCompact3D>;
			}
			else if (points is System.Collections.Generic.IList<SeriesPointCompactColored3D>)
			{
				local.pcsp = points as System.Collections.Generic.IList<SeriesPointCompactColored3D>;
			}

			int arrayLength = points.Count;
			local.arr = new PointInt[arrayLength];

			ElvaRo.RenderingDefinitions.RectangleRD rect = m_rectfMarginArea;
			local.width = rect.Width;
			local.height = rect.Height;
			local.left = rect.Left;
			local.top = rect.Top;

			// Retrieve scaling
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();

			// The cast goes through object so the compiler accepts it; it throws
			// InvalidCastException at run time if the axis is not of that type.
			local.xAxis = (Axes.AxisX3D)(object)series.m_axisX;
			Axes.AxisY3D yAxis = (Axes.AxisY3D)(object)series.m_axisY;
			local.zAxis = (Axes.AxisZ3D)(object)series.m_axisZ;
			local.view3DWidth = m_dimensions.m_dWidth;
			local.view3DHeight = m_dimensions.m_dHeight;
			local.view3dDepth = m_dimensions.m_dDepth;

			local.xMin = local.xAxis.m_dMinimum;
			double xMax = local.xAxis.m_dMaximum;
			local.yMin = yAxis.m_dMinimum;
			local.yAxis = yAxis;
			double yMax = yAxis.m_dMaximum;
			local.zMin = local.zAxis.m_dMinimum;
			double zMax = local.zAxis.m_dMaximum;

			local.xScale = 0.0;
			if (xMax - local.xMin != 0.0)
			{
				local.xScale = (local.view3DWidth) / (xMax - local.xMin);
			}
			local.yScale = 0.0;
			if (yMax - local.yMin != 0.0)
			{
				local.yScale = (local.view3DHeight) / (yMax - local.yMin);
			}
			local.zScale = 0.0;
			if (zMax - local.zMin != 0.0)
			{
				local.zScale = (local.view3dDepth) / (zMax - local.zMin);
			}

			local.xReverse = local.xAxis.m_bReversed;
			local.yReverse = yAxis.m_bReversed;
			local.zReverse = local.zAxis.m_bReversed;

			local.isXLinear = local.xAxis.m_scaleType == ScaleType.Linear;
			local.isYLinear = yAxis.m_scaleType == ScaleType.Linear;
			local.isZLinear = local.zAxis.m_scaleType == ScaleType.Linear;

			local.isDataBreakingEnabled = false;
			local.isDataBreakingXAxis = false;
			local.dataBreaking_Value = 0.0;
			if (series is PointLineSeries3D)
			{
				PointLineSeries3D pointLineSeries = series as PointLineSeries3D;
				local.isDataBreakingEnabled = pointLineSeries.DataBreakingEnabled();
				if (local.isDataBreakingEnabled)
				{
					local.isDataBreakingXAxis = pointLineSeries.m_dataBreaking.m_bValueIsNaN;
					local.dataBreaking_Value = pointLineSeries.m_dataBreaking.m_dValue;
				}
			}

			// Matrix is a struct, so this copy keeps every point on the same camera state while
			// the parallel loop runs.
			local.viewProj = m_camera.matViewProjection;

			Parallel.For(0, arrayLength, ElvaRo.SM.DefaultParallelOptions, local.DoWork);
			
			return local.arr;
		}

		/// <summary>
		/// Converts points' (x, y, z) values into screen coordinates (x, y).
		/// </summary>
		/// <param name="points">Points to be converted into screen coordinates.</param>
		/// <returns>Screen coordinates of the points after conversion.</returns>
		public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPointCompact3D[] points)
		{
			return ConvertSeriesPointsToScreenCoords<SeriesPointCompact3D>(series, points);
		}
		public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPointCompactColored3D[] points)
		{
			return ConvertSeriesPointsToScreenCoords<SeriesPointCompactColored3D>(series, points);
		}
		public PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, SeriesPoint3D[] points)
		{
			return ConvertSeriesPointsToScreenCoords<SeriesPoint3D>(series, points);
		}

		internal PointInt[] ConvertSeriesPointsToScreenCoords(Series3D.SeriesBase3D series, List<PointLineSeries3D.m_PointIndex3D2DCoord_mpitc> points)
		{
			return ConvertSeriesPointsToScreenCoords<PointLineSeries3D.m_PointIndex3D2DCoord_mpitc>(series, points);
		}
		#endregion

		#region Convert3DWorldCoordsToScreenCoords
		// The margin area is the body's Rect3D.
		public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
		{
			if (coordsW == null)
				return null;

			int pointsCount = coordsW.Length;
			PointInt[] convertedCoords = new PointInt[pointsCount];

			ElvaRo.RenderingDefinitions.RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;
			float offsetX = rect.Left;
			float offsetY = rect.Top;

			SharpDX.Matrix viewAndProjMtx = m_camera.matViewProjection;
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
		#endregion

		#region Convert 3D Series Points To Coords

		/// <summary>
		/// Same projection as the CoordXYZ overload, with each point's index carried into the
		/// result.
		/// </summary>
		internal PointWithIndex[] Convert3DWorldCoordsToScreenCoords(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] fpnts)
		{
			if (fpnts == null)
				return null;

			int pointsCount = fpnts.Length;
			PointWithIndex[] convertedCoords = new PointWithIndex[pointsCount];

			ElvaRo.RenderingDefinitions.RectangleRD rect = m_rectfMarginArea;
			float w = rect.Width;
			float h = rect.Height;
			float offsetX = rect.Left;
			float offsetY = rect.Top;

			SharpDX.Matrix viewAndProjMtx = m_camera.matViewProjection;
			for (int i = 0; i < pointsCount; i++)
			{
				float Vx, Vy;
				SharpDX.Vector3 seriesCoordWInScreenSpace = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(fpnts[i].X, fpnts[i].Y, fpnts[i].Z), viewAndProjMtx);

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

				convertedCoords[i].Index = fpnts[i].Index;
			}
			return convertedCoords;
		}
		#endregion

		#region SurfaceChart

		#region DoWork Masters
		/// <summary>
		/// Blocks the calling thread until every event in the array is signalled. The argument must
		/// be a ManualResetEvent array; any other object becomes null through the cast and WaitAll
		/// then throws. WaitAll also throws for more than 64 handles, or on an STA thread with more
		/// than one handle.
		/// </summary>
		private void ProjectSurfaceMeshPoints(object fpnts)
		{
			System.Threading.WaitHandle[] waitHandle = fpnts as System.Threading.ManualResetEvent[];
			System.Threading.WaitHandle.WaitAll(waitHandle);
		}
		#endregion


		#endregion
	}
	#endregion
}
