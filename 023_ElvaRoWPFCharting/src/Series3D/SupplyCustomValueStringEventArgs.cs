using ElvaRo.WPF.Charting.Views._3D;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// SupplyCustomValueStringEventArgs
	/// </summary>
	public class SupplyCustomValueStringEventArgs : ChartEventArgs
	{
		public SeriesBase3D Series;
		/// <summary>
		/// NaN is the default until the series fills in the value to be displayed.
		/// </summary>
		public double Value = double.NaN;
		/// <summary>
		/// Stays null unless a handler supplies replacement text for the value.
		/// </summary>
		public string ValueAsString = null; //the ref to value as string
	}
}
