// The per-call worker of View3D.CoordinateConversion's ConvertSeriesPointsToScreenCoords<T>: the caller sets these fields and runs
// DoWork in Parallel.For. DoWork is the loop body, with the compact point lists the caller also hands in.
// isDataBreakingXAxis carries DataBreakingOptions.m_bValueIsNaN.
using System;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.Series3D;
using SharpDX;

namespace ElvaRo.WPF.ChartingMVVM.Views.View3D
{
	internal sealed class ConvertSeriesPointsToScreenCoordsClassLocalCopy<T>
	{
		internal IList<SeriesPoint3D> psp;
		internal IList<PointLineSeries3D.m_PointIndex3D2DCoord_mpitc> psp3d;
		internal IList<SeriesPointCompact3D> pspc;
		internal IList<SeriesPointCompactColored3D> pcsp;
		internal PointInt[] arr;
		internal float width, height, left, top;
		internal Axes.AxisX3D xAxis;
		internal Axes.AxisY3D yAxis;
		internal Axes.AxisZ3D zAxis;
		internal double view3DWidth, view3DHeight, view3dDepth;
		internal double xMin, yMin, zMin;
		internal double xScale, yScale, zScale;
		internal bool xReverse, yReverse, zReverse;
		internal bool isXLinear, isYLinear, isZLinear;
		internal bool isDataBreakingEnabled, isDataBreakingXAxis;
		internal double dataBreaking_Value;
		internal Matrix viewProj;

		internal void DoWork(int i)
		{
			double dCX, dCY, dCZ;
			if (psp != null)
			{
				dCX = psp[i].X; dCY = psp[i].Y; dCZ = psp[i].Z;
			}
			else if (psp3d != null)
			{
				dCX = psp3d[i].point3DCoord.X; dCY = psp3d[i].point3DCoord.Y; dCZ = psp3d[i].point3DCoord.Z;
			}
			else if (pspc != null)
			{
				dCX = pspc[i].X; dCY = pspc[i].Y; dCZ = pspc[i].Z;
			}
			else if (pcsp != null)
			{
				dCX = pcsp[i].X; dCY = pcsp[i].Y; dCZ = pcsp[i].Z;
			}
			else
			{
				dCX = dCY = dCZ = double.NaN;
			}

			// A broken point (NaN, or the break value) gets the int.MinValue marker instead of a screen position.
			if (isDataBreakingEnabled)
			{
				bool isInvalid = isDataBreakingXAxis
					? (ChartTools.IsNaN(dCX) || ChartTools.IsNaN(dCY) || ChartTools.IsNaN(dCZ))
					: (dCX == dataBreaking_Value || dCY == dataBreaking_Value || dCZ == dataBreaking_Value);
				if (isInvalid)
				{
					arr[i].X = int.MinValue;
					arr[i].Y = int.MinValue;
					return;
				}
			}

			float x, y, z;
			if (isXLinear)
				x = xReverse ? (float)(view3DWidth / 2 - (dCX - xMin) * xScale) : (float)(-view3DWidth / 2 + (dCX - xMin) * xScale);
			else
				x = xAxis.LogAxisValueToCoord(dCX, view3DWidth);

			if (isYLinear)
				y = yReverse ? (float)(view3DHeight / 2 - (dCY - yMin) * yScale) : (float)(-view3DHeight / 2 + (dCY - yMin) * yScale);
			else
				y = yAxis.LogAxisValueToCoord(dCY, view3DHeight);

			if (isZLinear)
				z = zReverse ? (float)(view3dDepth / 2 - (dCZ - zMin) * zScale) : (float)(-view3dDepth / 2 + (dCZ - zMin) * zScale);
			else
				z = zAxis.LogAxisValueToCoord(dCZ, view3dDepth);

			Vector3 coordScreen = Vector3.TransformCoordinate(new Vector3(x, y, z), viewProj);
			float vx = width / 2f * coordScreen.X + left + width / 2f;
			float vy = height / 2f + top - coordScreen.Y * height / 2f;
			// Rounding away from zero for each screen coordinate.
			arr[i].X = vx < 0 ? (int)(vx - 0.5f) : (int)(vx + 0.5f);
			arr[i].Y = vy < 0 ? (int)(vy - 0.5f) : (int)(vy + 0.5f);
		}
	}
}
