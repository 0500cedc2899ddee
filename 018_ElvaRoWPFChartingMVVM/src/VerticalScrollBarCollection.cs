// The chart's VerticalScrollBars collection (LightningChart.cs registers its property with this type).
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Typed list of VerticalScrollBar; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class VerticalScrollBarCollection : ChildObjectCollection<VerticalScrollBar>
	{
	}
}
