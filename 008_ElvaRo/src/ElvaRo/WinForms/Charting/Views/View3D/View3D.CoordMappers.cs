/*
 * Helper classes map surface grid values and 3D points into scene or screen coordinates, one index
 * at a time. Callers set the public fields first, then call a per-index method over a range of
 * rows, columns or points. Each call writes only its own slot of a shared output array. The file
 * also declares the delegate types for camera-view and dimension change events.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using ElvaRo;
using ElvaRo.WinForms.Charting.Views;
using ElvaRo.WinForms.Charting.Series3D;
using SharpDX;

namespace ElvaRo.WinForms.Charting.Views.View3D
{
	/// <summary>
	/// 3D version of LanneRen
	/// </summary>
	public partial class View3D : View3DBase
	{
		private sealed class ScreenCoordProjector
		{
			public CoordXYZ[] Points;

			public SharpDX.Matrix Transform;

			public float Width;

			public float Left;

			public PointInt[] ScreenPoints;

			public float Height;

			public float Top;

			public ScreenCoordProjector()
{
}

/// <summary>
/// Transforms one point by Transform. TransformCoordinate divides by w, so visible points land in
/// roughly -1..1. The point is then scaled into the pixel rectangle given by Left, Top, Width and
/// Height.
/// </summary>
internal void ProjectPoint(int index)
			{
				SharpDX.Vector3 vector = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(this.Points[index].X, this.Points[index].Y, this.Points[index].Z), this.Transform);
				// Maps -1 to Left and +1 to Left+Width. With Width 800, Left 0 and vector.X 0.5,
				// this gives 400*0.5+0+400 = 600.
				float num = this.Width / 2f * vector.X + this.Left + this.Width / 2f;
				this.ScreenPoints[index].X = (int)(num + 0.5f);
				// The cast truncates toward zero, so negative values subtract 0.5 instead of
				// adding it. This rounds half away from zero on both sides: -2.7 becomes -3.2,
				// which truncates to -3.
				if (num < 0f)
				{
					this.ScreenPoints[index].X = (int)(num - 0.5f);
				}
				// Screen Y grows downward, so vector.Y is negated. Here +1 maps to Top and -1 maps
				// to Top+Height.
				float num2 = this.Height / 2f + this.Top - vector.Y * this.Height / 2f;
				this.ScreenPoints[index].Y = (int)(num2 + 0.5f);
				if (num2 < 0f)
				{
					this.ScreenPoints[index].Y = (int)(num2 - 0.5f);
				}
			}
		}

		private sealed class IndexedPointProjector
		{
			public ElvaRo.RenderingDefinitions.PointFloat3DWithIndex[] Points;

			public SharpDX.Matrix Transform;

			public float Width;

			public float Left;

			public PointWithIndex[] ScreenPoints;

			public float Height;

			public float Top;

			public IndexedPointProjector()
{
}

internal void ProjectPoint(int index)
			{
				SharpDX.Vector3 vector = SharpDX.Vector3.TransformCoordinate(new SharpDX.Vector3(this.Points[index].X, this.Points[index].Y, this.Points[index].Z), this.Transform);
				float num = this.Width / 2f * vector.X + this.Left + this.Width / 2f;
				// Applies the same half-pixel shift away from zero as the integer projector, but
				// keeps the float without truncating it.
				if (num < 0f)
				{
					this.ScreenPoints[index].X = num - 0.5f;
				}
				else
				{
					this.ScreenPoints[index].X = num + 0.5f;
				}
				float num2 = this.Height / 2f + this.Top - vector.Y * this.Height / 2f;
				if (num2 < 0f)
				{
					this.ScreenPoints[index].Y = num2 - 0.5f;
				}
				else
				{
					this.ScreenPoints[index].Y = num2 + 0.5f;
				}
				// Carries the source point's index across, so each screen point can be traced back
				// to its input even if the array is later reordered.
				this.ScreenPoints[index].Index = this.Points[index].Index;
			}
		}

		private sealed class SurfaceValueMapper
		{
			public SurfacePoint[,] Data;

			public float[,] Values;

			public bool IsLinear;

			public double Offset;

			public double Minimum;

			public double Scale;

			public ElvaRo.WinForms.Charting.Axes.Axis3DBase Axis;

			public double Dimension;

			public int ColumnCount;

			public int RowCount;

			public SurfaceValueMapper()
{
}

/// <summary>
/// Fills row index across ColumnCount columns of Values. Values must be at least as large as the
/// Data region being read.
/// </summary>
internal void MapRow(int index)
			{
				for (int i = 0; i < this.ColumnCount; i++)
				{
					double value = this.Data[index, i].Value;
					// The linear path avoids an axis call. With Offset 50, Minimum 0, Scale 10 and
					// value 3, the result is -50+30 = -20. Other axes defer to AxisValueToCoord
					// over Dimension.
					this.Values[index, i] = (this.IsLinear ? ((float)(-this.Offset + (value - this.Minimum) * this.Scale)) : this.Axis.AxisValueToCoord(value, this.Dimension));
				}
			}


/// <summary>
/// Does the same work as MapRow, but walks one column over RowCount rows.
/// </summary>
internal void MapColumn(int index)
			{
				for (int i = 0; i < this.RowCount; i++)
				{
					double value = this.Data[i,index].Value;
					this.Values[i,index] = (this.IsLinear ? ((float)(-this.Offset + (value - this.Minimum) * this.Scale)) : this.Axis.AxisValueToCoord(value, this.Dimension));
				}
			}
		}

		private sealed class SurfaceCoordMapper
		{
			public int Count;

			public SurfacePoint[,] Data;

			public double Width;

			public double MinX;

			public double ScaleX;

			public double Height;

			public double MinY;

			public double ScaleY;

			public double Depth;

			public double MinZ;

			public double ScaleZ;

			public SharpDX.Vector3[][] Result;

			public bool LinearX;

			public ElvaRo.WinForms.Charting.Axes.Axis3DBase AxisX;

			public bool LinearY;

			public ElvaRo.WinForms.Charting.Axes.Axis3DBase AxisY;

			public bool LinearZ;

			public ElvaRo.WinForms.Charting.Axes.Axis3DBase AxisZ;

			public SurfaceCoordMapper()
{
}

/// <summary>
/// Assumes all three axes are linear. It allocates a new Count-long array and stores it in
/// Result[index], so Result must already hold RowCount slots.
/// </summary>
internal void MapRowLinear(int index)
			{
				SharpDX.Vector3[] array = new SharpDX.Vector3[this.Count];
				for (int i = 0; i < this.Count; i++)
				{
					SurfacePoint surfacePoint = this.Data[index, i];
					// Centres each axis on zero. With Width 100, MinX 0, ScaleX 10 and X 5, the
					// result is -50+50 = 0.
					array[i].X = (float)(-this.Width / 2.0 + (surfacePoint.X - this.MinX) * this.ScaleX);
					array[i].Y = (float)(-this.Height / 2.0 + (surfacePoint.Y - this.MinY) * this.ScaleY);
					array[i].Z = (float)(-this.Depth / 2.0 + (surfacePoint.Z - this.MinZ) * this.ScaleZ);
				}
				this.Result[index] = array;
			}

			/// <summary>
			/// Chooses linear or axis mapping separately for each coordinate, so mixed axis types
			/// work within one row.
			/// </summary>
			internal void MapRow(int index)
			{
				SharpDX.Vector3[] array = new SharpDX.Vector3[this.Count];
				for (int i = 0; i < this.Count; i++)
				{
					SharpDX.Vector3 vector;
					SurfacePoint surfacePoint = this.Data[index, i];
					if (this.LinearX)
					{
						vector.X = (float)(-this.Width / 2.0 + (surfacePoint.X - this.MinX) * this.ScaleX);
					}
					else
					{
						vector.X = this.AxisX.AxisValueToCoord(surfacePoint.X, this.Width);
					}
					if (this.LinearY)
					{
						vector.Y = (float)(-this.Height / 2.0 + (surfacePoint.Y - this.MinY) * this.ScaleY);
					}
					else
					{
						vector.Y = this.AxisY.AxisValueToCoord(surfacePoint.Y, this.Height);
					}
					if (this.LinearZ)
					{
						vector.Z = (float)(-this.Depth / 2.0 + (surfacePoint.Z - this.MinZ) * this.ScaleZ);
					}
					else
					{
						vector.Z = this.AxisZ.AxisValueToCoord(surfacePoint.Z, this.Depth);
					}
					array[i] = vector;
				}
				this.Result[index] = array;
			}
		}

		[Description("Delegate for CameraViewChanged event.")]
		public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, ElvaRo.WinForms.Charting.Views.View3D.View3D view, LightningChart chart);

		[Description("Delegate for DimensionsChanged event")]
		public delegate void DimensionsChangedHandler(double newWidth, double newHeight, double newDepth, ElvaRo.WinForms.Charting.Views.View3D.View3D view, LightningChart chart);
	}
}
