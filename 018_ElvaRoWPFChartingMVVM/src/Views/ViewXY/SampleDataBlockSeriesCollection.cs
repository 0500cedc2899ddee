namespace ElvaRo.WPF.ChartingMVVM.Views.ViewXY
{
    using SeriesXY;

    /// <summary>
	/// Series collection.
	/// </summary>
    public class SampleDataBlockSeriesCollection : ChildObjectCollection<SampleDataBlockSeries> { }
}
