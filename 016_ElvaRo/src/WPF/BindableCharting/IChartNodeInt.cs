// IChartNodeInt: the internal chart-tree node. The members here are those that its implementers
// (ChartNode, Tile, TileCacheWriter) write.
namespace ElvaRo.WPF.BindableCharting
{
    /// <summary>
    /// Internal tree node; Parent links each chart object up toward the chart.
    /// </summary>
    interface IChartNodeInt
    {
        /// <summary>
        /// Ref to parent object.
        /// </summary>
        IChartNodeInt Parent { get; }

        /// <summary>
        /// Ref to the chart control.
        /// </summary>
        LightningChart Chart { get; }

        /// <summary>
        /// A child's property changed; relayed up the tree.
        /// </summary>
        /// <param name="relayer">Object that relays the change.</param>
        /// <param name="source">Object whose property changed.</param>
        /// <param name="flags">Change flags.</param>
        /// <param name="param">Property or source name.</param>
        void ChildPropertyChanged(object relayer, object source, uint flags, string param);

        /// <summary>
        /// Sets the owner of this node and of its sub nodes.
        /// </summary>
        /// <param name="ownerNode">New owner.</param>
        bool SetSubNodeOwners(IChartNodeInt ownerNode);
    }
}
