using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using System;

namespace ElvaRo.WPF.ChartingMVVM
{
	[Serializable]
	[global::System.ComponentModel.Description( "Line series statistics.")]public struct LineSeriesStat
	{
		[global::System.ComponentModel.Description( "Minimum X value.")]public double XMin;
		[global::System.ComponentModel.Description( "Maximum X value.")]public double XMax;
		[global::System.ComponentModel.Description( "Minimum visible X value.")]public double VisibleXMin;
		[global::System.ComponentModel.Description( "Maximum visible X value.")]public double VisibleXMax;
		[global::System.ComponentModel.Description( "Minimum visible Y value.")]public double VisibleYMin;
		[global::System.ComponentModel.Description( "Maximum visible Y value.")]public double VisibleYMax;
		[global::System.ComponentModel.Description( "Point count.")]public int PointCount;
		[global::System.ComponentModel.Description( "Visible point count.")]public int VisiblePointCount;
		[global::System.ComponentModel.Description( "Is structure data valid or not.")]public bool StatDataValid;
		public override string ToString( )
		{
			return "";
		}
		/// <summary>
		/// Sets each minimum to double.MaxValue and each maximum to double.MinValue, so the first
		/// value compared replaces both. A single point at X = 5 then gives XMin = XMax = 5.
		/// </summary>
		public void Reset( )
		{
			PointCount = 0;
			StatDataValid = false;
			VisiblePointCount = 0;
			// double.MinValue is the most negative finite double, not the smallest positive one,
			// so every finite value is larger.
			VisibleXMax = double.MinValue;
			VisibleXMin = double.MaxValue;
			VisibleYMax = double.MinValue;
			VisibleYMin = double.MaxValue;
			XMax = double.MinValue;
			XMin = double.MaxValue;
		}
	}
}
