using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using ElvaRo.WPF.ChartingMVVM.SeriesXY;
using ElvaRo.WPF.ChartingMVVM.Views.ViewXY;
using ElvaRo.WPF.ChartingMVVM.Views;
using ElvaRo.WPF.ChartingMVVM.Axes;

namespace ElvaRo.WPF.ChartingMVVM.ChartManager
{
	public partial class ChartManager
	{
		#region Private members

		/// <summary>
		/// Series which is being dragged/moved.
		/// </summary>
		[System.NonSerialized]
		internal SeriesBaseXY seriesUnderDragging;

		/// <summary>
		/// Name of the ChartManager component.
		/// </summary>
		private string m_strName = "";

		/// <summary>
		/// Garbage collector background worker.
		/// </summary>
		private System.ComponentModel.BackgroundWorker backgroundWorkerGC;
		/// <summary>
		/// Restart the garbage collector worker once the cancelled run has completed.
		/// </summary>
		private bool m_bStartNewBackgroundWorker = false;
		/// <summary>
		/// Backing field for MemoryGarbageCollecting; set before the worker is started or
		/// cancelled, so it reflects the requested state even while a cancelled run is still
		/// finishing.
		/// </summary>
		internal bool m_bCollectGarbage = false;

		/// <summary>
		/// Source chart where the series being dragged is drawn.
		/// </summary>
		private LightningChart m_seriesUnderDraggingOwnerChart = null;

		#endregion

		#region Internal members

		/// <summary>
		/// List of charts to be coordinated.
		/// </summary>
		internal List<LightningChart> m_listCharts = new List<LightningChart>();


		#endregion
	}
}
