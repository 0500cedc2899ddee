namespace ElvaRo.WPF.ChartingMVVM
{
    /// <summary>
    /// Mesh model rendering order.
    /// </summary>
    [System.ComponentModel.Description("MeshModel rendering order.")]
    public enum MeshModelRenderingOrder
    {
        /// <summary>
        /// Render before series.
        /// </summary>
        BeforeSeries = 0,
        /// <summary>
        /// Render after series.
        /// </summary>
        AfterSeries = 1
    }
}
