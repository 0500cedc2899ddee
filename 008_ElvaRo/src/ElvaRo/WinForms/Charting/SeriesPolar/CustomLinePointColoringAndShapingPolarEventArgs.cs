using System;
using System.Drawing;

using ElvaRo.WinForms.Charting;
using ElvaRo.WinForms.Charting.Axes;

using ElvaRo.RenderingDefinitions;


namespace ElvaRo.WinForms.Charting.SeriesPolar
{
	#region CustomLinePointColoringAndShapingPolarEventArgs

	/// <summary>
	/// EventArgs for Custom Line Point/Coloring/Shaping event.
	/// </summary>
	public class CustomLinePointColoringAndShapingPolarEventArgs : CustomLinePointColoringAndShapingBaseEventArgs
	{
		/// <summary>
		/// Reference to the series.
		/// </summary>
		public SeriesBasePolar Series;

		#region Constructors

		/// <summary>
		/// Constructs a new instance of the CustomLinePointColoringAndShapingPolarEventArgs class.
		/// </summary>
		public CustomLinePointColoringAndShapingPolarEventArgs()
		{
		}
		#endregion
	}
	#endregion
}
