// IChartNodeInt, implemented by ChartNode (ChartNode.Lifetime.cs).
namespace ElvaRo.WinForms.Charting
{
	/// <summary>
	/// Internal link of a chart object to its parent and to the chart.
	/// </summary>
	internal interface IChartNodeInt
	{
		/// <summary>
		/// Parent object.
		/// </summary>
		IChartNodeInt Parent { get; }

		/// <summary>
		/// Chart that holds the object.
		/// </summary>
		LightningChart Chart { get; }

		/// <summary>
		/// A property of the object or of a child changed.
		/// </summary>
		void ExecPropertyChanged(object sender, object tag, uint childid, string propertyname);

		/// <summary>
		/// Moves the object under a new parent.
		/// </summary>
		bool ChangeParentChartNode(IChartNodeInt intnewparent);
	}
}
