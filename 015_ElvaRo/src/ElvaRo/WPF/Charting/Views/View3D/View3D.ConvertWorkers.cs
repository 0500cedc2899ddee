// The per-call worker objects of View3D.ScreenCoords's parallel converters (ConvertPoints<T>,
// Convert3DWorldCoordsToScreenCoords, Convert3DWorldCoordToScreenCoords, Convert2DSurfaceTo3DWorldHeights,
// Convert2DSurfaceTo3DWorldCoords). Fields are the ones the callers set; the Func/Func2 bodies are the loop bodies.
// The callers hand no Y axis to the point worker (only XAxis/ZAxis), so a logarithmic Y value is placed from yMin
// and yAxisScale.
using System;
using System.Collections.Generic;
using ElvaRo.WPF.Charting.Axes;
using ElvaRo.WPF.Charting.Series3D;
using SharpDX;

namespace ElvaRo.WPF.Charting.Views.View3D
{
	internal static class ScreenRounding
	{
		// Rounding away from zero, for each screen coordinate.
		internal static int Round(float v)
		{
			return v < 0 ? (int)(v - 0.5f) : (int)(v + 0.5f);
		}

		internal static void Project(Matrix world, float x, float y, float z, float viewWidth, float viewHeight, float viewLeft, float viewTop, out float vx, out float vy)
		{
			Vector3 coordScreen = Vector3.TransformCoordinate(new Vector3(x, y, z), world);
			vx = viewWidth / 2f * coordScreen.X + viewLeft + viewWidth / 2f;
			vy = viewHeight / 2f + viewTop - coordScreen.Y * viewHeight / 2f;
		}
	}

	internal sealed class GenericObject<T>
	{
		internal IList<SeriesPoint3D> seriesPoints;
		internal IList<PointLineSeries3D.NearestPointStructMod> internalPoints;
		internal IList<SeriesPointCompact3D> seriesPointCompactPoints;
		internal IList<SeriesPointCompactColored3D> seriesPointCompactColoredPoints;
		internal PointInt[] screenPoints;
		internal float viewWidth, viewHeight, viewLeft, viewTop;
		internal AxisX3D XAxis;
		internal AxisZ3D ZAxis;
		internal double viewWidth3D, viewHeight3D, viewDepth3D;
		internal double xMin, yMin, zMin;
		internal double xAxisScale, yAxisScale, zAxisScale;
		internal bool reverseXAxis, reverseYAxis, reverseZAxis;
		internal bool isXAxisLinear, isYAxisLinear, isZAxisLinear;
		internal bool breaking, breakingVisible;
		internal double breakingDisplayed;
		internal Matrix m_world;

		internal void Func(int i)
		{
			double dCX, dCY, dCZ;
			if (seriesPoints != null)
			{
				dCX = seriesPoints[i].X; dCY = seriesPoints[i].Y; dCZ = seriesPoints[i].Z;
			}
			else if (internalPoints != null)
			{
				dCX = internalPoints[i].xyz.X; dCY = internalPoints[i].xyz.Y; dCZ = internalPoints[i].xyz.Z;
			}
			else if (seriesPointCompactPoints != null)
			{
				dCX = seriesPointCompactPoints[i].X; dCY = seriesPointCompactPoints[i].Y; dCZ = seriesPointCompactPoints[i].Z;
			}
			else if (seriesPointCompactColoredPoints != null)
			{
				dCX = seriesPointCompactColoredPoints[i].X; dCY = seriesPointCompactColoredPoints[i].Y; dCZ = seriesPointCompactColoredPoints[i].Z;
			}
			else
			{
				dCX = dCY = dCZ = double.NaN;
			}

			// A broken point (NaN, or the break value) gets the int.MinValue marker instead of a screen position.
			if (breaking)
			{
				bool isInvalid = breakingVisible
					? (ChartTools.IsNaN(dCX) || ChartTools.IsNaN(dCY) || ChartTools.IsNaN(dCZ))
					: (dCX == breakingDisplayed || dCY == breakingDisplayed || dCZ == breakingDisplayed);
				if (isInvalid)
				{
					screenPoints[i].X = int.MinValue;
					screenPoints[i].Y = int.MinValue;
					return;
				}
			}

			float x, y, z;
			if (isXAxisLinear)
				x = reverseXAxis ? (float)(viewWidth3D / 2 - (dCX - xMin) * xAxisScale) : (float)(-viewWidth3D / 2 + (dCX - xMin) * xAxisScale);
			else
				x = XAxis.LogValueToCoordinate(dCX, viewWidth3D);

			double dy = isYAxisLinear ? (dCY - yMin) * yAxisScale : (Math.Log10(dCY) - Math.Log10(yMin)) * yAxisScale;
			y = reverseYAxis ? (float)(viewHeight3D / 2 - dy) : (float)(-viewHeight3D / 2 + dy);

			if (isZAxisLinear)
				z = reverseZAxis ? (float)(viewDepth3D / 2 - (dCZ - zMin) * zAxisScale) : (float)(-viewDepth3D / 2 + (dCZ - zMin) * zAxisScale);
			else
				z = ZAxis.LogValueToCoordinate(dCZ, viewDepth3D);

			float vx, vy;
			ScreenRounding.Project(m_world, x, y, z, viewWidth, viewHeight, viewLeft, viewTop, out vx, out vy);
			screenPoints[i].X = ScreenRounding.Round(vx);
			screenPoints[i].Y = ScreenRounding.Round(vy);
		}
	}

