// Joined from 016_ElvaRo/src/WPF/BindableCharting/VerticalScrollBarCollection.cs (namespace made to fit): the chart's
// VerticalScrollBars collection (LightningChart.cs registers its property with this type); no part of 017/018 declares it.
namespace ElvaRo.WPF.ChartingMVVM
{
	/// <summary>
	/// Typed list of VerticalScrollBar; behaviour comes from ChildObjectCollection.
	/// </summary>
	public class VerticalScrollBarCollection : ChildObjectCollection<VerticalScrollBar>
	{
	}
}
