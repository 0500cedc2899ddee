using ElvaRo.WPF.Charting.Views._3D;

namespace ElvaRo.WPF.Charting.Series3D
{
	/// <summary>
	/// TraceCellChangedEventArgs
	/// </summary>
	public class TraceCellChangedEventArgs : ChartEventArgs
	{
		public int NewColumn; //the new cell column
		public int NewRow;  //the new cell row
		/// <summary>
		/// The surface series whose tracked grid cell changed.
		/// </summary>
		public SurfaceSeries3DBase Series; //the surface series
	}
}
