namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Public face of a node in the chart's object tree. The chart, its views and their parts
    /// implement it; ChartNode constructors take the owner as an IChartNode and reach the tree
    /// through its internal side, IChartNodeInt.
    /// </summary>
    public interface IChartNode
    {
    }
}
