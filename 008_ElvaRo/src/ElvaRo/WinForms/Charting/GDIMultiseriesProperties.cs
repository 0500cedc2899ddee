// GDIMultiseriesProperties (the chart calls it by a scrambled name). Its PointWithIndex struct is declared elsewhere.
using System;
using System.ComponentModel;
using ElvaRo.WinForms.Charting.Axes;

namespace ElvaRo.WinForms.Charting
{
	
	/// <summary>
	/// Extra data for multiseries GDI charting with segmented Y axes. Only single instance for all series, but X and Y axes are per series.
	/// </summary>
	class GDIMultiseriesProperties
	{
		/// <summary>
		/// Top Y coordinate (minimum) of each Y axis.
		/// </summary>
		public float[] SegmentTop;
		/// <summary>
		/// Height (length) of the whole Y axis.
		/// </summary>
		public float[] SegmentHeight;
		/// <summary>
		/// Minimum data point limit of each X axis.
		/// </summary>
		public double[] XAxisMin;
		/// <summary>
		/// Maximum data point limit of each X axis.
		/// </summary>
		public double[] XAxisMax;
		/// <summary>
		/// X axis of each series.
		/// </summary>
		public AxisX[] XAxis;
		/// <summary>
		/// Y axis of each series.
		/// </summary>
		public AxisY[] YAxis;
		/// <summary>
		/// Style of Y axis limits.
		/// </summary>
		public LimitYToSegment[] LimitStyle;

		/// <summary>
		/// Constructor, sets array lengths.
		/// </summary>
		/// <param name="seriesCount">Amount of series.</param>
		public GDIMultiseriesProperties(int seriesCount)
		{
			// The axis arrays start with null entries, and the numeric arrays start at zero, until
			// the caller fills them.
			SegmentTop = new float[seriesCount];
			SegmentHeight = new float[seriesCount];

			XAxisMin = new double[seriesCount];
			XAxisMax = new double[seriesCount];
			XAxis = new AxisX[seriesCount];
			YAxis = new AxisY[seriesCount];
			LimitStyle = new LimitYToSegment[seriesCount];
		}
	}
}
