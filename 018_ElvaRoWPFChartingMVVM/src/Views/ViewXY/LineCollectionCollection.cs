using ElvaRo.WPF.ChartingMVVM.SeriesXY;

namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
	/// <summary>
	/// Represents the collection of <see cref="LineCollection"/> elements.
	/// </summary>
	/// <remarks>
	/// <para>
	/// Use this class for connecting each LineSeries to the group.
	/// This class also supports memory efficient rendering for huge amount of series.
	/// </para>
	/// </remarks>
	public class LineCollectionCollection : ChildObjectCollection<LineCollection>
	{
		/// <summary>
		/// This public parameterless constructor lets the collection be created as a XAML element.
		/// All behaviour is inherited.
		/// </summary>
		public LineCollectionCollection()
		{
		}
	}
}
