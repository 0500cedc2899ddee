// IChartNode: the owner of a chart object; callers reach the owner's parent and chart through
// IChartNodeInt.
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// An object of the chart's object tree (the chart itself or one of its settings objects).
	/// </summary>
	public interface IChartNode
	{
	}
}
