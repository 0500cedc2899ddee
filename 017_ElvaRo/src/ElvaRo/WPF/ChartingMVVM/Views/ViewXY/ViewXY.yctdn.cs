/*
 * Keeps an estimate of a graph area: integer bounds, start and end points, an X and Y axis, a
 * graph type and an IsSet flag.
 */
using System;
using System.Windows;
using System.Windows.Markup;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	public partial class ViewXY
	{
		private void ResetGraphAreaEstimate()
		{
			// Zeroes only the bounds and graph type; unlike Clear, the points, axes and IsSet keep
			// their values.
			mtxxc.MinX = mtxxc.MinY = mtxxc.MaxX = mtxxc.MaxY = 0;
			mtxxc.GraphType = yctdm.mttov;
		}

		internal class GraphAreaEstimate
		{
			public int MinX;
			public int MinY;
			public int MaxX;
			public int MaxY;
			public PointFloat StartPoint;
			public PointFloat EndPoint;
			public ElvaRo.WPF.ChartingMVVM.Axes.AxisY YAxis;
			public ElvaRo.WPF.ChartingMVVM.Axes.AxisX XAxis;
			// Graph type estimation
			public yctdm GraphType;
			public bool IsSet;

			internal void ResetBounds()
			{
				// Inverted extremes, so the first int compared against them replaces both min and
				// max.
				MinX = MinY = Int32.MaxValue;
				MaxX = MaxY = Int32.MinValue;
			}

			internal void Clear()
			{
				MinX = 0;
				MinY = 0;
				MaxX = 0;
				MaxY = 0;
				StartPoint.X = 0;
				StartPoint.Y = 0;
				EndPoint.X = 0;
				EndPoint.Y = 0;
				YAxis = null;
				XAxis = null;
				GraphType = yctdm.mttov;
				IsSet = false;
			}
		}
	}
}
