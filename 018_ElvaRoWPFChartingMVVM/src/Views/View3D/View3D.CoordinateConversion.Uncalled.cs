// Out of the build: first-commit members of View3D.CoordinateConversion.cs, kept verbatim. Uncalled (no caller in 015-018 under this or any name found); written on members declared nowhere.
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
	public partial class View3D
	{
		/// <summary>
		/// Returns one row per X index of the input grid, with the same zero-range and reversal
		/// handling as CalculateIntensityGrid applied to all three axes.
		/// </summary>
		internal SharpDX.Vector3[][] CalculateSurfaceGridScreenCoordinates(SurfacePoint[,] pointsValue, Series3D.SeriesBase3D series3D)
		{
			CalculateSurfaceGridScreenCoordinatesClassLocalCopy local = new CalculateSurfaceGridScreenCoordinatesClassLocalCopy();

			local.points = pointsValue;

			if (m_listADrawBorderCoords == null || pointsValue == null)
				return null;

			// Retrieve scaling
			if (series3D.m_axisX == null || series3D.m_axisY == null || series3D.m_axisZ == null)
				series3D.UpdateAxis();
			local.xAxis = series3D.m_axisX;
			local.yAxis = series3D.m_axisY;
			local.zAxis = series3D.m_axisZ;
			local.xScale = 0.0;
			local.yScale = 0.0;
			local.zScale = 0.0;

			if (local.xAxis.m_dMaximum - local.xAxis.m_dMinimum != 0.0)
			{
				local.xScale = (m_dimensions.m_dWidth) / (local.xAxis.m_dMaximum - local.xAxis.m_dMinimum);
			}
			if (local.yAxis.m_dMaximum - local.yAxis.m_dMinimum != 0.0)
			{
				local.yScale = (m_dimensions.m_dHeight) / (local.yAxis.m_dMaximum - local.yAxis.m_dMinimum);
			}
			if (local.zAxis.m_dMaximum - local.zAxis.m_dMinimum != 0.0)
			{
				local.zScale = (m_dimensions.m_dDepth) / (local.zAxis.m_dMaximum - local.zAxis.m_dMinimum);
			}
			int pointsLengthX = pointsValue.GetLength(0);
			local.pointsLengthZ = pointsValue.GetLength(1);

			bool xReverse = local.xAxis.m_bReversed;
			bool yReverse = local.yAxis.m_bReversed;
			bool zReverse = local.zAxis.m_bReversed;

			local.isXLinear = local.xAxis.m_scaleType == ScaleType.Linear;
			local.isYLinear = local.yAxis.m_scaleType == ScaleType.Linear;
			local.isZLinear = local.zAxis.m_scaleType == ScaleType.Linear;
			local.view3DWidth = m_dimensions.m_dWidth;
			local.view3DHeight = m_dimensions.m_dHeight;
			local.view3dDepth = m_dimensions.m_dDepth;

			local.xMin = local.xAxis.m_dMinimum;
			local.yMin = local.yAxis.m_dMinimum;
			local.zMin = local.zAxis.m_dMinimum;

			// Only the outer array, one entry per X index, is allocated here; the inner arrays are
			// not created in this method.
			local.vectorArray = new Vector3[pointsLengthX][];

			// As in CalculateIntensityGrid, reversal is folded into negated extents and scales
			// here. ConvertSeriesPointsTo3DWorldCoords instead passes separate reverse flags to
			// its worker.
			if (xReverse == true)
			{
				local.view3DWidth = -local.view3DWidth;
				local.xScale = -local.xScale;
			}
			if (yReverse == true)
			{
				local.view3DHeight = -local.view3DHeight;
				local.yScale = -local.yScale;
			}
			if (zReverse == true)
			{
				local.view3dDepth = -local.view3dDepth;
				local.zScale = -local.zScale;
			}

			// The linear path is taken only when all three axes are linear; a single logarithmic
			// axis sends the whole grid through DoWork.
			if (local.isXLinear && local.isYLinear && local.isZLinear)
				// Use parallelization over X
				Parallel.For(0, pointsLengthX, ChartingMVVM.Tools.P.O, local.DoWorkLinear);
			else
				// Use parallelization over X
				Parallel.For(0, pointsLengthX, ChartingMVVM.Tools.P.O, local.DoWork);
			return local.vectorArray;
		}
	
		internal float[,] CalculateIntensityGrid(SurfacePoint[,] pointsValue, Series3D.SeriesBase3D series3D)
		{
			CalculateIntensityGridClassLocalCopy local = new CalculateIntensityGridClassLocalCopy();

			local.points = pointsValue;

			if (m_listADrawBorderCoords == null || pointsValue == null)
				return null;

			local.pointsLengthX = pointsValue.GetLength(0);
			local.pointsLengthZ = pointsValue.GetLength(1);

			// Set axis dimension factor (value range mapped to world height).
			local.view3DHeight = m_dimensions.m_dHeight;

			// Set base axis data
			local.yAxis = series3D.m_axisY;
			local.yMin = local.yAxis.m_dMinimum;
			// Same zero-range guard as the other conversions: a flat Y axis gives scale 0.
			local.yScale = (local.yAxis.m_dMaximum - local.yAxis.m_dMinimum == 0.0) ? 0.0 : m_dimensions.m_dHeight / (local.yAxis.m_dMaximum - local.yAxis.m_dMinimum);
			local.isYLinear = local.yAxis.m_scaleType == ScaleType.Linear;
			// Output has the same [X, Z] shape as the input grid.
			local.arrayOfValue = new float[local.pointsLengthX, local.pointsLengthZ];

			// Axis reversal is folded into the signs of the height and scale, so no reverse flag
			// is stored for the workers. A reversed axis mirrors every height through the same
			// formula.
			if (local.yAxis.m_bReversed == true)
			{
				local.view3DHeight = -local.view3DHeight;
				local.yScale = -local.yScale;
			}

			// Half of the signed world height, e.g. height 100 gives 50, or -50 when the Y axis is
			// reversed.
			local.yAOTwo = local.view3DHeight / 2;
			// Parallelization strategy depends on data size
			if (local.pointsLengthX <= local.pointsLengthZ)
				// Use parallelization over X
				Parallel.For(0, local.pointsLengthX, ChartingMVVM.Tools.P.O, local.DoWorkIntensityGridX);
			else
				// Use parallelization over Z
				Parallel.For(0, local.pointsLengthZ, ChartingMVVM.Tools.P.O, local.DoWorkIntensityGridZ);
			return local.arrayOfValue;
		}

		// First-commit bodies of the two Convert3DWorldCoordsToScreenCoords overloads (View3D.CoordinateConversion.cs holds
		// 016's bodies now; these run on closure classes declared nowhere).
		public PointInt[] Convert3DWorldCoordsToScreenCoords(CoordXYZ[] coordsW)
		{
			Convert3DWorldCoordsToScreenCoordsClassLocalCopy local = new Convert3DWorldCoordsToScreenCoordsClassLocalCopy();

			local.arr_PointXYZ = coordsW;

			// A null input returns null; an empty array yields an empty result because the loop
			// runs zero times.
			if (local.arr_PointXYZ == null)
				return null;

			int arrayLength = local.arr_PointXYZ.Length;
			local.arrayOfPointInt = new PointInt[arrayLength];

			ElvaRo.RenderingDefinitions.RectangleRD rect = Rect3D;
			local.width = rect.Width;
			local.height = rect.Height;
			local.left = rect.Left;
			local.top = rect.Top;
			local.viewProj = m_camera.m_viewAndProjMtx;
			Parallel.For(0, arrayLength, ChartingMVVM.Tools.P.O, local.DoWork);
			return local.arrayOfPointInt;
		}
		internal PointWithIndex[] Convert3DWorldCoordsToScreenCoords(ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] fpnts)
		{
			ConvertPointsWithIndexToScreenCoordsClassLocalCopy local = new ConvertPointsWithIndexToScreenCoordsClassLocalCopy();

			local.arr_Point3DWithIndex = fpnts;

			// A null input returns null; an empty array yields an empty result.
			if (local.arr_Point3DWithIndex == null)
				return null;

			int arrayLength = local.arr_Point3DWithIndex.Length;
			local.arrayOfPointWithIndex = new PointWithIndex[arrayLength];

			ElvaRo.RenderingDefinitions.RectangleRD rect = Rect3D;
			local.width = rect.Width;
			local.height = rect.Height;
			local.left = rect.Left;
			local.top = rect.Top;
			local.viewProj = m_camera.m_viewAndProjMtx;
			Parallel.For(0, arrayLength, ChartingMVVM.Tools.P.O, local.DoWork);
			return local.arrayOfPointWithIndex;
		}
		// First-commit body of ConvertSeriesPointsTo3DWorldCoords<T> (View3D.CoordinateConversion.cs holds 016's body now; this one runs on a closure
		// class declared nowhere).
		private CoordXYZ[] ConvertSeriesPointsTo3DWorldCoords<T>(Series3D.SeriesBase3D series, T[] points)
		{
			// All inputs for the parallel worker are gathered into this object before the loop
			// starts.
			ConvertSeriesPointsTo3DWorldCoordsClassLocalCopy<T> local = new ConvertSeriesPointsTo3DWorldCoordsClassLocalCopy<T>();// used to make local copies.

			// Null or empty input returns null, not an empty array; callers must handle null.
			if (points == null || points.Length <= 0)
				return null;
			int arrayLength = points.Length;

			local.arr = new CoordXYZ[arrayLength];

			// Retrieve scaling
			if (series.m_axisX == null || series.m_axisY == null || series.m_axisZ == null)
				series.UpdateAxis();
			local.xAxis = series.m_axisX;
			local.yAxis = series.m_axisY;
			local.zAxis = series.m_axisZ;
			local.view3DWidth = m_dimensions.m_dWidth;
			local.view3DHeight = m_dimensions.m_dHeight;
			local.view3dDepth = m_dimensions.m_dDepth;

			local.xMin = local.xAxis.m_dMinimum;
			double xMax = local.xAxis.m_dMaximum;
			local.yMin = local.yAxis.m_dMinimum;
			double yMax = local.yAxis.m_dMaximum;
			local.zMin = local.zAxis.m_dMinimum;
			double zMax = local.zAxis.m_dMaximum;

			local.xScale = 0.0;
			// A zero-range axis gets scale 0 instead of a division by zero. Example: width 200
			// over min 0, max 50 gives 4 world units per value unit.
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
			local.yReverse = local.yAxis.m_bReversed;
			local.zReverse = local.zAxis.m_bReversed;

			local.isXLinear = local.xAxis.m_scaleType == ScaleType.Linear;
			local.isYLinear = local.yAxis.m_scaleType == ScaleType.Linear;
			local.isZLinear = local.zAxis.m_scaleType == ScaleType.Linear;

			local.alg = null;
			local.compAlg = null;
			local.cmpColoredAlg = null;
			// Exactly one of the three arrays is set for a supported element type. Any other T
			// leaves all three null.
			if (points is SeriesPoint3D[])
			{
				local.alg = points as SeriesPoint3D[];
			}
			else if (points is SeriesPointCompact3D[])
			{
				local.compAlg = points as SeriesPointCompact3D[];
			}
			else if (points is SeriesPointCompactColored3D[])
			{
				local.cmpColoredAlg = points as SeriesPointCompactColored3D[];
			}

			local.isDataBreakingEnabled = false;
			local.isDataBreakingXAxis = false;
			local.dataBreaking_Value = 0.0;
			// Data breaking is read only from PointLineSeries3D and only when enabled; every other
			// case keeps the false/0 defaults set above.
			if (series is PointLineSeries3D)
			{
				PointLineSeries3D pointLineSeries = series as PointLineSeries3D;
				local.isDataBreakingEnabled = pointLineSeries.DataBreakingEnabled();
				if (local.isDataBreakingEnabled)
				{
					local.isDataBreakingXAxis = pointLineSeries.m_dataBreaking.m_bXAxis;
					local.dataBreaking_Value = pointLineSeries.m_dataBreaking.m_dValue;
				}
			}

			// Each iteration writes only its own index of the preallocated array, so output order
			// matches input order.
			Parallel.For(0, arrayLength, ChartingMVVM.Tools.P.O, local.DoWork);
			return local.arr;
		}
}
}