	internal sealed class GenericObject2
	{
		internal CoordXYZ[] coordsW;
		internal PointInt[] screenPoints;
		internal float viewWidth, viewHeight, viewLeft, viewTop;
		internal Matrix m_world;

		internal void Func(int i)
		{
			float vx, vy;
			ScreenRounding.Project(m_world, coordsW[i].X, coordsW[i].Y, coordsW[i].Z, viewWidth, viewHeight, viewLeft, viewTop, out vx, out vy);
			screenPoints[i].X = ScreenRounding.Round(vx);
			screenPoints[i].Y = ScreenRounding.Round(vy);
		}
	}

	internal sealed class GenericObject3
	{
		internal ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] coordsW;
		internal PointWithIndex[] screenPoints;
		internal float viewWidth, viewHeight, viewLeft, viewTop;
		internal Matrix m_world;

		internal void Func(int i)
		{
			float vx, vy;
			ScreenRounding.Project(m_world, coordsW[i].X, coordsW[i].Y, coordsW[i].Z, viewWidth, viewHeight, viewLeft, viewTop, out vx, out vy);
			screenPoints[i].X = vx < 0 ? vx - 0.5f : vx + 0.5f;
			screenPoints[i].Y = vy < 0 ? vy - 0.5f : vy + 0.5f;
			screenPoints[i].Index = coordsW[i].Index;
		}
	}

	internal sealed class GenericObject4
	{
		internal SurfacePoint[,] pnts;
		internal int xLength, zLength;
		internal AxisY3D yAxis;
		internal double viewHeight3D, yMin, yAxisScale, height;
		internal bool isYAxisLinear;
		internal float[,] returnPoints;

		private float Height(int z, int x)
		{
			float yy = isYAxisLinear
				? (float)((pnts[z, x].Y - yMin) * yAxisScale)
				: (float)((Math.Log10(pnts[z, x].Y) - Math.Log10(yMin)) * yAxisScale);
			if (yAxisScale < 0)
				yy = -yy;
			return yy + (float)height;
		}

		// One row per task (the parallel loop runs over the shorter dimension's rows).
		internal void Func(int z)
		{
			for (int x = 0; x < zLength; x++)
				returnPoints[z, x] = Height(z, x);
		}

		// One column per task.
		internal void Func2(int x)
		{
			for (int z = 0; z < xLength; z++)
				returnPoints[z, x] = Height(z, x);
		}
	}

	internal sealed class GenericObject5
	{
		internal SurfacePoint[,] pnts;
		internal Axis3DBase xAxis, yAxis, zAxis;
		internal double xAxisScale, yAxisScale, zAxisScale;
		internal int zLength;
		internal bool isXAxisLinear, isYAxisLinear, isZAxisLinear;
		internal double viewWidth3D, viewHeight3D, viewDepth3D;
		internal double xMin, yMin, zMin;
		internal Vector3[][] returnPoints;

		// All three axes linear.
		internal void Func(int i)
		{
			Vector3[] row = new Vector3[zLength];
			for (int x = 0; x < zLength; x++)
			{
				row[x] = new Vector3(
					(float)((pnts[i, x].X - xMin) * xAxisScale),
					(float)((pnts[i, x].Y - yMin) * yAxisScale),
					(float)((pnts[i, x].Z - zMin) * zAxisScale));
			}
			returnPoints[i] = row;
		}

		private static float Coord(double v, double min, double scale, bool linear)
		{
			float c = linear ? (float)((v - min) * scale) : (float)((Math.Log10(v) - Math.Log10(min)) * scale);
			if (scale < 0)
				c = -c;
			return c;
		}

		// At least one logarithmic axis.
		internal void Func2(int i)
		{
			Vector3[] row = new Vector3[zLength];
			for (int x = 0; x < zLength; x++)
			{
				row[x] = new Vector3(
					Coord(pnts[i, x].X, xMin, xAxisScale, isXAxisLinear),
					Coord(pnts[i, x].Y, yMin, yAxisScale, isYAxisLinear),
					Coord(pnts[i, x].Z, zMin, zAxisScale, isZAxisLinear));
			}
			returnPoints[i] = row;
		}
	}

	/// <summary>
	/// Worker of View3D.GetCoords3D (series points to 3D world coordinates, one Parallel.For item per point).
	/// Fields are the ones GetCoords3D sets; CalculateCoord is the loop body: a data-breaking gap becomes a NaN point
	/// (NaN test when the break value is NaN, else exact equality), linear axes map around the view centre, other
	/// scales go through the axis log mapping.
	/// </summary>
	internal sealed class CoordConversionState<T>
	{
		internal CoordXYZ[] m_resultData;
		internal AxisX3D m_xAxis;
		internal AxisY3D m_yAxis;
		internal AxisZ3D m_zAxis;
		internal double m_fBoundX1, m_fBoundX2, m_fBoundX3;
		internal double m_xMin, m_yMin, m_zMin;
		internal double m_fZoomX, m_fZoomY, m_fZoomZ;
		internal bool m_fReversedX, m_fReversedY, m_fReversedZ;
		internal bool m_fLinearX, m_fLinearY, m_fLinearZ;
		internal SeriesPoint3D[] m_Points;
		internal SeriesPointCompact3D[] m_PointsCompact;
		internal SeriesPointCompactColored3D[] m_PointsCompactColored;
		internal bool m_bBreakedLine, m_bBreakingLine;
		internal double m_dLineBreakingVal;

		internal void CalculateCoord(int i)
		{
			double dX = 0, dY = 0, dZ = 0;
			if (m_Points != null)
			{
				dX = m_Points[i].X; dY = m_Points[i].Y; dZ = m_Points[i].Z;
			}
			else if (m_PointsCompact != null)
			{
				dX = m_PointsCompact[i].X; dY = m_PointsCompact[i].Y; dZ = m_PointsCompact[i].Z;
			}
			else if (m_PointsCompactColored != null)
			{
				dX = m_PointsCompactColored[i].X; dY = m_PointsCompactColored[i].Y; dZ = m_PointsCompactColored[i].Z;
			}
			if (m_bBreakedLine && m_bBreakingLine)
			{
				bool gap = double.IsNaN(m_dLineBreakingVal)
					? (double.IsNaN(dX) || double.IsNaN(dY) || double.IsNaN(dZ))
					: (dX == m_dLineBreakingVal || dY == m_dLineBreakingVal || dZ == m_dLineBreakingVal);
				if (gap)
				{
					m_resultData[i].X = float.NaN;
					m_resultData[i].Y = float.NaN;
					m_resultData[i].Z = float.NaN;
					return;
				}
			}
			m_resultData[i].X = Map(dX, m_xMin, m_fZoomX, m_fBoundX1, m_fReversedX, m_fLinearX, m_xAxis);
			m_resultData[i].Y = Map(dY, m_yMin, m_fZoomY, m_fBoundX2, m_fReversedY, m_fLinearY, m_yAxis);
			m_resultData[i].Z = Map(dZ, m_zMin, m_fZoomZ, m_fBoundX3, m_fReversedZ, m_fLinearZ, m_zAxis);
		}

		private static float Map(double v, double min, double zoom, double bound, bool reversed, bool linear, Axis3DBase axis)
		{
			if (!linear)
			{
				return axis.LogValueToCoordinate(v, bound);
			}
			return reversed ? (float)(bound / 2 - (v - min) * zoom) : (float)(-bound / 2 + (v - min) * zoom);
		}
	}
}
