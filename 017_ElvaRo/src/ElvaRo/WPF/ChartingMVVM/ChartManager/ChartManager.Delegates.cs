using System;
using System.Windows.Forms;
using System.ComponentModel;

using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Axes;


namespace ElvaRo.WPF.ChartingMVVM.ChartManager
{
	public partial class ChartManager
	{
		#region Delegates
		
		#region Series dragging & dropping

		/// <summary>
		/// Delegate for SeriesDragStarted event.
		/// </summary>
		/// <param name="chart">Source Chart on which the drag/drop operation take place.</param>
		/// <param name="series">Series which is being dragged/moved.</param>
		[Description("Delegate for SeriesDragStarted event.")]
		public delegate void SeriesDragStartedHandler(LightningChart chart, SeriesBaseXY series);
		
		/// <summary>
		/// Delegate for SeriesDragFinished event.
		/// </summary>
		/// <param name="series">Series which has been dragged/moved.</param>
		/// <param name="sourceChart">Source Chart from which the series has been dragged.</param>
		/// <param name="targetChart">Target Chart on which the series has been dropped.</param>
		/// <param name="targetYAxis">Optional parameter. YAxis on which the series has been dropped.</param>
		[Description("Delegate for SeriesDragFinished event.")]
		public delegate void SeriesDragFinishedHandler(SeriesBaseXY series, LightningChart sourceChart, LightningChart targetChart, AxisY targetYAxis);
		
		#endregion

		#endregion
	}
}
