namespace ElvaRo.WPF.ChartingMVVM.Series3D;

/// <summary>
/// Waterfall series collection.
/// </summary>
public class WaterfallSeries3DCollection : ChildObjectCollection<WaterfallSeries3D>
{
	public WaterfallSeries3DCollection()
	{
	}
}
