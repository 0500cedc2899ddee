/*
 * Specializes the round legend box for Smith views without adding behaviour: both constructors run
 * the same empty initializer, disposal defers to the base class, and ToString returns an empty
 * string.
 */
using System;
using System.ComponentModel;
using System.Windows;
using ElvaRo.RenderingDefinitions;
using ElvaRo.WPF.Charting.Views.ViewRound;


namespace ElvaRo.WPF.Charting.Views.ViewSmith
{
	[Serializable]
	[TypeConverter(typeof(TypeConverters.GeneralTypeConverter))]
	[Description("LegendBox shows the series names and line/point styles in a box.")]
	public class LegendBoxSmith : ElvaRo.WPF.Charting.Views.ViewRound.LegendBoxRound
	{
		#region Constructors

		public LegendBoxSmith(IChartNode owner) : base(owner)
		{
			InitLegendBoxSmith();
		}

		public LegendBoxSmith()
		{
			InitLegendBoxSmith();
		}

		/// <summary>
		/// Called from both constructors, so setup placed here applies whether or not an owner is
		/// given.
		/// </summary>
		private void InitLegendBoxSmith()
		{
		}
		#endregion Constructors
		#region Destructor, construct and dispose methods

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
		#endregion Destructor, construct and dispose methods
		public override string ToString()
		{
			return "";
		}
	}
}
