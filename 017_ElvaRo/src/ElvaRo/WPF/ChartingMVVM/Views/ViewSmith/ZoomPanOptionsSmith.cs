using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Markup;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.ChartingMVVM.Annotations;
using ElvaRo.WPF.ChartingMVVM.Axes;
using ElvaRo.WPF.ChartingMVVM.SeriesSmith;
using ElvaRo.WPF.ChartingMVVM.SeriesRound;
using ElvaRo.WPF.ChartingMVVM.EventMarkers;
using System.Reflection.Emit;
using ElvaRo.WPF.ChartingMVVM.Views.ViewRound;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewSmith
{
	#region ZoomPanOptionsSmith
	/// <summary>
	/// Zoom, pan options for Smith view
	/// </summary>
	[Serializable]
	[Description("Zoom, pan options for Smith view")]
	public class ZoomPanOptionsSmith : ZoomPanOptionsRound
	{
		#region Construction -----
		/// <summary>
		/// Constructor.
		/// </summary>
		public ZoomPanOptionsSmith() : base() { }

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="owner">Owning 2D View</param>
		public ZoomPanOptionsSmith(ElvaRo.WPF.ChartingMVVM.Views.ViewSmith.ViewSmithBase owner) : base(owner) { }
		#endregion
	}
	#endregion

	#region LegendBoxSmith
	/// <summary>
	/// LegendBox shows the series names and line/point styles in a box.
	/// </summary>
	[Serializable]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxSmith : LegendBoxRound
	{
		#region Construction ------------------
		/// <summary>
		/// Default constructor.
		/// </summary>
		public LegendBoxSmith(IChartNode owner) : base(owner)
		{
			// Both constructors run the same setup, which holds no extra state for the Smith
			// legend box.
			DefaultConstruction();
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public LegendBoxSmith()
		{
			DefaultConstruction();
		}

		void DefaultConstruction()
		{
		}
		#endregion
		#region Disposing -----
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion
		#region Identification -----
		public override string ToString()
		{
			// Returns an empty display name, not the type name.
			return "";
		}
		#endregion
	}
	#endregion
}
