namespace ElvaRo.WPF.Charting
{
    /// <summary>
    /// Internal side of a node in the chart's object tree, as ChartNode implements it: the links
    /// up to the parent and to the chart, the property-change notification that climbs the tree,
    /// and the parent change.
    /// </summary>
    internal interface IChartNodeInt
    {
        /// <summary>
        /// Parent node, or null.
        /// </summary>
        IChartNodeInt Parent { get; }

        /// <summary>
        /// Chart that owns the node, or null.
        /// </summary>
        LightningChart Chart { get; }

        /// <summary>
        /// Tells the node that a property of propertyOwner has changed; the node passes it on to its parent.
        /// </summary>
        void OnPropertyChanged(object sender, object propertyOwner, uint propertyId, string propertyName);

        /// <summary>
        /// Sets the new parent; returns true if the parent changed.
        /// </summary>
        bool SetNewParent(IChartNodeInt newParent);
    }
}
